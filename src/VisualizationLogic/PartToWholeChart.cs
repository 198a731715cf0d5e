/*
 * Builds and maintains an Excel part-to-whole chart: a stacked set of value series with a sum
 * series, optional legends beside the bars, and category or scenario axes. ParseData names the
 * worksheet ranges for each series, and Plot feeds those names to a PartToWholeConstructor. Plot
 * also defines Max/Min worksheet names and the sum series, then lets the base class finish the
 * chart. Styling, number formats and legend layout then look up series by their Excel names
 * through GetSeries. Every COM object taken from Excel is released once it is no longer needed.
 * The saveProperties flag controls when SupressLabels changes are written back as custom
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using MimeRo.DataParsing.ColumnTypes;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.Helpers;
using MimeRo.Localizations;
using MimeRo.Standards;
using MimeRo.Standards.Colors;
using static MimeRo.Standards.Scenario;
using MimeRo.VisualizationLogic.SeriesConstructors;
using Style = MimeRo.Standards.Style;
using Scenario = MimeRo.Standards.Scenario;
using FillFormat = Microsoft.Office.Interop.Excel.FillFormat;
using ColorFormat = Microsoft.Office.Interop.Excel.ColorFormat;

namespace MimeRo.VisualizationLogic
{
    /// <summary>
    /// A Chart subclass whose layout depends on ChartOrientation (vertical or horizontal) and on
    /// whether the data has a second category class.
    /// </summary>
    class PartToWholeChart : Chart
    {
        /// <summary>
        /// Points added to the chart area height, and moved down from the plot area top, when a
        /// vertical chart shows last-point legends; RemoveLegend takes the same amount away.
        /// </summary>
        private const int TOP_LEGEND_HEIGHT = 12;
        /// <summary>
        /// Built in Plot and in the property-loading constructor; legends, categories, the sum, the
        /// semantic axis and difference highlights are all added through it.
        /// </summary>
        public PartToWholeConstructor constructor;

        private bool supressLabels;
        /// <summary>
        /// Setting this persists the custom properties at once, unless saveProperties is off, as it
        /// is while a constructor runs.
        /// </summary>
        public bool SupressLabels
        {
            get { return supressLabels; }
            set
            {
                supressLabels = value;
                if (saveProperties)
                    SaveCustomProperties();
            }
        }

        /// <summary>
        /// Constructor for a new chart: saveProperties is off while the default is set, so the
        /// properties are saved exactly once, at the end.
        /// </summary>
        public PartToWholeChart(ChartTask chartTask, ChartShape chartShape, ChartOrientation chartOrientation,
            ChartOptions chartOptions, bool absolute, VisualizationData data, Style style, Range fullSelection)
            : base(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection)
        {
            // With saveProperties off, field assignments cannot trigger intermediate saves.
            saveProperties = false;
            supressLabels = true;

            saveProperties = true;
            SaveCustomProperties();
        }

        /// <summary>
        /// Constructor that rebuilds the chart from stored properties, for example when a workbook
        /// is reopened. Event hooks are attached only when the caller asks for them.
        /// </summary>
        public PartToWholeChart(Dictionary<string, string> properties, Dictionary<string, string> dataProperties, Microsoft.Office.Interop.Excel.Chart chart, int id, bool hookEvents)
            : base(properties, dataProperties, chart, id)
        {
            saveProperties = false;
            if (hookEvents)
                HookEvents();
            // The constructor is recreated here so that legend, category and highlight calls work
            // on a loaded chart without calling Plot first.
            constructor = new PartToWholeConstructor(name, chart, ChartOrientation);

            string numberOfDataColumns;
            // Two keys are read into the same flag in turn. When both are present, SupressLabels
            // wins because it is read second. Each value must be "True" or "False" in any case, or
            // bool.Parse throws.
            properties.TryGetValue("NumberOfDataColumns", out numberOfDataColumns);
            if (numberOfDataColumns != null)
                supressLabels = bool.Parse(numberOfDataColumns);

            properties.TryGetValue("SupressLabels", out numberOfDataColumns);
            if (numberOfDataColumns != null)
                supressLabels = bool.Parse(numberOfDataColumns);

            saveProperties = true;
            SaveCustomProperties();
        }

        /// <summary>
        /// Returns false, and writes nothing, when the chart was inserted from a single empty cell.
        /// Otherwise it saves the data under the chart id and defines a worksheet name for each
        /// series range and header. For example, with chart name P and two series, it creates
        /// PSeries1, PSeries1Header, PSeries2 and PSeries2Header.
        /// </summary>
        public override bool ParseData()
        {
            if (InsertedFromOneEmptyCell())
                return false;

            data.SaveData(id);

            for (int i = 0; i < data.series.Count; i++)
            {
                string seriesNameFoundInExcel = "Series" + (i + 1);
                SeriesColumn sc = data.series[i];
                // Each header is replaced by its Excel series name, so Plot,
                // SetPartToWholeMinMaxNames and IsValueSeries all see "Series1", "Series2" and so
                // on, whatever the sheet headers said.
                sc.header = seriesNameFoundInExcel;

                WorksheetHelpers.AddRangeNameToActiveWorksheet(name + seriesNameFoundInExcel, sc.columnRange);

                if (sc.headerRange != null)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(name + seriesNameFoundInExcel + "Header", sc.headerRange);
                }

            }
            if (data.HasCategories)
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesColumn, data.categories.columnRange);
            if (data.HasCategoriesClass1)
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesClass1, data.categoryClass1.columnRange);

            return true;
        }

        private bool InsertedFromOneEmptyCell()
        {
            // True only for one series whose range is a single cell holding no value.
            return data.series.Count == 1 && data.series[0].columnRange.Count == 1 && data.series[0].columnRange.Value2 == null;
        }

        protected override void LoadChartData(Dictionary<string, string> dataProperties)
        {
            // Loaded data uses the part-to-whole data handler, which is given this chart.
            data = new VisualizationDataPartWhole(dataProperties, this);
        }

        /// <summary>
        /// Order matters here. The series must exist before the Max/Min names and the sum that
        /// refer to them, and the horizontal axis additions come last.
        /// </summary>
        public override void Plot()
        {
            InitializeChart();
            constructor = new PartToWholeConstructor(name, chart, ChartOrientation);

            foreach (SeriesColumn sc in data.series)
            {
                string propertyName = sc.header.Replace(" ", string.Empty);
                constructor.AddSeries(propertyName);
            }
            SetPartToWholeMinMaxNames(data.series);

            constructor.AddSum(data.series, AbsoluteFormat);

            if (IsHorizontalChart())
            {
                // Horizontal charts get either a semantic axis with delimiters, when a category
                // class is present, or a scatter axis.
                if (data.HasCategoriesClass1)
                    constructor.AddSemanticAxisAndDelimiters(Style);
                else
                    AddScatterAxis();
            }

            // Chart events are off while FinalizeChart runs. As a result, SetChartFormat skips its
            // ScreenUpdating step when it is reached from here.
            AddinModule.CurrentInstance.triggerChartEvents = false;
            FinalizeChart();
            AddinModule.CurrentInstance.triggerChartEvents = true;
        }

        /// <summary>
        /// Defines two workbook names whose formulas call PartToWholeMax and PartToWholeMin with
        /// every series name. For example, with prefix P, series Series1 and Series2, and separator
        /// ",", Max becomes PartToWholeMax(PSeries1,PSeries2).
        /// </summary>
        public void SetPartToWholeMinMaxNames(List<SeriesColumn> seriesColumns)
        {
            string formula = "PartToWholeMax(";
            foreach (SeriesColumn sc in seriesColumns)
            {
                string propertyName = sc.header.Replace(" ", string.Empty);
                formula += chartPrefix + propertyName + Helpers.Helpers.GetListSeparator();
            }
            // Cuts off one trailing character. That is correct only if the list separator is a
            // single character and at least one series was appended.
            formula = formula.Substring(0, formula.Length - 1) + ")";
            WorksheetHelpers.AddNameToActiveWorksheet(name + "Max", formula, true);

            // The Min formula is the Max formula with only the function name swapped.
            string minFormula = formula.Replace("PartToWholeMax(", "PartToWholeMin(");
            WorksheetHelpers.AddNameToActiveWorksheet(name + "Min", minFormula, true);
        }

        /// <summary>
        /// The constructor's COM objects are released before the base class releases its own.
        /// </summary>
        internal override void ReleaseObjects()
        {
            if (constructor != null)
                constructor.ReleaseObjects();

            base.ReleaseObjects();
        }

        /// <summary>
        /// Sets up the primary value and category axes, then the secondary axes. Vertical charts
        /// additionally get reversed plot order and 100% overlap on the secondary group. Ends by
        /// adding last-point legends and setting the primary bar gap width to 50.
        /// </summary>
        public override void SetAxisAndCategories()
        {
            Axes axes = chart.Axes(Type.Missing, XlAxisGroup.xlPrimary);
            Axis valueAxis = axes.Item(XlAxisType.xlValue, XlAxisGroup.xlPrimary);
            AxisHelpers.SetPrimaryValueAxis(valueAxis, true);

            Axis primaryCategoryAxis = axes.Item(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
            primaryCategoryAxis.MajorTickMark = XlTickMark.xlTickMarkNone;
            primaryCategoryAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNextToAxis;
            TickLabels labels = primaryCategoryAxis.TickLabels;
            labels.Offset = 0;
            Helpers.Helpers.ReleaseComObject(labels);

            ChartFormat axisFormat = null;
            LineFormat lineFormat = null;
            try
            {
                axisFormat = primaryCategoryAxis.Format;
                lineFormat = axisFormat.Line;
                // The category axis line is drawn at weight 1 for vertical charts and for
                // horizontal charts with a category class; on other horizontal charts it is
                // hidden.
                if (IsVerticalChart() || (IsHorizontalChart() && data.HasCategoriesClass1))
                {
                    lineFormat.Weight = 1;
                }
                else
                {
                    lineFormat.Visible = MsoTriState.msoFalse;
                }
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(lineFormat);
                Helpers.Helpers.ReleaseComObject(axisFormat);
            }

            if (data.HasCategories)
            {
                // Categories are added through the constructor first, so that the chart-prefixed
                // Categories name exists before the axis refers to it.
                constructor.AddCategories(data.HasCategoriesClass1, ChartOrientation);
                primaryCategoryAxis.CategoryNames = chartPrefix + "Categories";

                IfNeededSetDateAxis(primaryCategoryAxis);
            }
            else
            {
                // With no categories, both the names and the tick labels are cleared.
                primaryCategoryAxis.CategoryNames = string.Empty;
                primaryCategoryAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNone;
            }

            // SECONDARY
            ((_Chart)chart)[XlAxisType.xlCategory, XlAxisGroup.xlSecondary] = true;

            // A secondary category axis is switched on both through the chart's axis indexer and
            // with SetElement. It is then configured and deleted, so its settings and chart group
            // stay in place while the axis itself is not shown.
            chart.SetElement(MsoChartElementType.msoElementSecondaryCategoryAxisShow);

            Axis secondaryCategoryAxis = axes.Item(XlAxisType.xlCategory, XlAxisGroup.xlSecondary);
            if (IsVerticalChart())
            {
                // Vertical charts reverse the primary category order and move its labels to the
                // low side. The secondary axis is reversed as well, then set back to normal order
                // before it is deleted.
                primaryCategoryAxis.ReversePlotOrder = true;
                primaryCategoryAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionLow;

                chart.SetElement(MsoChartElementType.msoElementSecondaryCategoryAxisReverse);

                dynamic chartGroup = ((_Chart)chart).ChartGroups(XlAxisGroup.xlSecondary);
                chartGroup.Overlap = 100;
                Helpers.Helpers.ReleaseComObject(chartGroup);

                // TickLabelPosition was set to Low above, so with no categories it is set back to
                // none here.
                if (!data.HasCategories)
                    primaryCategoryAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNone;

                secondaryCategoryAxis.ReversePlotOrder = false;

                secondaryCategoryAxis.Delete();
            }
            else
            {
                // On horizontal charts the secondary category axis takes the chart's SumPositive
                // name before it is deleted.
                secondaryCategoryAxis.CategoryNames = chartPrefix + "SumPositive";
                secondaryCategoryAxis.Delete();
            }
            chart.SetElement(MsoChartElementType.msoElementSecondaryValueAxisShow);
            Axis secondaryValueAxis = axes.Item(XlAxisType.xlValue, XlAxisGroup.xlSecondary);
            if (IsVerticalChart())
            {
                // On vertical charts the secondary value axis is reversed and made logarithmic
                // with base 2 before it is deleted. The scale settings stay on the secondary
                // group.
                secondaryValueAxis.ReversePlotOrder = true;
                secondaryValueAxis.ScaleType = XlScaleType.xlScaleLogarithmic;
                secondaryValueAxis.LogBase = 2;
            }
            secondaryValueAxis.Delete();

            AddLastPointLegend();

            dynamic barGroup = ((_Chart)chart).ChartGroups(XlAxisGroup.xlPrimary);
            barGroup.GapWidth = 50;
            Helpers.Helpers.ReleaseComObject(barGroup);

            Helpers.Helpers.ReleaseComObject(primaryCategoryAxis);
            Helpers.Helpers.ReleaseComObject(valueAxis);
            Helpers.Helpers.ReleaseComObject(secondaryValueAxis);
            Helpers.Helpers.ReleaseComObject(secondaryCategoryAxis);
            Helpers.Helpers.ReleaseComObject(axes);
        }

        public override void ShowFirstPointLegend()
        {
            AddLegend(false);
        }

        public override void HideFirstPointLegend()
        {
            RemoveLegend(false);
        }

        public override void ShowLastPointLegend()
        {
            AddLegend(true);
        }

        public override void HideLastPointLegend()
        {
            RemoveLegend(true);
        }

        /// <summary>
        /// Adds one legend series per series that has a header, then makes room for them. Vertical
        /// charts with last-point legends grow taller, and horizontal charts grow wider by 6 points
        /// per character of the longest header. Finally, the legend labels are formatted.
        /// </summary>
        private void AddLegend(bool addLastPointLegend)
        {
            PlotArea plotArea = chart.PlotArea;
            ChartArea chartArea = chart.ChartArea;

            int legendCharacterCounter = 0;
            int maxLegendCharacterLength = 0;

            List<Series> series = new List<Series>();

            IsLegendVisible = true;
            foreach (SeriesColumn sc in data.series)
            {
                if (sc.headerRange != null)
                {
                    // The counter gives each legend its position among the series that have
                    // headers, not among all series.
                    series.Add(constructor.AddLegends(sc.header, data.series, legendCharacterCounter++, addLastPointLegend));

                    // Header length is measured from the cell's text, so the width reserved
                    // follows what the sheet shows. For example, "Revenue" gives 7.
                    dynamic fullMaxLengthName = sc.headerRange != null ? sc.headerRange.Value2.ToString().Length : 0;
                    if (fullMaxLengthName > maxLegendCharacterLength)
                    {
                        maxLegendCharacterLength = (int)fullMaxLengthName;
                    }
                }
            }

            if (IsVerticalChart())
            {

                if (HasLastPointLegend)
                {   // add space for legends
                    // The plot height is restored after the chart grows, and its top moves down by
                    // the same 12 points. This leaves a band above the plot for the legends.
                    double plotAreaHeight = plotArea.Height;
                    double plotAreaTop = plotArea.Top;

                    chartArea.Height += TOP_LEGEND_HEIGHT;

                    plotArea.Height = plotAreaHeight;
                    plotArea.Top = plotAreaTop + TOP_LEGEND_HEIGHT;
                }
            }
            else
            {
                // Word wrap on legend data labels is turned off only on Excel 2013 and 2016, and
                // only when every header is shorter than 15 characters.
                if (Helpers.Helpers.IsExcel2013() || Helpers.Helpers.IsExcel2016())
                {
                    if (maxLegendCharacterLength < 15)
                    {
                        for (int i = 0; i < series.Count; i++)
                        {
                            Series s = series[i];
                            if (s.HasDataLabels)
                            {
                                dynamic dataLabels = s.DataLabels(Type.Missing);
                                dynamic format = dataLabels.Format;
                                dynamic textFrame = format.TextFrame2;
                                textFrame.WordWrap = MsoTriState.msoFalse;

                                Helpers.Helpers.ReleaseComObject(textFrame);
                                Helpers.Helpers.ReleaseComObject(format);
                                Helpers.Helpers.ReleaseComObject(dataLabels);
                            }
                            Helpers.Helpers.ReleaseComObject(s);
                        }
                    }
                }

                double chartAreaWidth = plotArea.Width;
                double plotAreaLeft = plotArea.Left;

                // For example, a longest header of 10 characters adds 60 points to the chart
                // width. The plot width is then set back, so the extra space lies outside the
                // plot.
                int legendTotalCharacterLength = 6 * maxLegendCharacterLength;
                chartArea.Width += legendTotalCharacterLength;
                plotArea.Width = chartAreaWidth;
                // A last-point legend keeps the plot's left edge. A first-point legend moves the
                // plot to start at the added width, so the legend sits on the left.
                if (addLastPointLegend)
                    plotArea.Left = plotAreaLeft;
                else
                    plotArea.Left = legendTotalCharacterLength;
            }

            Dictionary<string, Series> seriesByName = GetSeries();
            FormatLegend(seriesByName);

            Helpers.Helpers.ReleaseComObject(chartArea);
            Helpers.Helpers.ReleaseComObject(plotArea);
        }

        /// <summary>
        /// Adds the legend for one series at a given index and formats its label with white fill
        /// and the style's label font. Unlike AddLegend, on horizontal charts it does not widen the
        /// chart.
        /// </summary>
        public void AddSingleLegendSeries(SeriesColumn column, int seriesIndex, bool addLastPointLegend)
        {
            PlotArea plotArea = chart.PlotArea;
            ChartArea chartArea = chart.ChartArea;

            Series theSeries = null;

            IsLegendVisible = true;
            if (column.headerRange != null)
            {
                theSeries = constructor.AddLegends(column.header, data.series, seriesIndex, addLastPointLegend);
            }

            if (IsVerticalChart())
            {

                if (HasLastPointLegend)
                {   // add space for legends
                    double plotAreaHeight = plotArea.Height;
                    double plotAreaTop = plotArea.Top;

                    chartArea.Height += TOP_LEGEND_HEIGHT;

                    plotArea.Height = plotAreaHeight;
                    plotArea.Top = plotAreaTop + TOP_LEGEND_HEIGHT;
                }
            }
            else
            {
                double chartAreaWidth = plotArea.Width;
                plotArea.Width = chartAreaWidth;
            }
            ChartHelpers.FormatDataLabels(theSeries, false, false, 0, 0, false);
            ChartHelpers.ApplyFontToDataLabels(theSeries, Style);
            ChartHelpers.SetDataLabelsColor(theSeries, Color.White, Pattern.SolidColor, Style.labelsFontSettings.Color);

            Helpers.Helpers.ReleaseComObject(chartArea);
            Helpers.Helpers.ReleaseComObject(plotArea);
            Helpers.Helpers.ReleaseComObject(theSeries);
        }

        /// <summary>
        /// Deletes every series that IsLegendSeries accepts, then gives back the space AddLegend
        /// reserved.
        /// </summary>
        private void RemoveLegend(bool removeLastPointLegend)
        {
            PlotArea plotArea = chart.PlotArea;
            ChartArea chartArea = chart.ChartArea;

            IsLegendVisible = false;
            foreach (KeyValuePair<string, Series> s in GetSeries())
            {
                if (IsLegendSeries(s.Key))
                {
                    s.Value.Delete();
                }
            }

            // Space is removed on vertical charts only when a last-point legend is being removed
            // or is still present. This mirrors AddLegend, which adds it only in the
            // HasLastPointLegend case.
            if (IsVerticalChart() && (removeLastPointLegend || HasLastPointLegend))
            {
                // remove space for legends
                double plotAreaHeight = plotArea.Height;

                // This reverses the 12-point height that AddLegend adds for vertical charts. It is
                // applied only when a last-point legend is involved.
                chartArea.Height -= TOP_LEGEND_HEIGHT;

                // The height is restored after the chart area shrinks, so only the top offset
                // changes.
                plotArea.Height = plotAreaHeight;
                plotArea.Top -= TOP_LEGEND_HEIGHT;
            }
            else if (!IsVerticalChart())
            {
                double plotAreaWidth = plotArea.Width;
                double plotAreaLeft = plotArea.Left;
                // For a first-point legend, the plot is briefly moved to the left edge. The chart
                // width is then cut to the plot's right edge, and the saved width and left are put
                // back.
                if (!removeLastPointLegend)
                    plotArea.Left = 0;

                chartArea.Width = chart.PlotArea.Left + chart.PlotArea.Width;
                plotArea.Width = plotAreaWidth;
                plotArea.Left = plotAreaLeft;
            }

            Helpers.Helpers.ReleaseComObject(chartArea);
            Helpers.Helpers.ReleaseComObject(plotArea);
        }

        /// <summary>
        /// Deletes only the legend series whose Excel name equals the given key; the flag argument
        /// does not change the result.
        /// </summary>
        public void RemoveSingleLegendSeries(string seriesKey, bool removeLastPointLegend)
        {
            foreach (KeyValuePair<string, Series> s in GetSeries())
            {
                if (IsLegendSeries(s.Key) && s.Key == seriesKey)
                {
                    s.Value.Delete();
                }
            }
        }

        /// <summary>
        /// Legend series are identified by what they are not: any name other than Max, Min, Sum,
        /// VisibleMax and VisibleMin, and not containing Series, Axis, Delimiter or Difference. For
        /// example, "Series1" and "DelimiterActual" are rejected, and "Revenue" is accepted.
        /// </summary>
        public static bool IsLegendSeries(string name)
        {
            return name != "Max" && name != "Min"
                && !name.Contains("Series")
                && !name.Contains("Axis")
                && !name.Contains("Delimiter")
                && name != "Sum"
                && name != "VisibleMax"
                && name != "VisibleMin"
                && !name.Contains("Difference");
        }

        /// <summary>
        /// Highlighting single categories has no effect on this chart type.
        /// </summary>
        public override void AddHighlight(string category)
        {
        }

        public override void DeleteHighlight()
        {
        }

        /// <summary>
        /// The only localized column is Sum, shown with the report's Sum text.
        /// </summary>
        public override IDictionary<string, string> GetLocalizedColumns()
        {
            return new Dictionary<string, string>
                       {
                           {"Sum", ReportSettings.Sum},
                       };
        }

        /// <summary>
        /// Sort values come from the chart's SumPositive named range, taken from row 1 to its row
        /// count, so sorting follows the positive totals.
        /// </summary>
        public override double GetSortValue(string column, Helpers.Sorters.Sorter sorter)
        {
            dynamic values = WorksheetHelpers.GetValuesFromNamedRange(name, "SumPositive");
            return sorter.GetValue(values, 1, values.GetLength(0));
        }

        public override bool ShouldUseLabelOffset()
        {
            return true;
        }

        /// <summary>
        /// Gives value series colors from the qualitative scale in the order GetSeries returns
        /// them, and matches their label backgrounds to the same color. It then formats legends and
        /// the white Sum labels, styles the axis and sets the title font.
        /// </summary>
        protected override void ApplyChartStyle()
        {

            QualitativeColor qualitativeColor = new QualitativeColor();
            Dictionary<string, Series> sc = GetSeries();


            ChartFormat chartFormat = null;
            FillFormat cfill = null;
            ColorFormat colorFormat = null;
            int index = 1;
            foreach (KeyValuePair<string, Series> s in sc)
            {
                try
                {

                    if (IsValueSeries(s.Key))
                    {
                        // COM objects assigned in this loop are released in finally on every pass.
                        // Objects from earlier passes are released there too, so each one is
                        // released as the loop moves on.
                        chartFormat = s.Value.Format;
                        cfill = chartFormat.Fill;
                        colorFormat = cfill.ForeColor;
                        int colorToSet = GetNextQualitativeColor(qualitativeColor, index++);
                        colorFormat.RGB = colorToSet;
                        ChartHelpers.ApplyFontToDataLabels(s.Value, Style);
                        ChartHelpers.SetDataLabelsColor(s.Value, Color.FromArgb(colorToSet), Pattern.SolidColor, Style.labelsFontSettings.Color);
                    }
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(colorFormat);
                    Helpers.Helpers.ReleaseComObject(cfill);
                    Helpers.Helpers.ReleaseComObject(chartFormat);
                }
            }

            FormatLegend(sc);
            ChartHelpers.ApplyFontToDataLabels(sc, "Sum", Style);
            ChartHelpers.SetDataLabelsColor(sc, "Sum", Color.White, Pattern.SolidColor, Style.labelsFontSettings.Color);

            ApplyStyleToAxis();
            ChangeTitleFont();
        }

        /// <summary>
        /// Every legend series gets plain data labels with white fill and the style's label font
        /// and color.
        /// </summary>
        private void FormatLegend(Dictionary<string, Series> sc)
        {
            foreach (KeyValuePair<string, Series> s in sc)
            {
                if (IsLegendSeries(s.Key))
                {
                    ChartHelpers.FormatDataLabels(s.Value, false, false, 0, 0, false);
                    ChartHelpers.ApplyFontToDataLabels(s.Value, Style);
                    ChartHelpers.SetDataLabelsColor(s.Value, Color.White, Pattern.SolidColor, Style.labelsFontSettings.Color);
                }
            }
        }

        /// <summary>
        /// Value series are the ones named with "Series", excluding Max, Min and Difference series.
        /// </summary>
        private static bool IsValueSeries(string name)
        {
            return name != "Max" && name != "Min" && !name.Contains("Difference") && name.Contains("Series");
        }

        /// <summary>
        /// Chooses how the category axis is styled. With a category class, horizontal charts color
        /// the semantic axis and delimiter series per scenario. Vertical charts use the first
        /// scenario found in the CategoriesClass1 range, or the plain axis style if none matches.
        /// Without a class, vertical charts style the axis line and horizontal charts color the
        /// Axis series. Axis fonts are applied last in every case.
        /// </summary>
        public override void ApplyStyleToAxis()
        {
            Dictionary<string, Series> series = GetSeries();

            Axis axis = null;
            ChartFormat axisFormat = null;
            LineFormat lineFormat = null;

            // The axis line is hidden first because the semantic axis series or the scenario
            // styling takes its place.
            if (data.HasCategoriesClass1)
            {
                try
                {
                    axis = ((_Chart)chart).Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
                    if (axis != null)
                    {
                        axisFormat = axis.Format;
                        lineFormat = axisFormat.Line;
                        lineFormat.Visible = MsoTriState.msoFalse;
                    }
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(lineFormat);
                    Helpers.Helpers.ReleaseComObject(axisFormat);
                    Helpers.Helpers.ReleaseComObject(axis);
                }

                if (ChartOrientation == ChartOrientation.Horizontal)
                {
                    StyleApplicator.ApplyColorToSeries(series, "SemanticAxisPreviousYear", Style.PreviousYearSemanticAxisColor, Style.previousYear, false, true, true, Style.GetSemanticAxisWeight(Style.previousYear));
                    StyleApplicator.ApplyColorToSeries(series, "SemanticAxisActual", Style.ActualSemanticAxisColor, Style.actual, false, true, true, Style.GetSemanticAxisWeight(Style.actual));
                    StyleApplicator.ApplyColorToSeries(series, "SemanticAxisForecast", Style.ForecastSemanticAxisColor, Style.forecast, false, true, true, Style.GetSemanticAxisWeight(Style.forecast));
                    StyleApplicator.ApplyColorToSeries(series, "SemanticAxisTarget", Style.TargetSemanticAxisColor, Style.target, false, true, true, Style.GetSemanticAxisWeight(Style.target));

                    StyleApplicator.ApplyStyleToDelimiter(series, "DelimiterPreviousYear", Style);
                    StyleApplicator.ApplyStyleToDelimiter(series, "DelimiterActual", Style);
                    StyleApplicator.ApplyStyleToDelimiter(series, "DelimiterForecast", Style);
                    StyleApplicator.ApplyStyleToDelimiter(series, "DelimiterTarget", Style);
                }
                else
                {
                    dynamic valuesFoundInCategoryClassRange = WorksheetHelpers.GetValuesFromNamedRange(name + "CategoriesClass1", true);
                    Scenario scenario = GetFirstScenarioFromCategoryClass(valuesFoundInCategoryClassRange, Style);

                    // No recognised scenario alias in the class range means the plain axis color,
                    // weight and solid line are used.
                    if (scenario == null)
                    {
                        try
                        {
                            axis = ((_Chart)chart).Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
                            StyleApplicator.ApplyColorToAxis(axis, Style.axisColor, Style.axisWeight, MsoLineStyle.msoLineSingle, MsoLineDashStyle.msoLineSolid);
                        }
                        finally
                        {
                            Helpers.Helpers.ReleaseComObject(axis);
                        }
                    }
                    else
                    {
                        scenario.StyleApplicator.ApplyToSemanticAxis(Style.GetScenarioSemanticAxisColor(scenario), chart, Style.GetSemanticAxisWeight(scenario), Style.GetSemanticAxisPattern(scenario));
                    }
                }
            }
            else if (IsVerticalChart())
            {
                try
                {
                    axis = ((_Chart)chart).Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
                    StyleApplicator.ApplyColorToAxis(axis, Style.axisColor, Style.axisWeight, MsoLineStyle.msoLineSingle, MsoLineDashStyle.msoLineSolid);
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(axis);
                }
            }
            else
            {
                // Horizontal charts without a category class draw their axis as a series named
                // Axis, so it is colored like a series, not as an axis.
                StyleApplicator.ApplyColorToSeries(series, "Axis", Style.axisColor, null, false, true, true, Style.axisWeight);
            }
            try
            {
                axis = (Axis)((_Chart)chart).Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
                StyleApplicator.ApplyFontToAxis(axis, Style);
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(axis);
            }
        }

        /// <summary>
        /// Scans the array row by row and returns the scenario of the first non-null cell whose
        /// text is an alias. Previous year, actual, forecast and target are tried in that order for
        /// each cell. Returns null if no cell matches.
        /// </summary>
        private Scenario GetFirstScenarioFromCategoryClass(object[,] values, Style style)
        {
            int iAxisMax = values.GetUpperBound(0);
            int jAxisMax = values.GetUpperBound(1);
            for (int i = values.GetLowerBound(0); i <= iAxisMax; i++)
                for (int j = values.GetLowerBound(1); j <= jAxisMax; j++)
                {
                    var val = values[i, j];
                    if (val != null)
                    {
                        if (style.previousYear.aliases.Contains(val.ToString()))
                            return style.previousYear;
                        if (style.actual.aliases.Contains(val.ToString()))
                            return style.actual;
                        if (style.forecast.aliases.Contains(val.ToString()))
                            return style.forecast;
                        if (style.target.aliases.Contains(val.ToString()))
                            return style.target;
                    }
                }

            return null;
        }

        /// <summary>
        /// Cycles through the first three colors of the scale, with i starting at 1. For example, i
        /// = 1, 2, 3, 4 picks entries 0, 1, 2, 0.
        /// </summary>
        private static int GetNextQualitativeColor(QualitativeColor qc, int i)
        {
            return qc.qualitativeColorScale[(i - 1) % 3].ToArgb();
        }

        /// <summary>
        /// Sets the Sum series format, then gives every Series-named value series with data labels
        /// one label format. With SupressLabels on, the format comes from FormatHelpers'
        /// conditional format built on the Sum series. With it off, the plain format is used.
        /// </summary>
        protected override void SetChartFormat()
        {
            SeriesCollection seriesCollection = null;
            Series sumSeries = null;
            try
            {
                seriesCollection = ((_Chart)chart).SeriesCollection();

                sumSeries = ChartHelpers.GetSeries(seriesCollection, "Sum");

                // A four-part Excel number format: positive, negative, zero and text. For example,
                // "0" becomes "0;-0;;", and the empty zero section keeps zero values from showing.
                string unsuppressedFormat = AbsoluteFormat + ";-" + AbsoluteFormat + ";;";
                SetSumNumberFormat(sumSeries);

                string seriesNumberFormat;
                // Only when chart events are on, ScreenUpdating is briefly set to true and then
                // put back to its previous value.
                if (AddinModule.CurrentInstance.triggerChartEvents)
                {
                    bool screenUpdating = AddinModule.CurrentInstance.ExcelApp.ScreenUpdating;
                    AddinModule.CurrentInstance.ExcelApp.ScreenUpdating = true;
                    AddinModule.CurrentInstance.ExcelApp.ScreenUpdating = screenUpdating;
                }

                if (SupressLabels)
                    seriesNumberFormat = FormatHelpers.SetConditionalFormat(sumSeries, chart, ChartOrientation, AbsoluteFormat, GetPrefix(IsInReport));
                else
                    seriesNumberFormat = unsuppressedFormat;
                for (int i = 1; i <= seriesCollection.Count; i++)
                {
                    Series series = null;
                    try
                    {
                        series = seriesCollection.Item(i);
                        SetSeriesNumberFormat(series, seriesNumberFormat);
                    }
                    finally
                    {
                        Helpers.Helpers.ReleaseComObject(series);
                    }
                }
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(sumSeries);
                Helpers.Helpers.ReleaseComObject(seriesCollection);
            }
        }

        /// <summary>
        /// Vertical charts format the Sum labels directly. Horizontal charts rewrite the first
        /// argument of the PartToWholeSum formula behind the chart's Sum name instead.
        /// </summary>
        private void SetSumNumberFormat(Series sumSeries)
        {
            if (IsVerticalChart())
            {
                ChartHelpers.FormatDataLabels(sumSeries, AbsoluteFormat, true, false, false, false, false, 0, 0, true);
            }
            else
            {
                Name namedRange = WorksheetHelpers.GetActiveWorksheet().Names.Item(name + "Sum", Type.Missing, Type.Missing);

                // Keeps everything from the comma after the first quoted argument. For example,
                // =PartToWholeSum("0",A,B) keeps ",A,B)". If no quote-comma pair exists, IndexOf
                // gives -1, the index becomes 0, and the whole old value is kept.
                int index = namedRange.Value.IndexOf("\",", StringComparison.Ordinal) + 1;
                string oldParams = namedRange.Value.Substring(index, namedRange.Value.Length - index);

                // Quotes inside the format are replaced with "|" so they cannot end the string
                // argument. Commas in the kept arguments become the local list separator. With
                // format 0.0 and separator ";", the example above becomes
                // =PartToWholeSum("0.0";A;B).
                string filledRange = "=PartToWholeSum(\"" + AbsoluteFormat.Replace("\"", "|") + "\"" + oldParams.Replace(",", Helpers.Helpers.GetListSeparator());
                namedRange.Value = filledRange;
                ChartHelpers.FormatDataLabels(sumSeries, Style.labelsFontSettings.IsItalic, Style.labelsFontSettings.IsBold, 0, 0, false);
            }
        }

        private void SetSeriesNumberFormat(Series series, string suppressedFormat)
        {
            if (SeriesLabels(series) && series.HasDataLabels)
            {
                ChartHelpers.FormatDataLabels(series, suppressedFormat, false, false, false, true, false, 0, 0, false);
            }
        }

        /// <summary>
        /// Same test as IsValueSeries, except that Difference series are not excluded.
        /// </summary>
        private static bool SeriesLabels(Series series)
        {
            return series.Name != "Max" && series.Name != "Min" && series.Name.Contains("Series");
        }

        /// <summary>
        /// Label density is left unchanged for this chart type.
        /// </summary>
        protected override void ChangeLabelDensity()
        { }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.ToString());
            sb.AppendFormat(" SupressLabels:{0}", supressLabels);
            return sb.ToString();
        }

        /// <summary>
        /// For each name missing from the sheet, defines it with the quoted text xlErrorName. The
        /// names cover CategoriesClass1 and Series2 through Series8 under the VI&lt;id&gt;_ prefix.
        /// </summary>
        public override void AddMissingNamesForSharePoint(Worksheet worksheet)
        {
            string prefix = "VI" + id + "_";

            WorksheetHelpers.AddNameIfMissing(worksheet, prefix + "CategoriesClass1", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, prefix + "Series2", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, prefix + "Series3", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, prefix + "Series4", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, prefix + "Series5", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, prefix + "Series6", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, prefix + "Series7", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, prefix + "Series8", "\"xlErrorName\"");
        }

        /// <summary>
        /// After the constructor applies the highlight, the first-point legend is added again when
        /// a last-point legend is present.
        /// </summary>
        public override void SetDifferenceHighlightValues(int number)
        {
            constructor.SetDifferenceHighlight(number);
            if (HasLastPointLegend)
                AddFirstPointLegend();
        }

        /// <summary>
        /// Fixed connector column width used for difference highlights on this chart.
        /// </summary>
        public override double GetDifferenceConnectorColumnWidth()
        {
            return 0.667;
        }

        /// <summary>
        /// Series1 under the chart prefix is the column that values and the scatter axis are read
        /// from.
        /// </summary>
        public override string GetValuesColumn()
        {
            return chartPrefix + "Series1";
        }

        /// <summary>
        /// A scatter axis is added only for horizontal charts without a category class, built on
        /// Series1.
        /// </summary>
        public override void AddScatterAxis()
        {
            if (IsVerticalChart() || data.HasCategoriesClass1)
                return;

            constructor.AddScatterAxis(GetValuesColumn());
        }

        /// <summary>
        /// The base class adds space only when no legend is shown. With a last-point legend, the
        /// first-point legend is added again so it follows the new space.
        /// </summary>
        protected override void AddSpaceForDifferenceHighlight()
        {
            if (!HasFirstPointLegend && !HasLastPointLegend)
                base.AddSpaceForDifferenceHighlight();

            // refresh legend location with new space (we added space in base method)
            if (HasLastPointLegend)
                AddFirstPointLegend();

            PlotArea plotArea = null;
            ChartArea chartArea = null;
            try
            {
                plotArea = chart.PlotArea;
                double plotAreaLeft = plotArea.Left;

                chartArea = chart.ChartArea;
                // Widths scale with the label font size, or 11 if none is set. For example, one
                // highlight at size 11 adds 58.3 to the chart and takes 29.7 from the plot.
                // Otherwise the chart gains 44 and the plot gains 9.9.
                if (differenceHighlights.Count == 1)
                {
                    chartArea.Width += (Style.labelsFontSettings?.Size ?? 11) * 5.3;
                    plotArea.Width -= 2.7 * (Style.labelsFontSettings?.Size ?? 11);
                }
                else
                {
                    chartArea.Width += (Style.labelsFontSettings?.Size ?? 11) * 4;
                    plotArea.Width += 0.9 * (Style.labelsFontSettings?.Size ?? 11);
                }

                // The plot's left edge is restored, so all width changes happen on the right.
                plotArea.Left = plotAreaLeft;
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(chartArea);
                Helpers.Helpers.ReleaseComObject(plotArea);
            }
        }

        /// <summary>
        /// Undoes AddSpaceForDifferenceHighlight. Without legends the base class handles it; with
        /// legends, the chart width added for the highlight count is taken away.
        /// </summary>
        protected override void RemoveSpaceFromDifferenceHighlight()
        {
            if (!HasFirstPointLegend && !HasLastPointLegend)
                base.RemoveSpaceFromDifferenceHighlight();
            else
            {
                PlotArea plotArea = null;
                ChartArea chartArea = null;
                try
                {
                    plotArea = chart.PlotArea;
                    double plotAreaLeft = plotArea.Left;

                    chartArea = chart.ChartArea;

                    if (differenceHighlights.Count == 1)
                    {
                        chartArea.Width -= (Style.labelsFontSettings?.Size ?? 11) * 5.3;
                        // With one highlight, the plot width is recomputed to reach the chart's
                        // right edge, not reduced by a fixed amount.
                        plotArea.Width = chartArea.Width - plotAreaLeft;
                    }
                    else
                    {
                        chartArea.Width -= (Style.labelsFontSettings?.Size ?? 11) * 4;
                        plotArea.Width -= 0.9 * (Style.labelsFontSettings?.Size ?? 11);
                    }
                    plotArea.Left = plotAreaLeft;
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(chartArea);
                    Helpers.Helpers.ReleaseComObject(plotArea);
                }
            }
        }

        /// <summary>
        /// Difference highlights on scenarios are not supported by this chart type.
        /// </summary>
        public override bool SupportsDifferenceHighlightOnScenarios()
        {
            return false;
        }
    }
}
