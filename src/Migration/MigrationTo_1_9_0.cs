/*
 * Migrates the charts on the active worksheet to 1.9.0. Difference highlight properties are
 * migrated first through MigrationTo_2_0_0, and the loaded chart set is then filtered four times
 * by chart kind. Contribution charts get their highlight label, axis offset, min/max, break and
 * connecting lines redone. The structure, variance ACT and variance area sets go through the
 * categories-column update, which acts only on TimeAndStructureChart and VarianceACTChart
 * instances. Finally, every loaded chart, changed or not, saves its custom properties and releases
 * its objects.
 */
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.Logging;
using System;
using System.Collections.Generic;
using MimeRo.Helpers;
using MimeRo.VisualizationLogic;
using MimeRo.VisualizationLogic.SeriesConstructors;
using ExcelInterop = Microsoft.Office.Interop.Excel;

namespace MimeRo.Migration
{
    /// <summary>
    /// In this migration, contribution charts get updated difference highlights, breaks and connecting lines,
    /// and structure and variance charts get a categories column.
    /// </summary>
    class MigrationTo_1_9_0 : Migration
    {
        private const string MigrationVersion = "1.9.0";

        public MigrationTo_1_9_0()
            : base(MigrationVersion)
        { }

        public override void Execute()
        {
            LogHelper.Write(MimeRo.Logging.DebugLogger.LogOutput.Events,
                string.Format("Migrating sheet: {0} to: {1}",
                    WorksheetHelpers.GetActiveWorksheetName(), MigrationVersion));

            try
            {
                // This runs before LoadCharts, so the charts are loaded only after these
                // properties have been migrated.
                MigrationTo_2_0_0.MigrateDifferenceHighlightProperties();

                Dictionary<int, Chart> visualizationObjects = ChartHelpers.LoadCharts(false, false);

                Dictionary<int, Chart> contributionCharts = MigrationHelpers.GetZebraChartsForCondition(visualizationObjects,
                    ChartHelpers.IsContributionChart);
                this.UpdateContributionCharts(contributionCharts);

                // vertical categories with column charts - no label collisions resolution
                Dictionary<int, Chart> structureCharts = MigrationHelpers.GetZebraChartsForCondition(visualizationObjects,
                    ChartHelpers.IsStructureChart);
                this.UpdateCategoriesColumnCharts(structureCharts);

                Dictionary<int, Chart> varianceACTCharts = MigrationHelpers.GetZebraChartsForCondition(visualizationObjects,
                    ChartHelpers.IsVarianceACTChart);
                this.UpdateCategoriesColumnCharts(varianceACTCharts);

                Dictionary<int, Chart> varianceAreaCharts = MigrationHelpers.GetZebraChartsForCondition(visualizationObjects,
                    ChartHelpers.IsVarianceAreaChart);
                this.UpdateCategoriesColumnCharts(varianceAreaCharts);

                // Saving and releasing cover the whole loaded set, not only the filtered subsets.
                foreach (Chart chart in visualizationObjects.Values)
                {
                    chart.SaveCustomProperties();
                    chart.ReleaseObjects();
                }
            }
            catch (Exception e)
            {
                // An exception stops the remaining steps and is only logged.
                LogHelper.Write(DebugLogger.LogOutput.Exceptions,
                    Helpers.Helpers.FormatExceptionMessage(e));
            }
        }

        private void UpdateContributionCharts(Dictionary<int, Chart> contributionCharts)
        {
            foreach (Chart chart in contributionCharts.Values)
            {
                // The type test guards the cast, and entries that are not ContributionChart
                // instances are skipped.
                ContributionChart contributionChart = chart as ContributionChart;
                if (contributionChart != null)
                {
                    contributionChart.Version = MigrationVersion;
                    this.UpdateDifferenceHighlightAndBreak(contributionChart);
                    this.UpdateContributionConnectingLines(contributionChart);
                }
            }
        }

        private void UpdateDifferenceHighlightAndBreak(ContributionChart contributionChart)
        {
            // Only charts that already show a difference highlight get the label turned on. The
            // rest go straight to the offset and break updates.
            if (contributionChart.hasDifferenceHighlight)
            {
                // newly the label above difference highlight will be on
                contributionChart.SetDifferenceHighlightLabel(1);
            }

            // apply offsets, min/max, and break correctly transfer to / from report
            string prefix = contributionChart.GetPrefix(contributionChart.IsInReport);
            // The prefix depends on whether the chart sits in a report, and the same prefix is
            // passed to the axis offset, min/max, break and visible max calls.
            ContributionConstructor constructor = contributionChart.constructor;
            constructor.SetAxisOffset(prefix, false);
            constructor.SetMinAndMax(prefix, false);
            contributionChart.SetBreak(prefix);
            contributionChart.SetVisibleMax(prefix);

            // The axis/categories and label offset calculations run after the offsets and limits
            // above have been set.
            contributionChart.SetAxisAndCategoriesCalculation();
            contributionChart.SetLabelOffsetCalculation();
        }


