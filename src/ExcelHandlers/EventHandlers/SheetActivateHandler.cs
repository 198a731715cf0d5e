/*
 * Rebuilds per-sheet state when a regular worksheet is activated. A move flagged by
 * WorkbookDeactivateHandler is applied first. Then, with screen updating and chart events off, it
 * applies same-workbook copies and reloads the charts with their events hooked, along with
 * reports, ratios and the zoom ratio. On Excel versions below 15 it also detects a deleted sheet.
 * The finally block turns screen updating and chart events back on and clears
 * lastNonDeactivatedChart whether or not a step failed.
 */
using System;
using MimeRo.ExcelHandlers.WorksheetCopy;
using MimeRo.Helpers;
using MimeRo.Logging;

namespace MimeRo.ExcelHandlers.EventHandlers
{
    public class SheetActivateHandler
    {
        public static void Handle()
        {
            if (Helpers.Helpers.ZebraInactive() || WorksheetHelpers.IsNotRegularWorksheet())
            {
                return;
            }

            // The flag is cleared before WorksheetMover runs, so each flagged move is applied
            // once.
            if (AddinModule.CurrentInstance.WorksheetMoved)
            {
                AddinModule.CurrentInstance.WorksheetMoved = false;
                var worksheetMover = new WorksheetMover();
                worksheetMover.UpdateTheMovedWorksheet();
            }

            ExcelState excelState = new ExcelState();
            try
            {
                excelState.DisableScreenUpdating();
                AddinModule.CurrentInstance.triggerChartEvents = false;

                var worksheetCopied = false;
                var sameWorkbookCopy = new SameWorkbookCopy();
                if (sameWorkbookCopy.WasWorksheetCopied())
                {
                    worksheetCopied = true;
                    sameWorkbookCopy.UpdateTheCopiedWorksheets();
                }

                AddinModule.CurrentInstance.visualizations =
                    ChartHelpers.LoadCharts(true, hookEvents: true);
                // Reset before the reports reload, so CommandbarsOnUpdateHandler treats the next
                // selected report as new.
                AddinModule.CurrentInstance.lastSelectedReport = -1;
                AddinModule.CurrentInstance.reports =
                    ReportHelpers.LoadReports(true);
                AddinModule.CurrentInstance.ratios = ReportHelpers.LoadRatios();
                AddinModule.CurrentInstance.CurrentZoomRatio =
                    (double) AddinModule.CurrentInstance.ExcelApp.ActiveWindow.Zoom;

                // Reads Name of the last deactivated sheet as a probe. If that throws, the sheet
                // is treated as deleted and its leftover names are removed. The probe is skipped
                // right after a copy.
                if (AddinModule.CurrentInstance.ExcelVersion < 15)
                {
                    if (AddinModule.CurrentInstance.LastDeactivatedWorksheet != null && !worksheetCopied)
                    {
                        try
                        {
                            var name = AddinModule.CurrentInstance.LastDeactivatedWorksheet.Name;
                        }
                        catch (Exception)
                        {
                            LogHelper.Write(DebugLogger.LogOutput.Events, "Worksheet deleted.");
                            EventHandlerHelpers.DeleteWorkbookNamesFromTheDeletedWorksheet();
                        }
                    }
                }

                // In full-screen mode a visible toolbar is pointed at the newly active sheet.
                if (AddinModule.CurrentInstance.ExcelApp.DisplayFullScreen)
                {
                    if (AddinModule.CurrentInstance.fullScreenToolbar?.IsVisible == true)
                    {
                        AddinModule.CurrentInstance.fullScreenToolbar.SetCurrentWorksheet();
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions,
                    Helpers.Helpers.FormatExceptionMessage(e));
            }
            finally
            {
                excelState.RestoreScreenUpdating();
                AddinModule.CurrentInstance.lastNonDeactivatedChart = null;
                AddinModule.CurrentInstance.triggerChartEvents = true;
            }
        }
    }
}
