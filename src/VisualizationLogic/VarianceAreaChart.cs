/*
 * Builds and maintains a variance area chart in Excel through Office interop. ParseData reads the
 * user's selection and registers worksheet names for it. Depending on the chart option, these
 * names are plain ranges or formulas built on the FixedValueSeries and AreaPlusMinus worksheet
 * functions. Plot then turns the chart into stacked areas and adds the line, area, highlight and
 * label series through a VarianceAreaConstructor. The later formatting, styling, highlight and
 * toggle methods rely on that constructor and on series names made from a prefix plus a scenario.
 * The constructor field must therefore be set, either by Plot or by the properties-based
 * constructor, before any method that calls into it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using MimeRo.Constants;
using MimeRo.DataParsing.VisualizationData;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.Helpers;
using MimeRo.Helpers.Sorters;
using MimeRo.Localizations;
using MimeRo.Standards;
using Excel = Microsoft.Office.Interop.Excel;
using MSOffice = Microsoft.Office.Core;
using MimeRo.VisualizationLogic.SeriesConstructors;
using MimeRo.VisualizationLogic.DifferenceHighlight;
using MimeRo.Forms;

namespace MimeRo.VisualizationLogic
{
    /// <summary>
    /// Variance chart drawn as stacked areas. It has three modes, chosen by ChartOptions:
    /// PlusMinus, which plots computed deviations, and ShowBlanks and DontShowBlanks, which draw a
    /// base line and comparison lines with the variance areas between them.
    /// </summary>
    class VarianceAreaChart : VarianceChart
    {
        /// <summary>
        /// Builds and edits the chart's series. It is created by the properties-based constructor
        /// or by Plot, and Plot replaces any earlier instance. SetDifferenceHighlightValues,
        /// SetChartFormat and AddScatterAxis dereference it without a null check, while
        /// ReleaseObjects tolerates null.
        /// </summary>
        public VarianceAreaConstructor constructor;

        /// <summary>
        /// Used when a new chart is created from a task. The base constructor runs first, so the
        /// option and data are already stored when the body executes.
        /// </summary>
        public VarianceAreaChart(
            ChartTask chartTask,
            ChartShape chartShape,
            ChartOrientation chartOrientation,
            ChartOptions chartOptions,
            bool absolute,
            VisualizationData data,
            Style style,
            Excel.Range fullSelection)
            : base(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection)
        {
            // Outside PlusMinus the base series starts with no labels. The density is set before
            // SaveCustomProperties so the saved properties already contain LabelDensity.None.
            if (chartOptions != ChartOptions.PlusMinus)
            {
                labelDensityBaseSeries = LabelDensity.None;
                SaveCustomProperties();
            }
        }

        /// <summary>
        /// Rebuilds the chart object from stored properties for an existing Excel chart. Events are
        /// hooked only when hookEvents is true, and the constructor is bound to the restored name
        /// and chart.
        /// </summary>
        public VarianceAreaChart(Dictionary<string, string> properties, Dictionary<string, string> dataProperties, Excel.Chart chart, int id, bool hookEvents)
            : base(properties, dataProperties, chart, id)
        {
            if (hookEvents == true)
            {
                HookEvents();
            }
            constructor = new VarianceAreaConstructor(name, chart);
        }

        // Highlights
        protected override bool SupportsHighlights { get { return true; } }

        /// <summary>
        /// Data probosal is in form of matrix, species are columns, measurement are rows
        /// </summary>
        /// <returns></returns>
        public override bool ParseData()
        {
            // Loads the selection for this chart id, validates it, and defines the worksheet names
            // that the series formulas use. It returns false only when a non-PlusMinus chart has
            // no base column. In that case a message asks for two columns and no names are added.
            data.SetData(id);

            if(ChartOptions != ChartOptions.PlusMinus && data.BaseColumn == null)
            {
                var messageBox = new MessageBox(Notifications.SelectTwoColumns, null);
                messageBox.ShowDialog();
                return false;
            }

            // Three branches follow. With no base column, only PlusMinus can reach this point,
            // since other options returned above. PlusMinus with a base column is the second
            // branch. Every other case, with a base column present, is the third.
            if (data.BaseColumn == null)
            {
                // Without a base, ComparisonColumn1 names the raw comparison range. BaseColumn is
                // not a range here but a FixedValueSeries formula over the comparison column with
                // the argument "0".
                WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn1, data.ComparisonColumn1.columnRange);
                if (data.ComparisonColumn1.headerRange != null)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn1 + "Header", data.ComparisonColumn1.headerRange);
                }
                var args = new List<string> { chartPrefix + "ComparisonColumn1", "0" };
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(BaseColumn, "FixedValueSeries", args, "");
            }
            else if (ChartOptions == ChartOptions.PlusMinus)
            {
                // In PlusMinus the selected columns are stored under name + "Base" and name +
                // "ValueN". ComparisonColumn1 and ComparisonColumn2 are then redefined further
                // down as AreaPlusMinus formulas over those names.
                WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Base", data.BaseColumn.columnRange);
                if (data.BaseColumn.headerRange != null)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "BaseHeader", data.BaseColumn.headerRange);
                }
                // BaseColumn is again defined as a FixedValueSeries formula, here over the Value1
                // name with "0". It is not the selected base range, which keeps its own name +
                // "Base".
                var fixedArgs = new List<string> { chartPrefix + "Value1", "0" };
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(BaseColumn, "FixedValueSeries", fixedArgs, "");

                WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Value1", data.ComparisonColumn1.columnRange);
                if (data.ComparisonColumn1.headerRange != null)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Value1Header", data.ComparisonColumn1.headerRange);
                }
                // The Value2 and Value3 names exist only when the data has those segments.
                // AddMissingNamesForSharePoint can add placeholder definitions for them when they
                // are missing.
                if (data.HasSecondSegment)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Value2", data.ComparisonColumn2.columnRange);
                    if (data.ComparisonColumn2.headerRange != null)
                    {
                        WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Value2Header", data.ComparisonColumn2.headerRange);
                    }
                }
                if (data.HasThirdSegment)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Value3", data.ComparisonColumn3.columnRange);
                    if (data.ComparisonColumn3.headerRange != null)
                    {
                        WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Value3Header", data.ComparisonColumn3.headerRange);
                    }
                }

                // AreaPlusMinus receives the four value names, the segment number, two "-1"
                // arguments and the absolute flag. Convert.ToInt16 on a bool gives 1 or 0, and the
                // invariant culture fixes the text, so an absolute chart passes "1".
                // ToggleRelativeAbsolute rebuilds this exact list.
                var firstArgs = new List<string> { chartPrefix + "Base", chartPrefix + "Value1", chartPrefix + "Value2", chartPrefix + "Value3", "1", "-1", "-1", Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture) };
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(ComparisonColumn1, "AreaPlusMinus", firstArgs, "");

                // The second-segment formula is identical except for the segment number "2". It is
                // defined only when a second segment exists, so ComparisonColumn2 stays undefined
                // otherwise.
                if (data.HasSecondSegment)
                {
                    var secondArgs = new List<string> { chartPrefix + "Base", chartPrefix + "Value1", chartPrefix + "Value2", chartPrefix + "Value3", "2", "-1", "-1", Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture) };
                    WorksheetHelpers.AddUdfNameOnActiveWorksheet(ComparisonColumn2, "AreaPlusMinus", secondArgs, "");
                }
            }
            else
            {
                // For ShowBlanks and DontShowBlanks the base range is named twice: under
                // BaseColumn and under name plus the base scenario.
                WorksheetHelpers.AddRangeNameToActiveWorksheet(BaseColumn, data.BaseColumn.columnRange);
                if (data.BaseColumn.headerRange != null)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(BaseColumn + "Header", data.BaseColumn.headerRange);
                }
                WorksheetHelpers.AddRangeNameToActiveWorksheet(name + data.BaseColumn.scenario, data.BaseColumn.columnRange);
                //Non Relative value
                WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn1, data.ComparisonColumn1.columnRange);
                if (data.ComparisonColumn1.headerRange != null)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn1 + "Header", data.ComparisonColumn1.headerRange);
                }
                if (data.HasSecondSegment)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn2, data.ComparisonColumn2.columnRange);
                    if (data.ComparisonColumn2.headerRange != null)
                    {
                        WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn2 + "Header", data.ComparisonColumn2.headerRange);
                    }
                }
                if (data.HasThirdSegment)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn3, data.ComparisonColumn3.columnRange);
                    if (data.ComparisonColumn3.headerRange != null)
                    {
                        WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn3 + "Header", data.ComparisonColumn3.headerRange);
                    }
                }
            }

            // Category names come from the selection when it has them. Otherwise numeric names are
            // generated.
            if (data.HasCategories)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesColumn, data.categories.columnRange);
            }
            else
            {
                // The count of generated categories follows the data orientation. With categories
                // in rows, each column of the comparison range is one category; otherwise each row
                // is. For example, a comparison range of 12 rows in column orientation gives "1"
                // through "12".
                var numberOfCategories = data.Orientation == VisualizationDataOrganizer.CategoriesLocation.Rows ? data.ComparisonColumn1.columnRange.Columns.Count : data.ComparisonColumn1.columnRange.Rows.Count;
                var categoryNames = new List<string>();
                for (int i = 1; i <= numberOfCategories; i++)
                {
                    categoryNames.Add(string.Empty + i);
                }
                WorksheetHelpers.AddArrayNameOnActiveWorksheet(CategoriesColumn, categoryNames);
            }

            // The first and second category class names are defined only when the data contains
            // those classes.
            if (data.HasCategoriesClass1)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesClass1, data.categoryClass1.columnRange);
            }

            if (data.HasCategoriesClass2)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesClass2, data.categoryClass2.columnRange);
            }
            return true;
        }

        /// <summary>
        /// User is ready for chart to plot itself
        /// </summary>
        public override void Plot()
        {
            // Creates the chart in a fixed order: initialise, create a new constructor, define
            // limit names, set the stacked area type, then add series and labels. FinalizeChart
            // runs only if every step succeeded, because it sits after the finally block.
            InitializeChart();
            constructor = new VarianceAreaConstructor(name, chart);
            // ChartMax and ChartMin start at 1 and -1 before any series exist.
            WorksheetHelpers.AddNameToActiveWorksheet(ChartMax, "1", true);
            WorksheetHelpers.AddNameToActiveWorksheet(ChartMin, "-1", true);
            //User selected columns are now added to active worksheet on right side, after categories
            //Areas and scatters are generated to those columns
            chart.ChartType = Excel.XlChartType.xlAreaStacked;
            // The categories series is added in every case. Real category data is attached first
            // only when the selection has categories.
            if (data.HasCategories)
            {
                constructor.AddCategories();
            }
            constructor.AddCategoriesSeries();

            // All COM references start as null so the finally block can release whichever were
            // assigned, even when an exception stops the sequence partway.
            Excel.Series comparisonLine = null;
            Excel.Series baseLine = null;
            Excel.Series comparisonLine2 = null;
            Excel.SeriesCollection series = null;

            try
            {
                // Type.Missing asks for the whole series collection rather than a single series.
                // ChartHelpers.GetSeries uses it to look up highlight and base series by name.
                series = (Excel.SeriesCollection)((Excel._Chart)chart).SeriesCollection(Type.Missing);

                // The first-segment comparison line is always created. Later steps dereference it
                // without a null check.
                comparisonLine = constructor.AddComparisonLine(data.ComparisonColumn1.scenario.ToString(), Segment.First);
                // The base line and the second comparison line are moved to the first comparison
                // line's plot position by assigning its PlotOrder.
                if (NotPlusMinusChart())
                {
                    baseLine = constructor.AddBaseLine(data.BaseColumn.scenario.ToString());
                    baseLine.PlotOrder = comparisonLine.PlotOrder;
                    if (data.HasSecondSegment)
                    {
                        comparisonLine2 = constructor.AddComparisonLine(data.ComparisonColumn2.scenario.ToString(), Segment.Second);
                        comparisonLine2.PlotOrder = comparisonLine.PlotOrder;
                    }
                }
                else
                {
                    // In PlusMinus there is no separate base line. The baseLine variable holds the
                    // second-segment comparison line instead, and the later PlusMinus branch
                    // relies on this when it uses baseLine.
                    if (data.HasSecondSegment)
                    {
                        baseLine = constructor.AddComparisonLine(data.ComparisonColumn2.scenario.ToString(), Segment.Second);
                    }
                }

                Excel.Series blankArea = null;
                Excel.Series negativeArea = null;
                Excel.Series positiveArea = null;
                try
                {
                    // The blank, negative and positive areas are built for the first segment only.
                    // The blank area is sized by GetNumberOfHighlightCategories. All three move to
                    // the secondary axis group, and their references are released immediately
                    // because nothing later needs them.
                    blankArea = constructor.AddBlanksArea(data.ComparisonColumn1.scenario.ToString(), Segment.First, GetNumberOfHighlightCategories());
                    negativeArea = constructor.AddNegativeArea(data.ComparisonColumn1.scenario.ToString(), Segment.First);
                    positiveArea = constructor.AddPositiveArea(data.ComparisonColumn1.scenario.ToString(), Segment.First);
                    blankArea.AxisGroup = Excel.XlAxisGroup.xlSecondary;
                    positiveArea.AxisGroup = Excel.XlAxisGroup.xlSecondary;
                    negativeArea.AxisGroup = Excel.XlAxisGroup.xlSecondary;
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(blankArea);
                    Helpers.Helpers.ReleaseComObject(positiveArea);
                    Helpers.Helpers.ReleaseComObject(negativeArea);
                }

                //Use line just for scatter plot purposes
                comparisonLine.ChartType = Excel.XlChartType.xlLine;
                // The comparison line has just been switched to a line type. Its highlight series,
                // found by the name "Highlights" plus the scenario, gets the same line type. The
                // hlSeries variable is reused by the following blocks, and each block releases the
                // reference it obtained.
                Excel.Series hlSeries = null;
                try
                {
                    hlSeries = ChartHelpers.GetSeries(series, "Highlights" + data.ComparisonColumn1.scenario);
                    hlSeries.ChartType = Excel.XlChartType.xlLine;
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(hlSeries);
                }

                // For ShowBlanks and DontShowBlanks the base line and its highlight series become
                // lines. The second comparison line and its highlights follow only when that
                // segment was added.
                if (NotPlusMinusChart())
                {
                    baseLine.ChartType = Excel.XlChartType.xlLine;
                    try
                    {
                        hlSeries = ChartHelpers.GetSeries(series, "Highlights" + data.BaseColumn.scenario);
                        hlSeries.ChartType = Excel.XlChartType.xlLine;
                    }
                    finally
                    {
                        Helpers.Helpers.ReleaseComObject(hlSeries);
                    }
                    if (comparisonLine2 != null)
                    {
                        comparisonLine2.ChartType = Excel.XlChartType.xlLine;
                        try
                        {
                            hlSeries = ChartHelpers.GetSeries(series, "Highlights" + data.ComparisonColumn2.scenario);
                            hlSeries.ChartType = Excel.XlChartType.xlLine;
                        }
                        finally
                        {
                            Helpers.Helpers.ReleaseComObject(hlSeries);
                        }
                    }

                }
                else
                {
                    // In PlusMinus, baseLine is non-null only when a second segment exists. Its
                    // highlight series is therefore looked up under the second comparison
                    // scenario.
                    if (baseLine != null)
                    {
                        baseLine.ChartType = Excel.XlChartType.xlLine;
                        try
                        {
                            hlSeries = ChartHelpers.GetSeries(series, "Highlights" + data.ComparisonColumn2.scenario);
                            hlSeries.ChartType = Excel.XlChartType.xlLine;
                        }
                        finally
                        {
                            Helpers.Helpers.ReleaseComObject(hlSeries);
                        }
                    }
                }

                // The comparison line stays on the primary axis group, while the three areas were
                // moved to the secondary group above.
                comparisonLine.AxisGroup = Excel.XlAxisGroup.xlPrimary;

                // PlusMinus passes the label format unchanged. The base and second scenarios may
                // be null here, so they are passed as empty strings.
                if (ChartOptions == ChartOptions.PlusMinus)
                {
                    var secondValue = data.ComparisonColumn2 == null ? string.Empty : data.ComparisonColumn2.scenario.ToString();
                    var baseScenarioValue = data.BaseColumn == null ? string.Empty : data.BaseColumn.scenario.ToString();
                    constructor.AddLabelsArea(absolute, ChartHelpers.GetUdfLabelFormat(AbsoluteFormat), LabelDensityBaseSeries, LabelDensityComparisonSeries, baseScenarioValue, data.ComparisonColumn1.scenario.ToString(), secondValue, chartOptions, Style);
                }
                else
                {
                    // Outside PlusMinus every "+" is removed from the absolute label format, so a
                    // format such as "+0;-0" becomes "0;-0". BaseColumn is used directly because
                    // ParseData requires it in these modes.
                    var secondValue = data.ComparisonColumn2 == null ? string.Empty : data.ComparisonColumn2.scenario.ToString();
                    constructor.AddLabelsArea(absolute, ChartHelpers.GetUdfLabelFormat(AbsoluteFormat).Replace("+", string.Empty), LabelDensityBaseSeries, LabelDensityComparisonSeries, data.BaseColumn.scenario.ToString(), data.ComparisonColumn1.scenario.ToString(), secondValue, chartOptions, Style);
                }

                // Runs after all series and labels exist.
                constructor.SetMinAndMax();

                // When base data exists, the series named after the base scenario gets its Values
                // set to the chartPrefix + "BaseColumn" name. The lookup can return null, and
                // nothing is changed in that case.
                if (data.HasBase)
                {
                    Excel.Series bSeries = null;
                    try
                    {
                        bSeries = ChartHelpers.GetSeries(series, data.BaseColumn.scenario.ToString());
                        if (bSeries != null)
                        {
                            bSeries.Values = chartPrefix + "BaseColumn";
                        }
                    }
                    finally
                    {
                        Helpers.Helpers.ReleaseComObject(bSeries);
                    }
                }

                //Last thing is axis (hide vertical and whatever border)
                if (IsHorizontalChart())
                {
                    // The scatter axis is built on the values column from GetValuesColumn, and
                    // only for horizontal charts.
                    constructor.AddScatterAxis(GetValuesColumn());
                }
            }
            finally
            {
                // Releasing references that are still null is expected here, because some series
                // are never created: comparisonLine2 outside the second-segment case and baseLine
                // in a single-segment PlusMinus chart.
                Helpers.Helpers.ReleaseComObject(comparisonLine);
                Helpers.Helpers.ReleaseComObject(baseLine);
                Helpers.Helpers.ReleaseComObject(comparisonLine2);
                Helpers.Helpers.ReleaseComObject(series);
            }
            FinalizeChart();
        }

        /// <summary>
        /// The constructor releases its own COM objects before the base class releases the chart's.
        /// </summary>
        internal override void ReleaseObjects()
        {
            if (constructor != null)
            {
                constructor.ReleaseObjects();
            }
            base.ReleaseObjects();
        }

        /// <summary>
        /// True only for DontShowBlanks and ShowBlanks. Any other option, including PlusMinus,
        /// takes the PlusMinus path in Plot.
        /// </summary>
        private bool NotPlusMinusChart()
        {
            return ChartOptions == ChartOptions.DontShowBlanks || ChartOptions == ChartOptions.ShowBlanks;
        }

        /// <summary>
        /// Hide bottom axis and sets top axis to show only year recognised by dates
        /// </summary>
        public override void SetAxisAndCategories()
        {
            // The secondary value axis is shown only to get a reference to it, and it is deleted
            // after the secondary category axis is shown. The top category axis is then kept as a
            // time scale with no ticks, labels or line.
            chart.SetElement(MSOffice.MsoChartElementType.msoElementSecondaryValueAxisShow);
            Excel.Axis topHide = ((Excel._Chart)chart).Axes(Excel.XlAxisType.xlValue, Excel.XlAxisGroup.xlSecondary);
            chart.SetElement(MSOffice.MsoChartElementType.msoElementSecondaryCategoryAxisShow);
            topHide.Delete();
            Excel.Axis topAxis = ((Excel._Chart)chart).Axes(Excel.XlAxisType.xlCategory, Excel.XlAxisGroup.xlSecondary);
            topAxis.CategoryType = Excel.XlCategoryType.xlTimeScale;
            topAxis.MajorTickMark = Excel.XlTickMark.xlTickMarkNone;
            topAxis.TickLabelPosition = Excel.XlTickLabelPosition.xlTickLabelPositionNone;
            topAxis.Format.Line.Visible = MSOffice.MsoTriState.msoFalse;

            // The primary value axis loses its gridlines and gets its units set before it is
            // deleted, so only the category axis stays visible.
            chart.SetElement(MSOffice.MsoChartElementType.msoElementPrimaryValueAxisShow);
            Excel.Axis leftAxis = ((Excel._Chart)chart).Axes(Excel.XlAxisType.xlValue);
            leftAxis.MajorGridlines.Delete();
            AxisHelpers.SetAxisMajorAndMinorUnit(leftAxis);
            leftAxis.Delete();
            Excel.Axis bottomAxis = ((Excel._Chart)chart).Axes(Excel.XlAxisType.xlCategory);
            bottomAxis.MajorTickMark = Excel.XlTickMark.xlTickMarkNone;
            bottomAxis.TickLabels.Offset = 0;
            // Vertical charts keep a one-point bottom axis line. Horizontal charts hide it.
            if (IsVerticalChart())
            {
                bottomAxis.Format.Line.Weight = 1;
            }
            else
            {
                bottomAxis.Format.Line.Visible = MSOffice.MsoTriState.msoFalse;
            }

            // With categories, the constructor adds them, taking class data into account when it
            // exists, and tick labels sit at the low position. A date axis is applied if the
            // categories call for one. Without categories, every tick label is hidden.
            if (data.HasCategories)
            {
                constructor.AddCategories(data.HasCategoriesClass1, ChartOrientation);
                leftAxis.CategoryNames = chartPrefix + "Categories";
                bottomAxis.TickLabelPosition = Excel.XlTickLabelPosition.xlTickLabelPositionLow;

                IfNeededSetDateAxis(bottomAxis);
            }
            else
            {
                leftAxis.CategoryNames = string.Empty;
                leftAxis.TickLabelPosition = Excel.XlTickLabelPosition.xlTickLabelPositionNone;
                bottomAxis.TickLabelPosition = Excel.XlTickLabelPosition.xlTickLabelPositionNone;
            }
        }

        /// <summary>
        /// This chart draws no first-point or last-point legend, so these four overrides return
        /// immediately.
        /// </summary>
        public override void ShowFirstPointLegend()
        {
            return;
        }

        public override void HideFirstPointLegend()
        {
            return;
        }

        public override void ShowLastPointLegend()
        {
            return;
        }

        public override void HideLastPointLegend()
        {
            return;
        }

        public override void AddHighlight(string category)
        {
            // The category is appended without a duplicate check. Every stored category is then
            // joined with a quote, the Excel row separator and a quote between entries. For
            // example, "Jan" and "Feb" with a ";" separator give Jan";"Feb, which is handed to
            // SetHighlights.
            HasHighlight = true;
            highlights.Add(category);
            var categories = string.Join("\"" + Helpers.Helpers.GetExcelRowSeparator() + "\"", highlights);
            ChartHelpers.SetHighlights(name, categories);
        }

        public override void DeleteHighlight()
        {
            // This empties the local highlights list, clears the flag and resets the Highlights
            // name to -1.
            highlights.Clear();
            // The local list is always emptied. DeleteHighlights runs only if a highlight had been
            // added since the last reset.
            if (HasHighlight)
            {
                HasHighlight = false;
                ChartHelpers.DeleteHighlights(name);
            }
        }

        public override IDictionary<string, string> GetLocalizedColumns()
        {
            // Returns the localized caption for each of the four scenarios whose series exists on
            // the chart, keyed by the scenario name. Each lookup's series reference is released in
            // its own finally block, and the collection is released at the end.
            var returnedValue = new Dictionary<string, string>();
            var seriesCollection = GetSeries();
            Excel.Series series = null;
            try
            {
                try
                {
                    if (seriesCollection.TryGetValue("PreviousYear", out series))
                    {
                        returnedValue.Add("PreviousYear", ReportSettings.PreviousYear);
                    }
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(series);
                }
                try
                {
                    if (seriesCollection.TryGetValue("Actual", out series))
                    {
                        returnedValue.Add("Actual", ReportSettings.Actual);
                    }
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(series);
                }
                try
                {
                    if (seriesCollection.TryGetValue("Forecast", out series))
                    {
                        returnedValue.Add("Forecast", ReportSettings.Forecast);
                    }
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(series);
                }
                try
                {
                    if (seriesCollection.TryGetValue("Target", out series))
                    {
                        returnedValue.Add("Target", ReportSettings.Target);
                    }
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(series);
                }
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(series);
                Helpers.Helpers.ReleaseComObject(seriesCollection);
            }
            return returnedValue;
        }

        public override double GetSortValue(string column, Sorter sorter)
        {
            // In PlusMinus only the "Deviation" column sorts by data; every other column returns
            // 0. Other modes read the named column's values and pass them whole to the sorter.
            if (ChartOptions == ChartOptions.PlusMinus)
            {
                if (column == "Deviation")
                {
                    dynamic values;
                    // With one or two columns, the values already in the ComparisonColumn1 name
                    // are used. In PlusMinus with a base column, that name is the AreaPlusMinus
                    // formula defined in ParseData.
                    if (FromOneColumn())
                    {
                        values = WorksheetHelpers.GetValuesFromNamedRange(ComparisonColumn1, true);
                    }
                    else if (FromTwoColumns())
                    {
                        values = (object[,])WorksheetHelpers.GetValuesFromNamedRange(ComparisonColumn1, true);
                    }
                    else
                    {
                        // With three columns, the deviations are computed here. Excel returns
                        // 1-based two-dimensional arrays, which is why the loop runs from 1 to
                        // count on column 1. The base array is overwritten in place and becomes
                        // the sort values.
                        dynamic baseColumnValues = (object[,])WorksheetHelpers.GetValuesFromNamedRange(BaseColumn, true);
                        dynamic firstColumnValues = (object[,])WorksheetHelpers.GetValuesFromNamedRange(ComparisonColumn1, true);
                        dynamic secondColumnValues = (object[,])WorksheetHelpers.GetValuesFromNamedRange(ComparisonColumn2, true);
                        var count = baseColumnValues.GetLength(0);
                        // The first segment ends at its last non-null row. For example, with five
                        // rows and the first column holding values only in rows 1 and 2, end is 2.
                        // Rows 1 and 2 then use first minus base, and rows 3 to 5 use second minus
                        // base.
                        var end = GetSegmentEnd(firstColumnValues, count);
                        for (int i = 1; i <= count; i++)
                        {
                            if (i <= end)
                            {
                                var f = firstColumnValues[i, 1];
                                var b = baseColumnValues[i, 1];
                                // A cell that is not a double on either side, such as text, an
                                // error or an empty cell, counts as 0. For example, a first value
                                // of 10 against a base of 8 gives 2, while a blank base gives 0.
                                if (f is double && b is double)
                                {
                                    baseColumnValues[i, 1] = f - b;
                                }
                                else
                                {
                                    baseColumnValues[i, 1] = 0;
                                }
                            }
                            else
                            {
                                var s = secondColumnValues[i, 1];
                                var b = baseColumnValues[i, 1];
                                if (s is double && b is double)
                                {
                                    baseColumnValues[i, 1] = s - b;
                                }
                                else
                                {
                                    baseColumnValues[i, 1] = 0;
                                }
                            }
                        }
                        values = baseColumnValues;
                    }
                    // The sorter receives the array with a start of 1 and the row count from
                    // dimension 0.
                    return sorter.GetValue(values, 1, values.GetLength(0));
                }
                else
                {
                    return 0;
                }
            }
            dynamic selectedValues = WorksheetHelpers.GetValuesFromNamedRange(name, column);
            return sorter.GetValue(selectedValues, 1, selectedValues.Length);
        }

        public override bool ShouldUseLabelOffset()
        {
            // In PlusMinus only the base series density controls labels, so only it decides the
            // offset. Other modes need an offset if either series shows labels.
            if (chartOptions == ChartOptions.PlusMinus)
            {
                return LabelDensityBaseSeries != LabelDensity.None;
            }

            return LabelDensityBaseSeries != LabelDensity.None || LabelDensityComparisonSeries != LabelDensity.None;
        }

        private bool FromOneColumn()
        {
            // True when neither a base column nor a second comparison column was selected.
            return data.BaseColumn == null && data.ComparisonColumn2 == null;
        }

        private bool FromTwoColumns()
        {
            // True when base and first segment exist but no second comparison column. GetSortValue
            // treats every other case as three columns.
            return data.HasBase && data.HasFirstSegment && data.ComparisonColumn2 == null;
        }

        private int GetSegmentEnd(object[,] values, int count)
        {
            // Steps back over trailing null cells in column 1 and returns the last row that holds
            // a value. An all-null column gives 0, and GetSortValue then computes every row
            // against the second column.
            while (count > 0 && values[count, 1] == null)
            {
                count--;
            }
            return count;
        }

        protected override void ApplyChartStyle()
        {
            //Series styles
            Color borderColor = ChartHelpers.GetHighlightColor(name, Style.highlight);
            // Series are addressed by name as a prefix plus a scenario, so each scenario is styled
            // explicitly: PreviousYear, Actual, Forecast and Target.
            var series = GetSeries();

            // When positive is good an increase takes the positive colour. Under any other meaning
            // the two colours swap.
            var positiveColor = kpiMeaning == KpiMeaning.PositiveIsGood ? Style.positive : Style.negative;
            var negativeColor = kpiMeaning == KpiMeaning.PositiveIsGood ? Style.negative : Style.positive;

            // The positive and negative areas take the good or bad colour chosen above, together
            // with the scenario's own style.
            StyleApplicator.ApplyColorToSeries(series, "PositivePreviousYear", positiveColor, Style.previousYear, true);
            StyleApplicator.ApplyColorToSeries(series, "NegativePreviousYear", negativeColor, Style.previousYear, true);
            StyleApplicator.ApplyColorToSeries(series, "PositiveActual", positiveColor, Style.actual, true);
            StyleApplicator.ApplyColorToSeries(series, "NegativeActual", negativeColor, Style.actual, true);
            StyleApplicator.ApplyColorToSeries(series, "PositiveForecast", positiveColor, Style.forecast, true);
            StyleApplicator.ApplyColorToSeries(series, "NegativeForecast", negativeColor, Style.forecast, true);
            StyleApplicator.ApplyColorToSeries(series, "PositiveTarget", positiveColor, Style.target, true);
            StyleApplicator.ApplyColorToSeries(series, "NegativeTarget", negativeColor, Style.target, true);

            // Highlight series get markers in the scenario style with the highlight colour as
            // border, and error bars of width 1 in that same colour.
            StyleApplicator.ApplyToMarkersWithSpecifiedColor(series, "HighlightsPreviousYear", Style.previousYear, Style, Style.markerSize, borderColor);
            StyleApplicator.ApplyToMarkersWithSpecifiedColor(series, "HighlightsActual", Style.actual, Style, Style.markerSize, borderColor);
            StyleApplicator.ApplyToMarkersWithSpecifiedColor(series, "HighlightsForecast", Style.forecast, Style, Style.markerSize, borderColor);
            StyleApplicator.ApplyToMarkersWithSpecifiedColor(series, "HighlightsTarget", Style.target, Style, Style.markerSize, borderColor);

            StyleApplicator.ApplyToErrorBars(series, "HighlightsPreviousYear", borderColor, 1f);
            StyleApplicator.ApplyToErrorBars(series, "HighlightsActual", borderColor, 1f);
            StyleApplicator.ApplyToErrorBars(series, "HighlightsForecast", borderColor, 1f);
            StyleApplicator.ApplyToErrorBars(series, "HighlightsTarget", borderColor, 1f);

            // The scenario lines use their line colours and line weights. The point series that
            // follow get markers in the scenario colour.
            StyleApplicator.ApplyColorToSeries(series, "PreviousYear", Style.PreviousYearLineColor, Style.previousYear, false, true, true, Style.previousYear.lineWeight);
            StyleApplicator.ApplyColorToSeries(series, "Actual", Style.ActualLineColor, Style.actual, false, true, true, Style.actual.lineWeight);
            StyleApplicator.ApplyColorToSeries(series, "Forecast", Style.ForecastLineColor, Style.forecast, false, true, true, Style.forecast.lineWeight);
            StyleApplicator.ApplyColorToSeries(series, "Target", Style.TargetLineColor, Style.target, false, true, true, Style.target.lineWeight);

            StyleApplicator.ApplyToMarkersWithScenarioColor(series, "PreviousYearPoint", Style.previousYear, Style, Style.markerSize);
            StyleApplicator.ApplyToMarkersWithScenarioColor(series, "ActualPoint", Style.actual, Style, Style.markerSize);
            StyleApplicator.ApplyToMarkersWithScenarioColor(series, "TargetPoint", Style.target, Style, Style.markerSize);
            StyleApplicator.ApplyToMarkersWithScenarioColor(series, "ForecastPoint", Style.forecast, Style, Style.markerSize);

            //Base area has no markers
            if (data.HasBase && ChartOptions != ChartOptions.PlusMinus)
            {
                Excel.Series baseSeries = null;
                try
                {
                    if (series.TryGetValue(data.BaseColumn.scenario.ToString(), out baseSeries))
                    {
                        baseSeries.MarkerStyle = Excel.XlMarkerStyle.xlMarkerStyleNone;
                    }
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(baseSeries);
                }
            }

            //Areas don't have marker
            if (ChartOptions == ChartOptions.PlusMinus)
            {
                // In PlusMinus the labels follow the variance italic setting for the first segment
                // and, if present, the second.
                ApplyStyleToLabels(series, data.ComparisonColumn1.scenario, UseItalicLabelsForVariances());
                if (data.HasSecondSegment)
                {
                    ApplyStyleToLabels(series, data.ComparisonColumn2.scenario, UseItalicLabelsForVariances());
                }
            }
            else
            {
                // The Comparison series is drawn with the target colour. Labels for comparison,
                // base and second segment follow the style's own italic setting.
                StyleApplicator.ApplyColorToSeries(series, "Comparison", Style.target.color, null, false, true, true);
                ApplyStyleToLabels(series, data.ComparisonColumn1.scenario, Style.labelsFontSettings.IsItalic);
                ApplyStyleToLabels(series, data.BaseColumn.scenario, Style.labelsFontSettings.IsItalic);
                if (data.HasSecondSegment)
                {
                    ApplyStyleToLabels(series, data.ComparisonColumn2.scenario, Style.labelsFontSettings.IsItalic);
                }
            }

            // Only ShowBlanks has blank areas. These are filled with the scenario fill colours,
            // and the lower labels get the actual fill colour as their label colour. BaseColumn is
            // non-null here because ParseData requires it outside PlusMinus.
            if (ChartOptions == ChartOptions.ShowBlanks)
            {
                StyleApplicator.ApplyColorToSeries(series, "BlanksPreviousYear", Style.PreviousYearFillColor, Style.previousYear, true);
                StyleApplicator.ApplyColorToSeries(series, "BlanksActual", Style.ActualFillColor, Style.actual, true);
                StyleApplicator.ApplyColorToSeries(series, "BlanksForecast", Style.ForecastFillColor, Style.forecast, true);
                StyleApplicator.ApplyColorToSeries(series, "BlanksTarget", Style.TargetFillColor, Style.target, true);
                ChartHelpers.SetDataLabelsColor(series, "LabelsLower" + data.ComparisonColumn1.scenario, Style.ActualFillColor, Scenario.Pattern.SolidColor, Style.labelsFontSettings.Color);
                ChartHelpers.SetDataLabelsColor(series, "LabelsLower" + data.BaseColumn.scenario, Style.ActualFillColor, Scenario.Pattern.SolidColor, Style.labelsFontSettings.Color);
                if (data.HasSecondSegment)
                {
                    ChartHelpers.SetDataLabelsColor(series, "LabelsLower" + data.ComparisonColumn2.scenario, Style.ActualFillColor, Scenario.Pattern.SolidColor, Style.labelsFontSettings.Color);
                }
            }

            // The title font and axis styling are applied after the series styling.
            ChangeTitleFont();
            ApplyStyleToAxis();
        }

        private void ApplyStyleToLabels(Dictionary<string, Excel.Series> sc, ChartConstant.Scenario scenario, bool italicLabels)
        {
            // The upper and lower label series of a scenario get the same treatment: font, label
            // colour and inner-size markers in the scenario's style.
            ChartHelpers.ApplyFontToDataLabels(sc, "LabelsUpper" + scenario, Style, italicLabels, Style.labelsFontSettings.IsBold);
            ChartHelpers.SetDataLabelsColor(sc, "LabelsUpper" + scenario, Color.White, Scenario.Pattern.SolidColor, Style.labelsFontSettings.Color);
            StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "LabelsUpper" + scenario, StyleApplicator.GetScenarioStyleFromScenario(scenario, Style), Style, Style.innerMarkerSize);

            ChartHelpers.ApplyFontToDataLabels(sc, "LabelsLower" + scenario, Style, italicLabels, Style.labelsFontSettings.IsBold);
            ChartHelpers.SetDataLabelsColor(sc, "LabelsLower" + scenario, Color.White, Scenario.Pattern.SolidColor, Style.labelsFontSettings.Color);
            StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "LabelsLower" + scenario, StyleApplicator.GetScenarioStyleFromScenario(scenario, Style), Style, Style.innerMarkerSize);
        }

        public override void ApplyStyleToAxis()
        {
            // The collection is fetched once and released in the final finally block, whichever
            // branch ran.
            var seriesCollection = ((Excel._Chart)chart).SeriesCollection(Type.Missing);
            Excel.Axis bottomCatAxis = null;
            // The bottom category axis is coloured only on vertical charts, and its reference is
            // released before the same variable is reused further down.
            if (IsVerticalChart())
            {
                try
                {
                    bottomCatAxis = ((Excel._Chart)chart).Axes(Excel.XlAxisType.xlCategory);
                    StyleApplicator.ApplyColorToAxis(bottomCatAxis, Style.axisColor, Style.axisWeight);
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(bottomCatAxis);
                }
            }
            // In PlusMinus a semantic axis is coloured by the base scenario. Vertical charts
            // colour it through the chart itself, and horizontal charts colour it through the
            // "Axis" series, which assumes BaseColumn is set. Without a semantic axis the Axis
            // series gets the plain axis colour. Outside PlusMinus the Axis series is coloured
            // only on horizontal charts.
            if (chartOptions == ChartOptions.PlusMinus)
            {
                if (UseSemanticAxis())
                {
                    if (IsVerticalChart())
                    {
                        StyleApplicator.ApplyColorToSemanticAxis(data.BaseColumn.scenario, chart, Style);
                    }
                    else
                    {
                        Excel.Series axisSeries = null;
                        try
                        {
                            axisSeries = ChartHelpers.GetSeries(seriesCollection, "Axis");
                            StyleApplicator.ApplyLineColorToSemanticAxis(axisSeries, data.BaseColumn.scenario, Style);
                        }
                        finally
                        {
                            Helpers.Helpers.ReleaseComObject(axisSeries);
                        }
                    }
                }
                else
                {
                    ApplyColorToAxisSeries(seriesCollection);
                }
            }
            else
            {
                if (!IsVerticalChart())
                {
                    ApplyColorToAxisSeries(seriesCollection);
                }
            }
            try
            {
                // The axis font is applied in every mode and orientation.
                bottomCatAxis = ((Excel._Chart)chart).Axes(Excel.XlAxisType.xlCategory);
                StyleApplicator.ApplyFontToAxis(bottomCatAxis, Style);
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(bottomCatAxis);
                Helpers.Helpers.ReleaseComObject(seriesCollection);
            }
        }

        private void ApplyColorToAxisSeries(Excel.SeriesCollection sc)
        {
            Excel.Series axisSeries = null;
            try
            {
                // Colours the series named "Axis" with the style's axis colour and weight, and
                // releases the reference even if styling fails.
                axisSeries = ChartHelpers.GetSeries(sc, "Axis");
                StyleApplicator.ApplyColorToSeries(axisSeries, Style.axisColor, null, false, true, true, Style.axisWeight);
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(axisSeries);
            }
        }

        protected override void SetChartFormat()
        {
            // Label text positions and label fonts are set per segment. PlusMinus uses GetFormat()
            // and gives every segment the base series density.
            var sc = GetSeries();
            if (ChartOptions == ChartOptions.PlusMinus)
            {
                var format = ChartHelpers.GetUdfLabelFormat(GetFormat());
                var secondValue = data.ComparisonColumn2 == null ? string.Empty : data.ComparisonColumn2.scenario.ToString();
                var baseScenarioValue = data.BaseColumn == null ? string.Empty : data.BaseColumn.scenario.ToString();
                constructor.SetLabelsXValues(absolute, format, LabelDensityBaseSeries, LabelDensityComparisonSeries, baseScenarioValue, data.ComparisonColumn1.scenario.ToString(), secondValue, chartOptions);
                constructor.SetLabels("Labels" + data.ComparisonColumn1.scenario, Segment.First, LabelDensityBaseSeries);
                ChartHelpers.FormatDataLabels(sc, "LabelsUpper" + data.ComparisonColumn1.scenario, UseItalicLabelsForVariances(), Style.labelsFontSettings.IsBold);
                ChartHelpers.FormatDataLabels(sc, "LabelsLower" + data.ComparisonColumn1.scenario, UseItalicLabelsForVariances(), Style.labelsFontSettings.IsBold);
                if (data.HasSecondSegment)
                {
                    constructor.SetLabels("Labels" + data.ComparisonColumn2.scenario, Segment.Second, LabelDensityBaseSeries);
                    ChartHelpers.FormatDataLabels(sc, "LabelsUpper" + data.ComparisonColumn2.scenario, UseItalicLabelsForVariances(), Style.labelsFontSettings.IsBold);
                    ChartHelpers.FormatDataLabels(sc, "LabelsLower" + data.ComparisonColumn2.scenario, UseItalicLabelsForVariances(), Style.labelsFontSettings.IsBold);
                }
            }
            else
            {
                // Outside PlusMinus the "+"-stripped absolute format is used, as in Plot. The base
                // series takes the base density, and both comparison segments take the comparison
                // density.
                var format = ChartHelpers.GetUdfLabelFormat(AbsoluteFormat).Replace("+", string.Empty);
                var secondValue = data.ComparisonColumn2 == null ? string.Empty : data.ComparisonColumn2.scenario.ToString();
                constructor.SetLabelsXValues(absolute, format, LabelDensityBaseSeries, LabelDensityComparisonSeries, data.BaseColumn.scenario.ToString(), data.ComparisonColumn1.scenario.ToString(), secondValue, chartOptions);
                constructor.SetLabels("Labels" + data.BaseColumn.scenario, Segment.Base, labelDensityBaseSeries);
                constructor.SetLabels("Labels" + data.ComparisonColumn1.scenario, Segment.First, LabelDensityComparisonSeries);
                ChartHelpers.FormatDataLabels(sc, "LabelsUpper" + data.ComparisonColumn1.scenario, Style.labelsFontSettings.IsItalic, Style.labelsFontSettings.IsBold);
                ChartHelpers.FormatDataLabels(sc, "LabelsLower" + data.ComparisonColumn1.scenario, Style.labelsFontSettings.IsItalic, Style.labelsFontSettings.IsBold);
                ChartHelpers.FormatDataLabels(sc, "LabelsUpper" + data.BaseColumn.scenario, Style.labelsFontSettings.IsItalic, Style.labelsFontSettings.IsBold);
                ChartHelpers.FormatDataLabels(sc, "LabelsLower" + data.BaseColumn.scenario, Style.labelsFontSettings.IsItalic, Style.labelsFontSettings.IsBold);
                if (data.HasSecondSegment)
                {
                    constructor.SetLabels("Labels" + data.ComparisonColumn2.scenario, Segment.Second, LabelDensityComparisonSeries);
                    ChartHelpers.FormatDataLabels(sc, "LabelsUpper" + data.ComparisonColumn2.scenario, Style.labelsFontSettings.IsItalic, Style.labelsFontSettings.IsBold);
                    ChartHelpers.FormatDataLabels(sc, "LabelsLower" + data.ComparisonColumn2.scenario, Style.labelsFontSettings.IsItalic, Style.labelsFontSettings.IsBold);
                }
            }
        }

        protected override void ChangeLabelDensity()
        {
            // Density changes are handled by rerunning the whole format pass through SetFormat
            // rather than by updating labels one by one.
            SetFormat();
        }

        /// <summary>
        /// Sets the format to base row.
        /// </summary>
        public override void ToggleRelativeAbsolute()
        {
            // Only PlusMinus charts switch between relative and absolute values. Other options
            // leave the call without effect.
            if (ChartOptions == ChartOptions.PlusMinus)
            {
                Absolute = !Absolute;
                // The AreaPlusMinus names are redefined only when a base exists, with the same
                // arguments as in ParseData. The arguments are built from absolute after Absolute
                // has been flipped. Afterwards labels are reformatted and every difference
                // highlight is recomputed.
                if (data.HasBase)
                {
                    var firstArgs = new List<string> { chartPrefix + "Base", chartPrefix + "Value1", chartPrefix + "Value2", chartPrefix + "Value3", "1", "-1", "-1", Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture) };
                    WorksheetHelpers.AddUdfNameOnActiveWorksheet(ComparisonColumn1, "AreaPlusMinus", firstArgs, "");
                    if (data.HasSecondSegment)
                    {
                        var secondArgs = new List<string> { chartPrefix + "Base", chartPrefix + "Value1", chartPrefix + "Value2", chartPrefix + "Value3", "2", "-1", "-1", Convert.ToInt16(absolute).ToString(CultureInfo.InvariantCulture) };
                        WorksheetHelpers.AddUdfNameOnActiveWorksheet(ComparisonColumn2, "AreaPlusMinus", secondArgs, "");
                    }
                }
                SetFormat();
                foreach (var d in differenceHighlights)
                {
                    SetDifferenceHighlightValues(d.index);
                }
            }
        }

        public override void AddMissingNamesForSharePoint(Excel.Worksheet worksheet)
        {
            base.AddMissingNamesForSharePoint(worksheet);
            // The prefix is built locally as "VI" + id + "_". Each name receives the quoted text
            // "xlErrorName" only if the worksheet does not define it yet, so existing definitions
            // are kept.
            var charPrefix = "VI" + id + "_";
            WorksheetHelpers.AddNameIfMissing(worksheet, charPrefix + "Value2", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, charPrefix + "Value3", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, charPrefix + "PreviousYear", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, charPrefix + "PreviousYearNW", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, charPrefix + "Actual", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, charPrefix + "ActualNW", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, charPrefix + "Forecast", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, charPrefix + "ForecastNW", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, charPrefix + "Target", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, charPrefix + "TargetNW", "\"xlErrorName\"");
        }

        public override void SetDifferenceHighlightValues(int number)
        {
            // The area X values are refreshed with the current highlight category count before the
            // highlight itself is set.
            constructor.SetAreaXValues(Segment.First, GetNumberOfHighlightCategories());
            constructor.SetDifferenceHighlightValues(number);
        }

        public override void DeleteDifferenceHighlight(int number)
        {
            // The area X values are recomputed after the base removal has run.
            base.DeleteDifferenceHighlight(number);
            constructor.SetAreaXValues(Segment.First, GetNumberOfHighlightCategories());
        }

        public override double GetDifferenceConnectorColumnWidth()
        {
            // This chart uses no connector column, so the width is 0.
            return 0;
        }

        public override string GetValuesColumn()
        {
            // Used by both Plot and AddScatterAxis as the data source for the scatter axis.
            return chartPrefix + "ComparisonColumn1";
        }

        public override void AddScatterAxis()
        {
            constructor.AddScatterAxis(GetValuesColumn());
        }

        public override bool SupportsDifferenceHighlightOnScenarios()
        {
            return true;
        }

        public int GetNumberOfHighlightCategories()
        {
            // Returns 0 with no difference highlight and 1 with exactly one. With several
            // highlights it returns 3 when they are offset and 1 otherwise; for example, two
            // highlights with offsetting enabled give 3. This count sizes the blank area.
            if (!HasDifferenceHighlight)
            {
                return 0;
            }
            else
            {
                if (differenceHighlights.Count == 1)
                {
                    return 1;
                }
                else
                {
                    if (ShouldOffsetDifferenceHighlight)
                    {
                        return 3;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
        }

        internal override void ChangeShouldOffsetDifferenceHighlight(bool shouldOffset)
        {
            base.ChangeShouldOffsetDifferenceHighlight(shouldOffset);
            // The base class records the new setting first, so the recomputed count reflects the
            // updated offset state.
            constructor.SetAreaXValues(Segment.First, GetNumberOfHighlightCategories());
        }
    }
}
