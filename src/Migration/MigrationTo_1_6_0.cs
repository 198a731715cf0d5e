/*
 * Upgrades plus-minus dot charts to 1.6.0 by redoing the formatting of their outlier label series.
 * Labels lose the legend key and separator, and the chart's PlusMinusConstructor reapplies outlier
 * formatting for the chart's current orientation.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.VisualizationLogic;
using MimeRo.VisualizationLogic.SeriesConstructors;
using Chart = MimeRo.VisualizationLogic.Chart;

namespace MimeRo.Migration
{
    internal class MigrationTo_1_6_0 : Migration
    {
        private const string MigrationVersion = "1.6.0";
        
        public MigrationTo_1_6_0() : base("1.6.0") { }

        public override void Execute()
        {
            try
            {
                var charts = ChartHelpers.LoadCharts(false, false);
                UpdatePlusMinusDotCharts(charts);
                ChartHelpers.ReleaseCharts(charts.Values);
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }
        }

        private void UpdatePlusMinusDotCharts(Dictionary<int, Chart> charts)
        {
            var plusMinusCharts = MigrationHelpers.GetExcelChartsForCondition(charts, ChartHelpers.IsPlusMinusDotChart);
            // Publishes the loaded charts on the add-in instance before each chart is loaded and
            // formatted.
            AddinModule.CurrentInstance.visualizations = charts;
            
        
            foreach (var chartKVP in plusMinusCharts)
            {
                // The as cast yields null for a chart loaded as another type, which is then
                // skipped instead of throwing.
                var chart = ChartHelpers.LoadChart(chartKVP.Key, chartKVP.Value, false) as PlusMinusDotChart;

                if (chart == null)
                    continue;

                PlusMinusConstructor constructor = chart.constructor;

                SeriesCollection allSeries = chart.chart.SeriesCollection();
                
                for (int i = 1; i <= allSeries.Count; i++)
                {
                    var series = allSeries.Item(i);
                    // Only outlier label series that already have data labels are changed; other
                    // series are just released.
                    if (chart.IsOutlierLabelSeries(series))
                    {
                        var format = chart.GetFormat();
                        if (series.HasDataLabels)
                        {
                            DataLabels dataLabels = series.DataLabels();
                            dataLabels.ShowLegendKey = false;
                            // With no legend key and an empty separator, each label shows only its
                            // own text.
                            dataLabels.Separator = string.Empty;
                            constructor.ApplyOutlierFormatting(series, format, chart.IsVerticalChart());
                            Helpers.Helpers.ReleaseComObject(dataLabels);
                        }
                    }
                
                    Helpers.Helpers.ReleaseComObject(series);
                }

                Helpers.Helpers.ReleaseComObject(allSeries);
                chart.ReleaseObjects();

            }
        }
    }
}
