/*
 * Builds the series of a variance-area chart. Each public method registers worksheet names whose
 * formulas call UDFs with column references and flag arguments, under Name plus a suffix, and then
 * adds series whose data point to chartPrefix plus the same suffix. Some names must exist before
 * later series refer to them. AddBlanksArea defines the shared XValues name that the positive and
 * negative areas reuse. AddLabelsArea registers the label value and label x-value names before it
 * creates the scatter series that show them.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Globalization;
using MimeRo.Helpers;
using MimeRo.Standards;
using XlDataLabelPosition = Microsoft.Office.Interop.Excel.XlDataLabelPosition;

namespace MimeRo.VisualizationLogic.SeriesConstructors
{
    class VarianceAreaConstructor : Constructor
    {
        /// <summary>
        /// Suffix prefixes for label names: the XValues pair is defined in SetLabelsXValues and
        /// read in AddArealabels; the plain pair names the upper and lower label series.
        /// </summary>
        private const string LABELS_XVALUES_UPPER = "LabelsXValuesUpper";
        private const string LABELS_XVALUES_LOWER = "LabelsXValuesLower";
        private const string LABELS_UPPER = "LabelsUpper";
        private const string LABELS_LOWER = "LabelsLower";

        public VarianceAreaConstructor(string name, Microsoft.Office.Interop.Excel.Chart chart)
            : base(name, chart)
        {
        }

        public void AddCategoriesSeries()
        {
            // Two arguments: the first comparison column and a constant "0".
            var functionParameters = new List<string>() { ComparisonColumn1, "0" };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "CategoriesValues", "FixedValueSeries", functionParameters, string.Empty);
            // Fill is hidden, so the series adds categories to the chart without showing any
            // marks.
            ChartHelpers.AddSeriesUDF(SeriesCollection, "Categories", chartPrefix + "CategoriesValues").Format.Fill.Visible = MsoTriState.msoFalse;
        }

        /// <summary>
        /// Eight arguments: the three comparison columns with the third repeated, the segment
        /// number, "-1", "-1" and a trailing "1". Returns only the line series, not the point or
        /// highlight series it also adds.
        /// </summary>
        public Series AddComparisonLine(string scenarioName, Segment segmentNumber)
        {
            var functionParameters = new List<string>() { ComparisonColumn1, ComparisonColumn2, ComparisonColumn3, ComparisonColumn3,
                ((int)segmentNumber).ToString(CultureInfo.InvariantCulture), "-1", "-1", "1" };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + scenarioName, "TimeAndStructureSeries", functionParameters, string.Empty);
            // The shared XValuesLines name is defined once, with the first segment.
            if (segmentNumber == Segment.First)
            {
                WorksheetHelpers.AddNameToActiveWorksheet(Name + "XValuesLines", "AreaXValuesLines(" + chartPrefix + "ComparisonColumn1)");
            }
            var comparisonLineSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, scenarioName, chartPrefix + scenarioName);
            // Drops the trailing "1", so TimeAndStructurePoint gets the first seven arguments.
            functionParameters.RemoveAt(7);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + scenarioName + "Point", "TimeAndStructurePoint", functionParameters, string.Empty);
            ChartHelpers.AddSeriesUDF(SeriesCollection, scenarioName + "Point", chartPrefix + scenarioName + "Point").ChartType = XlChartType.xlXYScatter;
            // The highlight list is built fresh: categories, the three comparison columns, then
            // the base column, flags and the chart's Highlights name.
            functionParameters = new List<string>() { CategoriesColumn, ComparisonColumn1, ComparisonColumn2, ComparisonColumn3, BaseColumn, "1", "-1", "-1", chartPrefix + "Highlights"};
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Highlights" + scenarioName, "Highlights", functionParameters, string.Empty);
            var highlightSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, "Highlights" + scenarioName, chartPrefix + "Highlights" + scenarioName);
            // The highlight series keeps no line; only its minus-side vertical error bars are
            // drawn.
            highlightSeries.Format.Line.Visible = MsoTriState.msoFalse;
            ChartHelpers.SetErrorBars(highlightSeries, "Highlights" + scenarioName, chartPrefix, ChartOrientation.Vertical, XlErrorBarInclude.xlErrorBarIncludeMinusValues);
            return comparisonLineSeries;
        }

        public Series AddBaseLine(string scenarioName)
        {
            // Like AddComparisonLine, but the base column comes first and the segment slot is
            // fixed at "1".
            var functionParameters = new List<string>() { BaseColumn, ComparisonColumn1, ComparisonColumn2, ComparisonColumn3, "1", "-1", "-1", "1" };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + scenarioName, "TimeAndStructureSeries", functionParameters, string.Empty);
            var baseLineSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, scenarioName, chartPrefix + scenarioName);
            functionParameters.RemoveAt(7);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + scenarioName + "Point", "TimeAndStructurePoint", functionParameters, string.Empty);
            ChartHelpers.AddSeriesUDF(SeriesCollection, scenarioName + "Point", chartPrefix + scenarioName + "Point").ChartType = XlChartType.xlXYScatter;
            // After the point series is added, the line series' values are replaced by a single
            // constant 1, so its UDF values are no longer plotted.
            baseLineSeries.Values = new object[,] { { 1 } };
            // Unlike the comparison line, the base column is placed before the comparison columns
            // here.
            functionParameters = new List<string>() { CategoriesColumn, BaseColumn, ComparisonColumn1, ComparisonColumn2, ComparisonColumn3, "1", "-1", "-1", chartPrefix + "Highlights" };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Highlights" + scenarioName, "Highlights", functionParameters, string.Empty);
            var highlightSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, "Highlights" + scenarioName, chartPrefix + "Highlights" + scenarioName);
            highlightSeries.Format.Line.Visible = MsoTriState.msoFalse;
            ChartHelpers.SetErrorBars(highlightSeries, "Highlights" + scenarioName, chartPrefix, ChartOrientation.Vertical, XlErrorBarInclude.xlErrorBarIncludeMinusValues);
            return baseLineSeries;
        }

        /// <summary>
        /// The XValues name is defined before the blanks series is added; the same name is then set
        /// as the series' x values and later reused by the positive and negative areas.
        /// </summary>
        public Series AddBlanksArea(string scenarioName, Segment segmentNumber, int numberOfDifferenceHighlightCategories)
        {
            var functionParameters = new List<string>() { BaseColumn, ComparisonColumn1, ComparisonColumn2, ComparisonColumn3,
                ((int)segmentNumber).ToString(CultureInfo.InvariantCulture), "-1", "-1" };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Blanks" + scenarioName, "AreaBlanks", functionParameters, string.Empty);
            SetAreaXValues(segmentNumber, numberOfDifferenceHighlightCategories);
            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Blanks" + scenarioName, chartPrefix + "Blanks" + scenarioName);
            Interior interior = null;

            // Clearing the interior leaves the blanks area see-through; the finally block releases
            // the Interior wrapper even when setting ColorIndex throws.
            try
            {
                interior = series.Interior;
                interior.ColorIndex = XlColorIndex.xlColorIndexNone;
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(interior);
            }

            series.XValues = chartPrefix + "XValues";
            return series;
        }

        /// <summary>
        /// The first segment pairs the base with the first comparison column; every other segment
        /// uses the second. For example First with 2 highlight categories gives {BaseColumn,
        /// ComparisonColumn1, "2"}.
        /// </summary>
        public void SetAreaXValues(Segment segmentNumber, int differenceHighlightCategories)
        {           
            List<string> functionParameters;
            if (segmentNumber == Segment.First)
            {
                functionParameters = new List<string>() { BaseColumn, ComparisonColumn1 };
            }
            else
            {
                functionParameters = new List<string>() { BaseColumn, ComparisonColumn2 };
            }
            functionParameters.Add(differenceHighlightCategories.ToString(CultureInfo.InvariantCulture));
            // Each call registers the same name, Name + "XValues", whatever the segment.
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "XValues", "AreaXValues", functionParameters, string.Empty);
        }

        /// <summary>
        /// Reads the XValues name that SetAreaXValues defines, so it depends on AddBlanksArea
        /// having run first.
        /// </summary>
        public Series AddPositiveArea(string scenarioName, Segment segmentNumber)
        {
            var functionParameters = new List<string>() { BaseColumn, ComparisonColumn1, ComparisonColumn2, ComparisonColumn3,
                ((int)segmentNumber).ToString(CultureInfo.InvariantCulture), "-1", "-1" };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Positive" + scenarioName, "AreaPositive", functionParameters, string.Empty);
            var positiveAreaSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, "Positive" + scenarioName, chartPrefix + "Positive" + scenarioName);
            positiveAreaSeries.XValues = chartPrefix + "XValues";
            return positiveAreaSeries;
        }

        /// <summary>
        /// Same dependency on the XValues name as AddPositiveArea.
        /// </summary>
        public Series AddNegativeArea(string scenarioName, Segment segmentNumber)
        {
            var functionParameters = new List<string>() { BaseColumn, ComparisonColumn1, ComparisonColumn2, ComparisonColumn3,
                ((int)segmentNumber).ToString(CultureInfo.InvariantCulture), "-1", "-1" };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Negative" + scenarioName, "AreaNegative", functionParameters, string.Empty);
            var negativeAreaSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, "Negative" + scenarioName, chartPrefix + "Negative" + scenarioName);
            negativeAreaSeries.XValues = chartPrefix + "XValues";
            return negativeAreaSeries;
        }

        public void AddLabelsArea(bool absolute, string format, LabelDensity labelDensityBase, LabelDensity labelDensityComparison, string baseLabels, string comparisonLabels1, string comparisonLabels2, ChartOptions chartOptions, Standards.Style style)
        {
            // With PlusMinus, comparison labels use the base density and base labels are left out
            // entirely. Otherwise base labels are added only when baseLabels is not empty.
            LabelDensity comparisonDensityUsed;
            if(chartOptions == ChartOptions.PlusMinus)
            {
                comparisonDensityUsed = labelDensityBase;
            }
            else
            {
                comparisonDensityUsed = labelDensityComparison;
                if(baseLabels != string.Empty)
                {
                    SetLabels("Labels" + baseLabels, Segment.Base, labelDensityBase);
                }
            }
            SetLabels("Labels" + comparisonLabels1, Segment.First, comparisonDensityUsed);
            // The label values and x-value names must exist before the label series below refer to
            // them.
            SetLabelsXValues(absolute, format, labelDensityBase, labelDensityComparison, baseLabels, comparisonLabels1, comparisonLabels2, chartOptions);

            Series labelSeries;
            // Each label set gives two scatter series over the same values, one labelled above and
            // one below, each with its own x-value name. Setting PlotOrder to 1 moves the newest
            // series to the front of the plot order.
            if (baseLabels != string.Empty && chartOptions != ChartOptions.PlusMinus)
            {
                labelSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, LABELS_UPPER + baseLabels, chartPrefix + "Labels" + baseLabels);
                labelSeries.PlotOrder = 1;
                AddArealabels(labelSeries, LABELS_XVALUES_UPPER + baseLabels, style, XlDataLabelPosition.xlLabelPositionAbove);

                labelSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, LABELS_LOWER + baseLabels, chartPrefix + "Labels" + baseLabels);
                labelSeries.PlotOrder = 1;
                AddArealabels(labelSeries, LABELS_XVALUES_LOWER + baseLabels, style, XlDataLabelPosition.xlLabelPositionBelow);
            }

            labelSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, LABELS_UPPER + comparisonLabels1, chartPrefix + "Labels" + comparisonLabels1);
            labelSeries.PlotOrder = 1;
            AddArealabels(labelSeries, LABELS_XVALUES_UPPER + comparisonLabels1, style, XlDataLabelPosition.xlLabelPositionAbove);
            labelSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, LABELS_LOWER + comparisonLabels1, chartPrefix + "Labels" + comparisonLabels1);
            labelSeries.PlotOrder = 1;
            AddArealabels(labelSeries, LABELS_XVALUES_LOWER + comparisonLabels1, style, XlDataLabelPosition.xlLabelPositionBelow);

            // An empty comparisonLabels2 skips the second comparison segment; its label name is
            // registered here, while SetLabelsXValues handles its x-value names.
            if (comparisonLabels2 != string.Empty)
            {
                SetLabels("Labels" + comparisonLabels2, Segment.Second, comparisonDensityUsed);
                labelSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, LABELS_UPPER + comparisonLabels2, chartPrefix + "Labels" + comparisonLabels2);
                labelSeries.PlotOrder = 1;
                AddArealabels(labelSeries, LABELS_XVALUES_UPPER + comparisonLabels2, style, XlDataLabelPosition.xlLabelPositionAbove);
                labelSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, LABELS_LOWER + comparisonLabels2, chartPrefix + "Labels" + comparisonLabels2);
                labelSeries.PlotOrder = 1;
                AddArealabels(labelSeries, LABELS_XVALUES_LOWER + comparisonLabels2, style, XlDataLabelPosition.xlLabelPositionBelow);

            }
        }

        public void SetLabels(string labelName, Segment segment, LabelDensity labelDensity)
        {
            // Seven arguments: the three comparison columns, the segment, "-1", "-1" and the
            // density. For Base, the first slot becomes the base column and the segment slot is
            // forced to "1", e.g. {BaseColumn, ComparisonColumn2, ComparisonColumn3, "1", "-1",
            // "-1", density}.
            var functionParameters = new List<string>() { ComparisonColumn1, ComparisonColumn2, ComparisonColumn3,
                ((int)segment).ToString(CultureInfo.InvariantCulture), "-1", "-1", ((int)labelDensity).ToString(CultureInfo.InvariantCulture)};
            if (segment == Segment.Base)
            {
                functionParameters[0] = BaseColumn;
                functionParameters[3] = "1";
            }
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + labelName, "AreaLabels", functionParameters, string.Empty);
        }

        public void SetLabelsXValues(bool absolute, string format, LabelDensity labelDensityBase, LabelDensity labelDensityComparison, string baseLabels, string comparisonLabels1, string comparisonLabels2, ChartOptions chartOptions)
        {
            List<string> functionParameters;

            // Base x-value names are defined only outside PlusMinus, matching the base label
            // series in AddLabelsArea.
            if (chartOptions != ChartOptions.PlusMinus)
            {
                // absolute becomes "0" or "1". The format is wrapped in double quotes, with any
                // inner quote replaced by "|" so it fits in the formula as one string: 0.0"k"
                // becomes "0.0|k|".
                functionParameters = new List<string>() {  BaseColumn, ComparisonColumn1, ComparisonColumn2, ComparisonColumn3, "1", "-1", "-1",
                    Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture), "\"" + format.Replace("\"", "|") + "\"", ((int)labelDensityBase).ToString(CultureInfo.InvariantCulture)};
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + LABELS_XVALUES_UPPER + baseLabels, "AreaLabelsXValuesUpperBase", functionParameters, string.Empty);
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + LABELS_XVALUES_LOWER + baseLabels, "AreaLabelsXValuesLowerBase", functionParameters, string.Empty);
            }
            // Five arguments: base, first comparison column, absolute flag, format and density.
            // The density slot keeps the base density with PlusMinus and is swapped to the
            // comparison density otherwise.
            functionParameters = new List<string>() {  BaseColumn, ComparisonColumn1,
                    Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture), "\"" + format.Replace("\"", "|") + "\"", ((int)labelDensityBase).ToString(CultureInfo.InvariantCulture)};
            if (chartOptions != ChartOptions.PlusMinus)
            {
                functionParameters[4] = ((int)labelDensityComparison).ToString(CultureInfo.InvariantCulture);
            }
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + LABELS_XVALUES_UPPER + comparisonLabels1, "AreaLabelsXValuesComparisonUpper", functionParameters, string.Empty);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + LABELS_XVALUES_LOWER + comparisonLabels1, "AreaLabelsXValuesComparisonLower", functionParameters, string.Empty);

            if (comparisonLabels2 != string.Empty)
            {
                // The list is reused for the second comparison, with only the column in slot 1
                // changed, so flags, format and density stay the same.
                functionParameters[1] = ComparisonColumn2;
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + LABELS_XVALUES_UPPER + comparisonLabels2, "AreaLabelsXValuesComparisonUpper", functionParameters, string.Empty);
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + LABELS_XVALUES_LOWER + comparisonLabels2, "AreaLabelsXValuesComparisonLower", functionParameters, string.Empty);
            }
        }

        /// <summary>
        /// Makes the series a marker-less scatter whose x values come from a label x-value name.
        /// Labels show the category name instead of the value, and for a scatter series that is the
        /// x value, so the text shown comes from that name.
        /// </summary>
        private void AddArealabels(Series series, string labelsXValues, Standards.Style style, XlDataLabelPosition position)
        {
            series.ChartType = XlChartType.xlXYScatter;
            series.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
            series.XValues = chartPrefix + labelsXValues;
            // Clearing the interior keeps the series itself invisible, leaving only its labels.
            series.Interior.ColorIndex = XlColorIndex.xlColorIndexNone;
            ChartHelpers.ApplyDataLabels(series, style, position);
            series.DataLabels(Type.Missing).ShowCategoryName = true;
            series.DataLabels(Type.Missing).ShowValue = false;           
        }

        /// <summary>
        /// Defines the categories name from the categories column.
        /// </summary>
        public void AddCategories()
        {
            WorksheetHelpers.AddNameToActiveWorksheet(Name + "Categories", "Categories(" + CategoriesColumn + ")");
        }

        public void SetMinAndMax()
        {
            // Max and Min get the same four scenario arguments.
            var functionParameters = new List<string>() { PreviousYear, Actual, Forecast, Target};
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Max", "MaxFromScenarios", functionParameters, string.Empty);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Min", "MinFromScenarios", functionParameters, string.Empty);
        }

        /// <summary>
        /// Defines Y1 and Y2 for difference highlight n, reusing one list and changing only the
        /// calculated index in slot 0 and the data column in slot 5. For n = 2, Difference2Y1 uses
        /// Difference2CalculatedIndex1 and Difference2DataColumn1, and Difference2Y2 uses the "2"
        /// pair.
        /// </summary>
        internal void SetDifferenceHighlightValues(int number)
        {
            var functionParameters = new List<string>() { chartPrefix + string.Format("Difference{0}CalculatedIndex1", number), BaseColumn, ComparisonColumn1, ComparisonColumn2, ComparisonColumn3, chartPrefix + string.Format("Difference{0}DataColumn1", number) };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + string.Format("Difference{0}Y1", number), "VarianceAreaDifferenceY", functionParameters, string.Empty);
            functionParameters[0] = chartPrefix + string.Format("Difference{0}CalculatedIndex2", number);
            functionParameters[5] = chartPrefix + string.Format("Difference{0}DataColumn2", number);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + string.Format("Difference{0}Y2", number), "VarianceAreaDifferenceY", functionParameters, string.Empty);
        }
    }
}
