/*
 * When a regular worksheet is deactivated, releases the charts and reports loaded for it;
 * SheetActivateHandler loads them again for the next sheet.
 */
using MimeRo.Helpers;

namespace MimeRo.ExcelHandlers.EventHandlers
{
    internal class SheetDeactivateHandler
    {
        public static void Handle()
        {
            if (Helpers.Helpers.ZebraInactive() || WorksheetHelpers.IsNotRegularWorksheet())
            {
                return;
            }

            ChartHelpers.ReleaseCurrentlyLoadedCharts();
            ReportHelpers.ReleaseCurrentlyLoadedReports();
            EventHandlerHelpers.StopTutorialIfNeeded();
        }
    }
}
