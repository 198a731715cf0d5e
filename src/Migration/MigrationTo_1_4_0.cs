/*
 * Upgrades saved charts to version 1.4.0. All charts are loaded once, then part-to-whole,
 * time/structure and plus-minus (dot) charts are picked out by type predicates and reworked
 * through the chart classes' own methods. Each Excel chart is loaded into its typed wrapper with
 * LoadChart, changed, and has its objects released before the next one. An exception on one
 * part-to-whole chart is logged and that loop moves on, while an exception in the other two steps
 * ends the whole migration at the outer catch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.VisualizationLogic;
using Chart = MimeRo.VisualizationLogic.Chart;

namespace MimeRo.Migration
{
    internal class MigrationTo_1_4_0 : Migration
    {
        public MigrationTo_1_4_0() : base("1.4.0") { }

        public override void Execute()
        {
            try
            {
                var charts = ChartHelpers.LoadCharts(false, false);
                UpdatePartToWholeCharts(charts);
                UpdateTimeCharts(charts);
                UpdatePlusMinusDotCharts(charts);
                
                // Released only after all three updates, since each of them filters the same
                // loaded dictionary.
                ChartHelpers.ReleaseCharts(charts.Values);
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }
        }

        private void UpdatePartToWholeCharts(Dictionary<int, Chart> charts)
        {
            var partWholeExcelCharts = MigrationHelpers.GetExcelChartsForCondition(charts, ChartHelpers.IsPartWholeChart);

            foreach (int chartId in partWholeExcelCharts.Keys)
            {
                try
                {
                    var excelChart = partWholeExcelCharts[chartId];
                    var partWholeChart = (PartToWholeChart) ChartHelpers.LoadChart(chartId, excelChart, false);

                    UpdateSeries(partWholeChart);

                    Helpers.Helpers.ReleaseComObject(excelChart);
                }
                catch (Exception ex)
                {
                    LogHelper.Write(DebugLogger.LogOutput.Exceptions, "Problem with converting current chart" + chartId);
                    LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
                }
            }
        }

        /// <summary>
        /// Stamps the chart as 1.4.0 and may infer a legend type, then redraws whichever point
        /// legend it has. The legend type becomes LastPoint when the stored type is None but the
        /// sheet still holds the chart's "LegendXValues" name and the chart has a legend series.
        /// </summary>
        private static void UpdateSeries(PartToWholeChart partWholeChart)
        {
            SeriesCollection allSeries = partWholeChart.chart.SeriesCollection();
            
            partWholeChart.Version = "1.4.0";

            // The name is built from the chart's prefix, so a prefix "C1_" looks up
            // "C1_LegendXValues"; a null result skips the series scan.
            if (partWholeChart.LegendType == LegendType.None &&
                WorksheetHelpers.GetNameFromActiveWorksheet(partWholeChart.chartPrefix + "LegendXValues") != null)
            {
                // Excel series collections are 1-based, hence 1..Count; the first legend series
                // found decides, and the properties are saved at once so the inferred type is
                // stored.
                for (int i = 1; i <= allSeries.Count; i++)
                {
                    var series = allSeries.Item(i);
                    if (PartToWholeChart.IsLegendSeries(series.Name))
                    {
                        partWholeChart.LegendType = LegendType.LastPoint;
                        partWholeChart.SaveCustomProperties();
                        break;
                    }
                    Helpers.Helpers.ReleaseComObject(series);
                }
            }

            Helpers.Helpers.ReleaseComObject(allSeries);

            // The first-point legend wins, so a chart flagged with both only has that one hidden
            // and shown again.
            if (partWholeChart.HasFirstPointLegend)
            {
                partWholeChart.HideFirstPointLegend();
                partWholeChart.ShowFirstPointLegend();
            }
            else if (partWholeChart.HasLastPointLegend)
            {
                partWholeChart.HideLastPointLegend();
                partWholeChart.ShowLastPointLegend();
            }
        }

        /// <summary>
        /// For single, horizontal column structure charts, each series whose name contains "Labels"
        /// becomes an unfilled clustered column with labels at its outside end, so only its text
        /// shows. Group 1 is then set to overlap 100 and gap width 50, which lays those columns
        /// over the data columns.
        /// </summary>
        private void UpdateTimeCharts(Dictionary<int, Chart> charts)
        {
            var structureCharts = MigrationHelpers.GetExcelChartsForCondition(charts, ChartHelpers.IsStructureChart);

            foreach (var chartKVP in structureCharts)
            {
                var chart = (TimeAndStructureChart) ChartHelpers.LoadChart(chartKVP.Key, chartKVP.Value, false);

                if (ShouldMigrateTheChart(chart))
                {
                    SeriesCollection allSeries = chart.chart.SeriesCollection();
                    for (int i = 1; i <= allSeries.Count; i++)
                    {
                         Series series = allSeries.Item(i);
                         if (series.Name.Contains("Labels"))
                         {
                             series.ChartType = XlChartType.xlColumnClustered;
                             DataLabels dataLabels = series.DataLabels();
                             dataLabels.Position = XlDataLabelPosition.xlLabelPositionOutsideEnd;
                             Helpers.Helpers.ReleaseComObject(dataLabels);
                             ChartFormat seriesFormat = series.Format;
                             FillFormat fill = seriesFormat.Fill;
                             fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                             Helpers.Helpers.ReleaseComObject(fill);
                             Helpers.Helpers.ReleaseComObject(seriesFormat);
                         }
                         Helpers.Helpers.ReleaseComObject(series);
                    }
                    Helpers.Helpers.ReleaseComObject(allSeries);
                    // Read as dynamic, so Overlap and GapWidth are bound at run time.
                    dynamic group = chart.chart.ChartGroups(1);
                    group.Overlap = 100;
                    group.GapWidth = 50;
                    Helpers.Helpers.ReleaseComObject(group);
                }
                
                // Runs for every loaded structure chart, whether it was migrated or not.
                chart.ReleaseObjects();
            }
        }

        /// <summary>
        /// True only for Column shape without the Multiple option and not vertical; for example, a
        /// vertical column chart is left as it is.
        /// </summary>
        private static bool ShouldMigrateTheChart(TimeAndStructureChart chart)
        {
            return chart.ChartShape == ChartShape.Column && 
                   chart.ChartOptions != ChartOptions.Multiple &&
                   !chart.IsVerticalChart();
        }

        /// <summary>
        /// Plus-minus charts get min/max limits, then deviations and labels. Plus-minus dot charts
        /// get the same two steps, followed by format and min/max.
        /// </summary>
        private void UpdatePlusMinusDotCharts(Dictionary<int, Chart> charts)
        {
            var plusMinusCharts = MigrationHelpers.GetExcelChartsForCondition(charts, ChartHelpers.IsPlusMinusChart);

            foreach (var chartKVP in plusMinusCharts)
            {
                var chart = (PlusMinusChart) ChartHelpers.LoadChart(chartKVP.Key, chartKVP.Value, false);
                chart.Version = "1.4.0";

                chart.AddMinAndMaxLimit();
                chart.SetDeviationsAndLabels();
                chart.ReleaseObjects();
            }
            var plusMinusDotCharts = MigrationHelpers.GetExcelChartsForCondition(charts, ChartHelpers.IsPlusMinusDotChart);

            foreach (var chartKVP in plusMinusDotCharts)
            {
                var chart = (PlusMinusDotChart) ChartHelpers.LoadChart(chartKVP.Key, chartKVP.Value, false);
                chart.Version = "1.4.0";

                chart.AddMinAndMaxLimit();
                chart.SetDeviationsAndLabels();
                chart.SetFormat();
                chart.SetMinAndMax();
                chart.ReleaseObjects();
            }
        }
    }
}
