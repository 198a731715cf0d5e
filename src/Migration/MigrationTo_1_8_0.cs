/*
 * Loads the worksheet's charts once and passes the same dictionary through two steps. First,
 * variance area charts get their area X values recomputed. Then horizontal charts that lack an
 * "Axis" series get a scatter axis, a hidden primary category axis line and axis styling. Each
 * chart updated in either step has its Version stamped as 1.8.0. The call that releases the charts
 * comes after both steps.
 */
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRo.Helpers;
using MimeRo.VisualizationLogic;
using ExcelInterop = Microsoft.Office.Interop.Excel;

namespace MimeRo.Migration
{
    /// <summary>
    /// Version 1.8.0 adds the ability to have horizontal scales across all of our visualizations.
    /// To enable existing visualizations to be able to take advantage of this we need to migrate them to have this feature.
    /// This migration ads Axis series to them and completes the formatting.
    /// Additionally, it updates the area X values of the VarianceAreaChart.
    /// </summary>
    class MigrationTo_1_8_0 : Migration
    {
        private const string MigrationVersion = "1.8.0";

        public MigrationTo_1_8_0()
            : base(MigrationVersion)
        { }

        public override void Execute()
        {
            try
            {
                Dictionary<int, Chart> visualizationObjects = ChartHelpers.LoadCharts(false, false);
                UpdateVarianceAreaCharts(visualizationObjects);
                AddAxisToHorizontalCharts(visualizationObjects);
                ChartHelpers.ReleaseCharts(visualizationObjects.Values);
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so the caller of Execute sees no error.
                LogHelper.Write(DebugLogger.LogOutput.Exceptions,
                    Helpers.Helpers.FormatExceptionMessage(e));
            }
        }

        private void UpdateVarianceAreaCharts(Dictionary<int, Chart> charts)
        {
            var zebraVarianceAreaCharts = MigrationHelpers.GetExcelChartsForCondition(charts, ChartHelpers.IsVarianceAreaChart);
            // The loaded dictionary is set on the add-in instance before the loop, so it is
            // already in place when LoadChart runs for each variance chart.
            AddinModule.CurrentInstance.visualizations = charts;
            foreach (var variance in zebraVarianceAreaCharts)
            {
                // Each matching Excel chart is loaded again by its key, and any result that is not
                // a VarianceAreaChart is skipped.
                VarianceAreaChart varianceAreaChart = ChartHelpers.LoadChart(variance.Key, variance.Value, false, null) as VarianceAreaChart;
                if (varianceAreaChart != null)
                {
                    varianceAreaChart.Version = MigrationVersion;
                    // Area X values are recomputed for the first segment, using the chart's number
                    // of highlight categories.
                    varianceAreaChart.constructor.SetAreaXValues(Segment.First, varianceAreaChart.GetNumberOfHighlightCategories());
                }
            }
        }

        private void AddAxisToHorizontalCharts(Dictionary<int, Chart> charts)
        {
            IEnumerable<Chart> chartsToUpdate = GetChartsToUpdate(charts);
            foreach (Chart chart in chartsToUpdate)
            {
                // The version is stamped before the try, so a chart whose update throws still
                // carries 1.8.0.
                chart.Version = MigrationVersion;
                try
                {
                    chart.AddScatterAxis();
                    ExcelInterop.Chart excelChart = chart.chart;
                    ExcelInterop.Axis zeroAxis = null;
                    ExcelInterop.ChartFormat fmt = null;
                    ExcelInterop.LineFormat lineFormat = null;

                    // The inner finally releases the line format, the chart format and the axis in
                    // reverse order of acquisition, even if hiding the line fails.
                    try
                    {
                        zeroAxis = (ExcelInterop.Axis)excelChart.Axes(ExcelInterop.XlAxisType.xlCategory,
                                ExcelInterop.XlAxisGroup.xlPrimary);
                        fmt = zeroAxis.Format;
                        lineFormat = fmt.Line;
                        lineFormat.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                    }
                    finally
                    {
                        Helpers.Helpers.ReleaseComObject(lineFormat);
                        Helpers.Helpers.ReleaseComObject(fmt);
                        Helpers.Helpers.ReleaseComObject(zeroAxis);
                    }

                    chart.ApplyStyleToAxis();
                }
                catch (Exception e)
                {
                    // Catching per chart means the remaining charts are still processed after one
                    // of them fails.
                    LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(e));
                }
            }
        }

        private IEnumerable<Chart> GetChartsToUpdate(Dictionary<int, Chart> charts)
        {
            // Where is evaluated lazily, so each chart is checked for an Axis series just before
            // its own update in the loop.
            return charts.Values.Where(c => c.IsHorizontalChart() && DoesntHaveAxisYet(c));
        }

        private bool DoesntHaveAxisYet(Chart chart)
        {
            // These two chart types, and part-to-whole charts whose data has HasCategoriesClass1
            // set, are treated as already having an axis and are never updated.
            if (chart is VarianceACTHorizontalChart || chart is ContributionChart)
                return false;

            if (chart is PartToWholeChart && chart.data.HasCategoriesClass1)
                return false;

            ExcelInterop.SeriesCollection seriesCollection = null;
            ExcelInterop.Series series = null;

            try
            {
                seriesCollection = chart.chart.SeriesCollection();
                series = ChartHelpers.GetSeries(seriesCollection, "Axis");
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(series);
                Helpers.Helpers.ReleaseComObject(seriesCollection);
            }

            // Only the reference is tested here, so releasing the COM object beforehand does not
            // change the result. Null means no series named Axis was found.
            return series == null;
        }
    }
}
