using System.Collections.Generic;
using MimeRo.Helpers;

namespace MimeRo.ExcelHandlers.EventHandlers
{
    using Microsoft.Office.Interop.Excel;

    internal class AfterCalculateHandler
    {
        public static void Handle()
        {
            // This exits early while chart events are turned off, for example during a worksheet
            // copy.
            if (Helpers.Helpers.ZebraInactive() || !AddinModule.CurrentInstance.triggerChartEvents)
            {
                return;
            }

            foreach (var chart in AddinModule.CurrentInstance.visualizations.Values)
            {
                if (chart.ShouldUpdateTitle())
                {
                    chart.UpdateTitle();
                }
            }   
            
            if (AddinModule.CurrentInstance.reports.Count == 0)
            {
                return;
            }
            
            // Events are turned off so that recalculating reports does not trigger this handler
            // again. They are turned back on even when a report fails.
            AddinModule.CurrentInstance.ExcelApp.EnableEvents = false;
            Dictionary<int, Chart> excelCharts = new Dictionary<int, Chart>();
            try
            {
                excelCharts = ChartHelpers.LoadExcelCharts(WorksheetHelpers.GetActiveWorksheet());

                foreach (var report in AddinModule.CurrentInstance.reports.Values)
                {
                    report.RedoCalculations(excelCharts);
                }
            }
            finally
            {
                ////this needs to run after we redone calculations (otherwise it can crashe because the report fails)
                foreach (var excelChart in excelCharts)
                {
                    Helpers.Helpers.ReleaseComObject(excelChart.Value);
                }

                AddinModule.CurrentInstance.ExcelApp.EnableEvents = true;
            }
        }
    }
}
