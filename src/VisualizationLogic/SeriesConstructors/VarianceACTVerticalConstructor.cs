/*
 * Builds a vertical variance chart in Excel by registering named formulas on the active worksheet
 * and adding chart series that read them. Each public method defines one or more names, each built
 * from Name plus a suffix and calling a worksheet UDF with column references as arguments. It then
 * usually adds a series bound to chartPrefix plus the same suffix. AddSegment adds segment,
 * highlight and deviation series. AddOffset, AddLabels, SetMinMax and the two legend methods add
 * the offset bars, deviation labels, min/max names and scatter-based side legends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;

using MimeRo.Helpers;
using MimeRo.Standards;

using Excel = Microsoft.Office.Interop.Excel;
using Style = MimeRo.Standards.Style;
using XlDataLabelPosition = Microsoft.Office.Interop.Excel.XlDataLabelPosition;
using System.Linq;

namespace MimeRo.VisualizationLogic.SeriesConstructors
{
    public class VarianceACTVerticalConstructor : Constructor
    {
        #region Constructors
        public VarianceACTVerticalConstructor(string name, Excel.Chart chart)
            : base(name, chart)
        {
        }
        #endregion //Constructors

        #region Chart methods

        /// <summary>
        /// Passes -1 for both scenario bounds to SetSegment. When baseSegment is false it also adds
        /// positive and negative deviation series on the secondary axis.
        /// </summary>
        public void AddSegment(Segment segmentNumber, string scenarioName, Style style, bool baseSegment = false)
        {
            // Determine the instruction and calculate inputs
            SetSegment(segmentNumber, scenarioName, -1, -1);
            // The segment series sits on the primary axis with labels centred in each bar.
            ChartHelpers.ApplyDataLabels(ChartHelpers.AddSeriesUDF(SeriesCollection, scenarioName, chartPrefix + scenarioName, XlAxisGroup.xlPrimary), style, XlDataLabelPosition.xlLabelPositionCenter);

            // Takes the first chart group through dynamic so its Overlap can be set directly.
            ChartGroup chartGroup = ((dynamic)Chart.ChartGroups(1));
            //configure highlight series

            ChartHelpers.ApplyDataLabels(ChartHelpers.AddSeriesUDF(SeriesCollection, "Highlights" + scenarioName, chartPrefix + "Highlights" + scenarioName, XlAxisGroup.xlPrimary), style, XlDataLabelPosition.xlLabelPositionCenter);
            // Overlap 100 makes bars in the same category fully overlap, so the highlight series
            // is drawn over the segment series rather than beside it.
            chartGroup.Overlap = 100;

            // Add deviations series if required
            if (!baseSegment)
            {
                // Registers the Positive and Negative names with the same -1 bounds before the two
                // series that read them are added.
                SetDeviations(segmentNumber, scenarioName, -1, -1);
                ChartHelpers.AddSeriesUDF(SeriesCollection, "Positive" + scenarioName, chartPrefix + "Positive" + scenarioName, XlAxisGroup.xlSecondary);
                ChartHelpers.AddSeriesUDF(SeriesCollection, "Negative" + scenarioName, chartPrefix + "Negative" + scenarioName, XlAxisGroup.xlSecondary);

                // For every segment except Segment.First, both deviation series have their values
                // replaced with a constant. Only the first segment keeps the values of its
                // Positive and Negative names.
                if (segmentNumber != Segment.First)
                {
                    dynamic positiveSeries = ChartHelpers.GetSeries(SeriesCollection, "Positive" + scenarioName);
                    // A 1x1 array holding 1 becomes a single-point series value.
                    object[,] initalValue = new object[1, 1]
                    {
                        {
                            1
                        }
                    };

                    positiveSeries.Values = initalValue;
                    dynamic negativeSeries = ChartHelpers.GetSeries(SeriesCollection, "Negative" + scenarioName);
                    negativeSeries.Values = initalValue;
                }
            }
        }

        private void SetSegment(Segment segmentNumber, string scenarioName, int scenarioStart, int scenarioEnd)
        {
            // Argument order is categories, base, three comparison columns, segment number, start,
            // end, then the highlights reference. InvariantCulture keeps numbers such as -1
            // written as "-1" whatever the locale. The same list goes to both the segment UDF and
            // the highlights UDF.
            List<string> parameters = new List<string> { CategoriesColumn, BaseColumn, ComparisonColumn1, ComparisonColumn2, ComparisonColumn3, 
                ((int)segmentNumber).ToString(CultureInfo.InvariantCulture), scenarioStart.ToString(CultureInfo.InvariantCulture), scenarioEnd.ToString(CultureInfo.InvariantCulture), 
                chartPrefix + "Highlights"};
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + scenarioName, "VarianceActVSeries", parameters);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Highlights" + scenarioName, "VarianceActVHighlights", parameters);
        }

        private void SetDeviations(Segment segmentNumber, string scenarioName, int scenarioStart, int scenarioEnd)
        {
            // Uses the same arguments as SetSegment without the categories column and the
            // highlights reference. Both the positive and negative UDFs receive it.
            List<string> parameters = new List<string> { BaseColumn, ComparisonColumn1, ComparisonColumn2, ComparisonColumn3, 
                ((int)segmentNumber).ToString(CultureInfo.InvariantCulture), scenarioStart.ToString(CultureInfo.InvariantCulture), scenarioEnd.ToString(CultureInfo.InvariantCulture)};

            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Positive" + scenarioName, "VarianceActVPositive", parameters);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Negative" + scenarioName, "VarianceActVNegative", parameters);
        }

        public Series AddOffset()
        {
            List<string> parameters = new List<string> { BaseColumn, ComparisonColumn1, ComparisonColumn2, ComparisonColumn3};
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Offset", "VarianceActVOffset", parameters);
            Series series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Offset", chartPrefix + "Offset", XlAxisGroup.xlSecondary);
            // Hiding the fill leaves the offset bars in the layout but invisible.
            series.Fill.Visible = MsoTriState.msoFalse;

            return series;
        }

        #region Labels series

        public Series AddLabels(bool absolute, string format, Style style)
        {
            List<string> parameters = new List<string> { ComparisonColumn1, ComparisonColumn2, ComparisonColumn3 };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "DeviationLabels", "VarianceActVDeviationLabels", parameters);

            Series series = ChartHelpers.AddSeriesUDF(SeriesCollection, "DeviationLabels", chartPrefix + "DeviationLabels", XlAxisGroup.xlSecondary);
            // The x-values name is registered after the series is added. It receives the absolute
            // flag and the number format.
            SetLabelsXValues(absolute, format);
            ChartHelpers.ApplyDataLabels(series, style, XlDataLabelPosition.xlLabelPositionInsideBase);

            // Labels show the category name instead of the value, so the text comes from category
            // data rather than the plotted numbers.
            dynamic labels = series.DataLabels();
            labels.ShowCategoryName = true;
            labels.ShowValue = false;
       
            return series;
        }

        public void SetLabelsXValues(bool absolute, string format)
        {
            // Convert.ToInt16 turns absolute into "1" or "0". The format becomes a quoted string
            // literal with inner double quotes swapped for "|": 0.0"%" becomes "0.0|%|".
            List<string> parameters = new List<string> {ComparisonColumn1, ComparisonColumn2, ComparisonColumn3, BaseColumn, 
                Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture), "\"" + format.Replace("\"", "|") + "\""};
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "DeviationLabelsXValues", "VarianceActVDeviationLabelsXValues", parameters);
        }

        /// <summary>
        /// Only defines the Max and Min names over the three comparison columns and the base
        /// column. No series is added.
        /// </summary>
        public void SetMinMax()
        {
            List<string> parameters = new List<string> { ComparisonColumn1, ComparisonColumn2, ComparisonColumn3, BaseColumn };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Max", "MaxFromScenarios", parameters);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Min", "MinFromScenarios", parameters);
        }

        #endregion //Labels series

        #region Legends series

        public Series AddLeftLegend(string actualAliases, Style style)
        {
            // The comparison argument is the chartPrefix + "ComparisonColumn" reference rather
            // than a column field. actualAliases is passed as given.
            List<string> parameters = new List<string> { BaseColumn, chartPrefix + "ComparisonColumn", CategoriesClass1, actualAliases};
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "LeftLegend", "VarianceActVLeftLegend", parameters);

            parameters = new List<string> { BaseColumn};
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "LeftLegendXValues", "VarianceActVLeftLegendXValues", parameters);
               
            Series series = ChartHelpers.AddSeriesUDF(SeriesCollection, "LeftLegend", chartPrefix + "LeftLegend");

            // A scatter series with no markers leaves only the left-aligned data labels visible.
            series.ChartType = XlChartType.xlXYScatter;
            // Both points get x = 1, so the two labels stack at the same horizontal position.
            object[,] xValues = new object[2, 1]
            {
                {
                    1
                },
                {
                    1
                }
            };
            series.XValues = xValues;

            ChartHelpers.ApplyDataLabels(series, style, XlDataLabelPosition.xlLabelPositionLeft);
            series.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;

            return series;
        }

        public Series AddRightLegend(string actualAliases, Style style)
        {
            List<string> parameters = new List<string> { BaseColumn, chartPrefix + "ComparisonColumn", CategoriesClass1, actualAliases };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "RightLegend", "VarianceActVRightLegend", parameters);

            // Unlike the left legend, the right legend's x-values UDF also receives the category
            // class and aliases.
            parameters = new List<string> { BaseColumn, CategoriesClass1, actualAliases };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "RightLegendXValues", "VarianceActVRightLegendXValues", parameters);
               
            Series series = ChartHelpers.AddSeriesUDF(SeriesCollection, "RightLegend", chartPrefix + "RightLegend");

            series.ChartType = XlChartType.xlXYScatter;
            // X values come from the RightLegendXValues name rather than constants, so the labels'
            // horizontal position follows that UDF's result.
            series.XValues = chartPrefix + "RightLegendXValues";

            ChartHelpers.ApplyDataLabels(series, style, XlDataLabelPosition.xlLabelPositionRight);
            series.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;

            return series;
        }

        #endregion //Legends series

        #endregion //Chart methods
    }
}
