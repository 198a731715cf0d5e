/*
 * Builds and styles a horizontal variance chart in Excel through the interop API, handing series
 * creation to a VarianceACTHorizontalConstructor kept in the constructor field. Plot runs between
 * InitializeChart and FinalizeChart: it creates the constructor, sets min/max, adds a segment for
 * the first comparison column and for each further column the data has, optionally adds a base
 * segment, then adds offset, deviation, axis and label series. The styling and format methods
 * fetch series by name from GetSeries and colour or format the positive, negative and highlight
 * series for each scenario. AddToGroup and RemoveFromGroup point the named series at a report
 * prefix or back at chartPrefix through SetSeries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.Standards;
using MimeRo.VisualizationLogic.SeriesConstructors;
using MimeRo.Helpers.Sorters;
using Style = MimeRo.Standards.Style;

namespace MimeRo.VisualizationLogic
{
    public class VarianceACTHorizontalChart : VarianceACTChart
    {
        /// <summary>
        /// Set by the dictionary-based constructor and replaced on every Plot. The first
        /// constructor leaves it null, so SetAxisAndCategories, SetChartFormat, grouping and
        /// highlight calls on such an instance need Plot to have run first.
        /// </summary>
        public VarianceACTHorizontalConstructor constructor;

        #region Constructors

        /// <summary>
        /// Creates a chart from a task, shape, options and the user's selection. It does not create
        /// the series constructor; Plot does that.
        /// </summary>
        public VarianceACTHorizontalChart(ChartTask chartTask, ChartShape chartShape, ChartOrientation chartOrientation,
            ChartOptions chartOptions, bool absolute, VisualizationData data, Style style, Range fullSelection)
            : base(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection)
        {

        }

        /// <summary>
        /// Rebuilds the chart from stored property dictionaries and an existing Excel chart. The
        /// series constructor is bound to that chart at once, because Plot may not run for a
        /// restored chart.
        /// </summary>
        public VarianceACTHorizontalChart(Dictionary<string, string> properties, Dictionary<string, string> dataProperties, Microsoft.Office.Interop.Excel.Chart chart, int id, bool hookEvents)
            : base(properties, dataProperties, chart, id, hookEvents)
        {
            constructor = new VarianceACTHorizontalConstructor(this.name, chart);
        }
  
        #endregion

        /// <summary>
        /// Order matters: the min/max and series-max series exist before the segments are added,
        /// and the offset, deviation, axis and label series are built on top of those segments
        /// before FinalizeChart.
        /// </summary>
        public override void Plot()
        {
            InitializeChart();

            // A fresh constructor bound to the chart that InitializeChart has just prepared.
            constructor = new VarianceACTHorizontalConstructor(this.name, this.chart);
            constructor.SetMinMax();

            SetVisibleMinOrMax("Min");
            SetVisibleMinOrMax("Max");

            // Ties the series maximum to this chart's own prefix. AddToGroup later points it at
            // the report prefix instead.
            constructor.SetSeriesMax(chartPrefix);
            // The first segment is always added. The last argument marks whether the segment is
            // the base one.
            constructor.AddSegment(Segment.First, data.ComparisonColumn1.scenario.ToString(), false);
            if (data.HasSecondSegment)
                constructor.AddSegment(Segment.Second, data.ComparisonColumn2.scenario.ToString(), false);

            if (data.HasThirdSegment)
                constructor.AddSegment(Segment.Third, data.ComparisonColumn3.scenario.ToString(), false);
            
            if (data.HasBase)
            {
                // The base segment takes the first slot after the comparison columns that are
                // present. If ComparisonColumn2 is null it is segment 2. If only ComparisonColumn3
                // is null it is segment 3. Otherwise it is segment 4.
                Segment baseSegment = (Segment)(data.ComparisonColumn2 == null ? 2 : (data.ComparisonColumn3 == null ? 3 : 4));
                constructor.AddSegment(baseSegment, data.BaseColumn.scenario.ToString(), true);
            }

            // The offset series is drawn first as a stacked column. The COM wrapper is released
            // once its properties are set, because the chart keeps the series itself.
            var serie = constructor.AddOffset();
            serie.PlotOrder = 1;
            serie.ChartType = XlChartType.xlColumnStacked;
            Helpers.Helpers.ReleaseComObject(serie);
            
            // The deviation offset series also gets plot order 1, so it is moved to the front as
            // well.
            var deviationSerie = constructor.AddDeviationOffset();
            deviationSerie.PlotOrder = 1;
            Helpers.Helpers.ReleaseComObject(deviationSerie);
            
            constructor.AddAxis();
            // Label formats come from AbsoluteFormat after conversion by GetUdfLabelFormat.
            constructor.AddLabels(Style, absolute, ChartHelpers.GetUdfLabelFormat(this.AbsoluteFormat));
            
            FinalizeChart();
        }

        /// <summary>
        /// Releases the constructor's COM objects before the base class releases its own. The null
        /// check covers an instance that never created a constructor.
        /// </summary>
        internal override void ReleaseObjects()
        {
            this.constructor?.ReleaseObjects();

            base.ReleaseObjects();
        }

        /// <summary>
        /// Builds a sort key for one scenario column by merging its Positive and Negative named
        /// ranges row by row. The value arrays are indexed [row, 1] from 1, and Length equals the
        /// row count for a one-column range. Example: a positive cell of 0 with a negative cell of
        /// -5 gives -5. A row where both cells hold -2146826288 becomes null. The sorter then
        /// reduces rows 1 to Length into one value.
        /// </summary>
        public override double GetSortValue(string column, Sorter sorter)
        {
            dynamic serieValues = WorksheetHelpers.GetValuesFromNamedRange(name, column + "Positive");
            dynamic serieValuesNegative = WorksheetHelpers.GetValuesFromNamedRange(name, column + "Negative");

            var sumSerie = serieValues.Length;
            for (int i = 1; i <= sumSerie; i++)
            {
                // A zero or -2146826288 in the positive range means that row's value sits in the
                // negative range.
                if ((serieValues[i, 1] == 0)
                    || (serieValues[i, 1] == -2146826288))
                {
                    serieValues[i, 1] = serieValuesNegative[i, 1];
                }

                // If the negative range also held -2146826288, the row is nulled so the sorter
                // does not treat that number as a value.
                if (serieValues[i, 1] == -2146826288)
                {
                    serieValues[i, 1] = null;
                }
            }

            return sorter.GetValue(serieValues, 1, sumSerie);
        }

        /// <summary>
        /// Styles every named series. It applies fills for the Actual, PreviousYear, Forecast and
        /// Target series and their highlight variants, then delimiters, then data label colours and
        /// fonts, and finally the axis, title and shapes. A name that GetSeries does not return is
        /// handed to the helpers like any other.
        /// </summary>
        protected override void ApplyChartStyle() 
        {
            // One highlight colour, derived from the chart name and the style's highlight setting,
            // is shared by all highlight series and their labels.
            Color highlightColor = ChartHelpers.GetHighlightColor(this.name, this.Style.highlight);

            Dictionary<string, Series> series = GetSeries();

            // Each scenario's positive and negative series share that scenario's fill colour and
            // style settings. The matching highlight series swap in the highlight colour.
            StyleApplicator.ApplyColorToSeries(series, "ActualPositive", Style.ActualFillColor, Style.actual);
            StyleApplicator.ApplyColorToSeries(series, "ActualNegative", Style.ActualFillColor, Style.actual);
            StyleApplicator.ApplyColorToSeries(series, "HighlightsPositiveActual", highlightColor, Style.actual);
            StyleApplicator.ApplyColorToSeries(series, "HighlightsNegativeActual", highlightColor, Style.actual);

            StyleApplicator.ApplyColorToSeries(series, "PreviousYearPositive", this.Style.PreviousYearFillColor, Style.previousYear);
            StyleApplicator.ApplyColorToSeries(series, "PreviousYearNegative", this.Style.PreviousYearFillColor, Style.previousYear);
            StyleApplicator.ApplyColorToSeries(series, "HighlightsPositivePreviousYear", highlightColor, Style.previousYear);
            StyleApplicator.ApplyColorToSeries(series, "HighlightsNegativePreviousYear", highlightColor, Style.previousYear);

            StyleApplicator.ApplyColorToSeries(series, "ForecastPositive", this.Style.ForecastFillColor, Style.forecast);
            StyleApplicator.ApplyColorToSeries(series, "ForecastNegative", this.Style.ForecastFillColor, Style.forecast);
            StyleApplicator.ApplyColorToSeries(series, "HighlightsPositiveForecast", highlightColor, Style.forecast);
            StyleApplicator.ApplyColorToSeries(series, "HighlightsNegativeForecast", highlightColor, Style.forecast);
                
            StyleApplicator.ApplyColorToSeries(series, "TargetPositive", this.Style.TargetFillColor, Style.target);
            StyleApplicator.ApplyColorToSeries(series, "TargetNegative", this.Style.TargetFillColor, Style.target);
            StyleApplicator.ApplyColorToSeries(series, "HighlightsPositiveTarget", highlightColor, Style.target);
            StyleApplicator.ApplyColorToSeries(series, "HighlightsNegativeTarget", highlightColor, Style.target);

            // Delimiter series for each scenario get their line style from the whole Style object.
            StyleApplicator.ApplyStyleToDelimiter(series, "DelimiterPreviousYear", this.Style);
            StyleApplicator.ApplyStyleToDelimiter(series, "DelimiterActual", this.Style);
            StyleApplicator.ApplyStyleToDelimiter(series, "DelimiterForecast", this.Style);
            StyleApplicator.ApplyStyleToDelimiter(series, "DelimiterTarget", this.Style);

            // The label colour is worked out from the series fill, its pattern and the configured
            // label font colour, so the labels stay readable against the bar they sit on.
            ChartHelpers.SetDataLabelsColor(series, "PreviousYearPositive", this.Style.PreviousYearFillColor, this.Style.previousYear.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "PreviousYearPositive", this.Style);

            ChartHelpers.SetDataLabelsColor(series, "PreviousYearNegative", this.Style.PreviousYearFillColor, this.Style.previousYear.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "PreviousYearNegative", this.Style);

            ChartHelpers.SetDataLabelsColor(series, "ActualPositive", this.Style.ActualFillColor, this.Style.actual.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "ActualPositive", this.Style);

            ChartHelpers.SetDataLabelsColor(series, "ActualNegative", this.Style.ActualFillColor, this.Style.actual.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "ActualNegative", this.Style);

            ChartHelpers.SetDataLabelsColor(series, "ForecastPositive", this.Style.ForecastFillColor, this.Style.forecast.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "ForecastPositive", this.Style);

            ChartHelpers.SetDataLabelsColor(series, "ForecastNegative", this.Style.ForecastFillColor, this.Style.forecast.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "ForecastNegative", this.Style);

            ChartHelpers.SetDataLabelsColor(series, "TargetPositive", this.Style.TargetFillColor, this.Style.target.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "TargetPositive", this.Style);

            ChartHelpers.SetDataLabelsColor(series, "TargetNegative", this.Style.TargetFillColor, this.Style.target.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "TargetNegative", this.Style);

            ChartHelpers.SetDataLabelsColor(series, "HighlightsPositivePreviousYear", highlightColor, this.Style.previousYear.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "HighlightsPositivePreviousYear", this.Style);
            ChartHelpers.SetDataLabelsColor(series, "HighlightsNegativePreviousYear", highlightColor, this.Style.previousYear.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "HighlightsNegativePreviousYear", this.Style);

            ChartHelpers.SetDataLabelsColor(series, "HighlightsPositiveActual", highlightColor, this.Style.actual.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "HighlightsPositiveActual", this.Style);
            ChartHelpers.SetDataLabelsColor(series, "HighlightsNegativeActual", highlightColor, this.Style.actual.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "HighlightsNegativeActual", this.Style);

            ChartHelpers.SetDataLabelsColor(series, "HighlightsPositiveForecast", highlightColor, this.Style.forecast.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "HighlightsPositiveForecast", this.Style);
            ChartHelpers.SetDataLabelsColor(series, "HighlightsNegativeForecast", highlightColor, this.Style.forecast.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "HighlightsNegativeForecast", this.Style);

            ChartHelpers.SetDataLabelsColor(series, "HighlightsPositiveTarget", highlightColor, this.Style.target.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "HighlightsPositiveTarget", this.Style);
            ChartHelpers.SetDataLabelsColor(series, "HighlightsNegativeTarget", highlightColor, this.Style.target.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "HighlightsNegativeTarget", this.Style);

            // Deviation labels are passed white as their fill together with the target pattern.
            // Their italics follow UseItalicLabelsForVariances, and bold follows the label font
            // settings.
            ChartHelpers.SetDataLabelsColor(series, "DeviationLabelsUpper", Color.White, this.Style.target.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "DeviationLabelsUpper", this.Style, UseItalicLabelsForVariances(), this.Style.labelsFontSettings.IsBold);
            ChartHelpers.SetDataLabelsColor(series, "DeviationLabelsLower", Color.White, this.Style.target.pattern, this.Style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, "DeviationLabelsLower", this.Style, UseItalicLabelsForVariances(), this.Style.labelsFontSettings.IsBold);
            

            // Runs after the series styling, which sets axis, title and shape styling last.
            ApplyStyleToAxis();
            ChangeTitleFont();
            DrawShapes();
        }

        /// <summary>
        /// The visible axis line is the series named "Axis", so its colour and weight come from the
        /// style. The category axis itself only gets its font. The finally block releases the axis
        /// wrapper even if styling throws.
        /// </summary>
        public override void ApplyStyleToAxis() 
        {
            Microsoft.Office.Interop.Excel.Axis axis = null;
            try
            {
                StyleApplicator.ApplyColorToSeries(GetSeries(), "Axis", this.Style.axisColor,null,false,true,true, this.Style.axisWeight, false);
                axis = (Microsoft.Office.Interop.Excel.Axis)chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
                StyleApplicator.ApplyFontToAxis(axis, this.Style);
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(axis);
            }
        }

        /// <summary>
        /// Configures the primary value axis through AxisHelpers. It hides the category axis line
        /// and tick marks, then either binds category names or switches the tick labels off.
        /// </summary>
        public override void SetAxisAndCategories()

        {
            AxisHelpers.SetPrimaryValueAxis((Microsoft.Office.Interop.Excel.Axis)chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary), true, false, true, true, false);

            Microsoft.Office.Interop.Excel.Axis horAxis = (Microsoft.Office.Interop.Excel.Axis)chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
            horAxis.MajorTickMark = XlTickMark.xlTickMarkNone;
            horAxis.Format.Line.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;

            if (this.data.HasCategories)
            {
                constructor.AddCategories(this.data.HasCategoriesClass1, this.ChartOrientation);
                // Category names point to the named range that AddCategories has just filled under
                // this chart's prefix. The order of these two lines is therefore required.
                horAxis.CategoryNames = chartPrefix + "Categories";
                horAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNextToAxis;
                horAxis.TickLabels.Offset = 0;
                // Switches the category axis to a date axis when the categories call for it.
                IfNeededSetDateAxis(horAxis);
            }
            else
            {              
                // Without categories, the names are cleared and no tick labels are drawn.
                horAxis.CategoryNames = String.Empty;
                horAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNone;
            }

            // The secondary value axis is displayed and then deleted. The gap width of 50 set
            // afterwards is applied to chart groups 1 and 2, so the chart must already hold a
            // second chart group at that point.
            chart.SetElement(Microsoft.Office.Core.MsoChartElementType.msoElementSecondaryValueAxisShow);
            ((Microsoft.Office.Interop.Excel.Axis)chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlSecondary)).Delete();

            ((ChartGroup)chart.ChartGroups(1)).GapWidth = 50;
            ((ChartGroup)chart.ChartGroups(2)).GapWidth = 50;
        }

        /// <summary>
        /// Only the hidden "Max" series is added here.
        /// </summary>
        protected override void AddMinAndMax()
        {
            AddHiddenSeries("Max");            
        }
     
        /// <summary>
        /// The label format from GetFormat is converted for the UDF. Its double quotes are replaced
        /// by "|" before it goes to the Upper and Lower deviation label values.
        /// </summary>
        protected override void SetChartFormat()
        {
            string format = this.GetFormat();
            format = ChartHelpers.GetUdfLabelFormat(format);

            constructor.SetLabelsXValues(this.absolute, format.Replace("\"", "|"), "Upper");
            constructor.SetLabelsXValues(this.absolute, format.Replace("\"", "|"), "Lower");

            Dictionary<string, Series> series = this.GetSeries();
            // The upper and lower deviation labels get different numeric offsets (0.5 versus 0.3
            // and 0.2), which place the two label series differently.
            ChartHelpers.FormatDataLabels(series, "DeviationLabelsUpper", UseItalicLabelsForVariances(), this.Style.labelsFontSettings.IsBold, 0.5f);
            ChartHelpers.FormatDataLabels(series, "DeviationLabelsLower", UseItalicLabelsForVariances(), this.Style.labelsFontSettings.IsBold, 0.3f, 0.2f);

            ChartHelpers.FormatDataLabels(series, "ActualPositive", AbsoluteFormat);
            // Negative series get the absolute format with a leading minus sign. For example,
            // "#,##0" becomes "-#,##0".
            ChartHelpers.FormatDataLabels(series, "ActualNegative", "-"+AbsoluteFormat);

            ChartHelpers.FormatDataLabels(series, "TargetPositive", AbsoluteFormat);
            ChartHelpers.FormatDataLabels(series, "TargetNegative", "-"+AbsoluteFormat);

            ChartHelpers.FormatDataLabels(series, "PreviousYearPositive", AbsoluteFormat);
            ChartHelpers.FormatDataLabels(series, "PreviousYearNegative", "-"+AbsoluteFormat);

            ChartHelpers.FormatDataLabels(series, "ForecastPositive", AbsoluteFormat);
            ChartHelpers.FormatDataLabels(series, "ForecastNegative", "-"+AbsoluteFormat);

            ChartHelpers.FormatDataLabels(series, "HighlightsPositiveActual", AbsoluteFormat);
            ChartHelpers.FormatDataLabels(series, "HighlightsNegativeActual", "-"+AbsoluteFormat);

            ChartHelpers.FormatDataLabels(series, "HighlightsPositiveTarget", AbsoluteFormat);
            ChartHelpers.FormatDataLabels(series, "HighlightsNegativeTarget", "-"+AbsoluteFormat);

            ChartHelpers.FormatDataLabels(series, "HighlightsPositivePreviousYear", AbsoluteFormat);
            ChartHelpers.FormatDataLabels(series, "HighlightsNegativePreviousYear", "-"+AbsoluteFormat);

            ChartHelpers.FormatDataLabels(series, "HighlightsPositiveForecast", AbsoluteFormat);
            ChartHelpers.FormatDataLabels(series, "HighlightsNegativeForecast", "-"+AbsoluteFormat);
        }

        /// <summary>
        /// After the base class joins the group, the series max and all dependent series are
        /// pointed at the report prefix.
        /// </summary>
        public override void AddToGroup(int groupId, string reportPrefix)
        {
            base.AddToGroup(groupId, reportPrefix);
            constructor.SetSeriesMax(reportPrefix);
            SetSeries(reportPrefix);

        }

        /// <summary>
        /// Restores every dependent series to this chart's own prefix once the base class has left
        /// the group.
        /// </summary>
        public override void RemoveFromGroup()
        {
            base.RemoveFromGroup();
            constructor.SetSeriesMax(chartPrefix);
            SetSeries(chartPrefix);
        }

        /// <summary>
        /// Points the offset, deviation offset, axis, upper and lower labels and series max at the
        /// named ranges under the given prefix.
        /// </summary>
        private void SetSeries(string prefix)
        {
            constructor.SetOffset(prefix);
            constructor.SetDeviationOffset(prefix);
            constructor.SetAxis(prefix);
            constructor.SetLabels("Upper", prefix);
            constructor.SetLabels("Lower", prefix);
            constructor.SetSeriesMax(prefix);
        }


        /// <summary>
        /// A density of Full shows labels and anything else hides them. Deviation labels follow the
        /// comparison density as category labels. Scenario value labels follow the base density.
        /// SetFormat then runs again on the resulting labels.
        /// </summary>
        protected override void ChangeLabelDensity()
        {
            bool baseSeriesLabels = this.LabelDensityBaseSeries == LabelDensity.Full;
            bool comparisonSeriesLabels = LabelDensityComparisonSeries == LabelDensity.Full;

            Dictionary<string, Series> series = this.GetSeries();

            ChartHelpers.ShowOrHideLabels(series, "DeviationLabelsUpper", comparisonSeriesLabels, ChartHelpers.LabelType.Categories);
            ChartHelpers.ShowOrHideLabels(series, "DeviationLabelsLower", comparisonSeriesLabels, ChartHelpers.LabelType.Categories);

            // Series names are the scenario value plus "Positive" or "Negative", matching the
            // names styled in ApplyChartStyle.
            ChartHelpers.ShowOrHideLabels(series, data.ComparisonColumn1.scenario + "Positive", baseSeriesLabels, ChartHelpers.LabelType.Values);
            ChartHelpers.ShowOrHideLabels(series, data.ComparisonColumn1.scenario + "Negative", baseSeriesLabels, ChartHelpers.LabelType.Values);

            if (data.HasBase)
            {
                ChartHelpers.ShowOrHideLabels(series, data.BaseColumn.scenario + "Positive", baseSeriesLabels, ChartHelpers.LabelType.Values);
                ChartHelpers.ShowOrHideLabels(series, data.BaseColumn.scenario + "Negative", baseSeriesLabels, ChartHelpers.LabelType.Values);
            }

            if(data.HasSecondSegment)
            {
                ChartHelpers.ShowOrHideLabels(series, data.ComparisonColumn2.scenario + "Positive", baseSeriesLabels, ChartHelpers.LabelType.Values);
                ChartHelpers.ShowOrHideLabels(series, data.ComparisonColumn2.scenario + "Negative", baseSeriesLabels, ChartHelpers.LabelType.Values);
            }

            this.SetFormat();
        }

        /// <summary>
        /// Delegates to the constructor with the given number.
        /// </summary>
        public override void SetDifferenceHighlightValues(int number) 
        {
            constructor.SetDifferenceHighlight(number);
        }

        /// <summary>
        /// Fixed column width used for the difference connector.
        /// </summary>
        public override double GetDifferenceConnectorColumnWidth()
        {
            return 0.667;
        }

        /// <summary>
        /// Values are read from the first comparison column under this chart's prefix.
        /// </summary>
        public override string GetValuesColumn()
        {
            return chartPrefix + "ComparisonColumn1";
        }

        /// <summary>
        /// This chart adds no scatter axis, so the call does nothing.
        /// </summary>
        public override void AddScatterAxis()
        {
            return;
        }

        /// <summary>
        /// Difference highlights are allowed on scenario series for this chart.
        /// </summary>
        public override bool SupportsDifferenceHighlightOnScenarios()
        {
            return true;
        }
    }
}
