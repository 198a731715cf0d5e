/*
 * Responds to a workbook becoming active in the add-in. It first clears any chart left selected in
 * the previously active workbook, resets per-workbook selection state, and suspends the add-in's
 * event handling. When migrations can be applied, it classifies the workbook and may import
 * SharePoint content. For an ordinary workbook it then updates copied worksheets, migrates older
 * content with calculation and screen updating suspended, and reloads settings. Finally it records
 * the new active workbook, re-enables events, and shows the notification and static-export panes
 * only when their flags are set.
 */
using System;
using MimeRo.ExcelHandlers.WorksheetCopy;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.Migration;

namespace MimeRo.ExcelHandlers.EventHandlers
{
    internal class WorkbookActivateHandler
    {
        /// <summary>
        /// The chart deselection must run before LastActiveWorkbook is replaced near the end,
        /// because it works on the previously active workbook.
        /// </summary>
        public static void Handle()
        {
            AddinModule.CurrentInstance.calculationEngineChecker.Check();
            DeselectChartInLastActiveWorkbook();
            // Clears the remembered report and chart so that selection state from the previous
            // workbook is not reused here.
            AddinModule.CurrentInstance.lastSelectedReport = -1;
            AddinModule.CurrentInstance.lastNonDeactivatedChart = null;
            // Suspends the add-in's own event handling while sheets are activated and selected
            // below; it is turned back on only after LastActiveWorkbook is updated.
            AddinModule.CurrentInstance.ExcelEvents.Enabled = false;

            // The flag is cleared before the cleanup call, so the names cleanup runs once for each
            // time it was set.
            if (AddinModule.CurrentInstance.ProtectedViewDisabled)
            {
                AddinModule.CurrentInstance.ProtectedViewDisabled = false;
                EventHandlerHelpers.DeleteWorkbookNamesFromTheDeletedWorksheet();
            }

            if (Migrations.CanApplyMigrations(out var worksheet, out var workbook))
            {
                // The newer-document case is assumed before the check runs; the block below runs
                // only if the check clears this flag, so a workbook that stays marked newer is
                // neither migrated nor has its settings loaded.
                AddinModule.CurrentInstance.IsNewerDocument = true;
                EventHandlerHelpers.CheckForNewerVersionSharePointStaticFileAndFullscreen(workbook);

                if (AddinModule.CurrentInstance.IsSharePointDocument)
                {
                    SharePoint.SharePointImporter.ImportWorkbook();
                }

                // An inactive add-in skips this block only, so events are still turned back on
                // and the panes set up below.
                if (!AddinModule.CurrentInstance.IsNewerDocument &&
                    !AddinModule.CurrentInstance.IsStaticExportDocument &&
                    !Helpers.Helpers.ZebraInactive())
                {
                    DifferentWorkbookCopy differentWorkbookCopy = new DifferentWorkbookCopy();
                    if (differentWorkbookCopy.WasWorksheetCopied())
                    {
                        LogHelper.Write(DebugLogger.LogOutput.Events, "Worksheet copied to a new workbook.");
                        differentWorkbookCopy.UpdateTheCopiedWorksheets();
                    }
                    // The selection is captured before migration so that it can be reselected
                    // after the original worksheet is reactivated.
                    var selection = AddinModule.CurrentInstance.ExcelApp.Selection;
                    var migration = new Migrations();
                    if (migration.MigrationNeeded(workbook))
                    {
                        ExcelState excelState = new ExcelState();
                        // Migration errors are logged and swallowed. The finally block always
                        // restores calculation and screen updating, and settings are still loaded
                        // afterwards.
                        try
                        {
                            excelState.DisableCalulationsAndScreenUpdating();
                            migration.MigrateToCurrentVersion(workbook);
                            if (worksheet != null)
                            {
                                worksheet.Activate();
                                selection.Select();
                            }
                        }
                        catch (Exception e)
                        {
                            LogHelper.Write(DebugLogger.LogOutput.Exceptions,
                                Helpers.Helpers.FormatExceptionMessage(e));
                        }
                        finally
                        {
                            excelState.RestoreCalculationsAndScreenUpdating();
                        }
                    }

                    EventHandlerHelpers.LoadSettings();
                    // For SharePoint documents, each report recalculates once the settings have
                    // been loaded.
                    if (AddinModule.CurrentInstance.IsSharePointDocument)
                        foreach (var report in AddinModule.CurrentInstance.reports.Values)
                        {
                            report.RedoCalculations();
                        }
                }
            }

            // The old workbook reference is released before it is replaced; the next activation
            // reads this field to deselect its chart.
            Helpers.Helpers.ReleaseComObject(AddinModule.CurrentInstance.LastActiveWorkbook);
            AddinModule.CurrentInstance.LastActiveWorkbook = WorkbookHelpers.GetActiveWorkbook();
            AddinModule.CurrentInstance.ExcelEvents.Enabled = true;

            // Height is set only when the pane is about to be shown, while its visibility follows
            // the flag in both directions.
            if (AddinModule.CurrentInstance.IsNewerDocument)
            {
                AddinModule.CurrentInstance.notificationPane.Height =
                    Helpers.Helpers.GetExcelNotificationHeight();
            }

            AddinModule.CurrentInstance.notificationPane.Visible =
                AddinModule.CurrentInstance.IsNewerDocument;

            if (AddinModule.CurrentInstance.IsStaticExportDocument)
            {
                AddinModule.CurrentInstance.staticExportPane.Height =
                    Helpers.Helpers.GetExcelNotificationHeight();
            }

            AddinModule.CurrentInstance.staticExportPane.Visible =
                AddinModule.CurrentInstance.IsStaticExportDocument;
        }