        private void UpdateContributionConnectingLines(ContributionChart contributionChart)
        {
            // this situation is fine and wont result into a wrong state
            if (contributionChart == null || contributionChart.IsVerticalChart())
            { return; }

            ExcelInterop.SeriesCollection seriesCollection = null;
            ExcelInterop.Series lines = null;
            ExcelInterop.ErrorBars errorBars = null;
            try
            {
                seriesCollection = contributionChart.chart.SeriesCollection();
                lines = ChartHelpers.GetSeries(seriesCollection, "Lines");
                // Without a series named Lines there is nothing to restyle. The return still runs
                // the finally block, which releases the series collection.
                if (lines == null)
                { return; }

                // The series' own line is hidden, and a plus-only X-direction error bar of fixed
                // length 1.67 is drawn in its place, styled at 0.75 pt with no end cap.
                lines.Format.Line.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;

                // the only way in c#/office interops how to set "None" connecting lines
                lines.ErrorBar(ExcelInterop.XlErrorBarDirection.xlX,
                    ExcelInterop.XlErrorBarInclude.xlErrorBarIncludePlusValues,
                    ExcelInterop.XlErrorBarType.xlErrorBarTypeFixedValue,
                    1.67);
                errorBars = lines.ErrorBars;
                errorBars.Format.Line.Weight = 0.75f;
                errorBars.Format.Line.ForeColor.RGB = 11119017;
                errorBars.EndStyle = Microsoft.Office.Interop.Excel.XlEndStyleCap.xlNoCap;
            }
            finally
            {
                // Objects are released in reverse order of acquisition. Some may still be null,
                // such as errorBars when no Lines series was found.
                Helpers.Helpers.ReleaseComObject(errorBars);
                Helpers.Helpers.ReleaseComObject(lines);
                Helpers.Helpers.ReleaseComObject(seriesCollection);
            }
        }

        private void UpdateCategoriesColumnCharts(Dictionary<int, Chart> charts)
        {
            // Charts of other types pass through unchanged, so the variance area set changes only
            // when its members are one of these two types.
            foreach (Chart chart in charts.Values)
            {
                // TimeAndStructureChart and VarianceACT both supported categories column - transfer to / from report

                if (chart is TimeAndStructureChart || chart is VarianceACTChart)
                {
                    chart.Version = MigrationVersion;
                    UpdateCategoriesColumn(chart);

                    // TimeAndStructureChart multiple has also base labels series
                    // add name of the base value on top of it (using "Compared Period" labels)
                    if (chart is TimeAndStructureChart && chart.ChartOptions == ChartOptions.Multiple)
                    {
                        this.AddBaseLabelSeries(chart);
                    }
                }
            }
        }

        private static void UpdateCategoriesColumn(Chart chart)
        {
            // Values come from the chart's values column in its named range, and Length counts
            // every element of the returned array.
            Array columnValues = WorksheetHelpers.GetValuesFromNamedRange(chart.name,
                       chart.GetValuesColumn())
                    as Array;
            // The column is created only when the range returned an array and the chart has no
            // categories yet. For example, a values range of 4 cells gives the strings "1" to "4",
            // added under the name chart.name + "CategoriesColumn".
            if (columnValues != null && !chart.HasCategories)
            {
                int len = columnValues.Length;
                List<string> columnList = new List<string>();
                for (int i = 1; i <= len; i++)
                {
                    columnList.Add(string.Empty + i);
                }

                WorksheetHelpers.AddArrayNameOnActiveWorksheet(chart.name + "CategoriesColumn", columnList);
            }
        }

        private void AddBaseLabelSeries(Chart chart)
        {
            // The only caller passes TimeAndStructureChart instances. The option check is repeated
            // here, so a chart that is not Multiple returns unchanged.
            TimeAndStructureChart tsChart = (TimeAndStructureChart)chart;

            if (tsChart == null || (tsChart.ChartOptions != ChartOptions.Multiple))
            { return; }

            // The base series' label density moves to the comparison series, and the base density
            // becomes None. Saving right away stores this swap before the constructor adds the
            // labels.
            tsChart.LabelDensityComparisonSeries = tsChart.LabelDensityBaseSeries;
            tsChart.LabelDensityBaseSeries = LabelDensity.None; // on newly, we want to NEVER show the labels on base serie
            tsChart.SaveCustomProperties();

            // The comparison scenario is passed for both of the later scenario arguments, and the
            // density passed is the None that was just set.
            tsChart.constructor.AddLabelsMultipleBase(
                                    tsChart.data.BaseColumn.scenario.ToString(),
                                    tsChart.data.ComparisonColumn1.scenario.ToString(),
                                    tsChart.data.ComparisonColumn1.scenario.ToString(),
                                    tsChart.LabelDensityBaseSeries, tsChart.Style);

            Dictionary<string, ExcelInterop.Series> series = tsChart.GetSeries();
            // Labels are shown vertically only for vertical charts whose shape is neither Dot nor
            // Line. The formatting targets the series named Labels followed by the base scenario.
            bool labelsAbove = tsChart.IsVerticalChart() && tsChart.ChartShape != ChartShape.Dot && tsChart.ChartShape != ChartShape.Line;

            ChartHelpers.FormatDataLabels(
                 series, dataLabelsSerieName: "Labels" + tsChart.data.BaseColumn.scenario, absoluteFormat: tsChart.AbsoluteFormat, educateBefore: false, asThousands: false, showVertically: labelsAbove);
        }
    }
}
