/*
 * Builds and maintains an Excel bubble chart with one bubble per data row: X, Y, optional size and
 * optional color columns, each row named by its category. ParseData checks the loaded segments and
 * registers worksheet names for each column, and Plot then adds worksheet formula names for the X
 * and Y extremes and the largest size, creates one series per row and appends two helper series
 * named "Max" and "Min". ApplyChartStyle shades each row's bubble from its color value. AddToGroup
 * and RemoveFromGroup switch the helper series between report-level and chart-level names. Most
 * other overrides of the base chart do nothing here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.Forms;
using MimeRo.Helpers;
using MimeRo.Localizations;
using MimeRo.Standards;
using MimeRo.VisualizationLogic.SeriesConstructors;
using Style = MimeRo.Standards.Style;
using Microsoft.Office.Core;
using System.Drawing;
using MimeRo.Helpers.Sorters;

namespace MimeRo.VisualizationLogic
{
    class PortfolioChart : Chart
    {
        /// <summary>
        /// Builds the series. It is created when the chart is loaded from saved properties and
        /// created again on every Plot.
        /// </summary>
        PortfolioConstructor constructor;

        public PortfolioChart(ChartTask chartTask, ChartShape chartShape, ChartOrientation chartOrientation, ChartOptions chartOptions, bool absolute, VisualizationData data, Style style, Range fullSelection)
            : base(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection)
        {

        }

        /// <summary>
        /// Rebuilds the chart object from saved properties and the existing Excel chart.
        /// </summary>
        public PortfolioChart(Dictionary<string, string> properties, Dictionary<string, string> dataProperties, Microsoft.Office.Interop.Excel.Chart chart, int id, bool hookEvents)
            : base(properties, dataProperties, chart, id)
        {
            // Property saving is switched off while events are hooked and the constructor is
            // built, then switched back on.
            saveProperties = false;

            if (hookEvents)
                HookEvents();

            constructor = new PortfolioConstructor(name, chart);
            saveProperties = true;
        }

        /// <summary>
        /// Reads the data for this chart id, which can succeed only if X, Y and categories are
        /// present. It returns false after showing a dialog otherwise.
        /// </summary>
        public override bool ParseData()
        {
            data.SetData(id);

            // Segment places are fixed: 0 is X, 1 is Y, 2 is bubble size, 3 is color. Indexing up
            // to 3 needs the list to hold four entries.
            if (data.segments[0] == null || data.segments[1] == null)
            {
                MessageBox messageBox = new MessageBox(Notifications.SupplyAtLeastXAndYValues, null);
                messageBox.ShowDialog();
                return false;
            }

            // X and Y range names are added before the category check below, so a false return can
            // still leave these names on the sheet.
            WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "X", data.segments[0].columnRange);
            WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Y", data.segments[1].columnRange);
            if (data.segments[2] != null)
                WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Size", data.segments[2].columnRange);
            if (data.segments[3] != null)
                WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Color", data.segments[3].columnRange);
            // The second category class is optional and only named when present, unlike the main
            // categories, which are required.
            if (data.HasCategoriesClass1) WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesClass1, data.categoryClass1.columnRange);
            if (data.HasCategories)
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesColumn, data.categories.columnRange);
            else
            {
                MessageBox messageBox = new MessageBox(Notifications.NoCategoriesFound, null);
                messageBox.ShowDialog();
                return false;
            }

            return true;
        }

        protected override void LoadChartData(Dictionary<string, string> dataProperties)
        {
            data = new VisualizationData(dataProperties);
            // Size and Color are saved only when selected; the chart reads all four places.
            while (data.segments.Count < 4) data.segments.Add(null);
        }

        public override void Plot()
        {
            this.InitializeChart();

            // Each data row becomes its own series, so the row count fixes how many category
            // series are added before "Max" and "Min".
            int numberOfRows = GetNumberOfRows();
            constructor = new PortfolioConstructor(name, this.chart);
            List<string> udfParameters;

            // Each list holds one argument for the worksheet function named in the call. Size gets
            // only a maximum, with no minimum.
            udfParameters = new List<string> { chartPrefix + "X" };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(name + "MaxX", "Max", udfParameters, "");
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(name + "MinX", "Min", udfParameters, "");

            udfParameters = new List<string> { chartPrefix + "Y" };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(name + "MaxY", "Max", udfParameters, "");
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(name + "MinY", "Min", udfParameters, "");

            udfParameters = new List<string> { chartPrefix + "Size" };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(name + "MaxSize", "Max", udfParameters, "");

            for (int i = 1; i <= numberOfRows; i++)
            {
                // Appending "" turns an empty cell's null Value2 into an empty series name rather
                // than failing.
                string seriesName = data.categories.columnRange.Rows[i].Value2 + "";
                Range xValues = data.segments[0].columnRange.Rows[i];
                Range yValues = data.segments[1].columnRange.Rows[i];
                // With no size column this is null, and the series is added without bubble sizes.
                Range bubbleSize = data.segments[2]?.columnRange.Rows[i];
                // Every bubble starts in the neutral color. ApplyChartStyle may then re-shade it
                // from the color column.
                constructor.AddSeries(seriesName, xValues, yValues, bubbleSize, Style.neutralColor);
            }


            // The helper series are added after all row series, so series 1..n still line up with
            // data rows 1..n.
            constructor.AddMaxSeries("Max", chartPrefix + "MAXX", chartPrefix + "MAXY", chartPrefix + "MAXSize");
            constructor.AddMaxSeries("Min", chartPrefix + "MINX", chartPrefix + "MINY", chartPrefix + "MAXSize");


            ApplyStyle();
            HookEvents();

            // The property ends as false. It is briefly set to true first.
            chart.PlotVisibleOnly = true;
            chart.PlotVisibleOnly = false;
        }

        public override void SetAxisAndCategories()
        {
            // Removes tick marks and the display unit label from the value axis and puts tick
            // labels at the low end. Gridlines end as light gray, with the RGB set last over the
            // theme color.
            Axis valueAxis = (Axis)chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary);
            valueAxis.MajorTickMark = XlTickMark.xlTickMarkNone;
            valueAxis.MinorTickMark = XlTickMark.xlTickMarkNone;
            valueAxis.HasDisplayUnitLabel = false;
            valueAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionLow;
            valueAxis.MajorGridlines.Format.Line.ForeColor.ObjectThemeColor = MsoThemeColorIndex.msoThemeColorBackground1;
            valueAxis.MajorGridlines.Format.Line.ForeColor.TintAndShade = 0;
            valueAxis.MajorGridlines.Format.Line.Transparency = 0;
            valueAxis.MajorGridlines.Format.Line.ForeColor.RGB = Color.LightGray.ToArgb();

            Axis categoryAxis = (Axis)chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
            categoryAxis.MajorTickMark = XlTickMark.xlTickMarkNone;
            categoryAxis.MinorTickMark = XlTickMark.xlTickMarkNone;
        }

        /// <summary>
        /// Points the "Max" and "Min" helper series at names under the report prefix instead of the
        /// chart's own prefix. RemoveFromGroup reverses this.
        /// </summary>
        public override void AddToGroup(int reportId, string reportPrefix)
        {
            Series max = ChartHelpers.GetSeries(chart.SeriesCollection(), "Max");
            max.XValues = reportPrefix + "MAXX";
            max.Values = reportPrefix + "MAXY";
            max.BubbleSizes = reportPrefix + "MAXSize";

            Series min = ChartHelpers.GetSeries(chart.SeriesCollection(), "Min");
            min.XValues = reportPrefix + "MINX";
            min.Values = reportPrefix + "MINY";
            min.BubbleSizes = reportPrefix + "MINSize";
        }

        public override void RemoveFromGroup()
        {
            Series max = ChartHelpers.GetSeries(chart.SeriesCollection(), "Max");
            max.XValues = chartPrefix + "MAXX";
            max.Values = chartPrefix + "MAXY";
            max.BubbleSizes = chartPrefix + "MAXSize";

            Series min = ChartHelpers.GetSeries(chart.SeriesCollection(), "Min");
            min.XValues = chartPrefix + "MINX";
            min.Values = chartPrefix + "MINY";
            min.BubbleSizes = chartPrefix + "MAXSize";
        }

        /// <summary>
        /// Point legends, highlights, localized columns and sorting have no effect for this chart.
        /// Sorting always yields 0.
        /// </summary>
        public override void ShowFirstPointLegend() { }

        public override void HideFirstPointLegend() { }

        public override void ShowLastPointLegend() { }

        public override void HideLastPointLegend() { }

        public override void AddHighlight(string category) { }

        public override void DeleteHighlight() { }

        public override IDictionary<string, string> GetLocalizedColumns()
        {
            return new Dictionary<string, string>();
        }

        public override double GetSortValue(string column, Sorter sorter)
        {
            return 0;
        }

        public override bool ShouldUseLabelOffset()
        {
            return true;
        }

        protected override void ApplyChartStyle()
        {
            // Stays 0 when there is no color column or its maximum is 0.
            float bubbleMaxSize = 0;

            if (data.segments[3] != null)
            {
                // Scales color values so the column maximum maps to 1.5. For example, a maximum of
                // 3 gives a factor of 0.5.
                double max = AddinModule.CurrentInstance.ExcelApp.WorksheetFunction.Max(data.segments[3].columnRange);
                if (max != 0)
                    bubbleMaxSize = (float)(1.5 / max);
            }

            SeriesCollection series = chart.SeriesCollection();

            // Series are 1-based, and because Plot adds rows first, series i uses color row i.
            // "Max" and "Min" are skipped.
            for (int i = 1; i <= series.Count; i++)
            {
                Series serie = series.Item(i);
                if (serie.Name != "Max" && serie.Name != "Min")
                {
                    if (data.segments[3] != null)
                    {
                        string colorText = data.segments[3].columnRange.Rows[i].Value2 + "";
                        // A value that does not parse leaves colorDecorator at 0, which gives the
                        // darkest shade of -1.
                        float.TryParse(colorText, out float colorDecorator);
                        // Tint runs from -1 (darkest) upward. With a factor of 0.5, a value of 3
                        // gives -1 + 1.5 = 0.5, and a value of 1 gives -0.5.
                        serie.Format.Fill.ForeColor.TintAndShade = -1 + (bubbleMaxSize * colorDecorator);
                    }
                    else
                    {
                        // Without a color column, every row series falls back to the neutral
                        // color.
                        serie.Format.Fill.ForeColor.RGB = Style.neutralColor.ToArgb() ;
                    }
                }
            }
        }

        protected override void SetChartFormat()
        { }

        protected override void ChangeLabelDensity()
        { }

        /// <summary>
        /// Tries to delete the chart when the chart is deactivated.
        /// </summary>
        private void ChartEventsDeactivate()
        {
            TryToDeleteChart();
        }

        /// <summary>
        /// SharePoint names, difference highlights, scatter axes and axis styling are not used by
        /// this chart. The connector width is a fixed 0.667, and the values column is empty.
        /// </summary>
        public override void AddMissingNamesForSharePoint(Worksheet worksheet)
        {
            return;
        }

        public override void SetDifferenceHighlightValues(int number)
        {
        }

        public override double GetDifferenceConnectorColumnWidth()
        {
            return 0.667;
        }

        public override string GetValuesColumn()
        {
            return string.Empty;
        }

        public override void AddScatterAxis()
        {
        }

        public override void ApplyStyleToAxis()
        {
            return;
        }

        /// <summary>
        /// Difference highlights are reported as unsupported on scenarios for this chart.
        /// </summary>
        public override bool SupportsDifferenceHighlightOnScenarios()
        {
            return false;
        }
    }
}
