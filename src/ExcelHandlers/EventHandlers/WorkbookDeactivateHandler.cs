/*
 * When a workbook loses focus, unhooks chart events and releases the loaded charts and reports. A
 * pending BeforeClose is taken as a real close: the flag is cleared and the fullscreen toolbar
 * closed.
 */
using MimeRo.Helpers;
using MimeRo.Logging;

namespace MimeRo.ExcelHandlers.EventHandlers
{
    internal class WorkbookDeactivateHandler
    {
        public static void Handle()
        {
            if (Helpers.Helpers.ZebraInactive())
            {
                return;
            }

            EventHandlerHelpers.UnhookChartEvents();
            ChartHelpers.ReleaseCurrentlyLoadedCharts();
            ReportHelpers.ReleaseCurrentlyLoadedReports();
            EventHandlerHelpers.StopTutorialIfNeeded();

            if (AddinModule.CurrentInstance.BeforeClose)
            {
                LogHelper.Write(DebugLogger.LogOutput.Events, "Workbook close");
                AddinModule.CurrentInstance.BeforeClose = false;
                EventHandlerHelpers.CloseFullscreenModeIfNeeded();
            }
            else
            {
                // Otherwise, reading Name of the last activated worksheet is a probe. If it
                // throws, the sheet is treated as moved to another workbook: its names are cleaned
                // from LastActiveWorkbook, and WorksheetMoved is set for SheetActivateHandler to
                // apply.
                var lastActiveWorksheet = AddinModule.CurrentInstance.LastActivatedWorksheet;
                try
                {
                    if (lastActiveWorksheet != null)
                    {
                        var name = lastActiveWorksheet.Name;
                    }
                }
                catch (System.Exception)
                {
                    LogHelper.Write(DebugLogger.LogOutput.Events, "Worksheet moved");
                    EventHandlerHelpers.DeleteWorkbookNamesFromTheWorkbook(AddinModule.CurrentInstance
                        .LastActiveWorkbook);
                    AddinModule.CurrentInstance.WorksheetMoved = true;
                }
            }
        }
    }
}