        /// <summary>
        /// Selects A1 on the previous workbook's active worksheet when that workbook's active chart
        /// has an id other than -1. Excel events are off during each sheet switch, and the
        /// originally active sheet is reactivated afterwards. Calculation and screen updating stay
        /// suspended throughout, and errors are logged rather than thrown.
        /// </summary>
        private static void DeselectChartInLastActiveWorkbook()
        {
            if (AddinModule.CurrentInstance.LastActiveWorkbook == null)
            {
                return;
            }

            Microsoft.Office.Interop.Excel.Chart chart = null;
            Microsoft.Office.Interop.Excel.Worksheet lastActiveWorksheet = null;
            Microsoft.Office.Interop.Excel.Worksheet worksheetBeforeSwitching = null;
            Microsoft.Office.Interop.Excel.Range a1 = null;
            ExcelState excelState = null;
            try
            {
                chart = AddinModule.CurrentInstance.LastActiveWorkbook.ActiveChart;
                lastActiveWorksheet =
                    AddinModule.CurrentInstance.LastActiveWorkbook.ActiveSheet as
                        Microsoft.Office.Interop.Excel.Worksheet;
                // Returning here still runs the finally block, which releases the COM objects;
                // because excelState is still null, events and calculation settings are left
                // untouched.
                if (chart == null || ChartHelpers.GetChartId(chart) == -1 || lastActiveWorksheet == null)
                {
                    return;
                }

                excelState = new ExcelState();
                excelState.DisableCalulationsAndScreenUpdating();
                worksheetBeforeSwitching = AddinModule.CurrentInstance.ExcelApp.ActiveSheet as
                    Microsoft.Office.Interop.Excel.Worksheet;
                AddinModule.CurrentInstance.ExcelApp.EnableEvents = false;
                lastActiveWorksheet.Activate();
                AddinModule.CurrentInstance.ExcelApp.EnableEvents = true;
                // A failure while selecting A1 is logged here, so switching back to the original
                // sheet still happens.
                try
                {
                    a1 = lastActiveWorksheet.Range["A1"];
                    a1.Select();
                    LogHelper.Write(DebugLogger.LogOutput.CurrentDevelopment,
                        "Deselecting the currently selected chart");
                }
                catch (Exception e)
                {
                    LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(e));
                }

                AddinModule.CurrentInstance.ExcelApp.EnableEvents = false;
                worksheetBeforeSwitching?.Activate();
                AddinModule.CurrentInstance.ExcelApp.EnableEvents = true;
            }
            catch (Exception e)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(e));
            }
            finally
            {
                // Events and calculation were changed only after excelState was created.
                // EnableEvents is forced back on in case an exception skipped the re-enable lines.
                if (excelState != null)
                {
                    AddinModule.CurrentInstance.ExcelApp.EnableEvents = true;
                    excelState.RestoreCalculationsAndScreenUpdating();
                }
                Helpers.Helpers.ReleaseComObject(chart);
                Helpers.Helpers.ReleaseComObject(lastActiveWorksheet);
                Helpers.Helpers.ReleaseComObject(worksheetBeforeSwitching);
                Helpers.Helpers.ReleaseComObject(a1);
            }
        }
    }
}
