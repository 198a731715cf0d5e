/*
 * Upgrades charts to 1.5.0. Plus-minus and plus-minus dot charts have their min/max and label
 * offset calculation reset, and each report holding such charts has its label offset set once.
 * Contribution charts are recalculated through ChartOnResize. Any exception is logged and ends the
 * migration.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.Reporting;
using MimeRo.VisualizationLogic;
using Chart = MimeRo.VisualizationLogic.Chart;


namespace MimeRo.Migration
{
    internal class MigrationTo_1_5_0 : Migration
    {
        private const string MigrationVersion = "1.5.0";
        
        public MigrationTo_1_5_0() : base("1.5.0") { }

        public override void Execute()
        {
            try
            {
                var charts = ChartHelpers.LoadCharts(false, false);
                UpdatePlusMinusCharts(charts);
                UpdateContributionChart(charts);
                
                ChartHelpers.ReleaseCharts(charts.Values);
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }
        }

        private void UpdatePlusMinusCharts(Dictionary<int, Chart> charts)
        {
            var plusMinusCharts = MigrationHelpers.GetExcelChartsForCondition(charts, ChartHelpers.IsPlusMinusChart);

            // Both kinds are merged into one dictionary keyed by chart id; Add throws if one id
            // met both predicates, which ends the migration at Execute's catch.
            foreach (var chart in MigrationHelpers.GetExcelChartsForCondition(charts, ChartHelpers.IsPlusMinusDotChart))
            {
                plusMinusCharts.Add(chart.Key, chart.Value);
            }
            
            // Publishes the loaded charts on the add-in instance, so code reading visualizations
            // during the report loading and chart updates sees them.
            AddinModule.CurrentInstance.visualizations = charts;
            var reports = ReportHelpers.LoadReports(false);
            // Report ids already handled; three charts in report 4 lead to a single
            // SetReportLabelOffset call on that report.
            var reportLabelOffsetsSet = new HashSet<int>();

            foreach (var chartKVP in plusMinusCharts)
            {
                // Dynamic so SetMinAndMax binds at run time to whichever concrete class LoadChart
                // returned, plus-minus or plus-minus dot.
                dynamic chart = ChartHelpers.LoadChart(chartKVP.Key, chartKVP.Value, false);
                chart.SetMinAndMax();
                Chart plusMinusChart = (Chart) chart;

                plusMinusChart.Version = MigrationVersion;
                plusMinusChart.SetLabelOffsetCalculation();

                if (plusMinusChart.IsInReport && !reportLabelOffsetsSet.Contains(plusMinusChart.ReportId))
                {
                    reportLabelOffsetsSet.Add(plusMinusChart.ReportId);
                    Report report;
                    // TryGetValue leaves report null when the id was not loaded, and the
                    // null-conditional call then does nothing.
                    reports.TryGetValue(plusMinusChart.ReportId, out report);
                    report?.SetReportLabelOffset();
                }

                plusMinusChart.ReleaseObjects();
            }
        
            ReportHelpers.ReleaseReports(reports.Values);
        }

        private void UpdateContributionChart(Dictionary<int, Chart> charts)
        {
            var contributionCharts = MigrationHelpers.GetExcelChartsForCondition(charts, ChartHelpers.IsContributionChart);

            foreach (var chartKVP in contributionCharts)
            {
                var chart = ChartHelpers.LoadChart(chartKVP.Key, chartKVP.Value, false);
                chart.ChartOnResize();
                chart.ReleaseObjects();
            }
        }
    }
}
