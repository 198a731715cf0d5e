/*
 * On add-in shutdown, releases the currently loaded charts first and then the loaded reports.
 */
using MimeRo.Helpers;

namespace MimeRo.ExcelHandlers.EventHandlers
{
    internal class AddinBeginShutdownHandler
    {
        public static void Handle()
        {
            ChartHelpers.ReleaseCurrentlyLoadedCharts();
            ReportHelpers.ReleaseCurrentlyLoadedReports();
        }
    }
}
