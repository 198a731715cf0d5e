/*
 * Builds the series of an Excel plus-minus chart in two steps: it defines workbook names (Name
 * plus a suffix) through WorksheetHelpers, each tied to a named worksheet function and a
 * positional argument list, and it adds chart series whose values point at chartPrefix plus the
 * same suffix. Every series therefore depends on its name having been set up first, and some
 * series also read shared names from other methods, such as DotYValues, OutlierValues, Max and the
 * LabelOffsetMin/LabelOffsetMax names. The chartOrientation field set in the constructor drives
 * the layout. Vertical charts turn series into XY scatter, taking Y from DotYValues and carrying
 * the data on the X axis. Horizontal charts keep the chart type they are given and place labels
 * above or below.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using Chart = Microsoft.Office.Interop.Excel.Chart;
using XlDataLabelPosition = Microsoft.Office.Interop.Excel.XlDataLabelPosition;

namespace MimeRo.VisualizationLogic.SeriesConstructors
{
    /// <summary>
    /// Relies on Name, chartPrefix, SeriesCollection, the column properties and MinLimit/MaxLimit
    /// from Constructor. Every suffix it registers under Name is read back under chartPrefix.
    /// </summary>
    internal class PlusMinusConstructor : Constructor
    {
        /// <summary>
        /// Fixed for the life of the instance; the methods branch on it to pick the series type,
        /// the axis mapping and the label positions.
        /// </summary>
        private readonly ChartOrientation chartOrientation;

        public PlusMinusConstructor(string name, Microsoft.Office.Interop.Excel.Chart chart, ChartOrientation chartOrientation) : base(name, chart)
        {
            this.chartOrientation = chartOrientation;
        }

        /// <summary>
        /// Adds the Positive and Negative series for one scenario over the whole segment, since -1
        /// is passed for both scenario bounds. It then adds a delimiter line and, on request, a
        /// zero series for the same scenario.
        /// </summary>
        public void AddDeviations(bool absolute, Segment segment, string scenarioName, XlChartType xlChartType, bool addZeros=false)
        {
            SetDeviations(absolute, segment, scenarioName, -1, -1, xlChartType);

            // A delimiter appears only on horizontal charts and never before the first segment, so
            // it marks the border between segments.
            if (IsDelimiterNeeded(segment))
            {
                AddDelimiter();
            }

            if (addZeros)
            {
                AddZeros(segment, scenarioName);
            }
        }

        /// <summary>
        /// Returns true only for a horizontal chart whose segment is anything other than
        /// Segment.First.
        /// </summary>
        private bool IsDelimiterNeeded(Segment segment)
        {
            return chartOrientation == ChartOrientation.Horizontal && (segment != Segment.First);
        }

        /// <summary>
        /// Positive is always handled before Negative. For each one, the name is set up first and
        /// then the series that reads it is added with the caller's chart type.
        /// </summary>
        private void SetDeviations(bool absolute, Segment segment, string scenario, int segmentStart, int segmentEnd, XlChartType chartType)
        {
            // Only line-with-markers charts get the dot treatment; every other chart type keeps
            // the plain series.
            bool useDotDeviations = (chartType == XlChartType.xlLineMarkers);
            SetDeviation(absolute, segment, scenario, segmentStart, segmentEnd, "Positive");

            // Example: with scenario "PY" the series is called "PositivePY" and reads chartPrefix
            // + "PositivePY", which matches the name SetDeviation registers as Name + "Positive" +
            // "PY".
            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, $"Positive{scenario}", $"{chartPrefix}Positive{scenario}", XlAxisGroup.xlPrimary);
            series.ChartType = chartType;
            if (useDotDeviations)
                SetDotDeviations(scenario, series, "Positive");

            SetDeviation(absolute, segment, scenario, segmentStart, segmentEnd, "Negative");
            series = ChartHelpers.AddSeriesUDF(SeriesCollection, $"Negative{scenario}", $"{chartPrefix}Negative{scenario}", XlAxisGroup.xlPrimary);
            series.ChartType = chartType;
            if (useDotDeviations)
                SetDotDeviations(scenario, series, "Negative");
        }

        /// <summary>
        /// Registers Name + deviation + scenarioName using the function "PlusMinus" + deviation, so
        /// "Positive" and "Negative" select different functions that receive the same arguments.
        /// </summary>
        public void SetDeviation(bool absolute, Segment segment, string scenarioName, int scenarioStart, int scenarioEnd, string deviation)
        {
            // The arguments are positional: categories, base and three comparison columns, the
            // segment as its integer value, the scenario bounds, the absolute flag as 1 or 0, then
            // the min and max limits. Reordering them changes what the function receives.
            var parameters = new List<string>
            {
                CategoriesClass1,
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                ((int) segment).ToString(CultureInfo.InvariantCulture),
                scenarioStart.ToString(CultureInfo.InvariantCulture),
                scenarioEnd.ToString(CultureInfo.InvariantCulture),
                Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture),
                MinLimit,
                MaxLimit
            };
            // The trailing empty string is passed unchanged to the helper in every call in this
            // class.
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + deviation + scenarioName, "PlusMinus" + deviation, parameters, "");
        }

        /// <summary>
        /// Turns a deviation series into dots that hang from a minus-side error bar, whose amounts
        /// come from the name deviation + scenarioName.
        /// </summary>
        private void SetDotDeviations(string scenarioName, Series series, string deviation)
        {
            // Vertical charts plot the deviation on X against the shared DotYValues on Y, and the
            // connecting line is hidden so only the points remain.
            if (chartOrientation == ChartOrientation.Vertical)
            {
                series.ChartType = XlChartType.xlXYScatter;
                series.Values = chartPrefix + "DotYValues";
                series.XValues = chartPrefix + deviation + scenarioName;
                series.Format.Line.Visible = MsoTriState.msoFalse;
            }
            ChartHelpers.SetErrorBars(series, deviation + scenarioName, chartPrefix, chartOrientation, XlErrorBarInclude.xlErrorBarIncludeMinusValues);
        }

        /// <summary>
        /// Registers the shared OutlierValues name from ComparisonColumn1 and a fixed 0. Every
        /// outlier series added by AddOutliers reads it, so it has to exist before them.
        /// </summary>
        public void AddOutlierValues()
        {
            var parameters = new List<string> { ComparisonColumn1, 0.ToString(CultureInfo.InvariantCulture) };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "OutlierValues", "FixedValueSeries", parameters, "");
        }

        /// <summary>
        /// Runs in a fixed order. The outlier names come first, then the error-bar names whose
        /// formulas refer to them, and then the series whose error bars read those names. The
        /// inverted variant is added in each step only when useInvertedOutliers is set.
        /// </summary>
        public void AddOutliers(bool absolute, Segment segment, string scenario, int scenarioStart, int scenarioEnd, string deviation, XlChartType chartType, bool useInvertedOutliers, string prefix)
        {
            SetOutlierNames(scenario, deviation, absolute, scenarioStart, scenarioEnd, segment, useInvertedOutliers);
            SetErrorBars(scenario, deviation, prefix, false);
            if(useInvertedOutliers)
                SetErrorBars(scenario, deviation, prefix, true);

            // Both the normal and the inverted outlier series take their values from
            // OutlierValues; only their error-bar names differ.
            var outliers = ChartHelpers.AddSeriesUDF(SeriesCollection, deviation+ scenario + "Outliers", chartPrefix + "OutlierValues", XlAxisGroup.xlPrimary);
            FormatOutliers(scenario, deviation, chartType, outliers, false);

            if(useInvertedOutliers)
            {
                var invertedOutliers = ChartHelpers.AddSeriesUDF(SeriesCollection, deviation + scenario + "InvertedOutliers", chartPrefix + "OutlierValues", XlAxisGroup.xlPrimary);
                FormatOutliers(scenario, deviation, chartType, invertedOutliers, true);
            }
        }

        /// <summary>
        /// Always registers the normal outlier name and adds the inverted one only on request, so a
        /// caller that skips inversion gets no InvertedOutlier name.
        /// </summary>
        public void SetOutlierNames(string scenario, string deviation, bool absolute, int scenarioStart, int scenarioEnd, Segment segment, bool useInvertedOutliers)
        {
            SetOutlierName(scenario, deviation, absolute, scenarioStart, scenarioEnd, segment, false);

            if(useInvertedOutliers)
                SetOutlierName(scenario, deviation, absolute, scenarioStart, scenarioEnd, segment, true);
        }

        /// <summary>
        /// Uses the same eleven arguments as SetDeviation plus two flags, inverted and positive,
        /// each passed as 1 or 0. The result is registered under an "Outlier" or "InvertedOutlier"
        /// suffix.
        /// </summary>
        private void SetOutlierName(string scenario, string deviation, bool absolute, int scenarioStart, int scenarioEnd, Segment segment, bool inverted)
        {
            // Only the exact string "Positive" counts as positive; any other deviation text is
            // treated as negative.
            bool isPositive = (deviation == "Positive");

            var parameters = new List<string>
            {
                CategoriesClass1,
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                ((int) segment).ToString(CultureInfo.InvariantCulture),
                scenarioStart.ToString(CultureInfo.InvariantCulture),
                scenarioEnd.ToString(CultureInfo.InvariantCulture),
                Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture),
                MinLimit,
                MaxLimit,
                Convert.ToInt16(inverted).ToString(CultureInfo.InvariantCulture),
                Convert.ToInt16(isPositive).ToString(CultureInfo.InvariantCulture)
            };

            var suffix = inverted ? "InvertedOutlier" : "Outlier";

            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + deviation + scenario + suffix, "PlusMinusOutliers", parameters, "");
        }

        /// <summary>
        /// Builds a plain formula, not a function call, that adds the label offset to the outlier
        /// or subtracts it. Inverting swaps which offset form is used.
        /// </summary>
        public void SetErrorBars(string scenario, string deviation, string prefix, bool inverted)
        {
            var formula = "";
            // Example with prefix "X", chartPrefix "C" and scenario "PY": normal Positive gives
            // "XLabelOffsetMax+CPositivePYOutlier", and normal Negative gives
            // "-1*(XLabelOffsetMin-CNegativePYOutlier)". The inverted variants swap these two
            // shapes.
            if(deviation == "Positive")
            {
                if(inverted)
                    formula = "-1*("+prefix+"LabelOffsetMin-"+ chartPrefix + deviation + scenario + "InvertedOutlier)";
                else
                    formula = prefix+"LabelOffsetMax+" + chartPrefix + deviation + scenario + "Outlier";
            }
            else
            {
                if(inverted)
                    formula = prefix+"LabelOffsetMax+" + chartPrefix + deviation + scenario + "InvertedOutlier";
                else
                    formula = "-1*("+prefix+"LabelOffsetMin-" + chartPrefix + deviation + scenario + "Outlier)";
            }
            // The "EB" and "InvertedEB" suffixes are the ones FormatOutliers passes on to
            // ChartHelpers.SetErrorBars.
            var name = inverted ? Name + deviation + scenario + "InvertedEB" : Name + deviation + scenario + "EB";

            WorksheetHelpers.AddNameToActiveWorksheet(name, formula, true);
        }

        /// <summary>
        /// Shows an outlier as a plus-side error bar with a triangle arrowhead. The marker is
        /// removed, so only the arrow is visible.
        /// </summary>
        private void FormatOutliers(string scenario, string deviation, XlChartType chartType, Series outliers, bool inverted)
        {
            // The caller's type is set first and then replaced by XY scatter on vertical charts.
            outliers.ChartType = chartType;

            if (chartOrientation == ChartOrientation.Vertical)
            {
                outliers.ChartType = XlChartType.xlXYScatter;
                outliers.Values = chartPrefix + "DotYValues";
                outliers.XValues = chartPrefix + "OutlierValues";

                outliers.Format.Line.Visible = MsoTriState.msoFalse;
            }

            outliers.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
            var suffix = inverted ? "InvertedEB" : "EB";
            // Uses plus values only, whereas deviation dots use minus values, so outlier arrows
            // point the other way from the dot stems.
            ChartHelpers.SetErrorBars(outliers, deviation + scenario + suffix, chartPrefix, chartOrientation, XlErrorBarInclude.xlErrorBarIncludePlusValues);
            outliers.ErrorBars.Format.Line.EndArrowheadStyle = MsoArrowheadStyle.msoArrowheadTriangle;
        }

        /// <summary>
        /// Registers and plots a zero series for one scenario. The same -1 scenario bounds as
        /// AddDeviations are passed, but there are no categories and no limit arguments.
        /// </summary>
        private void AddZeros(Segment segment, string scenarioName)
        {
            var parameters = new List<string>
            {
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                ((int) segment).ToString(CultureInfo.InvariantCulture),
                "-1",
                "-1"
            };
            // The series below reads chartPrefix + "Zeros" + scenarioName, which matches the name
            // registered here.
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Zeros" + scenarioName, "PlusMinusZeros", parameters, "");
            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, $"Zeros{scenarioName}", $"{chartPrefix}Zeros{scenarioName}", XlAxisGroup.xlPrimary);
            // On horizontal charts the series keeps whatever type it is created with; only
            // vertical charts switch it to scatter dots without a line.
            if (chartOrientation == ChartOrientation.Vertical)
            {
                series.ChartType = XlChartType.xlXYScatter;
                series.Values = chartPrefix + "DotYValues";
                series.XValues = chartPrefix + "Zeros" + scenarioName;
                series.Format.Line.Visible = MsoTriState.msoFalse;
            }
        }

        /// <summary>
        /// The PlusMinusDot task gets two label series, positive above and negative below. Every
        /// other task gets one Labels series drawn first and labelled at the outside end.
        /// </summary>
        public void AddLabels(bool absolute, LabelDensity labelDensity, ChartTask task, Standards.Style style)
        {
            if (task == ChartTask.PlusMinusDot)
            {
                SetDotLabels(absolute, labelDensity);
                AddDotLabels("Positive", XlDataLabelPosition.xlLabelPositionAbove, style);
                AddDotLabels("Negative", XlDataLabelPosition.xlLabelPositionBelow, style);
            }
            else
            {
                // The name must be registered before the series that reads chartPrefix + "Labels".
                SetLabels(absolute, labelDensity);
                var labels = ChartHelpers.AddSeriesUDF(SeriesCollection, "Labels", chartPrefix + "Labels", XlAxisGroup.xlPrimary);
                labels.Format.Fill.Visible = MsoTriState.msoFalse;
                // PlotOrder 1 places this series first among series of its type.
                labels.PlotOrder = 1;
                ChartHelpers.ApplyDataLabels(labels, style, XlDataLabelPosition.xlLabelPositionOutsideEnd, "");
            }
        }

        /// <summary>
        /// Registers PositiveLabels and NegativeLabels from one argument list. The two calls differ
        /// only in the last argument, which is the max limit for positive and the min limit for
        /// negative.
        /// </summary>
        public void SetDotLabels(bool absolute, LabelDensity labelDensity)
        {
            var parameters = new List<string>
            {
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture),
                ((int) labelDensity).ToString(CultureInfo.InvariantCulture),
                MaxLimit
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "PositiveLabels", "PlusMinusPositiveLabels", parameters, "");
            // Index 6 is the last of the seven arguments. It is overwritten only after the
            // positive name has been registered, so the order of these lines matters.
            parameters[6] = MinLimit;
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "NegativeLabels", "PlusMinusNegativeLabels", parameters, "");
        }

        /// <summary>
        /// Same arguments as the positive dot labels, but registered once as Labels through
        /// PlusMinusLabels.
        /// </summary>
        public void SetLabels(bool absolute, LabelDensity labelDensity)
        {
            var parameters = new List<string>
            {
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture),
                ((int) labelDensity).ToString(CultureInfo.InvariantCulture),
                MaxLimit
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Labels", "PlusMinusLabels", parameters, "");
        }

        /// <summary>
        /// Adds a series with no fill, line or marker, so only its data labels show. It reads the
        /// PositiveLabels or NegativeLabels name set up by SetDotLabels.
        /// </summary>
        private void AddDotLabels(string deviation, XlDataLabelPosition labelPosition, Standards.Style style)
        {
            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, deviation + "Labels", chartPrefix + deviation + "Labels", XlAxisGroup.xlPrimary);
            series.Format.Fill.Visible = MsoTriState.msoFalse;
            series.Format.Line.Visible = MsoTriState.msoFalse;
            series.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;

            // The requested position is used only on horizontal charts; vertical charts always put
            // the labels at the outside end.
            if (chartOrientation == ChartOrientation.Horizontal)
                ChartHelpers.ApplyDataLabels(series, style, labelPosition, "");
            else
                ChartHelpers.ApplyDataLabels(series, style, XlDataLabelPosition.xlLabelPositionOutsideEnd, "");
        }

        /// <summary>
        /// Registers the delimiter values and adds a line-only scatter series named "Delimiter".
        /// Its other coordinate is the array constant {0}, a single zero.
        /// </summary>
        private void AddDelimiter()
        {
            SetDelimiter();
            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Delimiter", "={0}", XlAxisGroup.xlPrimary);
            series.ChartType = XlChartType.xlXYScatterLinesNoMarkers;
            // Horizontal charts read the delimiter positions as X with zero as Y. The vertical
            // branch swaps the two axes.
            if (chartOrientation == ChartOrientation.Horizontal)
                series.XValues = chartPrefix + "DelimiterXValues";
            else
            {
                series.Values = chartPrefix + "DelimiterXValues";
                series.XValues = "={0}";
            }
        }

        /// <summary>
        /// The delimiter positions depend only on ComparisonColumn1.
        /// </summary>
        public void SetDelimiter()
        {
            var parameters = new List<string>
            {
                ComparisonColumn1
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "DelimiterXValues", "DelimiterXValues", parameters, "");
        }

        /// <summary>
        /// Registers the shared DotYValues name. It supplies the Y values of every vertical scatter
        /// series in this class, so it must exist before any of them is added.
        /// </summary>
        public void AddDotYValues()
        {
            var parameters = new List<string>
            {
                ComparisonColumn1
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "DotYValues", "PlusMinusDotYValues", parameters, "");
        }

        /// <summary>
        /// Adds a clustered bar series named "Zeros" that reads the Max name registered by
        /// SetMinAndMax.
        /// </summary>
        public void AddBlankSeries()
        {
            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Zeros", chartPrefix + "Max", XlAxisGroup.xlPrimary);
            series.ChartType = XlChartType.xlBarClustered;
        }

        /// <summary>
        /// Registers Max through MaxInv and then Min through MinInv. The two share the base and
        /// comparison columns and the absolute flag and differ only in the limit passed.
        /// </summary>
        public void SetMinAndMax(bool absolute)
        {
            var parameters = new List<string>
            {
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture),
                MaxLimit
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Max", "MaxInv", parameters, "");
            // Index 5 is the last argument, so MaxLimit is swapped for MinLimit only after Max has
            // been registered.
            parameters[5] = MinLimit;
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Min", "MinInv", parameters, "");
        }

        /// <summary>
        /// Adds five positive and five negative outlier label series. Their series-name names are
        /// first registered as the constant 1, the series are created, and then the same names are
        /// redefined through PlusMinusOutlierLabelName.
        /// </summary>
        public void AddOutlierLabels(bool absolute, Segment segment, int scenarioStart, int scenarioEnd, string format, string prefix)
        {
            SetOutlierLabelNames(absolute, segment, scenarioStart, scenarioEnd, format, prefix, true);
            for(int a = 1; a <= 5; a++)
            {
                AddOutlierLabel("Positive", a.ToString(), format);
                AddOutlierLabel("Negative", a.ToString(), format);
            }
            // The second pass registers the same value names again and replaces each constant
            // series name with the formatted label name.
            SetOutlierLabelNames(absolute, segment, scenarioStart, scenarioEnd, format, prefix, false);
        }

        /// <summary>
        /// Numbers the labels 1 to 5 for each sign, so each call registers ten value names and ten
        /// series-name names.
        /// </summary>
        public void SetOutlierLabelNames(bool absolute, Segment segment, int scenarioStart, int scenarioEnd, string format, string prefix, bool useFixedSeriesName)
        {
            for(int a = 1; a <= 5; a++)
            {
                SetOutlierLabelName(absolute, segment, "Positive", scenarioStart, scenarioEnd, format, a.ToString(), prefix, useFixedSeriesName);
                SetOutlierLabelName(absolute, segment, "Negative", scenarioStart, scenarioEnd, format, a.ToString(), prefix, useFixedSeriesName);
            }
        }

        /// <summary>
        /// Registers Name + deviation + "OutlierLabel" + count + "Value" through
        /// PlusMinusOutlierLabel. It also registers the series-name name without the "Value"
        /// suffix, either as a constant or through a function.
        /// </summary>
        public void SetOutlierLabelName(bool absolute, Segment segment, string deviation, int scenarioStart, int scenarioEnd, string format, string count, string prefix, bool useFixedSeriesName)
        {
            var nameValue = deviation + "OutlierLabel" + count + "Value";
            var nameSeries = deviation + "OutlierLabel" + count;

            bool isPositive = (deviation == "Positive");
            // Positive labels use MaxLimit and the prefix's LabelOffsetMax; any other deviation
            // uses MinLimit and LabelOffsetMin.
            var max = isPositive ? MaxLimit : MinLimit;
            var labelOffset = prefix + (isPositive ? "LabelOffsetMax" : "LabelOffsetMin");

            var parameters = new List<string>
            {
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                ((int) segment).ToString(CultureInfo.InvariantCulture),
                scenarioStart.ToString(CultureInfo.InvariantCulture),
                scenarioEnd.ToString(CultureInfo.InvariantCulture),
                Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture),
                max,
                count,
                Convert.ToInt16(isPositive).ToString(CultureInfo.InvariantCulture),
                labelOffset
            };
            // Twelve positional arguments; index 11 holds the label-offset name.
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + nameValue, "PlusMinusOutlierLabel", parameters, "");


            // When the fixed form is chosen, the format argument is not used at all.
            if(useFixedSeriesName)
            {
                WorksheetHelpers.AddNameToActiveWorksheet(Name + nameSeries, "1", true);
            }
            else
            {
                // Swaps the label-offset argument for the format as a quoted string with its
                // double quotes turned into "|". For example 0.0"%" becomes "0.0|%|", so no quote
                // appears inside the literal.
                parameters[11] = "\"" + format.Replace("\"", "|") + "\"";
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + nameSeries, "PlusMinusOutlierLabelName", parameters, "");
            }
        }

        /// <summary>
        /// Adds one outlier label series. Its name is a reference to the series-name name and its
        /// values come from the matching Value name, so the label text follows whatever that name
        /// currently holds.
        /// </summary>
        public void AddOutlierLabel(string deviation, string count, string format)
        {
            var name = deviation + "OutlierLabel" + count;
            var nameValue = name + "Value";

            // The leading "=" makes the series name a reference to chartPrefix + name rather than
            // literal text.
            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, "="+chartPrefix + name, chartPrefix + nameValue, XlAxisGroup.xlPrimary);

            series.ApplyDataLabels(XlDataLabelsType.xlDataLabelsShowValue);
            DataLabels labels = series.DataLabels();
            // Horizontal charts put positive labels below and negative labels above. Vertical
            // charts become scatter on DotYValues, with positive labels on the left and negative
            // labels on the right.
            if (chartOrientation == ChartOrientation.Horizontal)
            {
                if(deviation == "Positive")
                    labels.Position = XlDataLabelPosition.xlLabelPositionBelow;
                else
                    labels.Position = XlDataLabelPosition.xlLabelPositionAbove;
            }
            else
            {
                series.ChartType = XlChartType.xlXYScatter;
                series.Format.Line.Visible = MsoTriState.msoFalse;
                series.Values = chartPrefix + "DotYValues";
                series.XValues = chartPrefix + nameValue;

                if(deviation == "Positive")
                    labels.Position = XlDataLabelPosition.xlLabelPositionLeft;
                else
                    labels.Position = XlDataLabelPosition.xlLabelPositionRight;
            }

            // The labels show only the series name, with no separator, value or legend key, so the
            // text shown is the content of the series-name name.
            SetLabelSeparator(labels);

            labels.ShowLegendKey = false;
            labels.ShowValue = false;
            labels.ShowSeriesName = true;
            series.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
            series.Format.Line.Visible = MsoTriState.msoFalse;
        }

        /// <summary>
        /// Does nothing when the series has no data labels. It takes orientation from verticalChart
        /// rather than from the chartOrientation field, and it gives positive and negative series
        /// different number formats built from the currency or unit symbol of format.
        /// </summary>
        internal void ApplyOutlierFormatting(Series series, string format, bool verticalChart)
        {
            if (!series.HasDataLabels)
            {
                return;
            }

            var seriesFormula = series.Formula;
            var labels = (DataLabels)series.DataLabels();
            // A "$" symbol is turned into the quoted literal "$ " with a trailing space. An empty
            // symbol turns off the label parts and number formats below.
            var symbol = FormatHelpers.GetSymbol(format).Replace("$", "\"$ \"");

            // Vertical charts show the symbol through the category name and horizontal charts
            // through the value; both are off when there is no symbol.
            if (verticalChart)
            {
                labels.ShowCategoryName = symbol != string.Empty;
                labels.ShowValue = false;
            }
            else
            {
                labels.ShowCategoryName = false;
                labels.ShowValue = symbol != string.Empty;
            }

            // Decides the sign by searching the series formula for the text "Positive", so any
            // occurrence of that word in the formula counts.
            if (seriesFormula.Contains("Positive"))
            {
                // Only the positive series gets this bullet character code on its label text.
                labels.Format.TextFrame2.TextRange.ParagraphFormat.Bullet.Character = 43;
                if (symbol != string.Empty)
                {
                    labels.NumberFormat = symbol;
                    labels.Separator = " ";
                }
            }
            else
            {
                if (symbol != string.Empty)
                {
                    // Uses the positive;negative;zero sections of an Excel number format, with
                    // only the middle section holding the symbol. For example symbol "%" gives
                    // ";%;".
                    labels.NumberFormat = ";" + symbol + ";";
                    labels.Separator = " ";
                }
            }

            // Indents are cleared and wrapping is turned off for both signs.
            labels.Format.TextFrame2.TextRange.ParagraphFormat.LeftIndent = 0;
            labels.Format.TextFrame2.TextRange.ParagraphFormat.FirstLineIndent = 0;
            labels.Format.TextFrame2.TextRange.ParagraphFormat.WordWrap = MsoTriState.msoFalse;
        }

        /// <summary>
        /// Clears the separator so that the parts shown in a label run together.
        /// </summary>
        internal void SetLabelSeparator(DataLabels dl)
        {
            dl.Separator = string.Empty;
        }

        /// <summary>
        /// Registers four names for difference highlight number, each through PlusMinusDifferenceY.
        /// Y1 and Y2 use the real limits and label offsets; LabelY1 and LabelY2 get 0 for all four
        /// of those arguments.
        /// </summary>
        internal void SetDifferenceHighlight(bool absolute, int number)
        {
            var parameters = new List<string>
            {
                chartPrefix + string.Format("Difference{0}CalculatedIndex1", number),
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture),
                MinLimit,
                MaxLimit,
                chartPrefix + "LabelOffsetMin",
                chartPrefix + "LabelOffsetMax"
            };
            // Example: number 2 registers Name + "Difference2Y1", fed by chartPrefix +
            // "Difference2CalculatedIndex1".
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + string.Format("Difference{0}Y1", number), "PlusMinusDifferenceY", parameters, "");

            parameters[0] = chartPrefix + string.Format("Difference{0}CalculatedIndex2", number);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + string.Format("Difference{0}Y2", number), "PlusMinusDifferenceY", parameters, "");

            // A new list is built here, so the limit and offset entries become zeros only for the
            // label names.
            parameters = new List<string>
            {
                chartPrefix + string.Format("Difference{0}CalculatedIndex1", number),
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture),
                0.ToString(CultureInfo.InvariantCulture),
                0.ToString(CultureInfo.InvariantCulture),
                0.ToString(CultureInfo.InvariantCulture),
                0.ToString(CultureInfo.InvariantCulture),
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + string.Format("Difference{0}LabelY1", number), "PlusMinusDifferenceY", parameters, "");

            parameters[0] = chartPrefix + string.Format("Difference{0}CalculatedIndex2", number);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + string.Format("Difference{0}LabelY2", number), "PlusMinusDifferenceY", parameters, "");
        }

        /// <summary>
        /// Registers the absolute and relative difference labels for highlight number. Both read
        /// the LabelY1 and LabelY2 names that SetDifferenceHighlight has to register first.
        /// </summary>
        internal void SetDifferenceHighlightLabel(string absoluteFormat, string relativeFormat, int number, bool shouldOffset)
        {
            // The first entry refers to the name chartPrefix + "ComparisonColumn1" as text, not to
            // the ComparisonColumn1 property. The fourth entry flags the absolute label with 1,
            // and the fifth holds its quoted format with "|" in place of quotes.
            var parameters = new List<string>
            {
                chartPrefix+"ComparisonColumn1",
                chartPrefix + string.Format("Difference{0}LabelY1", number),
                chartPrefix + string.Format("Difference{0}LabelY2", number),
                "1",
                "\"" + ChartHelpers.GetUdfLabelFormat(absoluteFormat).Replace("\"", "|") + "\"",
                "0",
                shouldOffset ? "1" : "0"
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + string.Format("Difference{0}AbsoluteLabel", number), "DifferenceLabel", parameters, "");


            // Reuses the list for the relative label: the flag becomes 0 and the format becomes
            // the helper's relative format, passed exactly as it is returned.
            parameters[3] = "0";
            parameters[4] = FormatHelpers.GetDiffereceHighlightRelativeFormat(relativeFormat);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + string.Format("Difference{0}RelativeLabel", number), "DifferenceLabel", parameters, "");
        }
    }
}
