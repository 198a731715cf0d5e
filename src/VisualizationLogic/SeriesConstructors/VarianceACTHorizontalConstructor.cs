/*
 * Builds a horizontal variance chart in Excel by pairing worksheet names with chart series. Each
 * Set method registers a name on the active worksheet under Name plus a suffix; that name calls a
 * worksheet function with a parameter list of the inherited column fields and other chart names.
 * The matching Add method then adds a series that refers to chartPrefix plus the same suffix and
 * styles it. Several lists refer to names such as "Min" and "Offset" that SetMinMax and SetOffset
 * register, so those names only resolve once those methods have run. Most COM objects are released
 * before returning; the series returned by the Add methods that return one are left for the caller
 * to release.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;

using MimeRo.Helpers;
using MimeRo.Standards;
using Style = MimeRo.Standards.Style;
using XlDataLabelPosition = Microsoft.Office.Interop.Excel.XlDataLabelPosition;

namespace MimeRo.VisualizationLogic.SeriesConstructors
{
    public class VarianceACTHorizontalConstructor : Constructor
    {
        #region Chart creation

        /// <summary>
        /// Adds no state of its own; name and chart go to the base constructor, which supplies
        /// Name, chartPrefix, the column fields and SeriesCollection used below.
        /// </summary>
        public VarianceACTHorizontalConstructor(string name, Microsoft.Office.Interop.Excel.Chart chart)
            : base(name, chart)
        {
        }

        #region Add segment and highlights

        /// <summary>
        /// Adds one scenario's bars and highlight bars on the primary axis. Unless baseSegment is
        /// set, it also adds deviation bars on the secondary axis and a delimiter line.
        /// </summary>
        public void AddSegment(Segment segmentNumber, string scenarioName, bool baseSegment = false)
        {
            // The names are registered before the series that refer to them are added. Start and
            // end are always -1 in this class.
            SetSegment(segmentNumber, scenarioName, -1, -1);

            // The segment series use the suffix order scenario then "Positive"/"Negative". The
            // deviation series at the end of this method use "Positive"/"Negative" then scenario,
            // which keeps the two sets of names distinct.
            Series positive = ChartHelpers.AddSeriesUDF(SeriesCollection, scenarioName + "Positive", chartPrefix + scenarioName + "Positive", XlAxisGroup.xlPrimary);
            Series negative = ChartHelpers.AddSeriesUDF(SeriesCollection, scenarioName + "Negative", chartPrefix + scenarioName + "Negative", XlAxisGroup.xlPrimary);
            positive.ApplyDataLabels(XlDataLabelsType.xlDataLabelsShowValue, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            negative.ApplyDataLabels(XlDataLabelsType.xlDataLabelsShowValue, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            // Taken as dynamic so Overlap can be set late-bound on the first chart group.
            dynamic series = Chart.ChartGroups(1);
            Series highlightsPositive = ChartHelpers.AddSeriesUDF(SeriesCollection, "HighlightsPositive" + scenarioName, chartPrefix + "HighlightsPositive" + scenarioName, XlAxisGroup.xlPrimary);
            Series highlightsNegative = ChartHelpers.AddSeriesUDF(SeriesCollection, "HighlightsNegative" + scenarioName, chartPrefix + "HighlightsNegative" + scenarioName, XlAxisGroup.xlPrimary);
            highlightsPositive.ApplyDataLabels(XlDataLabelsType.xlDataLabelsShowValue, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            highlightsNegative.ApplyDataLabels(XlDataLabelsType.xlDataLabelsShowValue, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            // An overlap of 100 draws the bars of the group on top of each other, so the positive,
            // negative and highlight bars for a category share one position.
            series.Overlap = 100;

            if (!baseSegment)
            {
                SetDeviations(segmentNumber, scenarioName, -1, -1);

                // Deviation series go on the secondary axis. They are only needed for their effect
                // on the chart, so the returned COM objects are released at once.
                Helpers.Helpers.ReleaseComObject(ChartHelpers.AddSeriesUDF(SeriesCollection, "Positive" + scenarioName, chartPrefix + "Positive" + scenarioName, XlAxisGroup.xlSecondary));
                Helpers.Helpers.ReleaseComObject(ChartHelpers.AddSeriesUDF(SeriesCollection, "Negative" + scenarioName, chartPrefix + "Negative" + scenarioName, XlAxisGroup.xlSecondary));

                SetDelimiters(segmentNumber, scenarioName);
                Series delimiter = ChartHelpers.AddSeriesUDF(SeriesCollection, "Delimiter" + scenarioName, chartPrefix + "Delimiter" + scenarioName, XlAxisGroup.xlPrimary);
                // The delimiter is a scatter line, not a bar, so its X values come from a separate
                // name registered by SetDelimiters.
                delimiter.ChartType = XlChartType.xlXYScatterLinesNoMarkers;
                delimiter.XValues = chartPrefix + "Delimiter" + scenarioName + "XValues";
                Helpers.Helpers.ReleaseComObject(delimiter);
            }

            Helpers.Helpers.ReleaseComObject(series);
            Helpers.Helpers.ReleaseComObject(positive);
            Helpers.Helpers.ReleaseComObject(negative);
            Helpers.Helpers.ReleaseComObject(highlightsNegative);
            Helpers.Helpers.ReleaseComObject(highlightsPositive);
        }

        /// <summary>
        /// Registers four names, each from the same ten parameters. Index 9 is a flag that is 1 for
        /// the "Positive" names and 0 for the "Negative" names, because Convert.ToInt16(true)
        /// yields 1.
        /// </summary>
        private void SetSegment(Segment segmentNumber, string scenarioName, int scenarioStart, int scenarioEnd)
        {
            List<string> segmentParameters = new List<string>
            {
                CategoriesColumn,
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                ((int)segmentNumber).ToString(CultureInfo.InvariantCulture),
                scenarioStart.ToString(CultureInfo.InvariantCulture),
                scenarioEnd.ToString(CultureInfo.InvariantCulture),
                chartPrefix + "Highlights",
                Convert.ToInt16(true).ToString(CultureInfo.InvariantCulture)
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + scenarioName + "Positive", "VarianceActHSeries", segmentParameters);
            // Only the flag changes between the positive and negative calls. The other nine
            // arguments are reused.
            segmentParameters[9] = Convert.ToInt16(false).ToString(CultureInfo.InvariantCulture);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + scenarioName + "Negative", "VarianceActHSeries", segmentParameters);

            // The list is rebuilt with the same contents, so the highlight names start with the
            // flag back at 1.
            segmentParameters = new List<string>
            {
                CategoriesColumn,
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                ((int)segmentNumber).ToString(CultureInfo.InvariantCulture),
                scenarioStart.ToString(CultureInfo.InvariantCulture),
                scenarioEnd.ToString(CultureInfo.InvariantCulture),
                chartPrefix + "Highlights",
                Convert.ToInt16(true).ToString(CultureInfo.InvariantCulture)
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "HighlightsPositive" + scenarioName, "VarianceActHHighlights", segmentParameters);
            segmentParameters[9] = Convert.ToInt16(false).ToString(CultureInfo.InvariantCulture);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "HighlightsNegative" + scenarioName, "VarianceActHHighlights", segmentParameters);
        }

        /// <summary>
        /// Unlike SetSegment, the deviation functions take no category column and no highlights
        /// name, so these seven parameters start at BaseColumn.
        /// </summary>
        private void SetDeviations(Segment segmentNumber, string scenarioName, int scenarioStart, int scenarioEnd)
        {
            List<string> deviationsParameters = new List<string>
            {
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                ((int)segmentNumber).ToString(CultureInfo.InvariantCulture),
                scenarioStart.ToString(CultureInfo.InvariantCulture),
                scenarioEnd.ToString(CultureInfo.InvariantCulture)
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Positive" + scenarioName, "VarianceActVPositive", deviationsParameters);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Negative" + scenarioName, "VarianceActVNegative", deviationsParameters);
        }
        /// <summary>
        /// Registers the delimiter's values and its X values. The X values use ComparisonColumn1
        /// for the first segment and ComparisonColumn2 for the second. For any other segment the
        /// list stays empty and the X values name gets no arguments.
        /// </summary>
        public void SetDelimiters(Segment segmentNumber, string scenarioName)
        {
            List<string> delimiterParameters = new List<string>
            {
                chartPrefix + "Min",
                chartPrefix + "LabelOffsetMin"
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Delimiter" + scenarioName, "VarianceActHDelimiterValue", delimiterParameters);

            delimiterParameters = new List<string>();
            if (segmentNumber == Segment.First)
            {
                delimiterParameters.Add(ComparisonColumn1);
            }
            else if (segmentNumber == Segment.Second)
            {
                delimiterParameters.Add(ComparisonColumn2);
            }
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Delimiter" + scenarioName + "XValues", "DelimiterXValues", delimiterParameters);
        }
        #endregion

        #region Add Offset

        /// <summary>
        /// The offset series has its fill hidden, so it is never seen. It is returned without being
        /// released, so the caller owns the COM object.
        /// </summary>
        public Series AddOffset()
        {
            SetOffset(chartPrefix);

            Series offset = ChartHelpers.AddSeriesUDF(SeriesCollection, "Offset", chartPrefix + "Offset", XlAxisGroup.xlPrimary);
            ChartFillFormat offsetFill = offset.Fill;
            offsetFill.Visible = MsoTriState.msoFalse;

            Helpers.Helpers.ReleaseComObject(offsetFill);
            return offset;
        }

        /// <summary>
        /// Takes the prefix as an argument instead of using chartPrefix, so the caller chooses
        /// which "Min" and "LabelOffsetMin" names the function reads.
        /// </summary>
        public void SetOffset(string prefix)
        {
            List<string> offsetParameters = new List<string>
            {
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                BaseColumn,
                prefix + "Min",
                prefix + "LabelOffsetMin"
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Offset", "VarianceActHOffset", offsetParameters);
        }
        #endregion

        #region Add Deviation labels

        /// <summary>
        /// X values must exist before each label series points at them, so both SetLabelsXValues
        /// calls come first. Upper labels sit above their points and lower labels below.
        /// </summary>
        public void AddLabels(Style style, bool absolute, string format)
        {
            SetLabelsXValues(absolute, format, "Upper");
            SetLabelsXValues(absolute, format, "Lower");
            AddLabels(style, "Upper", XlDataLabelPosition.xlLabelPositionAbove);
            AddLabels(style, "Lower", XlDataLabelPosition.xlLabelPositionBelow);
        }

        /// <summary>
        /// The format is embedded as a quoted string argument, so each double quote in it is
        /// replaced with a bar. For example, 0.0"%" is passed as "0.0|%|".
        /// </summary>
        public void SetLabelsXValues(bool absolute, string format, string name)
        {
            List<string> labelsXValuesParameters = new List<string>
            {
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                BaseColumn,
                Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture),
                "\"" + format.Replace("\"", "|") + "\"",
                Convert.ToInt16(name.Equals("Upper")).ToString(CultureInfo.InvariantCulture)
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "DeviationLabelsXValues" + name, "VarianceACTHDeviationLabelsXValues", labelsXValuesParameters);
        }

        /// <summary>
        /// Builds a label-only scatter series. Its connecting line is hidden, and its labels show
        /// the category name instead of the value.
        /// </summary>
        private void AddLabels(Style style, string name, XlDataLabelPosition labelPosition)
        {
            SetLabels(name, chartPrefix);
            Series separatorY = ChartHelpers.AddSeriesUDF(SeriesCollection, "DeviationLabels" + name, chartPrefix + "DeviationLabels" + name, XlAxisGroup.xlPrimary);
            separatorY.ChartType = XlChartType.xlXYScatterLinesNoMarkers;
            ChartHelpers.ApplyDataLabels(separatorY, style, labelPosition);
            // The X values are assigned after the chart type is set to scatter, because they name
            // the X values that SetLabelsXValues registered.
            separatorY.XValues = chartPrefix + "DeviationLabelsXValues" + name;

            ChartFormat fontFormat = separatorY.Format;
            LineFormat format = fontFormat.Line;
            format.Visible = MsoTriState.msoFalse;

            Helpers.Helpers.ReleaseComObject(format);
            Helpers.Helpers.ReleaseComObject(fontFormat);

            // Plot order 1 moves this series to the front of its series collection.
            separatorY.PlotOrder = 1;
            DataLabels dataLabels = separatorY.DataLabels(Type.Missing);
            dataLabels.ShowCategoryName = true;
            dataLabels.ShowValue = false;

            Helpers.Helpers.ReleaseComObject(separatorY);
            Helpers.Helpers.ReleaseComObject(dataLabels);
        }

        /// <summary>
        /// Same four columns as the offset list, but the upper flag sits at index 5, between "Min"
        /// and "LabelOffsetMin".
        /// </summary>
        public void SetLabels(string name, string prefix)
        {
            List<string> labelsParameters = new List<string>
            {
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                BaseColumn,
                prefix + "Min",
                Convert.ToInt16(name.Equals("Upper")).ToString(CultureInfo.InvariantCulture),
                prefix + "LabelOffsetMin"
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "DeviationLabels" + name, "VarianceACTHDeviationLabels", labelsParameters);
        }

        #endregion

        #region Add Max/Min

        /// <summary>
        /// Registers "Max" and "Min" from the same four columns. The offset, axis, delimiter and
        /// label functions read "Min" through their prefix arguments.
        /// </summary>
        public void SetMinMax()
        {
            List<string> minMaxParameters = new List<string>
            {
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                BaseColumn
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Max", "MaxFromScenarios", minMaxParameters);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Min", "MinFromScenarios", minMaxParameters);
        }

        /// <summary>
        /// Reads the "VisibleMax" and "VisibleMin" names under the given prefix; this class does
        /// not register them.
        /// </summary>
        public void SetSeriesMax(string prefix)
        {
            List<string> seriesMaxParameters = new List<string>
            {
                prefix + "VisibleMax",
                prefix + "VisibleMin"
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "SeriesMax", "VarianceActHSeriesMax", seriesMaxParameters);
        }

        #endregion

        #region Add Left and Right legend

        /// <summary>
        /// Adds a scatter series whose labels sit to the left of invisible markers. It is returned
        /// unreleased, so the caller must release it.
        /// </summary>
        public Series AddLeftLegend(Style style, string actualAliases)
        {
            List<string> legendParameters = new List<string>
            {
                BaseColumn,
                chartPrefix + "ComparisonColumn",
                CategoriesClass1,
                actualAliases
            };
            // The left legend's X values name is registered here, but the series below uses a
            // literal array and does not refer to that name.
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "LeftLegend", "VarianceACTLeftLegend", legendParameters);

            legendParameters = new List<string>
            {
                BaseColumn
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "LeftLegendXValues", "VarianceACTLeftLegendXValues", legendParameters);

            Series leftLegend = ChartHelpers.AddSeriesUDF(SeriesCollection, "LeftLegend", chartPrefix + "LeftLegend", XlAxisGroup.xlPrimary);
            leftLegend.ChartType = XlChartType.xlXYScatter;
            // A two-row array of 1s places both legend points at x = 1.
            leftLegend.XValues = new object[,]{ {1}, {1} };
            ChartHelpers.ApplyDataLabels(leftLegend, style, XlDataLabelPosition.xlLabelPositionLeft);
            leftLegend.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
            return leftLegend;
        }

        /// <summary>
        /// Mirrors AddLeftLegend, except that the X values come from the registered
        /// "RightLegendXValues" name and labels sit to the right. The returned series is also left
        /// for the caller to release.
        /// </summary>
        public Series AddRightLegend(Style style, string actualAliases)
        {
            List<string> legendParameters = new List<string>
            {
                BaseColumn,
                chartPrefix + "ComparisonColumn",
                CategoriesClass1,
                actualAliases
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "RightLegend", "VarianceACTRightLegend", legendParameters);

            legendParameters = new List<string>
            {
                BaseColumn,
                CategoriesClass1,
                actualAliases
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "RightLegendXValues", "VarianceACTRightLegendXValues", legendParameters);

            Series rightLegend = ChartHelpers.AddSeriesUDF(SeriesCollection, "RightLegend", chartPrefix + "RightLegend", XlAxisGroup.xlPrimary);
            rightLegend.ChartType = XlChartType.xlXYScatter;
            rightLegend.XValues = chartPrefix + "RightLegendXValues";
            ChartHelpers.ApplyDataLabels(rightLegend, style, XlDataLabelPosition.xlLabelPositionRight);
            rightLegend.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
            return rightLegend;
        }

        #endregion

        #region Deviation Offset

        /// <summary>
        /// Same as AddOffset, but on the secondary axis, where the deviation bars of AddSegment are
        /// plotted. The fill is hidden, and the caller receives and owns the series.
        /// </summary>
        public Series AddDeviationOffset()
        {
            SetDeviationOffset(chartPrefix);

            Series deviationOffset = ChartHelpers.AddSeriesUDF(SeriesCollection, "DeviationOffset", chartPrefix + "DeviationOffset", XlAxisGroup.xlSecondary);
            ChartFillFormat offsetFill = deviationOffset.Fill;
            offsetFill.Visible = MsoTriState.msoFalse;
            Helpers.Helpers.ReleaseComObject(offsetFill);
            return deviationOffset;
        }

        /// <summary>
        /// Takes the same six parameters as SetOffset but calls a different worksheet function, so
        /// the two offsets can differ.
        /// </summary>
        public void SetDeviationOffset(string prefix)
        {
            List<string> deviationOffsetParameters = new List<string>
            {
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                BaseColumn,
                prefix + "Min",
                prefix + "LabelOffsetMin"
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "DeviationOffset", "VarianceActHDeviationOffset", deviationOffsetParameters);
        }

        #endregion

        #region Axis

        /// <summary>
        /// Draws a visible black line, 1 point wide, as a scatter series. Its X values name is
        /// built from ComparisonColumn1 only.
        /// </summary>
        public void AddAxis()
        {
            SetAxis(chartPrefix);

            List<string> axisXValuesParameters = new List<string> { ComparisonColumn1 };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "AxisXValues", "VarianceActHAxisXValues", axisXValuesParameters);

            Series axis = ChartHelpers.AddSeriesUDF(SeriesCollection, "Axis", chartPrefix + "Axis", XlAxisGroup.xlPrimary);
            axis.ChartType = XlChartType.xlXYScatterLinesNoMarkers;

            ChartFillFormat axisFill = axis.Fill;
            // The fill is hidden while the line is made visible, so only the line shows.
            axisFill.Visible = MsoTriState.msoFalse;

            ChartFormat format = axis.Format;
            LineFormat formatLine = format.Line;
            formatLine.Visible = MsoTriState.msoTrue;
            axis.XValues = chartPrefix + "AxisXValues";
            formatLine.ForeColor.RGB = Color.Black.ToArgb();
            formatLine.Weight = 1;

            Helpers.Helpers.ReleaseComObject(formatLine);
            Helpers.Helpers.ReleaseComObject(axisFill);
            Helpers.Helpers.ReleaseComObject(format);
            Helpers.Helpers.ReleaseComObject(axis);
        }

        public void SetAxis(string prefix)
        {
            List<string> axisParameters = new List<string>
            {
                prefix + "Min",
                prefix + "LabelOffsetMin"
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Axis", "VarianceActHAxis", axisParameters);
        }
        #endregion

        #region Highlights

        /// <summary>
        /// Registers two Y names for the difference highlight with the given number. Y2 reuses the
        /// Y1 list with index 0 and index 6 switched to the second index and data column. For
        /// number 2, Y1 reads "Difference2CalculatedIndex1" and "Difference2DataColumn1", and Y2
        /// reads the "…2" names.
        /// </summary>
        internal void SetDifferenceHighlight(int number)
        {
            List<string> highlightYParameters = new List<string>
            {
                chartPrefix + "Difference" + number + "CalculatedIndex1",
                BaseColumn,
                ComparisonColumn1,
                ComparisonColumn2,
                ComparisonColumn3,
                chartPrefix + "Offset",
                chartPrefix + "Difference" + number + "DataColumn1"
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Difference" + number + "Y1", "VarianceActHDifferenceY", highlightYParameters);

            highlightYParameters[0] = chartPrefix + "Difference" + number + "CalculatedIndex2";
            highlightYParameters[6] = chartPrefix + "Difference" + number + "DataColumn2";
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Difference" + number + "Y2", "VarianceActHDifferenceY", highlightYParameters);
        }
        #endregion
        #endregion
    }
}
