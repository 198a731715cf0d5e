/*
 * Builds and maintains an Excel deviation chart that draws the difference between comparison data
 * and a base as separate positive and negative bars. Most series work is delegated to the
 * PlusMinusConstructor held in `constructor`. That object creates the deviation series for a first
 * segment and an optional second segment, plus the labels, categories and the scatter axis. This
 * class then sets up the axes, formats the labels and applies colors. `constructor` must exist
 * before SetMinAndMax, SetDeviationsAndLabels, SetChartFormat or ReleaseObjects run; Plot and the
 * properties-based constructor create it. Sorting by "Deviation" reads named worksheet ranges and
 * computes the differences row by row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Office.Interop.Excel;
using MimeRo.DataParsing;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.Helpers;
using MimeRo.Standards;
using MimeRo.Localizations;
using MimeRo.VisualizationLogic.SeriesConstructors;
using MimeRo.Helpers.Sorters;
using Axis = Microsoft.Office.Interop.Excel.Axis;
using Style = MimeRo.Standards.Style;
using Scenario = MimeRo.Standards.Scenario;

namespace MimeRo.VisualizationLogic
{
    class PlusMinusChart : VarianceChart
    {
        /// <summary>
        /// Shared with the rest of the chart logic; Plot replaces it with a fresh instance each
        /// time it runs.
        /// </summary>
        public PlusMinusConstructor constructor;

        /// <summary>
        /// Used for a new chart; all setup is left to the base, and `constructor` stays unset until
        /// Plot runs.
        /// </summary>
        public PlusMinusChart(ChartTask chartTask, ChartShape chartShape, ChartOrientation chartOrientation,
            ChartOptions chartOptions, bool absolute, VisualizationData data, Style style, Range fullSelection) :
            base(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection)
        {
        }

        /// <summary>
        /// Rebuilds a chart from stored properties; saveProperties is held false while events are
        /// hooked and the constructor is created, then set back to true.
        /// </summary>
        public PlusMinusChart(Dictionary<string, string> properties, Dictionary<string, string> dataProperties, Microsoft.Office.Interop.Excel.Chart chart, int id, bool hookEvents) :
            base(properties, dataProperties, chart, id)
        {
            saveProperties = false;

            if (hookEvents)
            {
                HookEvents();
            }

            // Relies on name, chart and ChartOrientation, which the base constructor has already
            // populated from the properties.
            constructor = new PlusMinusConstructor(name, chart, ChartOrientation);
            saveProperties = true;
        }

        public override bool ParseData()
        {
            // The parsing itself lives in SetPlusMinusData; its boolean result is passed straight
            // back.
            return SetPlusMinusData();
        }

        public override void Plot()
        {
            // Order matters: the chart is initialized first, then a new constructor is built,
            // because SetMinAndMax and every Add call below go through it.
            InitializeChart();
            constructor = new PlusMinusConstructor(name, chart, ChartOrientation);
            SetMinAndMax();
            // A Column shape gives clustered columns; any other shape gives clustered bars.
            XlChartType chartType = ChartShape == ChartShape.Column ? XlChartType.xlColumnClustered : XlChartType.xlBarClustered;
            // The first segment is always added and is labelled with the scenario of
            // ComparisonColumn1.
            constructor.AddDeviations(absolute, Segment.First, data.ComparisonColumn1.scenario.ToString(), chartType, false);
            if (data.HasSecondSegment)
            {
                constructor.AddDeviations(absolute, Segment.Second, data.ComparisonColumn2.scenario.ToString(), chartType, false);
            }
            constructor.AddLabels(absolute, LabelDensityBaseSeries, ChartTask, Style);
            // Only horizontal charts get the scatter series named "Axis", which ApplyStyleToAxis
            // later colors for semantic axes.
            if (IsHorizontalChart())
            {
                constructor.AddScatterAxis(GetValuesColumn());
            }
            FinalizeChart();
            // The secondary value axis is removed after FinalizeChart, so vertical charts end up
            // showing only the primary value axis.
            if (ChartOrientation == ChartOrientation.Vertical)
            {
                ((Axis)chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlSecondary)).Delete();
            }
        }

        internal override void ReleaseObjects()
        {
            base.ReleaseObjects();
            // Releases the base's COM references first, then those held by the constructor.
            constructor.ReleaseObjects();
        }

        public void SetMinAndMax()
        {
            // The absolute flag tells the constructor whether to size the value range for absolute
            // or relative deviations.
            constructor.SetMinAndMax(absolute);
        }

        public override void SetAxisAndCategories()
        {
            // The five flags take their meaning from AxisHelpers.SetPrimaryValueAxis.
            AxisHelpers.SetPrimaryValueAxis(
               (Axis)chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary),
               true,
               false,
               true,
               true,
               false
            );

            // Tick marks are removed and labels are pinned to the low end, so category labels stay
            // at the chart edge whatever the sign of the bars.
            Axis catAx = (Axis)chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
            catAx.MajorTickMark = XlTickMark.xlTickMarkNone;
            catAx.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionLow;
            catAx.TickLabels.Offset = 0;

            // Vertical charts keep a thin axis line and reverse the category order; other charts
            // hide the line entirely.
            if (IsVerticalChart())
            {
                catAx.Format.Line.Weight = 1;
                catAx.ReversePlotOrder = true;
            }
            else
            {
                catAx.Format.Line.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
            }

            if (data.HasCategories)
            {
                constructor.AddCategories(data.HasCategoriesClass1, ChartOrientation);
                // The category range is referenced by a name derived from chartPrefix, so
                // AddCategories has to run before this assignment.
                catAx.CategoryNames = chartPrefix + "Categories";
                IfNeededSetDateAxis(catAx);
            }
            else
            {
                catAx.CategoryNames = string.Empty; // prevents labels in case of PowerPivot
                // Without categories the tick labels are also switched off, so the axis shows no
                // text at all.
                catAx.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNone;
            }

            // An Overlap of 100 stacks the positive and negative series in the same slot, so each
            // category shows a single bar of either sign.
            ChartGroup cg = (ChartGroup) chart.ChartGroups(1);
            cg.GapWidth = 50;
            cg.Overlap = 100;
        }

        public override void ShowFirstPointLegend()
        {
            // not used
        }

        public override void HideFirstPointLegend()
        {
            // not used
        }

        public override void ShowLastPointLegend()
        {
            // not used
        }

        public override void HideLastPointLegend()
        {
            // not used
        }

        public override void AddHighlight(string category)
        {
            // not used
        }

        public override void DeleteHighlight()
        {
            // not used
        }

        public override IDictionary<string, string> GetLocalizedColumns()
        {
            // Only one sortable column is offered, keyed "Deviation" and shown under the localized
            // report text.
            return new Dictionary<string, string>()
            {
                { "Deviation", ReportSettings.Deviation },
            };
        }

        /// <summary>
        /// Any column other than "Deviation" sorts as 0. The three branches turn the source ranges
        /// into one deviation per row before handing them to the sorter.
        /// </summary>
        public override double GetSortValue(string column, Sorter sorter)
        {
            if (column != "Deviation")
            {
                return 0;
            }

            dynamic values;
            // With no base and no second comparison column, ComparisonColumn1 already holds the
            // deviations and is used as it is.
            if (FromOneColumn())
            {
                values = WorksheetHelpers.GetValuesFromNamedRange(ComparisonColumn1, true);
            }
            else
            {
                // With a base and one comparison column, each row becomes comparison minus base,
                // overwriting baseData in place; for example base [10, 5] and comparison [12, "x"]
                // give [2, 0].
                if (FromTwoColumns())
                {
                    object[,] baseData = (object[,]) WorksheetHelpers.GetValuesFromNamedRange(BaseColumn, true);
                    object[,] comparisonData = (object[,]) WorksheetHelpers.GetValuesFromNamedRange(ComparisonColumn1, true);
                    // Arrays read from Excel ranges are 1-based, hence rows 1..count and column 1.
                    for (int i = 1, count = baseData.GetLength(0); i <= count; ++i)
                    {
                        object comparisonValue = comparisonData[i, 1];
                        object baseValue = baseData[i, 1];
                        // Blank, text or error cells are not doubles, so such a row counts as a
                        // deviation of 0.
                        if (comparisonValue is double && baseValue is double)
                        {
                            baseData[i, 1] = (double) comparisonValue - (double) baseValue;
                        }
                        else
                        {
                            baseData[i, 1] = 0;
                        }
                    }
                    values = baseData;
                }
                else
                {
                    // Two comparison columns split the rows at GetSegmentEnd: with 5 rows and rows
                    // 4 and 5 empty in ComparisonColumn1, rows 1–3 subtract the base from column 1
                    // and rows 4–5 subtract it from column 2.
                    object[,] baseData = (object[,]) WorksheetHelpers.GetValuesFromNamedRange(BaseColumn, true);
                    object[,] comparisonData = (object[,]) WorksheetHelpers.GetValuesFromNamedRange(ComparisonColumn1, true);
                    object[,] comparisonData2 = (object[,]) WorksheetHelpers.GetValuesFromNamedRange(ComparisonColumn2, true);
                    int count = baseData.GetLength(0);
                    int segmentEnd = GetSegmentEnd(comparisonData, count);
                    for (int i = 1; i <= count; ++i)
                    {
                        if (i <= segmentEnd)
                        {
                            object comparisonValue = comparisonData[i, 1];
                            object baseValue = baseData[i, 1];
                            if (comparisonValue is double && baseValue is double)
                            {
                                baseData[i, 1] = (double) comparisonValue - (double) baseValue;
                            }
                            else
                            {
                                baseData[i, 1] = 0;
                            }
                        }
                        else
                        {
                            object comparisonValue = comparisonData2[i, 1];
                            object baseValue = baseData[i, 1];
                            if (comparisonValue is double && baseValue is double)
                            {
                                baseData[i, 1] = (double) comparisonValue - (double) baseValue;
                            }
                            else
                            {
                                baseData[i, 1] = 0;
                            }
                        }
                    }
                    values = baseData;
                }
            }

            // values is dynamic, so GetLength(0) yields the row count of whichever array was
            // chosen.
            return sorter.GetValue(values, 1, values.GetLength(0));
        }

        public override bool ShouldUseLabelOffset()
        {
            // Label offsetting is used whenever the base series shows labels at any density.
            return LabelDensityBaseSeries != LabelDensity.None;
        }

        /// <summary>
        /// True only when there is neither a base column nor a second comparison column.
        /// </summary>
        private bool FromOneColumn()
        {
            return data.BaseColumn == null && data.ComparisonColumn2 == null;
        }

        private bool FromTwoColumns()
        {
            // Requires a base and a first segment with no second comparison column; every other
            // case falls to the two-segment branch of GetSortValue.
            return data.HasBase && data.HasFirstSegment && data.ComparisonColumn2 == null;
        }

        /// <summary>
        /// Walks up from the last row past trailing null cells and returns the last filled row, or
        /// 0 if the whole column is null; nulls above that row are not skipped.
        /// </summary>
        private int GetSegmentEnd(object[,] values, int count)
        {
            while (count > 0 && values[count, 1] == null)
            {
                count--;
            }
            return count;
        }

        protected override void ApplyChartStyle()
        {
            // With PositiveIsGood, increases use Style.positive; in any other case the two colors
            // swap, so an increase is drawn in the negative color.
            Color positiveColor = kpiMeaning == KpiMeaning.PositiveIsGood ? Style.positive : Style.negative;
            Color negativeColor = kpiMeaning == KpiMeaning.PositiveIsGood ? Style.negative : Style.positive;

            // The series names combine sign and scenario; each one gets its sign color together
            // with the matching scenario style entry.
            Dictionary <string, Series> series = GetSeries();
            StyleApplicator.ApplyColorToSeries(series, "PositivePreviousYear", positiveColor, Style.previousYear);
            StyleApplicator.ApplyColorToSeries(series, "NegativePreviousYear", negativeColor, Style.previousYear);
            StyleApplicator.ApplyColorToSeries(series, "PositiveActual", positiveColor, Style.actual);
            StyleApplicator.ApplyColorToSeries(series, "NegativeActual", negativeColor, Style.actual);
            StyleApplicator.ApplyColorToSeries(series, "PositiveForecast", positiveColor, Style.forecast);
            StyleApplicator.ApplyColorToSeries(series, "NegativeForecast", negativeColor, Style.forecast);
            StyleApplicator.ApplyColorToSeries(series, "PositiveTarget", positiveColor, Style.target);
            StyleApplicator.ApplyColorToSeries(series, "NegativeTarget", negativeColor, Style.target);
            StyleApplicator.ApplyStyleToDelimiter(series, "Delimiter", Style);
            ChartHelpers.ApplyFontToDataLabels(series, "Labels", Style, UseItalicLabelsForVariances(), Style.labelsFontSettings.IsBold);
            ChartHelpers.SetDataLabelsColor(series, "Labels", Color.White, Scenario.Pattern.SolidColor, Style.labelsFontSettings.Color);

            ChangeTitleFont();

            // Highlight colors come from the chart name and Style.highlight, and the highlight
            // labels are styled to match.
            if (hasHighlight)
            {
                Color highlight = ChartHelpers.GetHighlightColor(name, Style.highlight);
                StyleApplicator.ApplyColorToSeries(series, "Highlights", highlight);
                ChartHelpers.ApplyFontToDataLabels(series, "Highlights", Style);
                ChartHelpers.SetDataLabelsColor(series, "Highlights", highlight, Scenario.Pattern.SolidColor, Style.labelsFontSettings.Color);
            }

            // Axis styling comes last, so it runs after the series colors and title font have been
            // applied.
            ApplyStyleToAxis();
        }

        public override void ApplyStyleToAxis()
        {
            // The series collection is fetched before the branch and released in the finally block
            // below, together with the axis.
            var sc = chart.SeriesCollection(System.Type.Missing);
            // Semantic coloring follows the base scenario: vertical charts color the axis through
            // the chart, while other charts color the line of the "Axis" scatter series.
            if (UseSemanticAxis())
            {
                if (IsVerticalChart())
                {
                    StyleApplicator.ApplyColorToSemanticAxis(data.BaseColumn.scenario, chart, Style);
                }
                else
                {
                    Series axisSeries = null;
                    try
                    {
                        axisSeries = ChartHelpers.GetSeries(sc, "Axis");
                        StyleApplicator.ApplyLineColorToSemanticAxis(axisSeries, data.BaseColumn.scenario, Style);
                    }
                    finally
                    {
                        Helpers.Helpers.ReleaseComObject(axisSeries);
                    }
                }
            }
            Axis a = null;
            try
            {
                a = (Microsoft.Office.Interop.Excel.Axis)chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
                // The plain axis color is applied only without a semantic axis, so it cannot
                // overwrite the semantic coloring; the axis font is applied in both cases.
                if (!UseSemanticAxis())
                {
                    StyleApplicator.ApplyColorToAxis(a, Style.axisColor, Style.axisWeight, Microsoft.Office.Core.MsoLineStyle.msoLineSingle, Microsoft.Office.Core.MsoLineDashStyle.msoLineSolid);
                }
                StyleApplicator.ApplyFontToAxis(a, Style);
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(a);
                Helpers.Helpers.ReleaseComObject(sc);
            }
        }

        protected override void SetChartFormat()
        {
            Dictionary<string, Series> allSeries = GetSeries();
            Series highlight = null;
            Series labels = null;
            DataLabels highlightLabels = null;
            string format = GetFormat();
            // Labels are recomputed for the current absolute or relative mode and density before
            // they are formatted.
            constructor.SetLabels(absolute, LabelDensityBaseSeries);
            try
            {
                // Highlight labels are formatted only when a "Labels" series exists and the chart
                // has a highlight; ShowValue is then forced on.
                if (allSeries.TryGetValue("Labels", out labels))
                {
                    ChartHelpers.FormatDataLabels(labels, format, Style.labelsFontSettings.IsBold, true, false, false, UseItalicLabelsForVariances(), 0f, 0f, IsVerticalChart());
                    if (hasHighlight)
                    {
                        ChartHelpers.FormatDataLabels(allSeries, "Highlights", format, Style.labelsFontSettings.IsBold, true, false, false,
                            UseItalicLabelsForVariances(), 0f, 0f, IsVerticalChart());
                        if (allSeries.TryGetValue("Highlights", out highlight))
                        {
                            highlightLabels = highlight.DataLabels(System.Type.Missing);
                            highlightLabels.ShowValue = true;
                        }
                    }
                }
            }
            finally
            {
                // The COM references are released in the finally block so they are freed even if
                // formatting throws.
                Helpers.Helpers.ReleaseComObject(highlightLabels);
                Helpers.Helpers.ReleaseComObject(labels);
                Helpers.Helpers.ReleaseComObject(highlight);
            }
        }

        protected override void ChangeLabelDensity()
        {
            // A change of density reapplies the full format, which reaches SetChartFormat and so
            // recomputes the labels.
            SetFormat();
        }

        public override void ToggleRelativeAbsolute()
        {
            Absolute = !Absolute;
            string format = GetFormat();
            // The negation of the field after the toggle; it is passed in the argument where
            // SetChartFormat passes UseItalicLabelsForVariances().
            bool wasAbsolute = !absolute;
            // Deviation series and labels are rebuilt for the new mode before the value range is
            // reset and the labels are reformatted.
            SetDeviationsAndLabels();
            SetMinAndMax();
            SeriesCollection sc = null;
            try
            {
                sc = chart.SeriesCollection(System.Type.Missing);
                ChartHelpers.FormatDataLabels(ChartHelpers.GetSeries(sc, "Labels"), format, false, true, false, false, wasAbsolute, 0f, 0f, IsVerticalChart());
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(sc);
            }

            SetLabelOffsetCalculation();

            // Each existing difference highlight recomputes its values and label for the new mode,
            // using its index.
            foreach (DifferenceHighlight.DifferenceHighlight dh in differenceHighlights)
            {
                SetDifferenceHighlightValues(dh.index);
                SetDifferenceHighlightLabel(dh.index);
            }
        }

        /// <summary>
        /// Sets the Positive and Negative series of each segment, bounded by that comparison
        /// column's scenario start and end. The second segment is set only when it exists, and
        /// labels are refreshed last.
        /// </summary>
        public void SetDeviationsAndLabels()
        {
            constructor.SetDeviation(absolute, Segment.First, data.ComparisonColumn1.scenario.ToString(),
                data.ComparisonColumn1.scenarioStart, data.ComparisonColumn1.scenarioEnd, "Positive");
            constructor.SetDeviation(absolute, Segment.First, data.ComparisonColumn1.scenario.ToString(),
                data.ComparisonColumn1.scenarioStart, data.ComparisonColumn1.scenarioEnd, "Negative");

            if (data.HasSecondSegment)
            {
                constructor.SetDeviation(absolute, Segment.Second, data.ComparisonColumn2.scenario.ToString(),
                    data.ComparisonColumn2.scenarioStart, data.ComparisonColumn2.scenarioEnd, "Positive");
                constructor.SetDeviation(absolute, Segment.Second, data.ComparisonColumn2.scenario.ToString(),
                    data.ComparisonColumn2.scenarioStart, data.ComparisonColumn2.scenarioEnd, "Negative");
            }
            constructor.SetLabels(absolute, LabelDensityBaseSeries);
        }

        public override double GetMaxLabelOffsetFactor()
        {
            // Vertical charts use a factor of 1 for both the minimum and maximum label offsets;
            // other charts use 0.
            if (IsVerticalChart())
            {
                return 1;
            }
            return 0;
        }

        public override double GetMinLabelOffsetFactor()
        {
            if (IsVerticalChart())
            {
                return 1;
            }
            return 0;
        }

        public override void SetDifferenceHighlightValues(int number)
        {
            constructor.SetDifferenceHighlight(Absolute, number);
        }

        public override double GetDifferenceConnectorColumnWidth()
        {
            return 0.667;
        }

        public override string GetValuesColumn()
        {
            // The named range for ComparisonColumn1 backs the scatter axis in both Plot and the
            // AddScatterAxis override.
            return chartPrefix + "ComparisonColumn1";
        }

        public override void AddScatterAxis()
        {
            constructor.AddScatterAxis(GetValuesColumn());
        }

        public override void SetDifferenceHighlightLabel(int number)
        {
            // Only highlight number 2 is offset, and only while shouldOffsetDifferenceHighlight is
            // set; both formats are passed in so the constructor can choose.
            bool offsetLabel = shouldOffsetDifferenceHighlight && number == 2;
            constructor.SetDifferenceHighlightLabel(AbsoluteFormat, RelativeFormat, number, offsetLabel);
        }

        public override bool SupportsDifferenceHighlightOnScenarios()
        {
            // Difference highlights cannot be attached to scenario series on this chart type.
            return false;
        }
    }
}
