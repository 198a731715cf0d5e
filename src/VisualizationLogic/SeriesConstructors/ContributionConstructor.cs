/*
 * Builds a contribution chart in Excel by defining worksheet names whose formulas call workbook
 * UDFs, then binding chart series to those names. Each public Add method pairs one or more Set
 * methods, which write the named formulas through WorksheetHelpers, with a step that adds series
 * reading them through ChartHelpers. There are two families of methods. Scenario methods feed the
 * UDFs the base and comparison columns. Segment methods feed them the four chartPrefix Segment
 * names and a segment number. Names build on each other, so Cumulative and the Min, Max and
 * AxisOffset names must be defined before the offset, axis, lines, label and difference formulas
 * that take them as arguments.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MimeRo.Helpers;
using MimeRo.Standards;
using Excel = Microsoft.Office.Interop.Excel;

namespace MimeRo.VisualizationLogic.SeriesConstructors
{
    /// <summary>
    /// Every definition is stored under Name plus a key, while series and dependent formulas refer
    /// to chartPrefix plus the same key, so both prefixes must stay in step for the references to
    /// resolve.
    /// </summary>
    internal class ContributionConstructor : Constructor
    {
        /// <summary>
        /// Keys appended to Name or chartPrefix. The same key string often doubles as the series
        /// name, so SeriesCollection.Item can later find the series by that key.
        /// </summary>
        private const string FIX_POSITIVE = "FixPositive";
        private const string FIX_NEGATIVE = "FixNegative";
        private const string LABELS_POSITIVE = "LabelsPositive";
        private const string REVERSED_NEGATIVE = "ReversedNegative";

        private const string CONTRIBUTION_FIX = "ContributionFix";
        private const string CONTRIBUTION_FIX_SEGMENTS = "ContributionFixSegments";
        private const string REVERSED_POSITIVE = "ReversedPositive";
        private const string CUMULATIVE = "Cumulative";
        private const string LABELS_NEGATIVE = "LabelsNegative";
        private const string LABELS_FIXPOSITIVE = "LabelsFixPositive";
        private const string LABELS_FIXNEGATIVE = "LabelsFixNegative";

        /// <summary>
        /// Reference to the axis offset name that SetAxisOffset defines. It is passed as an
        /// argument to the offset, lines, axis, delimiter and difference formulas.
        /// </summary>
        private readonly string AxisOffset;
        /// <summary>
        /// Chooses between comparison-column and segment-column inputs in SetAxisOffsetSeries,
        /// SetAxis and SetLines; ContributionDeviation selects ComparisonColumn1.
        /// </summary>
        private readonly ChartOptions ChartOptions;

        public ContributionConstructor(string name, Excel.Chart chart, ChartOptions chartOptions)
            : base(name, chart)
        {
            AxisOffset = chartPrefix + "AxisOffset";
            ChartOptions = chartOptions;
        }

        /// <summary>
        /// The scenario name is appended to the key, so each scenario gets its own fix name and
        /// series, for example FixPositive plus a scenario name Plan gives FixPositivePlan.
        /// </summary>
        public void AddFixPositive(string scenarioName, Segment segment)
        {
            AddFix(true, FIX_POSITIVE + scenarioName, segment);
        }

        public void AddFixNegative(string scenarioName, Segment segment)
        {
            AddFix(false, FIX_NEGATIVE + scenarioName, segment);
        }

        /// <summary>
        /// Defines the formula first and only then adds the series, because the series is bound to
        /// the name and that name must already exist.
        /// </summary>
        private void AddFix(bool positive, string name, Segment segment)
        {
            // The break names use chartPrefix here; callers of SetFix directly can point them at
            // another prefix.
            SetFix(positive, name, chartPrefix, segment);
            ChartHelpers.AddSeriesUDF(SeriesCollection, name, chartPrefix + name, Excel.XlAxisGroup.xlPrimary).ReleaseComObject();
        }

        /// <summary>
        /// Builds arguments for the ContributionFix UDF in a fixed order the UDF relies on: four
        /// columns, categories, segment as an integer, a 1/0 positive flag, then the two break
        /// limit names.
        /// </summary>
        public void SetFix(bool positive, string name, string prefix, Segment segment)
        {
            var arguments = new List<string>
            {
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                CategoriesClass1,
                ((int)segment).ToString(CultureInfo.InvariantCulture),
                Convert.ToInt16(positive).ToString(CultureInfo.InvariantCulture),
                prefix + "MaxAllowedNegativeBreak",
                prefix + "MaxAllowedPositiveBreak"
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + name, CONTRIBUTION_FIX, arguments);
        }

        public void AddFixPositiveSegment(int segmentNumber, string segmentName)
        {
            AddFixSegment(true, segmentNumber, FIX_POSITIVE + segmentName, chartPrefix);
        }

        public void AddFixNegativeSegment(int segmentNumber, string segmentName)
        {
            AddFixSegment(false, segmentNumber, FIX_NEGATIVE + segmentName, chartPrefix);
        }

        private void AddFixSegment(bool positive, int segmentNumber, string name, string prefix)
        {
            SetFixSegments(positive, segmentNumber, name, prefix);
            ChartHelpers.AddSeriesUDF(SeriesCollection, name, chartPrefix + name, Excel.XlAxisGroup.xlPrimary).ReleaseComObject();
        }

        /// <summary>
        /// Segment counterpart of SetFix. It passes the four Segment names and the caller's segment
        /// number instead of the scenario columns and the Segment enum value.
        /// </summary>
        public void SetFixSegments(bool positive, int segmentNumber, string name, string prefix)
        {
            var arguments = new List<string>
            {
                chartPrefix + "Segment1",
                chartPrefix + "Segment2",
                chartPrefix + "Segment3",
                chartPrefix + "Segment4",
                CategoriesClass1,
                segmentNumber.ToString(CultureInfo.InvariantCulture),
                Convert.ToInt16(positive).ToString(CultureInfo.InvariantCulture),
                prefix + "MaxAllowedNegativeBreak",
                prefix + "MaxAllowedPositiveBreak"
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + name, CONTRIBUTION_FIX_SEGMENTS, arguments);
        }

        /// <summary>
        /// Adds four deviation series for one scenario: positive, negative and their reversed
        /// forms. AddLabels later looks up the Positive series by the same scenario name, so this
        /// must run first.
        /// </summary>
        public void AddDeviations(string scenarioName, Segment segment)
        {
            SetDeviations(scenarioName, segment);
            AddDeviationsSeries(scenarioName);
        }

        public void SetDeviations(string scenarioName, Segment segment)
        {
            // One argument list is shared by all four UDF calls below. Only the function differs,
            // so every variant sees the same columns and segment.
            var arguments = new List<string>
            {
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                CategoriesClass1,
                ((int)segment).ToString(CultureInfo.InvariantCulture)
            };

            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Positive" + scenarioName, "ContributionPositive", arguments);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Negative" + scenarioName, "ContributionNegative", arguments);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + REVERSED_NEGATIVE + scenarioName, "ContributionReversedNegative", arguments);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + REVERSED_POSITIVE + scenarioName, "ContributionReversedPositive", arguments);
        }

        public void AddDeviationsSegment(int segmentNumber, string segmentName)
        {
            SetDeviationsSegment(segmentNumber, segmentName);
            AddDeviationsSeries(segmentName);
        }

        /// <summary>
        /// Same four names as SetDeviations, keyed by the segment name and computed by the Segments
        /// UDF variants from the Segment names and segment number.
        /// </summary>
        public void SetDeviationsSegment(int segmentNumber, string segmentName)
        {
            var arguments = new List<string>
            {
                chartPrefix + "Segment1",
                chartPrefix + "Segment2",
                chartPrefix + "Segment3",
                chartPrefix + "Segment4",
                CategoriesClass1,
                segmentNumber.ToString(CultureInfo.InvariantCulture)
            };

            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Positive" + segmentName, "ContributionPositiveSegments", arguments);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Negative" + segmentName, "ContributionNegativeSegments", arguments);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + REVERSED_NEGATIVE + segmentName, "ContributionReversedNegativeSegments", arguments);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + REVERSED_POSITIVE + segmentName, "ContributionReversedPositiveSegments", arguments);
        }

        /// <summary>
        /// Binds one series to each of the four names defined by SetDeviations or
        /// SetDeviationsSegment. Series and name keys match, for example Positive plus the scenario
        /// name.
        /// </summary>
        private void AddDeviationsSeries(string scenarioName)
        {
            ChartHelpers.AddSeriesUDF(SeriesCollection, "Positive" + scenarioName, chartPrefix + "Positive" + scenarioName, Excel.XlAxisGroup.xlPrimary).ReleaseComObject();
            ChartHelpers.AddSeriesUDF(SeriesCollection, "Negative" + scenarioName, chartPrefix + "Negative" + scenarioName, Excel.XlAxisGroup.xlPrimary).ReleaseComObject();
            ChartHelpers.AddSeriesUDF(SeriesCollection, REVERSED_NEGATIVE + scenarioName, chartPrefix + REVERSED_NEGATIVE + scenarioName, Excel.XlAxisGroup.xlPrimary).ReleaseComObject();
            ChartHelpers.AddSeriesUDF(SeriesCollection, REVERSED_POSITIVE + scenarioName, chartPrefix + REVERSED_POSITIVE + scenarioName, Excel.XlAxisGroup.xlPrimary).ReleaseComObject();
        }

        /// <summary>
        /// Order matters. Cumulative feeds Min and Max. Min and the break name feed AxisOffset.
        /// Offset then reads Cumulative and AxisOffset. The series comes last, once its name
        /// exists.
        /// </summary>
        public void AddOffset()
        {
            SetCumulative();
            // Passing false means the Max formula is built without a positive break flag, and the
            // axis offset without a negative one.
            SetMinAndMax(chartPrefix, false);
            SetAxisOffset(chartPrefix, false);
            SetOffset(chartPrefix, chartPrefix);
            AddOffsetSeries();
        }

        /// <summary>
        /// Defines the running total name that the offset, min/max, lines, label values and
        /// difference formulas all take as chartPrefix plus Cumulative.
        /// </summary>
        public void SetCumulative()
        {
            var arguments = new List<string>
            {
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                CategoriesClass1
            };

            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + CUMULATIVE, "ContributionCumulative", arguments);
        }

        /// <summary>
        /// The break limits can come from different prefixes, so one chart can reuse break names
        /// defined for another. AddOffset passes chartPrefix for both.
        /// </summary>
        public void SetOffset(string negativeBreakPrefix, string positiveBreakPrefix)
        {
            var arguments = new List<string>
            {
                chartPrefix + CUMULATIVE,
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                CategoriesClass1,
                AxisOffset,
                negativeBreakPrefix + "MaxAllowedNegativeBreak",
                positiveBreakPrefix + "MaxAllowedPositiveBreak"
            };

            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Offset", "ContributionOffset", arguments);
        }

        /// <summary>
        /// Segment version of AddOffset with the same dependency order, but with cumulative and
        /// offset computed from the Segment names.
        /// </summary>
        public void AddOffsetSegment()
        {
            SetCumulativeSegments();
            SetMinAndMax(chartPrefix, false);
            SetAxisOffset(chartPrefix, false);
            SetOffsetSegments(chartPrefix, chartPrefix);
            AddOffsetSeries();
        }

        public void SetCumulativeSegments()
        {
            var arguments = new List<string>
            {
                chartPrefix + "Segment1",
                chartPrefix + "Segment2",
                chartPrefix + "Segment3",
                chartPrefix + "Segment4",
                CategoriesClass1
            };

            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + CUMULATIVE, "ContributionCumulativeSegments", arguments);
        }

        public void SetOffsetSegments(string negativeBreakPrefix, string positiveBreakPrefix)
        {
            var arguments = new List<string>
            {
                chartPrefix + CUMULATIVE,
                chartPrefix + "Segment1",
                chartPrefix + "Segment2",
                chartPrefix + "Segment3",
                chartPrefix + "Segment4",
                CategoriesClass1,
                AxisOffset,
                negativeBreakPrefix + "MaxAllowedNegativeBreak",
                positiveBreakPrefix + "MaxAllowedPositiveBreak"
            };

            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Offset", "ContributionOffsetSegments", arguments);
        }

        /// <summary>
        /// The axis offset depends on the Min and LabelOffsetMin names under the given prefix and
        /// on the negative break limit. The flag is written as 1 or 0.
        /// </summary>
        public void SetAxisOffset(string prefix, bool hasNegativeBreak)
        {
            var arguments = new List<string>
            {
                prefix + "Min",
                prefix + "LabelOffsetMin",
                prefix + "MaxAllowedNegativeBreak",
                hasNegativeBreak ? "1" : "0"
            };

            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "AxisOffset", "ContributionAxisOffset", arguments);
        }

        /// <summary>
        /// The offset series gets plot order 1 and no fill, so it is drawn first and stays
        /// invisible, leaving only the series plotted after it visible.
        /// </summary>
        private void AddOffsetSeries()
        {
            var offsetSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, "Offset", chartPrefix + "Offset", Excel.XlAxisGroup.xlPrimary);
            offsetSeries.PlotOrder = 1;
            // Format and Fill are taken into locals so each COM object can be released in reverse
            // order after use.
            var format = offsetSeries.Format;
            var fill = format.Fill;
            fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
            fill.ReleaseComObject();
            format.ReleaseComObject();
            offsetSeries.ReleaseComObject();
        }

        /// <summary>
        /// Defines X values from ComparisonColumn1 and plots them against the axis offset name as a
        /// scatter line without markers, drawing the delimiter across the chart.
        /// </summary>
        internal void AddDelimiter(string scenario)
        {
            var arguments = new List<string>
            {
                ComparisonColumn1
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "DelimiterXValues", "DelimiterXValues", arguments);
            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Delimiter", AxisOffset, Excel.XlAxisGroup.xlPrimary);
            // XValues is set to the name reference, so the points follow the DelimiterXValues
            // formula whenever it recalculates.
            series.XValues = chartPrefix + "DelimiterXValues";
            series.ChartType = Excel.XlChartType.xlXYScatterLinesNoMarkers;
        }

        /// <summary>
        /// Per-segment delimiter: both the X values name and the series name carry the segment
        /// name, so several segments can each have one.
        /// </summary>
        internal void AddDelimiterSegment(int segmentNumber, string segmentName)
        {
            var arguments = new List<string>
            {
                chartPrefix + "Segment1",
                chartPrefix + "Segment2",
                chartPrefix + "Segment3",
                chartPrefix + "Segment4",
                segmentNumber.ToString(CultureInfo.InvariantCulture)
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "DelimiterXValues" + segmentName, "DelimiterXValuesSegments", arguments);
            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Delimiter" + segmentName, AxisOffset, Excel.XlAxisGroup.xlPrimary);
            series.XValues = chartPrefix + "DelimiterXValues" + segmentName;
            series.ChartType = Excel.XlChartType.xlXYScatterLinesNoMarkers;
        }

        public void AddCategories()
        {
            // Defined as a plain formula over the categories column rather than through the UDF
            // helper.
            WorksheetHelpers.AddNameToActiveWorksheet(Name + "Categories", "Categories(" + chartPrefix + "CategoriesColumn)", true);
        }

        /// <summary>
        /// SetLabels writes the label value and label position names. AddLabelsSeries then adds the
        /// four label series and reorders them against the scenario's deviation series.
        /// </summary>
        public void AddLabels(string scenarioName, bool absolute, string absoluteFormat, string relativeFormat, Style style)
        {
            SetLabels(absolute, absoluteFormat, relativeFormat);
            AddLabelsSeries(scenarioName, style);
        }

        public void AddLabelsSegments(string segmentName, bool absolute, string absoluteFormat, string relativeFormat, Style style)
        {
            SetLabelsSegments(absolute, absoluteFormat, relativeFormat);
            AddLabelsSeries(segmentName, style);
        }

        /// <summary>
        /// Label values are defined first. This method does not itself pass the LabelsValues name
        /// on, so the label UDFs are defined the same way whatever the value format flags are.
        /// </summary>
        public void SetLabels(bool absolute, string absoluteFormat, string relativeFormat)
        {
            SetLabelValues(absolute, absoluteFormat, relativeFormat);

            // Comparison columns come before BaseColumn here, unlike most other argument lists in
            // this class, and the label UDFs receive them in this order.
            var arguments = new List<string>
            {
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                BaseColumn,
                CategoriesClass1
            };

            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + LABELS_POSITIVE, "ContributionLabelsPositive", arguments);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + LABELS_NEGATIVE, "ContributionLabelsNegative", arguments);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + LABELS_FIXPOSITIVE, "ContributionLabelsFixPositive", arguments);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + LABELS_FIXNEGATIVE, "ContributionLabelsFixNegative", arguments);
        }

        public void SetLabelsSegments(bool absolute, string absoluteFormat, string relativeFormat)
        {
            SetLabelValuesSegments(absolute, absoluteFormat, relativeFormat);

            var arguments = new List<string>
            {
                chartPrefix + "Segment1",
                chartPrefix + "Segment2",
                chartPrefix + "Segment3",
                chartPrefix + "Segment4",
                CategoriesClass1
            };

            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + LABELS_POSITIVE, "ContributionLabelsPositiveSegments", arguments);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + LABELS_NEGATIVE, "ContributionLabelsNegativeSegments", arguments);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + LABELS_FIXPOSITIVE, "ContributionLabelsFixPositiveSegments", arguments);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + LABELS_FIXNEGATIVE, "ContributionLabelsFixNegativeSegments", arguments);
        }

        /// <summary>
        /// Each label series shows its category name instead of its value, and negative labels sit
        /// at the inside end while positive ones sit at the inside base. Fix labels are bold.
        /// </summary>
        private void AddLabelsSeries(string scenarioName, Style style)
        {
            var positiveLabels = ChartHelpers.AddSeriesUDF(SeriesCollection, LABELS_POSITIVE, chartPrefix + LABELS_POSITIVE, Excel.XlAxisGroup.xlPrimary);
            ApplyDataLabels(positiveLabels, style, Excel.XlDataLabelPosition.xlLabelPositionInsideBase);
            positiveLabels.ReleaseComObject();

            var negativeLabels = ChartHelpers.AddSeriesUDF(SeriesCollection, LABELS_NEGATIVE, chartPrefix + LABELS_NEGATIVE, Excel.XlAxisGroup.xlPrimary);
            ApplyDataLabels(negativeLabels, style, Excel.XlDataLabelPosition.xlLabelPositionInsideEnd);
            negativeLabels.ReleaseComObject();
            
            var fixLabelsPositive = ChartHelpers.AddSeriesUDF(SeriesCollection, LABELS_FIXPOSITIVE, chartPrefix + LABELS_FIXPOSITIVE, Excel.XlAxisGroup.xlPrimary);
            ApplyDataLabels(fixLabelsPositive, style, Excel.XlDataLabelPosition.xlLabelPositionInsideBase, true);
            fixLabelsPositive.ReleaseComObject();
            
            var fixLabelsNegative = ChartHelpers.AddSeriesUDF(SeriesCollection, LABELS_FIXNEGATIVE, chartPrefix + LABELS_FIXNEGATIVE, Excel.XlAxisGroup.xlPrimary);

            // The negative fix labels series has its fill hidden, so only its data labels show.
            var fill = fixLabelsNegative.Fill;
            fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
            fill.ReleaseComObject();

            ApplyDataLabels(fixLabelsNegative, style, Excel.XlDataLabelPosition.xlLabelPositionInsideEnd, true);
            fixLabelsNegative.ReleaseComObject();

            // SeriesCollection.Item looks series up by name. Those names are the keys used when
            // adding them, so the Positive series for this scenario must already exist from
            // AddDeviations or AddDeviationsSegment.
            var firstFixSeries = SeriesCollection.Item(LABELS_FIXPOSITIVE);
            var firstFixOrder = firstFixSeries.PlotOrder;
            firstFixSeries.ReleaseComObject();

            var fixNegative = SeriesCollection.Item(LABELS_FIXNEGATIVE);
            var scenarioPositive = SeriesCollection.Item("Positive" + scenarioName);
            var negativeLabelSeries = SeriesCollection.Item(LABELS_NEGATIVE);
            // Both negative label series get the plot order just after the scenario's positive
            // series, so they draw in place of the later position each would otherwise take.
            negativeLabelSeries.PlotOrder = scenarioPositive.PlotOrder + 1;
            fixNegative.PlotOrder = scenarioPositive.PlotOrder + 1;

            negativeLabelSeries.ReleaseComObject();
            scenarioPositive.ReleaseComObject();
            fixNegative.ReleaseComObject();
            fixLabelsNegative.ReleaseComObject();
        }

        /// <summary>
        /// Double quotes in each format are replaced by a pipe and the result is wrapped in quotes
        /// so it fits in the formula as a string literal, for example 0"%" becomes "0|%|".
        /// </summary>
        public void SetLabelValues(bool absolute, string absoluteFormat, string relativeFormat)
        {
            var arguments = new List<string>
            {
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                chartPrefix + CUMULATIVE,
                CategoriesClass1,
                Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture),
                "\"" + absoluteFormat.Replace("\"", "|") + "\"",
                "\"" + relativeFormat.Replace("\"", "|") + "\""
            };
            
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "LabelsValues", "ContributionLabelsValues", arguments);
        }

        /// <summary>
        /// Same as SetLabelValues, with the Segment names in place of the base and comparison
        /// columns.
        /// </summary>
        public void SetLabelValuesSegments(bool absolute, string absoluteFormat, string relativeFormat)
        {
            var arguments = new List<string>
            {
                chartPrefix + "Segment1",
                chartPrefix + "Segment2",
                chartPrefix + "Segment3",
                chartPrefix + "Segment4",
                chartPrefix + CUMULATIVE, 
                CategoriesClass1,
                Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture),
                "\"" + absoluteFormat.Replace("\"", "|") + "\"",
                "\"" + relativeFormat.Replace("\"", "|") + "\""
            };

            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "LabelsValues", "ContributionLabelsValuesSegments", arguments);
        }

        /// <summary>
        /// Applies the shared label styling, then switches the labels to show the category name and
        /// hide the value. Bold is optional and used for the fix labels.
        /// </summary>
        private static void ApplyDataLabels(Excel.Series series, Style style, Excel.XlDataLabelPosition position, bool bold = false)
        {
            ChartHelpers.ApplyDataLabels(series, style, position);
            ((Excel.DataLabels)series.DataLabels(Type.Missing)).ShowCategoryName = true;
            ((Excel.DataLabels)series.DataLabels(Type.Missing)).ShowValue = false;
            if (bold)
            {
                ((Excel.DataLabels)series.DataLabels(Type.Missing)).Font.Bold = true;
            }
        }

        /// <summary>
        /// Adds an invisible stacked offset series and a visible axis line series, both on the
        /// secondary axis group. The stacked type follows the chart shape: columns for Column, bars
        /// otherwise.
        /// </summary>
        public void AddAxis(ChartShape chartShape, int height, int fontsize, bool semantic)
        {
            // The axis offset series and the axis formula are defined first because both series
            // below are bound to those names.
            SetAxisOffsetSeries();
            SetAxis(chartPrefix, height, fontsize, semantic);
            var axisOffsetSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, "AxisOffsetSeries", chartPrefix + "AxisOffsetSeries", Excel.XlAxisGroup.xlSecondary);
            axisOffsetSeries.Format.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
            axisOffsetSeries.ChartType = chartShape == ChartShape.Column ? Excel.XlChartType.xlColumnStacked : Excel.XlChartType.xlBarStacked;
            var axisSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, "Axis", chartPrefix + "Axis", Excel.XlAxisGroup.xlSecondary);
            axisSeries.Format.Line.Visible = Microsoft.Office.Core.MsoTriState.msoTrue;
            axisSeries.ReleaseComObject();
        }

        /// <summary>
        /// The first input is ComparisonColumn1 for a contribution deviation chart and Segment1 for
        /// any other option.
        /// </summary>
        public void SetAxisOffsetSeries()
        {
            var category = ChartOptions == ChartOptions.ContributionDeviation ? ComparisonColumn1 : Segment1;
            var arguments = new List<string>
            {
                category,
                AxisOffset
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "AxisOffsetSeries", "ContributionAxisOffsetSeries", arguments);
        }

        /// <summary>
        /// Height, font size and the 1/0 semantic flag are passed as invariant-culture text, so the
        /// UDF receives plain numbers.
        /// </summary>
        public void SetAxis(string prefix, int height, int fontsize, bool semantic)
        {
            var arguments = new List<string>
            {
                ChartOptions == ChartOptions.ContributionDeviation ? ComparisonColumn1 : chartPrefix + "Segment1",
                prefix + "Max",
                AxisOffset,
                prefix + "MaxAllowedNegativeBreak",
                prefix + "MaxAllowedPositiveBreak",
                height.ToString(CultureInfo.InvariantCulture),
                fontsize.ToString(CultureInfo.InvariantCulture),
                semantic ? "1" : "0"
            };

            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Axis", "ContributionAxis", arguments);
        }

        /// <summary>
        /// Plots scatter points with the line hidden and draws a plus-direction X error bar of
        /// fixed length 1.67 on each, 0.75 pt wide without caps, so only short horizontal strokes
        /// appear.
        /// </summary>
        public void AddLines()
        {
            SetLines(chartPrefix, chartPrefix);
            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Lines", chartPrefix + "LinesValues", Excel.XlAxisGroup.xlSecondary);
            series.ChartType = Excel.XlChartType.xlXYScatterLinesNoMarkers;
            series.XValues = chartPrefix + "LinesXvalues";
            series.Format.Line.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
            series.ErrorBar(Excel.XlErrorBarDirection.xlX, Excel.XlErrorBarInclude.xlErrorBarIncludePlusValues, Excel.XlErrorBarType.xlErrorBarTypeFixedValue, 1.67, System.Type.Missing);
            var errorBar = series.ErrorBars;
            errorBar.Format.Line.Weight = 0.75f;
            errorBar.Format.Line.ForeColor.RGB = 11119017;
            errorBar.EndStyle = Excel.XlEndStyleCap.xlNoCap;
            series.ReleaseComObject();
        }

        /// <summary>
        /// LinesXValues is a plain formula over the chosen category column. LinesValues is a UDF
        /// over the axis offset, cumulative and the two break limits, appended in that order.
        /// </summary>
        public void SetLines(string negativeBreakPrefix, string positiveBreakPrefix)
        {
            var arguments = new List<string>
            {
                AxisOffset,
                chartPrefix + CUMULATIVE
            };

            var category = ChartOptions == ChartOptions.ContributionDeviation ? ComparisonColumn1 : chartPrefix + "Segment1";
            WorksheetHelpers.AddNameToActiveWorksheet(Name + "LinesXValues", "ContributionLinesXValues(" + category + ")", true);
            arguments.Add(negativeBreakPrefix + "MaxAllowedNegativeBreak");
            arguments.Add(positiveBreakPrefix + "MaxAllowedPositiveBreak");
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "LinesValues", "ContributionLinesValues", arguments);
        }

        /// <summary>
        /// One list is reused. Min is defined from Cumulative alone, then the same list gains the
        /// positive break name and a 1/0 flag before Max is defined, so the Min call must stay
        /// first.
        /// </summary>
        public void SetMinAndMax(string prefix, bool hasPositiveBreak)
        {
            var arguments = new List<string>
            {
                chartPrefix + CUMULATIVE
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Min", "MinFromSeries", arguments);
            
            arguments.Add(prefix + "MaxAllowedPositiveBreak");
            arguments.Add(hasPositiveBreak ? "1" : "0");
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Max", "MaxFromSeriesWithBreak", arguments);
        }

        /// <summary>
        /// Defines four Y names for difference number n from the two calculated indexes. Y1 and Y2
        /// use the axis offset and break limits. LabelY1 and LabelY2 reuse the list with those
        /// three entries set to 0.
        /// </summary>
        internal void SetDifferenceHighlight(string prefix, int number)
        {
            var arguments = new List<string>
            {
                chartPrefix + $"Difference{number}CalculatedIndex1",
                chartPrefix + CUMULATIVE,
                AxisOffset,
                prefix + "MaxAllowedNegativeBreak",
                prefix + "MaxAllowedPositiveBreak"
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + $"Difference{number}Y1", "ContributionDifferenceY", arguments);
            // Entries 2 to 4 are the axis offset and the two break names. Zeroing them gives label
            // positions that ignore the offset and breaks, for example Difference2LabelY1 when
            // number is 2.
            arguments[2] = "0";
            arguments[3] = "0";
            arguments[4] = "0";
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + $"Difference{number}LabelY1", "ContributionDifferenceY", arguments);

            // Switching to the second index requires restoring entries 2 to 4, because the label
            // call above left them at 0.
            arguments[0] = chartPrefix + $"Difference{number}CalculatedIndex2";
            arguments[2] = AxisOffset;
            arguments[3] = prefix + "MaxAllowedNegativeBreak";
            arguments[4] = prefix + "MaxAllowedPositiveBreak";
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + $"Difference{number}Y2", "ContributionDifferenceY", arguments);
            arguments[2] = "0";
            arguments[3] = "0";
            arguments[4] = "0";
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + $"Difference{number}LabelY2", "ContributionDifferenceY", arguments);
        }

        /// <summary>
        /// Defines absolute and relative label names for difference number n from the two label Y
        /// names. The same list is reused with the 1/0 flag at index 3 switched to 0 and the format
        /// at index 4 replaced.
        /// </summary>
        internal void SetDifferenceHighlightLabel(string absoluteFormat, string relativeFormat, int number, bool shouldOffset)
        {
            var arguments = new List<string>
            {
                chartPrefix + CUMULATIVE,
                chartPrefix + $"Difference{number}LabelY1",
                chartPrefix + $"Difference{number}LabelY2",
                "1",
                "\"" + ChartHelpers.GetUdfLabelFormat(absoluteFormat).Replace("\"", "|") + "\"",
                chartPrefix + "MaxAllowedPositiveBreak",
                shouldOffset ? "1" : "0"
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + $"Difference{number}AbsoluteLabel", "ContributionDifferenceLabel", arguments);
            arguments[3] = "0";
            // The relative format comes from FormatHelpers as given, without the quote wrapping
            // applied to the absolute format above.
            arguments[4] = FormatHelpers.GetDiffereceHighlightRelativeFormat(relativeFormat);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + $"Difference{number}RelativeLabel", "ContributionDifferenceLabel", arguments);
        }
    }
}
