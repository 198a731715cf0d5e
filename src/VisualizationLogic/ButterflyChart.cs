/*
 * Draws a butterfly chart in Excel: two value columns are plotted as bars back to back, with the
 * comparison column mirrored to the left of zero by negating it and the base column on the right.
 * ParseData registers worksheet names for both columns, their headers, the series formulas and
 * optional category columns. Plot then builds the series through a ButterflyConstructor kept in a
 * field, which SetAxisAndCategories and ShowLastPointLegend use later, so Plot has to run first.
 * Every styling and label method finds its series by the names LeftSeriesName and RightSeriesName
 * produce. Labels hide the minus sign of left values, and sorting flips them back to positive.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.Linq;
using MimeRo.Constants;
using MimeRo.DataParsing.ColumnTypes;
using MimeRo.DataParsing.VisualizationData;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.Forms;
using MimeRo.Helpers;
using MimeRo.Helpers.Sorters;
using MimeRo.Localizations;
using MimeRo.Standards;
using MimeRo.VisualizationLogic.SeriesConstructors;
using Scenario = MimeRo.Standards.Scenario;
using Style = MimeRo.Standards.Style;

namespace MimeRo.VisualizationLogic {
    class ButterflyChart : Chart {
        /// <summary>
        /// Assigned only in Plot, so it is null before plotting; ReleaseObjects uses a
        /// null-conditional call for that case.
        /// </summary>
        private ButterflyConstructor constructor;

        /// <summary>
        /// Points added to the chart area height when header legends are shown, while the plot area
        /// keeps its own height and top.
        /// </summary>
        private const int TOP_LEGEND_HEIGHT = 12;

        /// <summary>
        /// Set once in either constructor: left is the data's first comparison column and right is
        /// its base column.
        /// </summary>
        private readonly SeriesColumn LeftColumn;
        private readonly SeriesColumn RightColumn;
        private readonly string LeftColumnName;
        private readonly string RightColumnName;

        public ButterflyChart(ChartTask chartTask, ChartShape chartShape,
            ChartOrientation chartOrientation, ChartOptions chartOptions, bool absolute, VisualizationData data, Style style,
            Range fullSelection)
            : base(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection) {
            // The comparison column is drawn on the left and the base column on the right.
            LeftColumn = this.data.ComparisonColumn1;
            RightColumn = this.data.BaseColumn;
            LeftColumnName = ComparisonColumn1;
            RightColumnName = BaseColumn;
        }

        /// <summary>
        /// Rebuilds the chart from stored property dictionaries and an existing Excel chart;
        /// hookEvents decides whether event handlers are attached.
        /// </summary>
        public ButterflyChart(Dictionary<string, string> properties, Dictionary<string, string> dataProperties, Microsoft.Office.Interop.Excel.Chart chart, int id, bool hookEvents)
            : base(properties, dataProperties, chart, id) {
            // Property saving stays off until setup is complete and is turned back on at the end.
            saveProperties = false;

            LeftColumn = data.ComparisonColumn1;
            RightColumn = data.BaseColumn;
            LeftColumnName = ComparisonColumn1;
            RightColumnName = BaseColumn;
            if (hookEvents) {
                HookEvents();
            }

            saveProperties = true;
        }

        public override bool ParseData() {
            // The data is saved under the chart id before validation, so it is stored even when a
            // column is missing and false is returned.
            data.SaveData(id);

            if (RightColumn == null || LeftColumn == null) {
                new MessageBox(Notifications.SelectTwoColumns, null).ShowDialog();
                return false;
            }

            WorksheetHelpers.AddRangeNameToActiveWorksheet(LeftColumnName, LeftColumn.columnRange);
            WorksheetHelpers.AddRangeNameToActiveWorksheet(LeftColumnName + "Header", LeftColumn.headerRange);
            // The left series formula is the negated left range, so a left value of 30 plots as
            // -30 and its bar extends left of zero.
            WorksheetHelpers.AddNameToActiveWorksheet(name + LeftSeriesName(), "-1*" + LeftColumnName, true);
            WorksheetHelpers.AddRangeNameToActiveWorksheet(RightColumnName, RightColumn.columnRange);
            WorksheetHelpers.AddRangeNameToActiveWorksheet(RightColumnName + "Header", RightColumn.headerRange);
            // The right series refers to the plain right range, so its bars extend to the right.
            WorksheetHelpers.AddNameToActiveWorksheet(name + RightSeriesName(), RightColumnName, true);

            // Category names are registered only when the data has them; SetAxisAndCategories
            // checks the same flag.
            if (data.HasCategories) {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesColumn, data.categories.columnRange);
            }

            if (data.HasCategoriesClass1) {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesClass1, data.categoryClass1.columnRange);
            }

            return true;
        }

        protected override void LoadChartData(Dictionary<string, string> dataProperties) {
            data = new VisualizationDataButterfly(dataProperties);
        }

        public override void Plot() {
            InitializeChart();

            // Max is the largest right value and Min is the negated largest left value, so with
            // left max 40 and right max 25 the names hold 25 and -40.
            WorksheetHelpers.AddNameToActiveWorksheet(name + "Max", "MAX(" + RightColumnName + ")", true);
            WorksheetHelpers.AddNameToActiveWorksheet(name + "Min", "-1 * MAX(" + LeftColumnName + ")", true);

            constructor = new ButterflyConstructor(name, chart);
            // The right series is added before the left one.
            constructor.AddSeries(RightSeriesName());
            constructor.AddSeries(LeftSeriesName());

            FinalizeChart();

            // Removes any secondary value axis, leaving both series on the primary axes.
            chart.SetElement(MsoChartElementType.msoElementSecondaryValueAxisNone);

            // The net effect leaves PlotVisibleOnly false; the temporary true only forces the
            // redraw.
            chart.PlotVisibleOnly = true;
            // refreshing the chart
            chart.PlotVisibleOnly = false;
        }

        internal override void ReleaseObjects() {
            constructor?.ReleaseObjects();
            base.ReleaseObjects();
        }

        /// <summary>
        /// The left column's scenario followed by "LeftSeries"; the same string is looked up in the
        /// dictionary from GetSeries when styling.
        /// </summary>
        private string LeftSeriesName() {
            return LeftColumn.scenario + "LeftSeries";
        }

        private string RightSeriesName() {
            return RightColumn.scenario + "RightSeries";
        }

        /// <summary>
        /// Needs the constructor that Plot creates, both here and in ShowLastPointLegend, which is
        /// called at the end.
        /// </summary>
        public override void SetAxisAndCategories() {
            Axis Axis_ = null;
            Axis_ = (Axis)chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary);
            AxisHelpers.SetPrimaryValueAxis(Axis_, true, false, true, true, false);

            Axis_ = (Axis)chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
            Axis_.MajorTickMark = XlTickMark.xlTickMarkNone;

            Axis_.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNextToAxis;
            Axis_.TickLabels.Offset = 0; //Offset of the Tick labels
            Axis_.Format.Line.Weight = 1;

            // Reversed order lists the first category at the top of the chart.
            Axis_.ReversePlotOrder = true;

            // The Low position places the category labels at the low end of the value axis rather
            // than at zero, where the bars meet.
            Axis_.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionLow;
            if (data.HasCategories) {
                constructor.AddCategories(data.HasCategoriesClass1, ChartOrientation);
                Axis_.CategoryNames = chartPrefix + "Categories";
                IfNeededSetDateAxis(Axis_);
            } else {
                Axis_.CategoryNames = string.Empty;
                Axis_.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNone;
            }

            ShowLastPointLegend();
            ((ChartGroup)chart.ChartGroups(1)).GapWidth = 50;
        }

        public override void ShowFirstPointLegend() {
            // do nothing
        }

        public override void HideFirstPointLegend() {
            // do nothing
        }

        /// <summary>
        /// Adds a header legend for each column whose header range exists; LegendType becomes
        /// LastPoint only if at least one was added.
        /// </summary>
        public override void ShowLastPointLegend() {
            if (HasLastPointLegend) {
                return;
            }

            if (RightColumn.headerRange != null) {
                constructor.AddLegend(RightSeriesName(), RightColumn.headerRange);
                LegendType = LegendType.LastPoint;
            }
            if (LeftColumn.headerRange != null) {
                constructor.AddLegend(LeftSeriesName(), LeftColumn.headerRange);
                LegendType = LegendType.LastPoint;
            }
            if (LegendType == LegendType.LastPoint) {
                double currentPlotHeight = chart.PlotArea.Height;
                double currentPlotTop = chart.PlotArea.Top;
                // The chart area grows by TOP_LEGEND_HEIGHT and the saved plot height and top are
                // restored, so the plot keeps its size and position.
                chart.ChartArea.Height = chart.ChartArea.Height + TOP_LEGEND_HEIGHT;
                chart.PlotArea.Height = currentPlotHeight;
                chart.PlotArea.Top = currentPlotTop;
            }
        }

        public override void HideLastPointLegend() {
            // do nothing
        }

        public override void AddHighlight(string category) {
            // not used in butterfly chart
        }

        public override void DeleteHighlight() {
            // not used in butterfly chart
        }

        public override IDictionary<string, string> GetLocalizedColumns() {
            // Header texts are used only when both headers exist, have values and differ from each
            // other; otherwise the generic Left and Right keys with localized labels are returned.
            if (RightColumn.headerRange != null && LeftColumn.headerRange != null && RightColumn.headerRange.Value2 != null
                && LeftColumn.headerRange.Value2 != null && LeftColumn.headerRange.Value2 != RightColumn.headerRange.Value2) {
                Dictionary<string, string> localizedNames = new Dictionary<string, string>();
                // The left entry is added first; GetSortValue treats the first key as the left
                // column.
                localizedNames.Add(LeftColumn.headerRange.Value2.ToString(), LeftColumn.headerRange.Value2.ToString());
                localizedNames.Add(RightColumn.headerRange.Value2.ToString(), RightColumn.headerRange.Value2.ToString());
                return localizedNames;
            }
            return new Dictionary<string, string> { { "Left", ReportSettings.Left }, { "Right", ReportSettings.Right } };
        }

        /// <summary>
        /// Reads the series values as a 1-based two-dimensional array and hands rows 1 to the row
        /// count to the sorter.
        /// </summary>
        public override double GetSortValue(string column, Sorter sorter) {
            string nameRangeName = GetNamedRangeName(column);
            dynamic values = WorksheetHelpers.GetValuesFromNamedRange(name, nameRangeName);
            dynamic rowCount = values.GetLength(0);
            string headerName = GetLocalizedColumns().First().Key;
            // Left values are stored negated, so they are multiplied by -1 again; a stored -30 is
            // sorted as 30. With no usable headers the first key is "Left", so the generic left
            // column is flipped too.
            if (column == headerName) {
                for (int row = 1; row <= rowCount; row++) {
                    values[row, 1] = values[row, 1] * -1;
                }
            }

            return sorter.GetValue(values, 1, values.GetLength(0));
        }

        /// <summary>
        /// The generic keys "Left" and "Right" are checked first, then the header texts; anything
        /// unmatched resolves to the left series.
        /// </summary>
        private string GetNamedRangeName(string column) {
            if (column == "Left") {
                return LeftSeriesName();
            }
            if (column == "Right") {
                return RightSeriesName();
            }
            if (LeftColumn.headerRange != null && LeftColumn.headerRange.Value2.ToString() == column) {
                return LeftSeriesName();
            } else if (RightColumn.headerRange != null && RightColumn.headerRange.Value2.ToString() == column) {
                return RightSeriesName();
            } else {
                return LeftSeriesName();
            }
        }

        public override bool ShouldUseLabelOffset() {
            // A label offset is used unless the base series label density is None.
            return LabelDensityBaseSeries != LabelDensity.None;
        }

        protected override void SetChartFormat() {
            Dictionary<string, Series> allSeries = GetSeries();

            // The negative section repeats the positive format, and the empty zero section makes
            // zero values show no label.
            string format = AbsoluteFormat + ";" + AbsoluteFormat + ";;"; // to display negative values without minus sign

            ChartHelpers.FormatDataLabels(allSeries, LeftSeriesName(), format, Style.labelsFontSettings.IsBold, negativeEnabled: false, italic: Style.labelsFontSettings.IsItalic);
            ChartHelpers.FormatDataLabels(allSeries, RightSeriesName(), format, Style.labelsFontSettings.IsBold, negativeEnabled: false, italic: Style.labelsFontSettings.IsItalic);
        }

        /// <summary>
        /// Apply styles that don't change with user interaction (i.e. filtering).
        /// </summary>
        protected override void ApplyChartStyle() {
            // The right series gets the good color and the left series the bad color.
            Dictionary<string, Series> allSeries = GetSeries();
            ApplyStyleToSeries(allSeries, RightSeriesName(), RightColumn, Style.goodColor);
            ApplyStyleToSeries(allSeries, LeftSeriesName(), LeftColumn, Style.badColor);
            ChartHelpers.ApplyFontToDataLabels(allSeries, RightSeriesName(), Style);
            ChartHelpers.SetDataLabelsColor(allSeries, RightSeriesName(), System.Drawing.Color.White, Scenario.Pattern.SolidColor, Style.labelsFontSettings.Color);
            // The label font and color are also applied to a series keyed by the header text, when
            // the header has a value.
            if (RightColumn.headerRange != null && RightColumn.headerRange.Value2 != null) {
                ChartHelpers.ApplyFontToDataLabels(allSeries, RightColumn.headerRange.Value2, Style);
                ChartHelpers.SetDataLabelsColor(allSeries, RightColumn.headerRange.Value2, System.Drawing.Color.White, Scenario.Pattern.SolidColor, Style.labelsFontSettings.Color);
            }

            ChartHelpers.ApplyFontToDataLabels(allSeries, LeftSeriesName(), Style);
            ChartHelpers.SetDataLabelsColor(allSeries, LeftSeriesName(), System.Drawing.Color.White, Scenario.Pattern.SolidColor, Style.labelsFontSettings.Color);
            if (LeftColumn.headerRange != null && LeftColumn.headerRange.Value2 != null) {
                ChartHelpers.ApplyFontToDataLabels(allSeries, LeftColumn.headerRange.Value2, Style);
                ChartHelpers.SetDataLabelsColor(allSeries, LeftColumn.headerRange.Value2, System.Drawing.Color.White, Scenario.Pattern.SolidColor, Style.labelsFontSettings.Color);
            }
            ChangeTitleFont();
            ApplyStyleToAxis();
        }

        /// <summary>
        /// Styles only the category axis; the COM reference is released in finally even if styling
        /// throws.
        /// </summary>
        public override void ApplyStyleToAxis() {
            Axis Axis_ = null;
            try {
                Axis_ = (Axis)chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
                StyleApplicator.ApplyColorToAxis(Axis_, Style.axisColor, Style.axisWeight, MsoLineStyle.msoLineSingle, MsoLineDashStyle.msoLineSolid);
                StyleApplicator.ApplyFontToAxis(Axis_, Style);
            } finally {
                Helpers.Helpers.ReleaseComObject(Axis_);
            }
        }

        private void ApplyStyleToSeries(Dictionary<string, Series> seriesToStyle, string seriesName, SeriesColumn column,
             System.Drawing.Color color) {
            // The series style comes from the column's scenario; the color argument is applied on
            // top of it.
            Scenario scenarioStyle = StyleApplicator.GetScenarioStyleFromScenario(column.scenario, Style);
            StyleApplicator.ApplyColorToSeries(seriesToStyle, seriesName, color, scenarioStyle);
        }

        protected override void ChangeLabelDensity() {
            // Value labels are shown on both series only for Full density; any other density hides
            // them.
            bool visibility = LabelDensityBaseSeries == LabelDensity.Full;
            Dictionary<string, Series> allSeries = GetSeries();

            ChartHelpers.ShowOrHideLabels(allSeries, RightSeriesName(), visibility, ChartHelpers.LabelType.Values);
            ChartHelpers.ShowOrHideLabels(allSeries, LeftSeriesName(), visibility, ChartHelpers.LabelType.Values);
            // Number formats are reapplied after visibility changes.
            SetFormat();
        }

        public override void AddMissingNamesForSharePoint(Worksheet worksheet) {
            // do nothing
        }

        public override void SetDifferenceHighlightValues(int number) {
            // do nothing
        }

        public override double GetDifferenceConnectorColumnWidth() {
            return 0.667;
        }

        public override string GetValuesColumn() {
            return string.Empty;
        }

        public override void AddScatterAxis() {
            // not used in butterfly chart
        }

        public override string GetSeriesHeaderName(string seriesName, Constants.ChartConstant.Scenario? scenario = default) {
            // Any series name containing "BaseColumn" maps to the right side because the base
            // column is drawn on the right. With chart name "C1" and a null scenario, which
            // concatenates as empty, a base series gives "C1RightSeriesHeader".
            string seriesSuffix = seriesName.Contains("BaseColumn") ? "RightSeries" : "LeftSeries";
            return name + scenario + seriesSuffix + "Header";
        }

        /// <summary>
        /// The butterfly chart reports no support for difference highlights on scenarios.
        /// </summary>
        public override bool SupportsDifferenceHighlightOnScenarios() {
            return false;
        }
    }
}
