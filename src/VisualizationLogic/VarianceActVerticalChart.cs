/*
 * Builds and styles a horizontal-bar variance chart that compares up to three comparison scenarios
 * with an optional base scenario, on top of VarianceACTChart. Plot has a
 * VarianceACTVerticalConstructor add one segment per scenario, an offset series and a labels
 * series, and then finalizes the chart. SetAxisAndCategories, SetChartFormat and the label-density
 * code then work on series and named ranges found by name, using chartPrefix plus a fixed suffix
 * such as "Categories" or "DeviationLabelsXValues". Every COM object these methods fetch from
 * Excel is released in a finally block once it has been used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.Standards;
using MimeRo.Helpers.Sorters;
using Microsoft.Office.Core;
using MimeRo.VisualizationLogic.SeriesConstructors;
using MimeRo.DataParsing.VisualizationData;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using Style = MimeRo.Standards.Style;
using Color = System.Drawing.Color;

namespace MimeRo.VisualizationLogic
{
    public class VarianceACTVerticalChart : VarianceACTChart
    {
        /// <summary>
        /// Set by the stored-properties constructor and set again on each Plot. The parameter-based
        /// constructor leaves it null, so SetAxisAndCategories and SetChartFormat need Plot to have
        /// run first.
        /// </summary>
        VarianceACTVerticalConstructor constructor;

        public VarianceACTVerticalChart(ChartTask chartTask, ChartShape chartShape, ChartOrientation chartOrientation, ChartOptions chartOptions, bool absolute, VisualizationData data, Style style, Range fullSelection)
            : base(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection)
        {
        }

        public VarianceACTVerticalChart(Dictionary<string, string> properties, Dictionary<string, string> dataProperties, Microsoft.Office.Interop.Excel.Chart chart, int id, bool hookEvents)
            : base(properties, dataProperties, chart, id,hookEvents)
        {
            // A chart rebuilt from saved properties needs its constructor at once, because it may
            // be formatted or relabeled without being plotted again.
            constructor = new VarianceACTVerticalConstructor(this.name, this.chart);
        }

        public override void Plot()
        {
            InitializeChart();

            // A new constructor is made on every Plot, so it works on the current name and chart.
            // SetMinMax runs before any segment is added.
            constructor = new VarianceACTVerticalConstructor(name, chart);
            constructor.SetMinMax();

            // The first segment is always added. The last argument is false here and for the other
            // comparison segments, and true only for the base segment.
            constructor.AddSegment(Segment.First, data.ComparisonColumn1.scenario.ToString(), Style, false);
            
            if (data.HasSecondSegment)
            {
                constructor.AddSegment(Segment.Second, data.ComparisonColumn2.scenario.ToString(), Style, false);
            }

            if (data.HasThirdSegment)
            {
                constructor.AddSegment(Segment.Third, data.ComparisonColumn3.scenario.ToString(), Style, false);
            }

            if (data.HasBase)
            {
                // The base takes the first free segment slot after the comparison columns. With
                // only column 1 it is Second. With columns 1 and 2 it is Third. With columns 1, 2
                // and 3 it is Fourth.
                var segment = (data.ComparisonColumn2 == null) ? Segment.Second : (data.ComparisonColumn3 == null) ? Segment.Third : Segment.Fourth;
                constructor.AddSegment(segment, data.BaseColumn.scenario.ToString(), Style, true);
            }
            

            // One variable is reused for each series fetched below. Each finally block releases
            // it, so no COM reference outlives its use.
            Series series = null;

            try
            {
                series = constructor.AddOffset();
                // PlotOrder 1 puts the offset series first in its group, so the stacked series are
                // drawn on top of it.
                series.PlotOrder = 1;
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(series);
            }

            try
            {
                series = constructor.AddLabels(absolute, ChartHelpers.GetUdfLabelFormat(AbsoluteFormat), Style);
                // The labels series is switched to a stacked bar so it stacks with the other bar
                // series.
                series.ChartType = XlChartType.xlBarStacked;
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(series);
            }

            this.FinalizeChart();

            // Series are looked up by name after FinalizeChart. Only the Positive and Negative
            // series of the second comparison column are pointed back at their named ranges,
            // chartPrefix plus the series name.
            Dictionary<string, Series> allSeries = this.GetSeries();

            if (data.HasSecondSegment)
            {
                try
                {
                    if (allSeries.TryGetValue("Positive" + data.ComparisonColumn2.scenario, out series))
                    {
                        series.Values = chartPrefix + "Positive" + data.ComparisonColumn2.scenario;
                    }
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(series);
                }

                try
                {
                
                    if (allSeries.TryGetValue("Negative" + data.ComparisonColumn2.scenario, out series))
                    {
                        series.Values = chartPrefix + "Negative" + data.ComparisonColumn2.scenario;
                    }
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(series);
                }

                // ApplyStyle is called here only when a second segment exists. A chart with one
                // comparison column gets no style call from Plot.
                this.ApplyStyle();
            }
        }

        internal override void ReleaseObjects()
        {
            if (constructor != null)
                constructor.ReleaseObjects();
            
            base.ReleaseObjects();
        }

        public override void SetAxisAndCategories()
        {
            Axis primaryValuesAxis = (Axis)this.chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary);
            // The primary value axis is set up by the shared helper with this chart's fixed flag
            // combination.
            AxisHelpers.SetPrimaryValueAxis(primaryValuesAxis, true, false, true, true, false);

            Axis primaryCategoryAxis = (Axis)this.chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
            primaryCategoryAxis.MajorTickMark = XlTickMark.xlTickMarkNone;
            primaryCategoryAxis.TickLabels.Offset = 0;

            if (data.HasCategories)
            {
                // The constructor writes the category names first, so the chartPrefix +
                // "Categories" reference used for the axis exists.
                constructor.AddCategories(data.HasCategoriesClass1, this.ChartOrientation);
                primaryCategoryAxis.CategoryNames = (chartPrefix + "Categories");
                this.IfNeededSetDateAxis(primaryCategoryAxis);
                primaryCategoryAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNextToAxis;
                
            }
            else
            {
                // Without categories, the names are cleared and the tick labels hidden, so no
                // default 1, 2, 3 labels appear.
                primaryCategoryAxis.CategoryNames = string.Empty;
                primaryCategoryAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNone;
            }

            // In an Excel bar chart the categories run bottom to top by default. Reversing the
            // order lists the first category at the top.
            primaryCategoryAxis.ReversePlotOrder = true;

            
            primaryCategoryAxis = (Axis)this.chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
            primaryCategoryAxis.Format.Line.Weight = 1;

            // The secondary category axis is shown only so it can take the reversed order and the
            // deviation-label names. It is then deleted, so it never appears on the chart.
            chart.SetElement(MsoChartElementType.msoElementSecondaryCategoryAxisShow);
            Axis secondaryCategoryAxis = (Axis)this.chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlSecondary);
            secondaryCategoryAxis.ReversePlotOrder = true;
            secondaryCategoryAxis.CategoryNames = chartPrefix + "DeviationLabelsXValues";
            secondaryCategoryAxis.Delete();

            // The secondary value axis is likewise created and then deleted. The gap widths below
            // need the chart to have at least two chart groups.
            chart.SetElement(MsoChartElementType.msoElementSecondaryValueAxisShow);
            ((Axis)this.chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlSecondary)).Delete();

            ((ChartGroup)this.chart.ChartGroups(1)).GapWidth = 50;
            ((ChartGroup)this.chart.ChartGroups(2)).GapWidth = 50;
        }

        protected override void SetChartFormat()
        {
            // The display format is converted to its UDF label form before the constructor writes
            // the label x values with it.
            string format = GetFormat();
            format = ChartHelpers.GetUdfLabelFormat(format);

            constructor.SetLabelsXValues(absolute, format);

            Dictionary<string, Series> series = GetSeries();

            // Deviation labels may use italics and follow the bold setting of the label font. All
            // scenario and highlight series share AbsoluteFormat with the same flag set.
            ChartHelpers.FormatDataLabels(series, "DeviationLabels", UseItalicLabelsForVariances(), Style.labelsFontSettings.IsBold);
            ChartHelpers.FormatDataLabels(series, "Actual", AbsoluteFormat, false, false, true, false);
            ChartHelpers.FormatDataLabels(series, "Target", AbsoluteFormat, false, false, true, false);
            ChartHelpers.FormatDataLabels(series, "PreviousYear", AbsoluteFormat, false, false, true, false);
            ChartHelpers.FormatDataLabels(series, "Forecast", AbsoluteFormat, false, false, true, false);
            ChartHelpers.FormatDataLabels(series, "HighlightsActual", AbsoluteFormat, false, false, true, false);
            ChartHelpers.FormatDataLabels(series, "HighlightsTarget", AbsoluteFormat, false, false, true, false);
            ChartHelpers.FormatDataLabels(series, "HighlightsPreviousYear", AbsoluteFormat, false, false, true, false);
            ChartHelpers.FormatDataLabels(series, "HighlightsForecast", AbsoluteFormat, false, false, true, false);

            Series single = null;

            try
            {
                // The single "Highlights" series is optional. If it is missing the method returns
                // early, and the finally block still runs with a null reference.
                series.TryGetValue("Highlights", out single);

                if (single == null)
                    return;

                ChartHelpers.FormatDataLabels(single, AbsoluteFormat, false, false, true, false);
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(single);
            }
        }

        public override double GetSortValue(string column, Sorter sorter)
        {
            // Reads the column's values from the named range belonging to this chart. The sorter
            // receives index 1 and the array length as the bounds to evaluate.
            dynamic obj = WorksheetHelpers.GetValuesFromNamedRange(name, column);
            return sorter.GetValue(obj, 1, obj.Length); 
        }

        protected override void ApplyChartStyle()
        {
            // Every highlight series of every scenario shares one highlight color, taken from the
            // chart name and the style's highlight setting.
            Color highlightColor = ChartHelpers.GetHighlightColor(name, Style.highlight);
            Dictionary<string, Series> allSeries = GetSeries();

            // Each scenario series gets its own fill color and scenario style. Its highlight
            // counterpart keeps the same scenario style but uses the shared highlight color.
            StyleApplicator.ApplyColorToSeries(allSeries, "Actual", Style.ActualFillColor, Style.actual);
            StyleApplicator.ApplyColorToSeries(allSeries, "HighlightsActual", highlightColor, Style.actual);

            StyleApplicator.ApplyColorToSeries(allSeries, "PreviousYear", Style.PreviousYearFillColor, Style.previousYear);
            StyleApplicator.ApplyColorToSeries(allSeries, "HighlightsPreviousYear", highlightColor, Style.previousYear);

            StyleApplicator.ApplyColorToSeries(allSeries, "Forecast", Style.ForecastFillColor, Style.forecast);
            StyleApplicator.ApplyColorToSeries(allSeries, "HighlightsForecast", highlightColor, Style.forecast);

            StyleApplicator.ApplyColorToSeries(allSeries, "Target", Style.TargetFillColor, Style.target);
            StyleApplicator.ApplyColorToSeries(allSeries, "HighlightsTarget", highlightColor, Style.target);

            // The delimiter series of the four scenarios all take their styling from the same
            // Style object.
            StyleApplicator.ApplyStyleToDelimiter(allSeries, "DelimiterPreviousYear", Style);
            StyleApplicator.ApplyStyleToDelimiter(allSeries, "DelimiterActual", Style);
            StyleApplicator.ApplyStyleToDelimiter(allSeries, "DelimiterForecast", Style);
            StyleApplicator.ApplyStyleToDelimiter(allSeries, "DelimiterTarget", Style);

            ChartHelpers.SetDataLabelsColor(allSeries, "PreviousYear", Style.PreviousYearFillColor, Style.previousYear.pattern, Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(allSeries, "PreviousYear", Style);

            ChartHelpers.SetDataLabelsColor(allSeries, "Actual", Style.ActualFillColor, Style.actual.pattern, Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(allSeries, "Actual", Style);

            ChartHelpers.SetDataLabelsColor(allSeries, "Forecast", Style.ForecastFillColor, Style.forecast.pattern, Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(allSeries, "Forecast", Style);

            ChartHelpers.SetDataLabelsColor(allSeries, "Target", Style.TargetFillColor, Style.target.pattern, Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(allSeries, "Target", Style);

            ChartHelpers.SetDataLabelsColor(allSeries, "HighlightsPreviousYear", highlightColor, Style.previousYear.pattern, Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(allSeries, "HighlightsPreviousYear", Style);

            ChartHelpers.SetDataLabelsColor(allSeries, "HighlightsActual", highlightColor, Style.actual.pattern, Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(allSeries, "HighlightsActual", Style);

            ChartHelpers.SetDataLabelsColor(allSeries, "HighlightsForecast", highlightColor, Style.forecast.pattern, Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(allSeries, "HighlightsForecast", Style);

            ChartHelpers.SetDataLabelsColor(allSeries, "HighlightsTarget", highlightColor, Style.target.pattern, Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(allSeries, "HighlightsTarget", Style);

            // Deviation labels are passed white as their fill color, with the actual pattern, plus
            // the italic and bold choices used in SetChartFormat.
            ChartHelpers.SetDataLabelsColor(allSeries, "DeviationLabels", Color.White, Style.actual.pattern, Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(allSeries, "DeviationLabels", Style, UseItalicLabelsForVariances(), Style.labelsFontSettings.IsBold);

            ChangeTitleFont();
            ApplyStyleToAxis();

            // Title font and axis styling come before DrawShapes.
            DrawShapes();
        }

        public override void ApplyStyleToAxis()
        {
            // With a semantic axis, the axis color comes from the base scenario, so this path
            // reads data.BaseColumn.
            if (UseSemanticAxis())
            {
                StyleApplicator.ApplyColorToSemanticAxis(data.BaseColumn.scenario, chart, Style);
            }

            Axis axis = null;

            try
            {
                axis = (Axis)chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);

                // The plain axis color is applied only when the semantic coloring above was
                // skipped. The axis font is applied in both cases.
                if (!UseSemanticAxis())
                {
                    StyleApplicator.ApplyColorToAxis(axis, Style.axisColor, Style.axisWeight, MsoLineStyle.msoLineSingle, MsoLineDashStyle.msoLineSolid);
                }

                StyleApplicator.ApplyFontToAxis(axis, Style);
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(axis);
            }
        }

        protected override void ChangeLabelDensity()
        {
            // Value labels of the scenario series follow the base-series density, and deviation
            // labels follow the comparison-series density.
            bool showActualLabels = LabelDensityBaseSeries == LabelDensity.Full;

            SetDeviationLabelDisplay(LabelDensityComparisonSeries == LabelDensity.Full);    // this is so that the deviation labels can have a different label density
            // Value labels are switched for column 1 and the base. The base and column 2 are
            // switched only when they exist, and column 3 is never switched here.
            SetActualLabelDisplay(data.ComparisonColumn1.scenario.ToString(), showActualLabels);
            if (data.HasBase)
            {
                SetActualLabelDisplay(data.BaseColumn.scenario.ToString(), showActualLabels);
            }

            if (data.HasSecondSegment)
            {
                SetActualLabelDisplay(data.ComparisonColumn2.scenario.ToString(), showActualLabels);
            }

            // The format is reapplied after the label visibility changes.
            SetFormat();
        }

        private void SetDeviationLabelDisplay(bool showLabels)
        {
            // The three COM references are released in the reverse order of how they were taken:
            // labels, then series, then collection.
            Series series = null;
            SeriesCollection collection = null;
            DataLabels labels = null;

            try
            {
                collection = (SeriesCollection)this.chart.SeriesCollection();
                // A chart without a "DeviationLabels" series is left unchanged.
                series = ChartHelpers.GetSeries(collection, "DeviationLabels");

                if (series != null)
                {
                    labels = series.DataLabels();
                    // Deviation labels are toggled through ShowCategoryName rather than ShowValue,
                    // so the text they show is the category name, not the plotted value.
                    labels.ShowCategoryName = showLabels;
                }
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(labels);
                Helpers.Helpers.ReleaseComObject(series);
                Helpers.Helpers.ReleaseComObject(collection);
            }
        }

        private void SetActualLabelDisplay(string seriesName, bool showLabels)
        {
            Series series = null;
            SeriesCollection collection = null;
            DataLabels labels = null;

            try
            {
                collection = (SeriesCollection)this.chart.SeriesCollection();
                // The series is found by its scenario name. If no series has that name, nothing
                // changes.
                series = ChartHelpers.GetSeries(collection, seriesName);

                if (series != null)
                {
                    labels = series.DataLabels();
                    // Only ShowValue is switched. Other label parts of the scenario series keep
                    // their current settings.
                    labels.ShowValue = showLabels;
                }
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(labels);
                Helpers.Helpers.ReleaseComObject(series);
                Helpers.Helpers.ReleaseComObject(collection);
            }
        }

        public override void SetDifferenceHighlightValues(int number)
        {
        }

        public override double GetDifferenceConnectorColumnWidth()
        {
            // A constant is returned for this chart, whatever the data or the number of
            // categories.
            return 0.667;
        }

        public override string GetValuesColumn()
        {
            // Names the range of the first comparison column as this chart's values column.
            return chartPrefix + "ComparisonColumn1";
        }

        public override void AddScatterAxis()
        {            
            // there is no axis to be added here
        }

        public override bool SupportsDifferenceHighlightOnScenarios()
        {
            // Difference highlights between scenarios are not offered for this chart type.
            return false;
        }
    }
}
