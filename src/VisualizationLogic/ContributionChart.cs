/*
 * Builds and maintains an Excel contribution chart through COM interop, registering worksheet
 * names for the parsed data columns and leaving series creation to a ContributionConstructor.
 * ParseData names the ranges first, then Plot builds either the deviation layout (one or two
 * comparison columns) or the segmented layout, and later calls read those names back. Optional
 * positive and negative axis breaks are stored as worksheet names, with formulas derived from
 * them, and as saved custom properties. When a chart joins or leaves a report, formulas are
 * rewired between the chart prefix and the report prefix. Sorting and difference-highlight
 * placement also read the same named ranges, so Plot must run before them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MimeRo.Constants;
using MimeRo.Helpers;
using MimeRo.Helpers.Sorters;
using MimeRo.Localizations;
using MimeRo.Standards;
using Math = System.Math;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using MimeRo.DataParsing.ColumnTypes;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.VisualizationLogic.DifferenceHighlight;
using MimeRo.VisualizationLogic.SeriesConstructors;
using Axis = Microsoft.Office.Interop.Excel.Axis;
using Segment = MimeRo.VisualizationLogic.Segment;
using XlTickLabelPosition = Microsoft.Office.Interop.Excel.XlTickLabelPosition;
using MsoTriState = Microsoft.Office.Core.MsoTriState;
using MsoChartElementType = Microsoft.Office.Core.MsoChartElementType;
using GlowFormat = Microsoft.Office.Core.GlowFormat;
using ColorFormat = Microsoft.Office.Core.ColorFormat;

namespace MimeRo.VisualizationLogic
{
    internal class ContributionChart : VarianceChart
    {
        /// <summary>
        /// Builds and rewires every series formula. It is created in the saved-properties
        /// constructor and again in Plot, so it is null after the first constructor until Plot
        /// runs.
        /// </summary>
        public ContributionConstructor constructor;
        
        /// <summary>
        /// Backing fields for the break flags. DoesntHaveBreak and SetVisibleMax read these fields
        /// directly, so they never trigger the property setters' save.
        /// </summary>
        protected bool hasPositiveBreak;
        protected bool hasNegativeBreak;
        private bool useBreakInReport;

        /// <summary>
        /// Worksheet name that holds the user-entered positive break threshold. For a chart named
        /// "Chart1" it is "Chart1PositiveBreak".
        /// </summary>
        public string PositiveBreak
        {
            get { return name + "PositiveBreak"; }
        }

        public string NegativeBreak
        {
            get { return name + "NegativeBreak"; }
        }

        /// <summary>
        /// Worksheet name of the formula built in AddPositiveBreak from the break threshold and the
        /// chart's cumulative column. SetVisibleMax and GetPositiveBreakValue read it.
        /// </summary>
        public string MaxAllowedPositiveBreak
        {
            get { return name + "MaxAllowedPositiveBreak"; }
        }

        public string MaxAllowedNegativeBreak
        {
            get { return name + "MaxAllowedNegativeBreak"; }
        }

        /// <summary>
        /// The setter writes the chart's custom properties on every change unless saveProperties is
        /// off, which is the case while the saved-properties constructor loads the flags.
        /// </summary>
        public bool HasPositiveBreak
        {
            get { return hasPositiveBreak; }
            protected set
            {
                hasPositiveBreak = value;
                if (saveProperties)
                {
                    SaveCustomProperties();
                }
            }
        }

        public bool HasNegativeBreak
        {
            get { return hasNegativeBreak; }
            protected set
            {
                hasNegativeBreak = value;
                if (saveProperties)
                {
                    SaveCustomProperties();
                }
            }
        }

        /// <summary>
        /// When false, a chart inside a report keeps its break on the chart prefix only.
        /// GroupedChartWithChartOnlyBreak and GetMaxAllowedBreakPrefix depend on this.
        /// </summary>
        public bool UseBreakInReport
        {
            get { return useBreakInReport; }
            protected set
            {
                useBreakInReport = value;
                if (saveProperties)
                {
                    SaveCustomProperties();
                }
            }
        }

        /// <summary>
        /// Creates a new chart from a selection. The constructor field is not set here and is
        /// assigned in Plot.
        /// </summary>
        public ContributionChart(ChartTask chartTask, ChartShape chartShape, ChartOrientation chartOrientation,
            ChartOptions chartOptions, bool absolute, MimeRo.DataParsing.VisualizationData.ChartDataHandlers.VisualizationData data, Standards.Style style, Range fullSelection)
            : base(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection)
        {

        }

        /// <summary>
        /// Initializes a contribution chart from saved properties
        /// </summary>
        /// <param name="properties">Chart properties</param>
        /// <param name="dataProperties">Chart data properties</param>
        /// <param name="chart">Native Excel chart</param>
        /// <param name="id">Chart id</param>
        /// <param name="hookEvents">Should chart events be enabled</param>
        public ContributionChart(Dictionary<string, string> properties, Dictionary<string, string> dataProperties, Microsoft.Office.Interop.Excel.Chart chart, int id, bool hookEvents) : base(properties, dataProperties, chart, id)
        {
            // Turns saving off so the three break setters below do not write back a half-loaded
            // state.
            saveProperties = false;
            if (hookEvents)
            {
                HookEvents();
            }
            // The constructor is rebuilt from the restored name, chart and options so that break
            // and offset calls work without replotting.
            constructor = new ContributionConstructor(name, chart, chartOptions);

            //initialize break variables as it's possible the saved report was exported before they were introduced
            //and then they wouldn't be serialized
            string breakProperty;
            // A missing key defaults to false. Only the exact text "True" sets the flag, so "true"
            // or "1" also give false.
            if (properties.TryGetValue("HasPositiveBreak", out breakProperty))
            {
                HasPositiveBreak = breakProperty == "True";
            }
            else
            {
                HasPositiveBreak = false;
            }

            if (properties.TryGetValue("HasNegativeBreak", out breakProperty))
            {
                HasNegativeBreak = breakProperty == "True";
            }
            else
            {
                HasNegativeBreak = false;
            }

            if (properties.TryGetValue("UseBreakInReport", out breakProperty))
            {
                UseBreakInReport = breakProperty == "True";
            }
            else
            {
                UseBreakInReport = false;
            }
            // Saving is turned back on only after all three flags are restored.
            saveProperties = true;
        }

        /// <summary>
        /// Sets current visualizationData to visualizationData on id and parses the resulting columns
        /// </summary>
        public override bool ParseData()
        {
            // The data for this chart id must be selected first, because every Has... check and
            // column range below reads from it.
            data.SetData(id);
            if (data.HasCategoriesClass1)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesClass1, data.categoryClass1.columnRange);
            }

            // Deviation charts name comparison and base columns. Every other option names numbered
            // segments.
            if (chartOptions == ChartOptions.ContributionDeviation)
            {
                ParseVarianceData();
            }
            else
            {
                ParseSegmentedData();
            }

            if (data.HasCategories)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesColumn, data.categories.columnRange);
            }

            if (data.HasCategoriesClass2)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesClass2, data.categoryClass2.columnRange);
            }
            // Always reports success. Range naming problems are not reflected in the result.
            return true;
        }

        /// <summary>
        /// Parses variance chart data
        /// </summary>
        private void ParseVarianceData()
        {
            // Each optional column gets a name for its values, plus a name with a "Header" suffix
            // when a header range exists.
            if (data.HasFirstSegment)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn1, data.ComparisonColumn1.columnRange);
                if (data.ComparisonColumn1.headerRange != null)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn1 + "Header",
                        data.ComparisonColumn1.headerRange);
                }
            }
            if (data.HasSecondSegment)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn2, data.ComparisonColumn2.columnRange);
                if (data.ComparisonColumn2.headerRange != null)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn2 + "Header",
                        data.ComparisonColumn2.headerRange);
                }
            }
            if (data.HasBase)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(BaseColumn, data.BaseColumn.columnRange);
                if (data.BaseColumn.headerRange != null)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(BaseColumn + "Header", data.BaseColumn.headerRange);
                }
            }
            else
            {
                // Without a base column, the BaseColumn name is still defined, with the literal
                // "#NA" as its value, so that anything referring to the name finds it.
                WorksheetHelpers.AddNameToActiveWorksheet(BaseColumn, "#NA", false);
            }
        }

        /// <summary>
        /// Parses segmented chart data
        /// </summary>
        private void ParseSegmentedData()
        {
            // Segments are numbered from 1. Index 0 becomes name + "Segment1", which is also the
            // name GetValuesColumn returns for non-deviation charts.
            for (int i = 0; i < data.segments.Count; i++)
            {
                SeriesColumn segment = data.segments[i];
                WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Segment" + (i + 1), segment.columnRange);
                if (segment.headerRange != null)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Segment" + (i + 1) + "Header", segment.headerRange);
                }
            }
        }

        /// <summary>
        /// Plots the chart
        /// </summary>
        public override void Plot()
        {
            // Plotting replaces any earlier constructor, so series added by an earlier plot are no
            // longer tracked by this instance.
            InitializeChart();
            constructor = new ContributionConstructor(name, chart, chartOptions);
            if (chartOptions == ChartOptions.ContributionDeviation)
            {
                // For the first comparison column the series are added in this order: fixed
                // positive, fixed negative, deviations, then the single offset series.
                constructor.AddFixPositive(data.ComparisonColumn1.scenario.ToString(), Segment.First);
                constructor.AddFixNegative(data.ComparisonColumn1.scenario.ToString(), Segment.First);
                constructor.AddDeviations(data.ComparisonColumn1.scenario.ToString(), Segment.First);
                constructor.AddOffset();
                // A second comparison column repeats the fixed and deviation series without
                // another offset. The delimiter series exists only on horizontal charts, and
                // ApplyChartStyle checks the same two conditions.
                if (data.HasSecondSegment)
                {
                    constructor.AddFixPositive(data.ComparisonColumn2.scenario.ToString(), Segment.Second);
                    constructor.AddFixNegative(data.ComparisonColumn2.scenario.ToString(), Segment.Second);
                    constructor.AddDeviations(data.ComparisonColumn2.scenario.ToString(), Segment.Second);
                    // add delimiter
                    if (IsHorizontalChart())
                    {
                        constructor.AddDelimiter(data.ComparisonColumn2.scenario.ToString());
                    }
                }
                // The axis series is sized from plot area height on vertical orientation and from
                // width otherwise. The cast truncates, so 312.75 becomes 312.
                double size = ChartOrientation == ChartOrientation.Vertical ? chart.PlotArea.Height : chart.PlotArea.Width;
                constructor.AddAxis(ChartShape, (int) size, 12, UseSemanticAxis());
                constructor.AddLabels(data.ComparisonColumn1.scenario.ToString(), absolute, AbsoluteFormat, RelativeFormat, Style);
                // Connector lines are skipped for bar-shaped charts.
                if (chartShape != ChartShape.Bar)
                {
                    constructor.AddLines();
                }
            }
            else
            {
                // Each segment adds its own fixed and deviation series, numbered from 1. The
                // offset series is added only once, right after the first segment.
                for (int i = 0; i < data.segments.Count; i++)
                {
                    string segment = data.segments[i].scenario.ToString();
                    constructor.AddFixPositiveSegment(i + 1, segment);
                    constructor.AddFixNegativeSegment(i + 1, segment);
                    constructor.AddDeviationsSegment(i + 1, segment);
                    if (i == 0)
                    {
                        constructor.AddOffsetSegment();
                    }
                }
                double size = ChartOrientation == ChartOrientation.Vertical ? chart.PlotArea.Height : chart.PlotArea.Width;
                constructor.AddAxis(ChartShape, (int)size, 12, UseSemanticAxis());
                // Labels are keyed to the first segment's scenario, so the segmented layout needs
                // at least one segment or this index throws.
                constructor.AddLabelsSegments(data.segments[0].scenario.ToString(), absolute, AbsoluteFormat, RelativeFormat, Style);
                if (chartShape != ChartShape.Bar)
                {
                    constructor.AddLines();
                }
            }

            // Chart group 1 gets a gap width of 50 and group 2 gets none. Each group is released
            // right after use because the COM reference is not kept.
            dynamic chartGroup = chart.ChartGroups(1);
            chartGroup.GapWidth = 50;
            Helpers.Helpers.ReleaseComObject(chartGroup);

            chartGroup = chart.ChartGroups(2);
            chartGroup.GapWidth = 0;
            Helpers.Helpers.ReleaseComObject(chartGroup);

            // The axis calculation runs last so it sizes the axis series from the plot area as it
            // stands after FinalizeChart.
            FinalizeChart();
            SetAxisAndCategoriesCalculation();
        }
        /// <summary>
        /// The semantic axis is used only when the base class allows it and the data reports full
        /// scenario headers.
        /// </summary>
        public override bool UseSemanticAxis()
        {
            return base.UseSemanticAxis() && data.HasFullScenarioHeaders;
        }
        /// <summary>
        /// Sets axis and categories after the chart is added, needed so they can be set in chart and report
        /// </summary>
        public override void SetAxisAndCategories()
        {
            // primary Axis
            dynamic axesObject = chart.Axes(Type.Missing, XlAxisGroup.xlPrimary);
            // The primary value axis is made invisible. Its fill, line and tick labels are turned
            // off, so only the secondary category axis shows categories.
            var axes = axesObject as Axes;
            var valueAxis = axes.Item(XlAxisType.xlValue, XlAxisGroup.xlPrimary);
            AxisHelpers.SetPrimaryValueAxis(valueAxis, true, false, false, true, false);

            var valueAxisFormat = valueAxis.Format;
            var valueAxisFill = valueAxisFormat.Fill;
            var valueAxisLine = valueAxisFormat.Line;
            valueAxisFill.Visible = MsoTriState.msoFalse;
            valueAxisLine.Visible = MsoTriState.msoFalse;
            valueAxisLine.ReleaseComObject();
            valueAxisFill.ReleaseComObject();
            valueAxisFormat.ReleaseComObject();

            valueAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNone;

            var categoryAxis = axes.Item(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
            // The primary category axis takes its names from the chart's LabelsValues name and is
            // then hidden by the next SetElement call.
            categoryAxis.CategoryNames = chartPrefix + "LabelsValues";

            chart.SetElement(MsoChartElementType.msoElementPrimaryCategoryAxisNone);

            // secondary Axis
            chart.SetElement(MsoChartElementType.msoElementSecondaryCategoryAxisShow);
            
            var categoryAxis2 = axes.Item(XlAxisType.xlCategory, XlAxisGroup.xlSecondary);
            categoryAxis2.MajorTickMark = XlTickMark.xlTickMarkNone;

            // The tick label offset is zeroed so category labels sit against the axis.
            var tickLabels2 = categoryAxis2.TickLabels;
            tickLabels2.Offset = 0;
            tickLabels2.ReleaseComObject();

            var format = categoryAxis2.Format;
            var line = format.Line;

            line.Visible = MsoTriState.msoFalse;

            line.ReleaseComObject();
            format.ReleaseComObject();

            // Bar charts reverse both category axes so the first data row is drawn at the top, as
            // in the sheet.
            if (ChartShape == ChartShape.Bar)
            {
                AxisHelpers.ReversePlotOrder(categoryAxis2);
                AxisHelpers.ReversePlotOrder(categoryAxis);
            }

            // With categories, the category series is added and the secondary axis shows it at the
            // low tick position, with a date axis if needed.
            if (data.HasCategories)
            {
                constructor.AddCategories();
                categoryAxis2.CategoryNames = chartPrefix + "Categories";
                categoryAxis2.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionLow;
                IfNeededSetDateAxis(categoryAxis2);
            }
            else
            {
                // Without categories the names are cleared and the secondary axis is deleted
                // entirely.
                categoryAxis2.CategoryNames = String.Empty;
                categoryAxis2.Delete();
            }

            // The primary value axis starts at zero.
            valueAxis.MinimumScale = 0;
            categoryAxis2.ReleaseComObject();
            categoryAxis.ReleaseComObject();
            valueAxis.ReleaseComObject();

            // Both the dynamic axes object and its Axes cast are released.
            Helpers.Helpers.ReleaseComObject(axesObject);
            axes.ReleaseComObject();
        }

        /// <summary>
        /// Tick labels on this chart are shown at the low position or not at all. The base class
        /// uses these overrides when it toggles labels.
        /// </summary>
        protected override void ShowAxisTickLabels(Axis axis)
        {
            axis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionLow;
        }

        protected override void HideAxisTickLabels(Axis axis)
        {
            axis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNone;
        }

        /// <summary>
        /// The visible category axis for this chart is the secondary one, matching
        /// SetAxisAndCategories.
        /// </summary>
        public override Axis GetCategoryAxis()
        {
            return chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlSecondary);
        }


        /// <summary>
        /// Point legends and category highlights have no effect on this chart type, so these
        /// overrides do nothing.
        /// </summary>
        public override void ShowFirstPointLegend() { }

        public override void HideFirstPointLegend() { }

        public override void ShowLastPointLegend() { }

        public override void HideLastPointLegend() { }

        public override void AddHighlight(string category) { }

        public override void DeleteHighlight() { }

        /// <summary>
        /// The keys "Fixed" and "Contributions" are the column identifiers that GetSortValue
        /// compares against. The values are their localized display names.
        /// </summary>
        public override IDictionary<string, string> GetLocalizedColumns()
        {
            return new Dictionary<string, string> {{"Fixed", ReportSettings.Fixed}, {"Contributions", ReportSettings.Contributions}};
        }
        /// <summary>
        /// Handles custom sorting - required for contribution chart sorting on values, since they aren't simple optimizationValues.
        /// Returns value for sorting by given column
        /// </summary>
        public override double GetSortValue(string column, Sorter sorter)
        {
            // Every named range read below ends with this scenario: the first comparison column
            // for deviation charts, otherwise the first segment.
            var segment = ChartOptions == ChartOptions.ContributionDeviation ? data.ComparisonColumn1.scenario : data.segments[0].scenario;

            //if we are sorting fixed, return fixpositive+fixnegative+breaks
            if (column == "Fixed")
            {
                // Fixed sort value: each row takes its fixed positive plus the positive break.
                // Otherwise it takes the negated fixed negative plus the absolute negative break.
                // For example, positive 120 with break 50 gives 170, and negative 30 with break
                // -10 gives -40. Rows with neither value stay null.
                object[,] fixPositive = WorksheetHelpers.GetValuesFromNamedRange(name, "FixPositive" + segment);
                var fixNegative = WorksheetHelpers.GetValuesFromNamedRange(name, "FixNegative" + segment);
                var fixNegativeCount = fixNegative.GetLength(0);

                double positiveBreakValue = 0;
                double negativeBreakValue = 0;
                if (HasPositiveBreak)
                {
                    positiveBreakValue = GetPositiveBreakValue();
                }
                if (HasNegativeBreak)
                {
                    negativeBreakValue = GetNegativeBreakValue();
                }
                //for each row, check if it has fix element and add to value
                for (int i = 1; i <= fixNegativeCount; i++)
                {
                    if (fixPositive[i, 1] != null)
                    {
                        fixNegative[i, 1] = (double)fixPositive[i, 1] + positiveBreakValue;
                    }
                    else if (fixNegative[i, 1] != null)
                    {
                        fixNegative[i, 1] = -1 * ((double)fixNegative[i, 1] + Math.Abs(negativeBreakValue));
                    }
                }
                // The fixed negative array is reused as the merged column handed to the sorter.
                return sorter.GetValue(fixNegative, 1, fixNegativeCount);
            }

            if (column == "Contributions")
            {
                // Contributions sort value: the four sign variants are merged into the positive
                // array, and a later non-null range overrides an earlier one: negative, then
                // reversed positive, then reversed negative.
                var positive = WorksheetHelpers.GetValuesFromNamedRange(name, "Positive" + segment);
                object[,] negative = WorksheetHelpers.GetValuesFromNamedRange(name, "Negative" + segment);
                object[,] reversedPositive = WorksheetHelpers.GetValuesFromNamedRange(name, "ReversedPositive" + segment);
                object[,] reversedNegative = WorksheetHelpers.GetValuesFromNamedRange(name, "ReversedNegative" + segment);
                // LabelsNegative is read without a scenario suffix, unlike the four value ranges.
                object[,] labelsNegative = WorksheetHelpers.GetValuesFromNamedRange(name, "LabelsNegative");

                var length = positive.GetLength(0);

                //for each row, check if negative has element, put it to positive, put reversed to positive instead
                for (var i = 1; i <= length; i++)
                {
                    if (negative[i, 1] != null)
                    {
                        positive[i, 1] = negative[i, 1];
                    }
                    if (reversedPositive[i, 1] != null)
                    {
                        positive[i, 1] = reversedPositive[i, 1];
                    }
                    if (reversedNegative[i, 1] != null)
                    {
                        positive[i, 1] = reversedNegative[i, 1];
                    }
                    // Each LabelsNegative cell must parse as a number in the current culture, or
                    // double.Parse throws. A row whose label cell is 0 has its merged value
                    // negated, so 15 becomes -15.
                    if (double.Parse(labelsNegative[i, 1].ToString()) == 0)
                    {
                        if (positive[i, 1] != null)
                        {
                            positive[i, 1] *= -1;
                        }
                    }
                }
                // The merged column, rows 1 to length, is passed to the sorter to get this chart's
                // single sort value.
                return sorter.GetValue(positive, 1, length);
            }

            // by deafult all values are zeros
            return 0;
        }

        /// <summary>
        /// Labels need an offset when either the base or the comparison label density is not None.
        /// </summary>
        public override bool ShouldUseLabelOffset()
        {
            return LabelDensityBaseSeries != LabelDensity.None || LabelDensityComparisonSeries != LabelDensity.None;
        }

        /// <summary>
        /// Switching between absolute and relative reformats labels and then recomputes each
        /// difference highlight so its values follow the new mode.
        /// </summary>
        public override void ToggleRelativeAbsolute()
        {
            Absolute = !Absolute;
            SetFormat();

            foreach (var highlight in differenceHighlights)
            {
                SetDifferenceHighlightValues(highlight.index);
            }
        }

        /// <summary>
        /// Sets chart style
        /// </summary>
        protected override void ApplyChartStyle()
        {
            // Series are styled by name, so a series that the current layout did not create is
            // looked up and styled by name like any other.
            var seriesDict = GetSeries();
            //colors concerning semantics
            bool useSeriesColors = chartOptions == ChartOptions.ContributionDeviation ||
                chartOptions == ChartOptions.ContributionBridge;


            // Deviation and bridge charts use the style's positive and negative colors. Other
            // options use good and bad colors. Both pairs swap when the KPI meaning is not
            // PositiveIsGood, so a bridge chart then paints positive series with Style.negative.
            Color defaultPositiveColor;
            Color defaultNegativeColor;
            if (useSeriesColors)
            {
                defaultPositiveColor = kpiMeaning == KpiMeaning.PositiveIsGood ? Style.positive : Style.negative;
                defaultNegativeColor = kpiMeaning == KpiMeaning.PositiveIsGood ? Style.negative : Style.positive;
            }
            else
            {
                defaultPositiveColor = kpiMeaning == KpiMeaning.PositiveIsGood ? Style.goodColor : Style.badColor;
                defaultNegativeColor = kpiMeaning == KpiMeaning.PositiveIsGood ? Style.badColor : Style.goodColor;
            }
            // A lighter shade is used only for good/bad coloring and only when that scenario's
            // style asks for it. The same rule repeats for actual, forecast and target below.
            var lighterPositiveColor = !useSeriesColors && Style.previousYear.lighter ? StyleHelpers.GetLighterColor(defaultPositiveColor) : defaultPositiveColor;
            var lighterNegativeColor = !useSeriesColors && Style.previousYear.lighter ? StyleHelpers.GetLighterColor(defaultNegativeColor) : defaultNegativeColor;

            StyleApplicator.ApplyColorToSeries(seriesDict, "PositivePreviousYear", lighterPositiveColor, Style.previousYear);
            // Reversed series take the opposite sign's color: ReversedNegative is painted with the
            // positive color and ReversedPositive with the negative color.
            StyleApplicator.ApplyColorToSeries(seriesDict, "ReversedNegativePreviousYear", lighterPositiveColor, Style.previousYear);
            StyleApplicator.ApplyColorToSeries(seriesDict, "NegativePreviousYear", lighterNegativeColor, Style.previousYear);
            StyleApplicator.ApplyColorToSeries(seriesDict, "ReversedPositivePreviousYear", lighterNegativeColor, Style.previousYear);

            var lighterPositiveColorActual = !useSeriesColors && Style.actual.lighter ? StyleHelpers.GetLighterColor(defaultPositiveColor) : defaultPositiveColor;
            var lighterNegativeColorActual = !useSeriesColors && Style.actual.lighter ? StyleHelpers.GetLighterColor(defaultNegativeColor) : defaultNegativeColor;

            StyleApplicator.ApplyColorToSeries(seriesDict, "PositiveActual", lighterPositiveColorActual, Style.actual);
            StyleApplicator.ApplyColorToSeries(seriesDict, "ReversedNegativeActual", lighterPositiveColorActual, Style.actual);
            StyleApplicator.ApplyColorToSeries(seriesDict, "NegativeActual", lighterNegativeColorActual, Style.actual);
            StyleApplicator.ApplyColorToSeries(seriesDict, "ReversedPositiveActual", lighterNegativeColorActual, Style.actual);

            var lighterPositiveColorForecast = !useSeriesColors && Style.forecast.lighter ? StyleHelpers.GetLighterColor(defaultPositiveColor) : defaultPositiveColor;
            var lighterNegativeColorForecast = !useSeriesColors && Style.forecast.lighter ? StyleHelpers.GetLighterColor(defaultNegativeColor) : defaultNegativeColor;

            StyleApplicator.ApplyColorToSeries(seriesDict, "PositiveForecast", lighterPositiveColorForecast, Style.forecast);
            StyleApplicator.ApplyColorToSeries(seriesDict, "ReversedNegativeForecast", lighterPositiveColorForecast, Style.forecast);
            StyleApplicator.ApplyColorToSeries(seriesDict, "NegativeForecast", lighterNegativeColorForecast, Style.forecast);
            StyleApplicator.ApplyColorToSeries(seriesDict, "ReversedPositiveForecast", lighterNegativeColorForecast, Style.forecast);

            //target
            var lighterPositiveColorTarget = !useSeriesColors && Style.target.lighter ? StyleHelpers.GetLighterColor(defaultPositiveColor) : defaultPositiveColor;
            var lighterNegativeColorTarget = !useSeriesColors && Style.target.lighter ? StyleHelpers.GetLighterColor(defaultNegativeColor) : defaultNegativeColor;

            StyleApplicator.ApplyColorToSeries(seriesDict, "PositiveTarget", lighterPositiveColorTarget, Style.target);
            StyleApplicator.ApplyColorToSeries(seriesDict, "ReversedNegativeTarget", lighterPositiveColorTarget, Style.target);
            StyleApplicator.ApplyColorToSeries(seriesDict, "NegativeTarget", lighterNegativeColorTarget, Style.target);
            StyleApplicator.ApplyColorToSeries(seriesDict, "ReversedPositiveTarget", lighterNegativeColorTarget, Style.target);

            // In deviation charts the fixed bars follow the sign colors. Otherwise both fixed
            // series use the scenario's plain fill color.
            if (chartOptions == ChartOptions.ContributionDeviation)
            {
                StyleApplicator.ApplyColorToSeries(seriesDict, "FixPositivePreviousYear", lighterPositiveColor, Style.previousYear);
                StyleApplicator.ApplyColorToSeries(seriesDict, "FixNegativePreviousYear", lighterNegativeColor, Style.previousYear);

                StyleApplicator.ApplyColorToSeries(seriesDict, "FixPositiveActual", lighterPositiveColorActual, Style.actual);
                StyleApplicator.ApplyColorToSeries(seriesDict, "FixNegativeActual", lighterNegativeColorActual, Style.actual);

                StyleApplicator.ApplyColorToSeries(seriesDict, "FixPositiveForecast", lighterPositiveColorForecast, Style.forecast);
                StyleApplicator.ApplyColorToSeries(seriesDict, "FixNegativeForecast", lighterNegativeColorForecast, Style.forecast);

                StyleApplicator.ApplyColorToSeries(seriesDict, "FixPositiveTarget", lighterPositiveColorTarget, Style.target);
                StyleApplicator.ApplyColorToSeries(seriesDict, "FixNegativeTarget", lighterNegativeColorTarget, Style.target);
            }
            else
            {
                StyleApplicator.ApplyColorToSeries(seriesDict, "FixPositivePreviousYear", Style.PreviousYearFillColor, Style.previousYear);
                StyleApplicator.ApplyColorToSeries(seriesDict, "FixNegativePreviousYear", Style.PreviousYearFillColor, Style.previousYear);
                StyleApplicator.ApplyColorToSeries(seriesDict, "FixPositiveActual", Style.ActualFillColor, Style.actual);
                StyleApplicator.ApplyColorToSeries(seriesDict, "FixNegativeActual", Style.ActualFillColor, Style.actual);
                StyleApplicator.ApplyColorToSeries(seriesDict, "FixPositiveForecast", Style.ForecastFillColor, Style.forecast);
                StyleApplicator.ApplyColorToSeries(seriesDict, "FixNegativeForecast", Style.ForecastFillColor, Style.forecast);
                StyleApplicator.ApplyColorToSeries(seriesDict, "FixPositiveTarget", Style.TargetFillColor, Style.target);
                StyleApplicator.ApplyColorToSeries(seriesDict, "FixNegativeTarget", Style.TargetFillColor, Style.target);
            }
            // Variance labels may be italic, following UseItalicLabelsForVariances. Fixed labels
            // use the default font call. All four label series get a glow in the label font color.
            ChartHelpers.ApplyWhiteGlow(seriesDict, "LabelsPositive", Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(seriesDict, "LabelsPositive", Style, UseItalicLabelsForVariances(), Style.labelsFontSettings.IsBold);
            ChartHelpers.ApplyWhiteGlow(seriesDict, "LabelsNegative", Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(seriesDict, "LabelsNegative", Style, UseItalicLabelsForVariances(), Style.labelsFontSettings.IsBold);

            ChartHelpers.ApplyWhiteGlow(seriesDict, "LabelsFixPositive", Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(seriesDict, "LabelsFixPositive", Style);
            ChartHelpers.ApplyWhiteGlow(seriesDict, "LabelsFixNegative", Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(seriesDict, "LabelsFixNegative", Style);

            // The delimiter is styled under the same condition Plot used to create it.
            if (data.HasSecondSegment && IsHorizontalChart())
            {
                StyleApplicator.ApplyStyleToDelimiter(seriesDict, "Delimiter", Style);
            }
            // Axis styling runs last because ApplyStyleToAxis also decides between break and
            // normal axis appearance.
            ChangeTitleFont();
            ApplyStyleToAxis();
        }
        /// <summary>
        /// Sets the axis fonts and colors, white if breaks, due to create the white space effect
        /// </summary>
        public override void ApplyStyleToAxis()
        {
            // The series collection fetched here is released in the finally block of whichever
            // branch runs.
            dynamic chartSeries = chart.SeriesCollection();

            //set axis glow radius 24 and white
            if (HasPositiveBreak || HasNegativeBreak)
            {
                Series axisSeries = null;
                ChartFormat axisFormat = null;
                FillFormat axisFill = null;
                GlowFormat axisGlow = null;
                ColorFormat axisFillColor = null;
                try
                {
                    axisSeries = ChartHelpers.GetSeries(chartSeries, "Axis");
                    axisFormat = axisSeries.Format;
                    axisFill = axisFormat.Fill;
                    axisFill.Visible = MsoTriState.msoCTrue;
                    axisFill.ForeColor.RGB = Color.White.ToArgb();
                    axisGlow = axisFormat.Glow;
                    axisFillColor = axisGlow.Color;
                    axisFillColor.RGB = Color.White.ToArgb();
                    axisGlow.Transparency = 0.0F;
                    axisGlow.Radius = 24f;
                }
                finally
                {
                    axisFillColor.ReleaseComObject();
                    axisGlow.ReleaseComObject();
                    axisFill.ReleaseComObject();
                    axisFormat.ReleaseComObject();
                    axisSeries.ReleaseComObject();
                    Helpers.Helpers.ReleaseComObject(chartSeries);
                }
            }
            else
            {
                // Without breaks, the axis is colored either semantically by base scenario or with
                // the plain axis color.
                if (UseSemanticAxis())
                {
                    Series s = null;
                    try
                    {
                        s = ChartHelpers.GetSeries(chartSeries, "Axis");
                        StyleApplicator.ApplyColorToSemanticAxis(s, data.BaseColumn.scenario, Style, ChartOrientation);
                    }
                    finally
                    {
                        s.ReleaseComObject();
                    }
                }
                else
                {
                    Series s = null;
                    ChartFormat axisFormat = null;
                    GlowFormat glow = null;
                    try
                    {
                        s = ChartHelpers.GetSeries(chartSeries, "Axis");
                        StyleApplicator.ApplyColorToFill(s, Style.axisColor);
                        axisFormat = s.Format;
                        glow = axisFormat.Glow;
                        // The glow radius is reset to 0, which removes the white glow left behind
                        // when a break was removed.
                        glow.Radius = 0f;
                    }
                    finally
                    {
                        glow.ReleaseComObject();
                        axisFormat.ReleaseComObject();
                        s.ReleaseComObject();
                    }
                }

                Axis axis = null;
                try
                {
                    // The font is applied to the secondary category axis, the one that shows
                    // categories.
                    axis = (Axis)chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlSecondary);
                    StyleApplicator.ApplyFontToAxis(axis, Style);
                }
                finally
                {
                    axis.ReleaseComObject();
                    Helpers.Helpers.ReleaseComObject(chartSeries);
                }
            }
        }

        /// <summary>
        /// Sets the additional axis formatting after the chart is created
        /// </summary>
        protected override void SetChartFormat()
        {
            bool vertical = IsVerticalChart();
            // Deviation and bridge charts pass their number formats through GetUdfLabelFormat
            // before the label formulas are written. Other options use the formats unchanged.
            bool useListSeparator = chartOptions == ChartOptions.ContributionDeviation ||
                chartOptions == ChartOptions.ContributionBridge;
            //scale all numbers if multiplying is needed
            string absoluteFormat = useListSeparator ? ChartHelpers.GetUdfLabelFormat(AbsoluteFormat) : AbsoluteFormat;
            string relativeFormat = useListSeparator ? ChartHelpers.GetUdfLabelFormat(RelativeFormat) : RelativeFormat;
            // Label value formulas are set per layout before the labels are formatted.
            if (chartOptions == ChartOptions.ContributionDeviation)
            {
                constructor.SetLabelValues(absolute, absoluteFormat, relativeFormat);
            }
            else
            {
                constructor.SetLabelValuesSegments(absolute, absoluteFormat, relativeFormat);
            }

            Dictionary<string, Series> seriesDict = GetSeries();

            // Deviation charts also format the fixed labels, in the style's italic setting.
            // Segmented charts format only the variance labels.
            if (chartOptions == ChartOptions.ContributionDeviation)
            {
                ChartHelpers.FormatDataLabels(seriesDict, "LabelsPositive", UseItalicLabelsForVariances(),
                    Style.labelsFontSettings.IsBold, vertical: vertical);
                ChartHelpers.FormatDataLabels(seriesDict, "LabelsNegative", UseItalicLabelsForVariances(),
                    Style.labelsFontSettings.IsBold, vertical: vertical);
                if (data.HasBase)
                {
                    ChartHelpers.FormatDataLabels(seriesDict, "LabelsFixPositive", Style.labelsFontSettings.IsItalic,
                        Style.labelsFontSettings.IsBold, vertical: vertical);
                    ChartHelpers.FormatDataLabels(seriesDict, "LabelsFixNegative", Style.labelsFontSettings.IsItalic,
                        Style.labelsFontSettings.IsBold, vertical: vertical);
                }
                else
                {
                    ChartHelpers.FormatDataLabels(seriesDict, "LabelsFixPositive", Style.labelsFontSettings.IsItalic,
                        Style.labelsFontSettings.IsBold, vertical: vertical);
                    ChartHelpers.FormatDataLabels(seriesDict, "LabelsFixNegative", Style.labelsFontSettings.IsItalic,
                        Style.labelsFontSettings.IsBold, vertical: vertical);
                }
            }
            else
            {
                ChartHelpers.FormatDataLabels(seriesDict, "LabelsPositive", UseItalicLabelsForVariances(),
                    Style.labelsFontSettings.IsBold, vertical: vertical);
                ChartHelpers.FormatDataLabels(seriesDict, "LabelsNegative", UseItalicLabelsForVariances(),
                    Style.labelsFontSettings.IsBold, vertical: vertical);
            }
        }

        /// <summary>
        /// Used because of different dataLabels syntax inside Contribution chart (Delimiter element)
        /// </summary>
        protected override void ChangeLabelDensity()
        {
            // Base-series density controls the fixed labels and comparison density controls the
            // variance labels. Only Full shows them. Any other density hides them through
            // ShowCategoryName.
            SetLabelsDensity("LabelsFixPositive", LabelDensityBaseSeries == LabelDensity.Full);
            SetLabelsDensity("LabelsFixNegative", LabelDensityBaseSeries == LabelDensity.Full);
            SetLabelsDensity("LabelsNegative", LabelDensityComparisonSeries == LabelDensity.Full);
            SetLabelsDensity("LabelsPositive", LabelDensityComparisonSeries == LabelDensity.Full);
        }

        /// <summary>
        /// Shared logic
        /// </summary>
        private void SetLabelsDensity(string seriesName, bool showLabels)
        {
            SeriesCollection collection = null;
            Series series = null;
            DataLabels labels = null;
            try
            {
                // The series is found by name in the chart's collection, and its data labels are
                // switched as a whole.
                series = ChartHelpers.GetSeries(chart.SeriesCollection(), seriesName);
                labels = series.DataLabels();
                labels.ShowCategoryName = showLabels;
            }
            finally
            {
                labels.ReleaseComObject();
                series.ReleaseComObject();
                collection.ReleaseComObject();
            }
        }

        /// <summary>
        /// Joining a report rewires the visible max, min/max, axis offset, breaks, axis sizing and
        /// label offsets to the report prefix. The break-related prefix falls back to the chart
        /// prefix for chart-only breaks.
        /// </summary>
        public override void AddToGroup(int reportId, string reportPrefix)
        {
            ReportId = reportId;
            SetVisibleMax(reportPrefix);
            constructor.SetMinAndMax(GetMaxAllowedBreakPrefix(reportPrefix), HasPositiveBreak);
            constructor.SetAxisOffset(reportPrefix, HasNegativeBreak);
            SetBreak(reportPrefix);
            SetAxisAndCategoriesCalculation();
            SetLabelOffsetCalculation();

            ((ChartGroup)chart.ChartGroups(2)).GapWidth = 0;

            //show gridlines if option set to do so
            if (IsVerticalChart() && ReportShowsGridlines())
            {
                ChartHelpers.ShowMajorGridlines(chart);
            }
        }


        /// <summary>
        /// Leaving a report resets ReportId to -1 and points every formula back at the chart
        /// prefix. Gridlines are hidden only for bar charts.
        /// </summary>
        public override void RemoveFromGroup()
        {
            ReportId = -1;
            SetVisibleMax(chartPrefix);
            SetBreak(chartPrefix);
            constructor.SetMinAndMax(chartPrefix, HasPositiveBreak);
            constructor.SetAxisOffset(chartPrefix, HasNegativeBreak);
            SetAxisAndCategoriesCalculation();
            SetLabelOffsetCalculation();

            if (chartShape == ChartShape.Bar)
            {
                ChartHelpers.HideMajorGridlines(chart);
            }
        }

        /// <summary>
        /// Sets breaks in chart
        /// </summary>
        /// <param name="prefix">if null, use chart prefix, else use report prefix</param>
        public void SetBreak(string prefix)
        {
            // Each side's intermediate values use the given prefix only when that side has a break
            // and the break is not chart-only. For example, with only a positive break in a report
            // that uses breaks, positive uses the report prefix and negative uses the chart
            // prefix.
            var intermediateValuesPositivePrefix = HasPositiveBreak && !GroupedChartWithChartOnlyBreak() ? prefix : chartPrefix;
            var intermediateValuesNegativePrefix = HasNegativeBreak && !GroupedChartWithChartOnlyBreak() ? prefix : chartPrefix;

            //if chart has no break, or is grouped chart and should show chart only break, use chart prefix for all base marker, labels etc
            if (DoesntHaveBreak() || GroupedChartWithChartOnlyBreak())
            {
                prefix = chartPrefix;
            }
            if (chartOptions == ChartOptions.ContributionDeviation)
            {
                // For each comparison column the negative fixed series is rewired first, then the
                // positive one.
                constructor.SetFix(false, "FixNegative" + data.ComparisonColumn1.scenario, prefix, Segment.First);
                constructor.SetFix(true, "FixPositive" + data.ComparisonColumn1.scenario, prefix, Segment.First);
                if (data.HasSecondSegment)
                {
                    constructor.SetFix(false, "FixNegative" + data.ComparisonColumn2.scenario, prefix, Segment.Second);
                    constructor.SetFix(true, "FixPositive" + data.ComparisonColumn2.scenario, prefix, Segment.Second);
                }
                constructor.SetLines(intermediateValuesNegativePrefix, intermediateValuesPositivePrefix);
                constructor.SetOffset(intermediateValuesNegativePrefix, intermediateValuesPositivePrefix);
            }
            else
            {
                // Segmented charts rewire both fixed series for every segment, numbered from 1 as
                // in Plot.
                for (int i = 0; i < data.segments.Count; i++)
                {
                    var segment = data.segments[i];
                    constructor.SetFixSegments(false, i + 1, segment.scenario.ToString(), prefix);
                    constructor.SetFixSegments(true, i + 1, segment.scenario.ToString(), prefix);
                }
                constructor.SetLines(intermediateValuesNegativePrefix, intermediateValuesPositivePrefix);
                constructor.SetOffsetSegments(intermediateValuesNegativePrefix, intermediateValuesPositivePrefix);
            }

            //set difference highlight elements
            if (HasDifferenceHighlight)
            {
                foreach (var highlight in differenceHighlights)
                {
                    constructor.SetDifferenceHighlight(prefix, highlight.index);
                }
            }
        }

        public bool DoesntHaveBreak()
        {
            return !hasPositiveBreak && !hasNegativeBreak;
        }

        /// <summary>
        /// Defines name + "VisibleMax" as a ContributionFirstCumulative formula built from the
        /// chart's cumulative column, the prefix's Max, the max allowed positive break and a 1/0
        /// break flag, with the prefix's LabelOffsetMax added. A null prefix means the chart
        /// prefix.
        /// </summary>
        public void SetVisibleMax(string reportPrefix = null)
        {
            var prefix = reportPrefix ?? chartPrefix;
            //if no break, don't use offset
            var positiveBreakOffsetFormula = hasPositiveBreak ? "1" : "0";

            var parameters = new List<string>
            {
                chartPrefix + "Cumulative",
                prefix + "Max",
                GetMaxAllowedBreakPrefix(prefix) + "MaxAllowedPositiveBreak",
                positiveBreakOffsetFormula,
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(name + "VisibleMax", "ContributionFirstCumulative", parameters, "+" + prefix + "LabelOffsetMax");
        }

        /// <summary>
        /// A chart-only break in a report keeps reading break limits from the chart prefix.
        /// Otherwise the given prefix is used.
        /// </summary>
        private string GetMaxAllowedBreakPrefix(string prefix)
        {
            //if grouped threshold chart should use break only for chart
            if (GroupedChartWithChartOnlyBreak())
            {
                return chartPrefix;
            }
            return prefix;
        }

        public bool GroupedChartWithChartOnlyBreak()
        {
            // True only for a chart inside a report whose break is not meant to apply to the
            // report.
            return IsInReport && !UseBreakInReport;
        }

        public override void ChartOnResize()
        {
            // Returns early when the add-in has chart events turned off, so no resize work happens
            // then.
            if (!AddinModule.CurrentInstance.triggerChartEvents)
            {
                return;
            }
            base.ChartOnResize();
            // The axis series is resized after the base handles the resize, because its length
            // depends on the plot area.
            SetAxisAndCategoriesCalculation();
        }

        public void SetAxisAndCategoriesCalculation()
        {
            // The prefix switches to the report's when the chart is in a report, so axis formulas
            // follow the grouped scale.
            string prefix = GetPrefix(IsInReport);
            var size = ChartOrientation == ChartOrientation.Vertical ? chart.PlotArea.Height : chart.PlotArea.Width;

            // The secondary value axis is shown only long enough to configure it: no tick labels,
            // no tick marks, no line, minimum 0. Then it is hidden again.
            chart.SetElement(MsoChartElementType.msoElementSecondaryValueAxisShow); // secondary value axis
            var secondaryValueAxis = chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlSecondary);

            secondaryValueAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNone;
            secondaryValueAxis.MajorTickMark = XlTickMark.xlTickMarkNone;
            secondaryValueAxis.Format.Line.Visible = MsoTriState.msoFalse;
            secondaryValueAxis.MinimumScale = 0;
            chart.SetElement(MsoChartElementType.msoElementSecondaryValueAxisNone);

            // On vertical charts the secondary value axis is removed. When categories exist, the
            // category axis width is taken off the axis length, so a height of 300 with a 40-wide
            // axis gives 260.
            if (IsVerticalChart())
            {
                chart.HasAxis[XlAxisType.xlValue, XlAxisGroup.xlSecondary] = false;
                if (HasCategories)
                {
                    Axis secondaryCategoryAxis = chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlSecondary);
                    size -= secondaryCategoryAxis.Width;
                }
            }
            constructor.SetAxis(prefix, (int)size, 12, UseSemanticAxis());
        }

        /// <summary>
        /// Adds a min and max "base" on the bottom/left part to have labels and total sum show
        /// </summary>
        protected override void AddMinAndMax()
        {
            // VisibleMax must be defined before the series below refers to it.
            SetVisibleMax();

            SeriesCollection seriesCollection = chart.SeriesCollection();
            Series max = null;
            ChartFillFormat maxFill = null;
            try
            {
                // Adds an invisible stacked series named "Max", bar or column to match the shape,
                // whose values are VisibleMax. It raises the value scale without being seen.
                max = chart.SeriesCollection().NewSeries();
                max.Name = "Max";
                max.ChartType = ChartShape == ChartShape.Bar ? XlChartType.xlBarStacked : XlChartType.xlColumnStacked;
                max.Values = chartPrefix + "VisibleMax";
                maxFill = max.Fill;
                maxFill.Visible = MsoTriState.msoFalse;
            }
            finally
            {
                maxFill.ReleaseComObject();
                max.ReleaseComObject();
                seriesCollection.ReleaseComObject();
            }
        }

        /// <summary>
        /// Vertical charts use label offset factors of 1 for max and 2 for min. Horizontal charts
        /// use none.
        /// </summary>
        public override double GetMaxLabelOffsetFactor()
        {
            return IsVerticalChart() ? 1 : 0;
        }

        public override double GetMinLabelOffsetFactor()
        {
            return IsVerticalChart() ? 2 : 0;
        }
        /// <summary>
        /// A threshold of 0 removes the positive break and its formula names. Any other value
        /// stores the threshold as a name and defines MaxAllowedPositiveBreak from it, the
        /// cumulative column and a "1" flag. In both cases the axis style, visible max, axis offset
        /// and min/max are refreshed afterwards.
        /// </summary>
        internal void AddPositiveBreak(double number, bool useBreakInReport)
        {
            // UseBreakInReport is set first because the prefix choices made in SetBreak and
            // GetMaxAllowedBreakPrefix read it.
            UseBreakInReport = useBreakInReport;

            string prefix = GetPrefix(IsInReport);

            if (number == 0)
            {
                HasPositiveBreak = false;
                WorksheetHelpers.DeleteNameFromActiveWorksheet(PositiveBreak);
                WorksheetHelpers.DeleteAllNamesStartingWith(MaxAllowedPositiveBreak);
            }
            else
            {
                HasPositiveBreak = true;
                // The threshold is written with number.ToString(), so it follows the current
                // culture's number format, for example "500".
                WorksheetHelpers.AddNameToActiveWorksheet(PositiveBreak, number.ToString(), false);
                var parameters = new List<string>
                {
                    PositiveBreak,
                    chartPrefix + "Cumulative",
                    "1",
                };
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(MaxAllowedPositiveBreak, "ContributionMaxAllowedBreak", parameters, "");
                // SetBreak runs only when a break is added, after its names exist.
                SetBreak(prefix);
            }
            ApplyStyleToAxis();
            SetVisibleMax(prefix);
            constructor.SetAxisOffset(prefix, HasNegativeBreak);
            constructor.SetMinAndMax(GetMaxAllowedBreakPrefix(prefix), HasPositiveBreak);
        }

        /// <summary>
        /// Same flow as AddPositiveBreak but with a "0" flag in the max-allowed formula. Afterwards
        /// it also rebuilds the offset series, with each side on the given prefix only if that side
        /// has a break.
        /// </summary>
        internal void AddNegativeBreak(double number, bool useBreakInReport)
        {
            UseBreakInReport = useBreakInReport;

            string prefix = GetPrefix(IsInReport);

            if (number == 0)
            {
                HasNegativeBreak = false;
                WorksheetHelpers.DeleteNameFromActiveWorksheet(NegativeBreak);
                WorksheetHelpers.DeleteNameFromActiveWorksheet(MaxAllowedNegativeBreak);
            }
            else
            {
                HasNegativeBreak = true;
                WorksheetHelpers.AddNameToActiveWorksheet(NegativeBreak, number.ToString(), false);
                var parameters = new List<string>
                {
                    NegativeBreak,
                    chartPrefix + "Cumulative",
                    "0",
                };
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(MaxAllowedNegativeBreak, "ContributionMaxAllowedBreak", parameters, "");
                SetBreak(prefix);
            }

            ApplyStyleToAxis();
            SetVisibleMax(prefix);
            constructor.SetAxisOffset(prefix, HasNegativeBreak);
            // Unlike SetBreak, these prefixes do not check for a chart-only break.
            var intermediateValuesPositivePrefix = HasPositiveBreak ? prefix : chartPrefix;
            var intermediateValuesNegativePrefix = HasNegativeBreak ? prefix : chartPrefix;
            if (chartOptions == ChartOptions.ContributionDeviation)
            {
                constructor.SetOffset(intermediateValuesNegativePrefix, intermediateValuesPositivePrefix);
            }
            else
            {
                constructor.SetOffsetSegments(intermediateValuesNegativePrefix, intermediateValuesPositivePrefix);
            }
        }

        private double GetPositiveBreakValue()
        {
            return GetBreakValue(HasPositiveBreak, "MaxAllowedPositiveBreak");
        }

        private double GetNegativeBreakValue()
        {
            return GetBreakValue(HasNegativeBreak, "MaxAllowedNegativeBreak");
        }

        /// <summary>
        /// Check if we need to return 0 (in case of no breaks) or break value
        /// </summary>
        private double GetBreakValue(bool hasBreak, string breakName)
        {
            // Returns 0 without a break. Otherwise the max allowed value is read from the chart's
            // own names when standalone, or from the report's names found by ReportId.
            if (!hasBreak)
            {
                return 0.0;
            }
            if (IsStandaloneChart)
            {
                return WorksheetHelpers.GetValueFromNamedRange(this.name, breakName);
            }
            return WorksheetHelpers.GetValueFromNamedRange(ReportHelpers.GetReportFromId(ReportId).name, breakName);
        }

        internal ContributionCumulative GetContributionCumulative()
        {
            // Reads the chart's cumulative column. The first cell seeds min and max and must
            // convert to double. Later non-double cells are skipped.
            dynamic maxAllowedRange = WorksheetHelpers.GetValuesFromNamedRange(name, "Cumulative");
            int length = maxAllowedRange.GetLength(0);
            double min = maxAllowedRange[1, 1];
            double max = min;

            for (int i = 2; i <= length; i++)
            {
                dynamic value = maxAllowedRange[i, 1];
                if (value is double)
                {
                    if (value < min)
                    {
                        min = value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }
                }
            }
            var cumulative = new ContributionCumulative();
            cumulative.Min = min;
            cumulative.Max = max;
            // IsBaseValueMax is true when the maximum equals the first or last cell. For [150,
            // 130, 90, 120] it is true, and for [100, 130, 90, 120] it is false.
            cumulative.IsBaseValueMax = max == maxAllowedRange[1, 1] || max == maxAllowedRange[length, 1];
            
            return cumulative;
        }
        internal double GetMinCumulativeValue()
        {
            // Same scan as GetContributionCumulative, but only one number is returned.
            dynamic maxAllowedRange = WorksheetHelpers.GetValuesFromNamedRange(name, "Cumulative");
            int length = maxAllowedRange.GetLength(0);
            double min = maxAllowedRange[1, 1];
            double max = min;

            for (int i = 2; i <= length; i++)
            {
                dynamic value = maxAllowedRange[i, 1];
                if (value is double)
                {
                    if (value < min)
                    {
                        min = value;
                    }
                    if (value > max)
                    {
                        max = value;
                    }
                }
            }

            //should return min if min is greater than zero, else return max
            return min > 0 ? min : max;
        }

        internal override void ReleaseObjects()
        {
            // Constructor objects are released first. The null check covers a chart that was never
            // plotted or restored.
            constructor?.ReleaseObjects();
            base.ReleaseObjects();
        }

        public override void SetDifferenceHighlightValues(int number)
        {
            //set xlValues of 3rd series to cumulative values
            //for chart only report, set values to chart instead
            constructor.SetDifferenceHighlight(GetPrefix(IsInReport), number);
        }

        public override double GetDifferenceConnectorColumnWidth()
        {
            return 0.667;
        }

        /// <summary>
        /// Returns the first value column named in ParseData: ComparisonColumn1 for deviation
        /// charts, Segment1 otherwise.
        /// </summary>
        public override string GetValuesColumn()
        {
            if (chartOptions == ChartOptions.ContributionDeviation)
            {
                return chartPrefix + "ComparisonColumn1";
            }
            else
            {
                return chartPrefix + "Segment1";
            }
        }

        public override void AddScatterAxis()
        {
            //this was preventing the xAxis from disappearing
        }

        public override void CreateDifferenceHighlight(int number, int position)
        {
            //the logic for finding the difference highlight groups is slightly different
            //for the Contribution chart
            if (!IsCategoriesClassColumnPresent())
            {
                base.CreateDifferenceHighlight(number, position);
                return;
            }

            Array valuesCategories = WorksheetHelpers.GetValuesFromNamedRange(name, "CategoriesClass1") as Array;
            if (valuesCategories == null)
            {
                base.CreateDifferenceHighlight(number, position);
                return;
            }

            // The first highlight takes the last two markers. Later highlights take the last
            // marker and the earliest marker.
            var firstHighlight = differenceHighlights.Count == 0;

            string lastCategory = null;
            string category = null;

            int lastIndex = 0;
            int endIndex = 0;

            // Class values are flattened to strings, with empty text for null cells, so they can
            // be matched against the markers.
            var array = valuesCategories.Cast<object>()
                .Select(x => x?.ToString() ?? string.Empty)
                .ToArray();

            var xIndex = 0;
            var equalsIndex = 0;
            var equalsCount = 0;
            var beginIndexFound = false;

            // Scans from the bottom for markers: "x" in any case or exactly "=". equalsIndex is
            // the 1-based row of the last marker. For ["a","x","b","x","c","x"] it is 6.
            // equalsCount stops at 4 for the first highlight, or continues to 2 for later ones.
            for (int i = array.Count() - 1; i >= 0; i--)
            {
                if (string.Equals(array[i], "x", StringComparison.CurrentCultureIgnoreCase) ||
                    string.Equals(array[i], "="))
                {
                    xIndex++;
                }

                if (xIndex == 1 && !beginIndexFound)
                {
                    equalsIndex = i + 1;
                    beginIndexFound = true;
                }
                else if (xIndex == 2)
                {
                    equalsCount = i + 1;
                    if (firstHighlight)
                    {
                        break;
                    }
                    // Dropping back to one found marker lets the scan keep updating equalsCount
                    // until the top row.
                    xIndex--;
                }
            }

            // With a categories column, marker rows are turned into category names, and each index
            // becomes how often that category occurs up to its row.
            if (IsCategoriesColumnPresent())
            {
                object[,] categories = WorksheetHelpers.GetValuesFromNamedRange(name, "CategoriesColumn");
                if (equalsIndex > 1)
                {
                    category = GetCategory(equalsIndex);
                    lastCategory = GetCategory(equalsCount != 0 ? equalsCount : equalsIndex - 1);

                    endIndex = GetCategoryRepeatCountUntilIndex(categories, category, equalsIndex);
                    lastIndex = GetCategoryRepeatCountUntilIndex(categories, lastCategory, equalsCount);
                }
                else
                {
                    lastCategory = GetCategory(categories.Length - 1);
                    category = GetCategory(categories.Length);

                    endIndex = GetCategoryRepeatCountUntilIndex(categories, category, categories.Length);
                    lastIndex = GetCategoryRepeatCountUntilIndex(categories, lastCategory, categories.Length + 1);
                }
            }
            else
            {
                // Without categories, the marker rows themselves are the indexes. The fallback
                // uses the value count and one less, but not below 0.
                if (equalsIndex > 1)
                {
                    endIndex = equalsIndex;
                    lastIndex = equalsCount != 0 ? equalsCount : equalsIndex - 1;
                }
                else
                {
                    object[,] optimizationValues = WorksheetHelpers.GetValuesFromNamedRange(name, GetValuesColumn());
                    endIndex = optimizationValues.Length;
                    lastIndex = Math.Max(0, endIndex - 1);
                }
            }
            
            // If a highlight with this number already exists, nothing is added and the computed
            // positions are discarded.
            var difHighlight = GetDifferenceHighlight(number);
            if (difHighlight != null)
            {
                return;
            }

            difHighlight = new DifferenceHighlight.DifferenceHighlight(this, lastCategory, category, lastIndex, endIndex, number, position);
            differenceHighlights.Add(difHighlight);
        }

        private bool IsCategoriesClassColumnPresent()
        {
            return !WorksheetHelpers.IsNameMissing(WorksheetHelpers.GetActiveWorksheet(), name + "CategoriesClass1");
        }

        private bool IsCategoriesColumnPresent()
        {
            return !WorksheetHelpers.IsNameMissing(WorksheetHelpers.GetActiveWorksheet(), name + "CategoriesColumn");
        }

        /// <summary>
        /// Counts how often the category text appears among the first index cells in row-major
        /// order, with a minimum of 1. For [A, B, A, C], category A and index 3, it returns 2. A
        /// category that never appears returns 1.
        /// </summary>
        private int GetCategoryRepeatCountUntilIndex(object[,] categories, string category, int index)
        {
            int count = 0;
            int repeatCount = 0;

            foreach (var rowList in categories)
            {
                if (count >= index)
                {
                    break;
                }

                if (rowList?.ToString() == category)
                {
                    repeatCount++;
                }
                count++;
            }

            return repeatCount > 0 ? repeatCount : 1;
        }

        public override void SetDifferenceHighlightLabel(int number)
        {
            // Only the second difference highlight is offset, and only when offsetting is on.
            bool shouldOffset = number == 2 && ShouldOffsetDifferenceHighlight;
            // Label formulas use the chart's absolute and relative formats whichever mode is
            // currently shown.
            constructor.SetDifferenceHighlightLabel(AbsoluteFormat, RelativeFormat, number, shouldOffset);
        }

        internal override string GetDifferenceHighlightValuesColumn()
        {
            // Difference highlights measure against the chart's cumulative column, not the raw
            // values column.
            return chartPrefix + "Cumulative";
        }

        public override void AddMissingNamesForSharePoint(Worksheet worksheet)
        {
            //add all missing names needed for a contribution/variance chat for SharePoint
            string name = "VI" + id + "_";
            WorksheetHelpers.AddNameIfMissing(worksheet, name + "MaxAllowedPositiveBreak", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, name + "MaxAllowedNegativeBreak", "\"xlErrorName\"");
        }

        public override string ToString()
        {
            // Adds the three break flags to the base description.
            var result = new System.Text.StringBuilder(base.ToString());
            result.Append(" HasPositiveBreak:" + HasPositiveBreak);
            result.Append(" HasNegativeBreak:" + HasNegativeBreak);
            result.Append(" UseBreakInReport:" + UseBreakInReport);
            return result.ToString();
        }

        public override bool SupportsDifferenceHighlightOnScenarios()
        {
            // Difference highlights between scenarios are not offered for this chart.
            return false;
        }
    }
}
