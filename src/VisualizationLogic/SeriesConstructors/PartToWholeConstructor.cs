/*
 * Builds the series of an Excel part-to-whole chart by defining worksheet names whose formulas
 * call user-defined functions, then pointing new chart series at those names. Nearly every name is
 * built from chartPrefix plus a header with its spaces removed, so later names and series can
 * refer to earlier ones by text alone. The orientation given at construction picks between
 * vertical and horizontal variants of the sum and legend series. SetSumUdfNames defines the Sum,
 * SumPositive and SumValues names that AddSum and SetDifferenceHighlight read, and AddSum calls it
 * first. COM objects obtained from Excel are released once configured, except the series
 * AddLegends returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.DataParsing.ColumnTypes;
using MimeRo.Standards;
using Style = MimeRo.Standards.Style;

namespace MimeRo.VisualizationLogic.SeriesConstructors
{
    class PartToWholeConstructor : Constructor
    {
        /// <summary>
        /// Set once in the constructor; it picks the branch in AddSum and AddLegends and the 0/1
        /// flag SetSumUdfNames passes to the Sum name.
        /// </summary>
        private readonly ChartOrientation chartOrientation;

        public PartToWholeConstructor(string name, Microsoft.Office.Interop.Excel.Chart chart, ChartOrientation chartOrientation)
            : base(name, chart)
        {
            this.chartOrientation = chartOrientation;
        }

        /// <summary>
        /// Adds a primary-axis series whose values come from the name chartPrefix + seriesName,
        /// with value labels centred. seriesName is used as given, spaces included, so it must
        /// match how that name was registered.
        /// </summary>
        public void AddSeries(string seriesName)
        {
            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, seriesName, chartPrefix + seriesName, XlAxisGroup.xlPrimary);
            series.ApplyDataLabels(XlDataLabelsType.xlDataLabelsShowValue, Type.Missing);
            dynamic dataLabels = series.DataLabels(Type.Missing);
            dataLabels.Position = XlDataLabelPosition.xlLabelPositionCenter;
            // On Excel 2013 or 2016 only, label word wrap is turned off; each intermediate COM
            // reference on the way to TextFrame2 is released separately.
            if (Helpers.Helpers.IsExcel2013() || Helpers.Helpers.IsExcel2016())
            {
                dynamic labels = series.DataLabels(Type.Missing);
                dynamic labelString = labels.Format;
                dynamic labelText = labelString.TextFrame2;
                labelText.WordWrap = Microsoft.Office.Core.MsoTriState.msoFalse;
                Helpers.Helpers.ReleaseComObject(labelText);
                Helpers.Helpers.ReleaseComObject(labelString);
                Helpers.Helpers.ReleaseComObject(labels);
            }
            Helpers.Helpers.ReleaseComObject(dataLabels);
            Helpers.Helpers.ReleaseComObject(series);
        }

        /// <summary>
        /// Adds a markerless secondary-axis scatter series named Sum whose labels show the category
        /// name (the X values from the Sum name) instead of the value.
        /// </summary>
        public void AddSum(List<SeriesColumn> seriesColumns, string AbsoluteFormat)
        {
            SetSumUdfNames(seriesColumns, AbsoluteFormat);
            Series series;
            // The vertical branch reads only the first column, so seriesColumns must not be empty
            // there; the horizontal branch uses SumPositive, which covers all columns.
            if (VerticalChart())
            {
                string header = seriesColumns[0].header.Replace(" ", string.Empty);
                var sumYValues = new List<string> { chartPrefix + header };
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(chartPrefix + "SumYValues", "PartWholeYValues", sumYValues);
                series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Sum", chartPrefix + "SumYValues", XlAxisGroup.xlSecondary);
                series.XValues = chartPrefix + "Sum";
            }
            else
            {
                series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Sum", chartPrefix + "SumPositive", XlAxisGroup.xlSecondary);
                series.XValues = chartPrefix + "Sum";
            }
            series.ChartType = XlChartType.xlXYScatter;
            series.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
            series.ApplyDataLabels(XlDataLabelsType.xlDataLabelsShowValue, Type.Missing);
            DataLabels dataLabels = series.DataLabels(Type.Missing) as DataLabels;
            // Vertical charts put the sum label to the right of the point, horizontal ones above
            // it.
            dataLabels.Position = VerticalChart() ? XlDataLabelPosition.xlLabelPositionRight : XlDataLabelPosition.xlLabelPositionAbove;
            dataLabels.ShowValue = false;
            dataLabels.ShowCategoryName = true;
            Helpers.Helpers.ReleaseComObject(dataLabels);
            // Unlike AddSeries, this word-wrap change is applied on Excel 2013 only.
            if (Helpers.Helpers.IsExcel2013())
            {
                dynamic labelString = series.DataLabels(Type.Missing);
                labelString.Format.TextFrame2.WordWrap = Microsoft.Office.Core.MsoTriState.msoFalse;
                Helpers.Helpers.ReleaseComObject(labelString);
            }
            Helpers.Helpers.ReleaseComObject(series);
        }

        /// <summary>
        /// Registers three names over the same column list. Example with prefix C1, columns "Net
        /// Sales" and "Cost", vertical: SumPositive gets [C1NetSales, C1Cost]; Sum gets ["fmt", 1,
        /// C1NetSales, C1Cost]; SumValues gets the same list with its second argument forced to 1.
        /// </summary>
        public void SetSumUdfNames(List<SeriesColumn> seriesColumns, string AbsoluteFormat)
        {
            var udfVector = new List<string>();
            foreach (var seriesColumn in seriesColumns)
            {
                string header = seriesColumn.header.Replace(" ", string.Empty);
                udfVector.Add(chartPrefix + header);
            }
            // SumPositive is registered before the inserts below, so it receives only the column
            // names.
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(chartPrefix + "SumPositive", "PartToWholeSumPositive", udfVector);
            // Double quotes in the format are turned into "|" so the format can sit inside one
            // quoted string argument; a format 0.0"k" becomes "0.0|k|".
            udfVector.Insert(0, "\"" + AbsoluteFormat.Replace("\"", "|") + "\"");
            // Convert.ToInt16 on the bool gives 1 for vertical and 0 otherwise, written with the
            // invariant culture.
            udfVector.Insert(1, Convert.ToInt16(VerticalChart()).ToString(CultureInfo.InvariantCulture));
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(chartPrefix + "Sum", "PartToWholeSum", udfVector);
            // SumValues always passes 1 here, whatever the chart orientation.
            udfVector[1] = "1";
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(chartPrefix + "SumValues", "PartToWholeSum", udfVector);
        }

        private bool VerticalChart()
        {
            return chartOrientation == ChartOrientation.Vertical;
        }

        /// <summary>
        /// Adds a markerless scatter series that acts as a legend entry for seriesColumns[index]:
        /// its name comes from that column's header range and its label shows only the series name.
        /// index must lie inside seriesColumns. The returned series is not released here, so the
        /// caller keeps it.
        /// </summary>
        public Series AddLegends(string seriesName, List<SeriesColumn> seriesColumns, int index, bool lastpointLegend)
        {
            Series series;
            if (VerticalChart())
            {
                string header = seriesName.Replace(" ", string.Empty);
                // The UDF arguments start with the index and the last-point flag (1 or 0), then
                // every column name.
                var legendXValues = new List<string> { index.ToString(CultureInfo.InvariantCulture), Convert.ToInt16(lastpointLegend).ToString(CultureInfo.InvariantCulture) };
                foreach (var seriesColumn in seriesColumns)
                {
                    legendXValues.Add(chartPrefix + seriesColumn.header.Replace(" ", string.Empty));
                }
                // In the vertical case each legend series gets its own XValues name, while its Y
                // values come from the first column.
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(chartPrefix + header + "LegendXValues", "PartToWholeVerticalLegendXValues", legendXValues);
                var yvalues = new List<string> { chartPrefix + seriesColumns[0].header.Replace(" ", string.Empty) };
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(chartPrefix + header + "Legend", "PartToWholeVerticalLegend", yvalues);
                series = ChartHelpers.AddSeriesUDFFormula(SeriesCollection, seriesColumns[index].headerRange, chartPrefix + header + "Legend", XlAxisGroup.xlPrimary);
                series.ApplyDataLabels(XlDataLabelsType.xlDataLabelsShowValue, Type.Missing);
                series.XValues = chartPrefix + header + "LegendXValues";
                series.ChartType = XlChartType.xlXYScatter;
                series.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;

                var dataLabels = (DataLabels)series.DataLabels(Type.Missing);
                dataLabels.ShowSeriesName = true;
                dataLabels.ShowValue = false;
                dataLabels.Position = XlDataLabelPosition.xlLabelPositionAbove;
                Helpers.Helpers.ReleaseComObject(dataLabels);
            }
            else
            {
                var header = seriesName.Replace(" ", string.Empty);
                var legendXValues = new List<string> { index.ToString(CultureInfo.InvariantCulture), Convert.ToInt16(lastpointLegend).ToString(CultureInfo.InvariantCulture) };
                foreach (var seriesColumn in seriesColumns)
                {
                    legendXValues.Add(chartPrefix + seriesColumn.header.Replace(" ", string.Empty));
                }
                // In the horizontal case the per-series Legend name carries the index, the flag
                // and all columns and is used as the Y values.
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(chartPrefix + header + "Legend", "PartToWholeLegend", legendXValues);

                var yvalues = new List<string> { chartPrefix + seriesColumns[0].header.Replace(" ", string.Empty), Convert.ToInt16(lastpointLegend).ToString(CultureInfo.InvariantCulture) };
                // The shared LegendXValues name is registered only on the call with index 0, so
                // horizontal legends rely on that call having already run.
                if (index == 0)
                {
                    WorksheetHelpers.AddUdfNameOnActiveWorksheet(chartPrefix + "LegendXValues", "PartToWholeLegendXValues", yvalues);
                }
                series = ChartHelpers.AddSeriesUDFFormula(SeriesCollection, seriesColumns[index].headerRange, chartPrefix + header + "Legend", XlAxisGroup.xlPrimary);
                series.ApplyDataLabels(XlDataLabelsType.xlDataLabelsShowValue, Type.Missing);
                series.XValues = chartPrefix + "LegendXValues";
                series.ChartType = XlChartType.xlXYScatter;
                series.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;

                var dataLabels = (DataLabels)series.DataLabels(Type.Missing);
                dataLabels.ShowSeriesName = true;
                dataLabels.ShowValue = false;
                // Labels sit to the right of the last-point legend and to the left otherwise.
                if (lastpointLegend)
                {
                    dataLabels.Position = XlDataLabelPosition.xlLabelPositionRight;
                }
                else
                {
                    dataLabels.Position = XlDataLabelPosition.xlLabelPositionLeft;
                }
                // On Excel 2013 the label paragraphs are also left-aligned.
                if (Helpers.Helpers.IsExcel2013())
                {
                    dynamic labelString = series.DataLabels(Type.Missing);
                    labelString.Format.TextFrame2.TextRange.ParagraphFormat.Alignment = Microsoft.Office.Core.MsoParagraphAlignment.msoAlignLeft;
                    Helpers.Helpers.ReleaseComObject(labelString);
                }
                Helpers.Helpers.ReleaseComObject(dataLabels);
            }
            return series;
        }

        /// <summary>
        /// Adds a semantic axis and a delimiter series for the previous-year, actual, forecast and
        /// target scenarios, in that order, each with its own alias string.
        /// </summary>
        public void AddSemanticAxisAndDelimiters(Style style)
        {
            string scenarioAliases = ChartHelpers.GetAliasesString(style.previousYear.aliases);
            AddSemanticAxisAndDelimiterForScenario(scenarioAliases, "PreviousYear");

            scenarioAliases = ChartHelpers.GetAliasesString(style.actual.aliases);
            AddSemanticAxisAndDelimiterForScenario(scenarioAliases, "Actual");

            scenarioAliases = ChartHelpers.GetAliasesString(style.forecast.aliases);
            AddSemanticAxisAndDelimiterForScenario(scenarioAliases, "Forecast");

            scenarioAliases = ChartHelpers.GetAliasesString(style.target.aliases);
            AddSemanticAxisAndDelimiterForScenario(scenarioAliases, "Target");
        }

        /// <summary>
        /// For one scenario, registers a SemanticAxis name over CategoriesClass1 and an XValues
        /// name that also takes the aliases, then adds a markerless line series that uses them.
        /// </summary>
        private void AddSemanticAxisAndDelimiterForScenario(string scenarioAliases, string scenario)
        {
            var previousYearSemanticAxisValues = new List<string> { chartPrefix + "CategoriesClass1" };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "SemanticAxis" + scenario, "SemanticAxis", previousYearSemanticAxisValues);
            var previousYearSemanticAxisXValues = new List<string> { chartPrefix + "CategoriesClass1", scenarioAliases };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "SemanticAxis" + scenario + "XValues", "SemanticAxisXValues", previousYearSemanticAxisXValues);
            var previousYearSemanticAxisSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, "SemanticAxis" + scenario, chartPrefix + "SemanticAxis" + scenario, XlAxisGroup.xlPrimary);
            previousYearSemanticAxisSeries.ChartType = XlChartType.xlXYScatterLinesNoMarkers;
            previousYearSemanticAxisSeries.XValues = chartPrefix + "SemanticAxis" + scenario + "XValues";
            Helpers.Helpers.ReleaseComObject(previousYearSemanticAxisSeries);

            // The delimiter XValues name reuses the same argument list as the semantic axis
            // XValues, but calls DelimiterFromClassXValues.
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Delimiter" + scenario + "XValues", "DelimiterFromClassXValues", previousYearSemanticAxisXValues);
            var previousYearDelimiterSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, "Delimiter" + scenario, "={0}", XlAxisGroup.xlPrimary);
            previousYearDelimiterSeries.ChartType = XlChartType.xlXYScatterLinesNoMarkers;
            previousYearDelimiterSeries.XValues = chartPrefix + "Delimiter" + scenario + "XValues";
            Helpers.Helpers.ReleaseComObject(previousYearDelimiterSeries);
        }

        /// <summary>
        /// Registers two Y-value names for difference highlight number, each pairing one calculated
        /// index name with SumValues. For number 2 this defines Difference2Y1 from
        /// Difference2CalculatedIndex1 and Difference2Y2 from Difference2CalculatedIndex2.
        /// SumValues comes from SetSumUdfNames.
        /// </summary>
        internal void SetDifferenceHighlight(int number)
        {
            var differenceXValues = new List<string>
            {
                chartPrefix + String.Format("Difference{0}CalculatedIndex1", number),
                chartPrefix + "SumValues"
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + String.Format("Difference{0}Y1", number), "PartToWholeDifferenceY", differenceXValues);
            // Only the first argument changes for the second name; the SumValues argument stays.
            differenceXValues[0] = chartPrefix + String.Format("Difference{0}CalculatedIndex2", number);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + String.Format("Difference{0}Y2", number), "PartToWholeDifferenceY", differenceXValues);
        }
    }
}
