/*
 * Builds and maintains an Excel plus-minus dot chart that shows each row's deviation of a
 * comparison scenario from a base, either as an absolute difference or as a percentage, for one or
 * two segments. Plot drives a PlusMinusConstructor that adds the dot, deviation, label and
 * optional axis series. The styling and formatting overrides then find those series by the names
 * the builder gives them, such as "Positive"+scenario, "Negative"+scenario and the outlier label
 * series. Setting a minimum or maximum limit creates the outlier series the first time and
 * afterwards only recomputes deviations and labels; HasOutliers records which of the two happened
 * and is saved with the chart. Names read from or written to the worksheet use chartPrefix, or
 * "RE"+ReportId+"_" inside a report, so grouping and ungrouping rename error bars and outlier
 * labels to match. COM objects taken from the chart are released in finally blocks after each use.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using MimeRo.VisualizationLogic.SeriesConstructors;
using MimeRo.Helpers;
using System.Drawing;
using MimeRo.VisualizationLogic.DifferenceHighlight;
using MimeRo.Standards;
using MimeRo.ExcelHandlers;

namespace MimeRo.VisualizationLogic
{
    /// <summary>
    /// Adds the dot layout and outlier handling on top of VarianceChart; constructor must be set,
    /// either by Plot or by the restoring constructor, before any method that calls into it.
    /// </summary>
    class PlusMinusDotChart : VarianceChart
    {
        /// <summary>
        /// Builder for the chart's series; Plot replaces it with a fresh instance each time, and
        /// ReleaseObjects, the formatting methods and the outlier methods all go through it, so a
        /// null here makes them throw.
        /// </summary>
        internal PlusMinusConstructor constructor;
        /// <summary>
        /// Backing field for HasOutliers; RemoveFromGroup reads it directly, which gives the same
        /// value as the property.
        /// </summary>
        private bool hasOutliers;

        public bool HasOutliers
        {
            get { return hasOutliers; }
            // Each assignment is written to the chart's custom properties through
            // SaveCustomProperties, except while saveProperties is false, as during restoring.
            set
            {
                hasOutliers = value;
                if (saveProperties)
                    SaveCustomProperties();
            }
        }

        /// <summary>
        /// Creates a new chart from a selection; all setup is left to the base class, and
        /// constructor stays null until Plot runs.
        /// </summary>
        public PlusMinusDotChart(ChartTask chartTask,
            ChartShape chartShape,
            ChartOrientation chartOrientation,
            ChartOptions chartOptions,
            bool absolute,
            DataParsing.VisualizationData.ChartDataHandlers.VisualizationData data,
            Standards.Style style, Microsoft.Office.Interop.Excel.Range fullSelection)
            : base(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection)
        {
        }

        /// <summary>
        /// Rebuilds the object from previously saved properties on an existing Excel chart: it
        /// reads HasOutliers back and recreates the series builder without plotting again.
        /// </summary>
        public PlusMinusDotChart(Dictionary<String, String> properties,
            Dictionary<string, string> dataProperties,
            Microsoft.Office.Interop.Excel.Chart chart, int id, bool hookEvents) :
            base(properties, dataProperties, chart, id)
        {
            // Turned off so that setting HasOutliers below does not write the properties back
            // while the object is still being restored.
            saveProperties = false;

            string s;
            // Only the exact string "True" counts as true; any other stored text, or a missing
            // key, yields false.
            if (properties.TryGetValue("HasOutliers", out s))
                HasOutliers = (s == "True");
            else
                HasOutliers = false;

            // hook events before setting properites
            if (hookEvents)
                HookEvents();

            // Rebuilt against the existing chart so later formatting and outlier calls have a
            // builder without a new Plot.
            constructor = new PlusMinusConstructor(name, chart, ChartOrientation);

            // From here on, changes to HasOutliers are persisted again.
            saveProperties = true;
        }

        /// <summary>
        /// Parsing is delegated to SetPlusMinusData, and its result is returned unchanged.
        /// </summary>
        public override bool ParseData()
        {
            return SetPlusMinusData();
        }

        /// <summary>
        /// Builds the series in a fixed order: a fresh builder, the min and max, the vertical-only
        /// helper series, the deviations for each segment, the labels, removal of the Zeros series,
        /// the horizontal scatter axis, and finally FinalizeChart.
        /// </summary>
        public override void Plot()
        {
            InitializeChart();
            constructor = new PlusMinusConstructor(name, chart, ChartOrientation);

            SetMinAndMax();

            // Vertical charts get a blank series and the dot Y values before the deviations are
            // added; horizontal charts skip both.
            if (ChartOrientation == ChartOrientation.Vertical)
            {
                constructor.AddBlankSeries();
                constructor.AddDotYValues();
            }

            // The first segment is always added, using the first comparison column's scenario as
            // part of the series names and line-with-markers as the chart type; the second segment
            // follows only when the data has one.
            constructor.AddDeviations(absolute, Segment.First, data.ComparisonColumn1.scenario.ToString(), XlChartType.xlLineMarkers, true);
            if (data.HasSecondSegment)
            {
                constructor.AddDeviations(absolute, Segment.Second, data.ComparisonColumn2.scenario.ToString(), XlChartType.xlLineMarkers, true);
            }
            // Labels use the base series' label density, the chart task and the current style.
            constructor.AddLabels(absolute, this.LabelDensityBaseSeries, this.ChartTask, this.Style);

            // In vertical layout, a series named "Zeros" is deleted after the others are built;
            // when GetSeries finds none, the chart is left as it is.
            if (ChartOrientation == ChartOrientation.Vertical)
            {
                Series s = null;
                SeriesCollection sc = null;
                try
                {
                    sc = chart.SeriesCollection();
                    s = ChartHelpers.GetSeries(sc, "Zeros");
                    if (s != null) s.Delete();
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(s);
                    Helpers.Helpers.ReleaseComObject(sc);
                }
            }

            // Horizontal charts get a scatter axis bound to the name from GetValuesColumn, which
            // is the prefixed "ComparisonColumn1".
            if (IsHorizontalChart())
            {
                constructor.AddScatterAxis(GetValuesColumn());
            }
            FinalizeChart();
        }

        /// <summary>
        /// Passes the current absolute/relative mode to the builder, so it has to run again
        /// whenever Absolute changes, as ToggleRelativeAbsolute does.
        /// </summary>
        public void SetMinAndMax()
        {
                constructor.SetMinAndMax(absolute);
        }

        /// <summary>
        /// Base objects are released before the builder's; constructor must not be null here.
        /// </summary>
        internal override void ReleaseObjects()
        {
            base.ReleaseObjects();
            constructor.ReleaseObjects();
        }

        /// <summary>
        /// Sets up the primary value axis through AxisHelpers, then the category axis: no major
        /// tick marks, labels at the low end with zero offset, and a layout that depends on
        /// orientation.
        /// </summary>
        public override void SetAxisAndCategories()
        {

            AxisHelpers.SetPrimaryValueAxis(chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary), true, false, true, true, false);

            Microsoft.Office.Interop.Excel.Axis categoryAxis = chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
            categoryAxis.MajorTickMark = XlTickMark.xlTickMarkNone;
            categoryAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionLow;
            categoryAxis.TickLabels.Offset = 0;
            // With categories, the builder writes the category values and the axis points at the
            // worksheet name chartPrefix+"Categories"; without them, the names are cleared and the
            // tick labels are hidden.
            if (data.HasCategories)
            {
                constructor.AddCategories(data.HasCategoriesClass1, ChartOrientation);
                categoryAxis.CategoryNames = chartPrefix + "Categories";
                IfNeededSetDateAxis(categoryAxis);
            }
            else
            {
                categoryAxis.CategoryNames = string.Empty;
                categoryAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNone;
            }

            // Vertical layout gives the category axis a line weight of 1 and reverses its plot
            // order.
            if (IsVerticalChart())
            {
                categoryAxis.Format.Line.Weight = 1f;
                categoryAxis.ReversePlotOrder = true;


                // Adding secondary axis to set width (so that the gradient label start appears in the middle of the scale).
                chart.SetElement(MsoChartElementType.msoElementSecondaryValueAxisShow);

                // The secondary value axis is reversed, starts at 0 and uses log base 2 before it
                // is deleted; the surrounding comments give the reason.
                Microsoft.Office.Interop.Excel.Axis valueAxis = chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlSecondary);
                valueAxis.ReversePlotOrder = true;
                valueAxis.MinimumScale = 0;
                AxisHelpers.SetAxisMajorAndMinorUnit(valueAxis);
                valueAxis.LogBase = 2;
                // Deleting axis to maintain widht.
                valueAxis.Delete();
            }
            else
            {
                // In horizontal layout the category axis line is hidden.
                categoryAxis.Format.Line.Visible = MsoTriState.msoFalse;
            }
        }

        /// <summary>
        /// Point legends are not used by this chart: the four legend overrides return without doing
        /// anything.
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

        /// <summary>
        /// Category highlights are not supported here; both highlight overrides leave the chart
        /// unchanged.
        /// </summary>
        public override void AddHighlight(string category)
        {

        }

        public override void DeleteHighlight()
        {

        }

        /// <summary>
        /// Only the "Deviation" column is offered for sorting, mapped to its localized title.
        /// </summary>
        public override IDictionary<string, string> GetLocalizedColumns()
        {
            return new Dictionary<string, string>()
            {
                {"Deviation", Localizations.ReportSettings.Deviation}
            };
        }

        /// <summary>
        /// Any column other than "Deviation" sorts as 0, so every item ties; for "Deviation" the
        /// sorter gets the variance array together with the row range 1 to its row count.
        /// </summary>
        public override double GetSortValue(string column, Helpers.Sorters.Sorter sorter)
        {
            if (column != "Deviation")
                return 0;

            dynamic varianceValues = GetVarianceValues();
            return sorter.GetValue(varianceValues, 1, varianceValues.GetLength(0));
        }

        /// <summary>
        /// Chooses how to get one variance per row from the columns the data has: a lone comparison
        /// column is returned as read, a base plus one comparison gives per-row differences, and
        /// every other shape goes to the segmented computation.
        /// </summary>
        public Object GetVarianceValues()
        {
            if (OneColumnChart())
                return WorksheetHelpers.GetValuesFromNamedRange(ComparisonColumn1, true);
            if (TwoColumnChart())
                return GetVarianceValuesFromTwoColumns();


            // Do the same thing, whether: three column chart, base and second seg; or 2-segment or base+levels
            return GetVarianceValuesForSegmentedChart();
        }

        /// <summary>
        /// True when there is neither a base column nor a second comparison column.
        /// </summary>
        private bool OneColumnChart()
        {
            return data.BaseColumn == null && data.ComparisonColumn2 == null;
        }

        /// <summary>
        /// True when the base and the first segment exist but there is no second comparison column.
        /// </summary>
        private bool TwoColumnChart()
        {
            return data.HasBase && data.HasFirstSegment && data.ComparisonColumn2 == null;
        }

        /// <summary>
        /// Reuses the array read from the base column as the output, overwriting each row's base
        /// value in place; the loop runs from 1 to the row count, so the array is indexed from 1,
        /// and the comparison array must have at least as many rows.
        /// </summary>
        private object[,] GetVarianceValuesFromTwoColumns()
        {
            dynamic baseValues = WorksheetHelpers.GetValuesFromNamedRange(BaseColumn, true);
            dynamic comparisonValues = WorksheetHelpers.GetValuesFromNamedRange(ComparisonColumn1, true);
            int size = baseValues.GetLength(0);
            for (int i = 1; i <= size; i++)
            {
                dynamic comparisonValue = comparisonValues[i, 1];
                dynamic baseValue = baseValues[i, 1];
                // Example: base 80 and comparison 100 give 20 in absolute mode and 25 in relative
                // mode; a base of 0 gives 0 instead of a division by zero, and a row where either
                // cell is not a Double, such as a blank or text, also becomes 0.
                if (comparisonValue is Double && baseValue is Double)
                {
                    if (this.absolute)
                        baseValues[i, 1] = comparisonValue - baseValue;
                    else
                        // If the base value is 0 then set difference to 0 
                        if (baseValue == 0)
                            baseValues[i, 1] = 0;
                        else
                            baseValues[i, 1] = ((comparisonValue - baseValue) / baseValue) * 100;
                }
                else
                    baseValues[i, 1] = 0;
            }

            return baseValues;
        }

        /// <summary>
        /// Applies the same per-row rule as the two-column case, but rows up to the last non-null
        /// row of the first comparison column are compared against it, and later rows against the
        /// second comparison column.
        /// </summary>
        private object GetVarianceValuesForSegmentedChart()
        {
            dynamic baseValues = WorksheetHelpers.GetValuesFromNamedRange(BaseColumn, true);
            dynamic comparisonValues1 = WorksheetHelpers.GetValuesFromNamedRange(ComparisonColumn1, true);
            dynamic comparisonValues2 = WorksheetHelpers.GetValuesFromNamedRange(ComparisonColumn2, true);
            int size = baseValues.GetLength(0);
            // Example: with 6 rows, and the first comparison column filled in rows 1 to 4 but
            // empty in rows 5 and 6, segmentEnd is 4, so rows 5 and 6 use the second column.
            int segmentEnd = GetSegmentEnd(comparisonValues1, size);
            for (int i = 1; i <= size; i++)
            {
                if (i <= segmentEnd)
                {
                    dynamic comparisonValue = comparisonValues1[i, 1];
                    dynamic baseValue = baseValues[i, 1];
                    if (comparisonValue is Double && baseValue is Double)
                    {
                        if (this.absolute)
                            baseValues[i, 1] = comparisonValue - baseValue;
                        else
                            // If the base value is 0 then set difference to 0 
                            if (baseValue == 0)
                            baseValues[i, 1] = 0;
                        else
                            baseValues[i, 1] = ((comparisonValue - baseValue) / baseValue) * 100;
                    }
                    else
                        baseValues[i, 1] = 0;
                }
                else
                {
                    dynamic comparisonValue = comparisonValues2[i, 1];
                    dynamic baseValue = baseValues[i, 1];
                    if (comparisonValue is Double && baseValue is Double)
                    {
                        if (this.absolute)
                            baseValues[i, 1] = comparisonValue - baseValue;
                        else
                            // If the base value is 0 then set difference to 0
                            if (baseValue == 0)
                                baseValues[i, 1] = 0;
                            else
                                baseValues[i, 1] = ((comparisonValue - baseValue) / baseValue) * 100;
                    }
                    else
                        baseValues[i, 1] = 0;
                }
            }

            return baseValues;
        }

        /// <summary>
        /// The label offset applies whenever the base series shows labels at any density.
        /// </summary>
        public override bool ShouldUseLabelOffset()
        {
            return LabelDensityBaseSeries != LabelDensity.None;
        }

        /// <summary>
        /// Walks back from the last row while the cell in column 1 is null and returns the last
        /// non-null row, or 0 when every row is null; only trailing nulls are skipped, so a null
        /// inside the first segment does not end it.
        /// </summary>
        private int GetSegmentEnd(object[,] values, int count)
        {
            while (count > 0 && values[count, 1] == null)
            {
                count--;
            }
            return count;
        }

        /// <summary>
        /// Chooses deviation colors by KPI meaning: when positive is good, positive deviations take
        /// Style.positive and negative ones take Style.negative; otherwise the two are swapped. The
        /// four scenario names are then styled, followed by the delimiter, the positive and
        /// negative labels, the title, the outlier labels and the axes.
        /// </summary>
        protected override void ApplyChartStyle()
        {
            Color kpiPositiveColor = this.kpiMeaning == KpiMeaning.PositiveIsGood ? this.Style.positive : this.Style.negative;
            Color kpiNegativeColor = this.kpiMeaning == KpiMeaning.PositiveIsGood ? this.Style.negative : this.Style.positive;

            Dictionary<string, Series> sc = GetSeries();

            // Apply Colors
            ApplyColorToScenario(sc, "Actual", this.Style.actual, kpiPositiveColor, kpiNegativeColor);
            ApplyColorToScenario(sc, "Target", this.Style.target, kpiPositiveColor, kpiNegativeColor);
            ApplyColorToScenario(sc, "Forecast", this.Style.forecast, kpiPositiveColor, kpiNegativeColor);
            ApplyColorToScenario(sc, "PreviousYear", this.Style.previousYear, kpiPositiveColor, kpiNegativeColor);
            StyleApplicator.ApplyStyleToDelimiter(sc, "Delimiter", this.Style);

            // Positive and negative labels get the same font, italic and bold settings and the
            // same label colors.
            ChartHelpers.ApplyFontToDataLabels(sc, "PositiveLabels", this.Style, UseItalicLabelsForVariances(), this.Style.labelsFontSettings.IsBold);
            ChartHelpers.SetDataLabelsColor(sc, "PositiveLabels", Color.White, this.Style.actual.pattern, this.Style.labelsFontSettings.Color);

            ChartHelpers.ApplyFontToDataLabels(sc, "NegativeLabels", this.Style, UseItalicLabelsForVariances(), this.Style.labelsFontSettings.IsBold);
            ChartHelpers.SetDataLabelsColor(sc, "NegativeLabels", Color.White, this.Style.actual.pattern, this.Style.labelsFontSettings.Color);

            ChangeTitleFont();
            FormatOutlierDataLabels();

            ApplyStyleToAxis();
        }

        /// <summary>
        /// Styles one scenario's marker series: with useVarianceColorsForMarkers, the positive and
        /// negative markers take the KPI colors, otherwise the scenario's own color; the Zeros
        /// markers always take the scenario color. Error bars on the positive and negative series
        /// always take the KPI colors with a width argument of 3, and the outlier series are
        /// colored last.
        /// </summary>
        private void ApplyColorToScenario(Dictionary<string, Series> sc, string scenarioName, Standards.Scenario scenario,
            Color positiveColor, Color negativeColor)
        {
           
            if (this.Style.useVarianceColorsForMarkers)
            {
               
                StyleApplicator.ApplyToMarkersWithSpecifiedColor(sc, "Positive" + scenarioName, scenario, this.Style, this.Style.markerSize, positiveColor);
                StyleApplicator.ApplyToMarkersWithSpecifiedColor(sc, "Negative" + scenarioName, scenario, this.Style, this.Style.markerSize, negativeColor);
            }
            else
            {
                StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "Positive" + scenarioName, scenario, this.Style, this.Style.markerSize);
                StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "Negative" + scenarioName, scenario, this.Style, this.Style.markerSize);
            }
            
            StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "Zeros" + scenarioName, scenario, this.Style, this.Style.markerSize);

            StyleApplicator.ApplyToErrorBars(sc, "Positive" + scenarioName, positiveColor, 3);
            StyleApplicator.ApplyToErrorBars(sc, "Negative" + scenarioName, negativeColor, 3);

            ApplyColorToOutliers(scenarioName, positiveColor, negativeColor);
        }

        /// <summary>
        /// Looks up the scenario's four outlier series in the chart's current SeriesCollection by
        /// name, giving positive ones positiveColor and negative ones negativeColor; the collection
        /// is released even if styling throws.
        /// </summary>
        public void ApplyColorToOutliers(string scenarioName, Color positiveColor, Color negativeColor)
        {
            SeriesCollection sc = null;
            try
            {
                sc = chart.SeriesCollection();
                StyleApplicator.ApplyToErrorBars(ChartHelpers.GetSeries(sc, "Positive" + scenarioName + "Outliers"), positiveColor, 3);
                StyleApplicator.ApplyToErrorBars(ChartHelpers.GetSeries(sc, "Positive" + scenarioName + "InvertedOutliers"), positiveColor, 3);
                StyleApplicator.ApplyToErrorBars(ChartHelpers.GetSeries(sc, "Negative" + scenarioName + "Outliers"), negativeColor, 3);
                StyleApplicator.ApplyToErrorBars(ChartHelpers.GetSeries(sc, "Negative" + scenarioName + "InvertedOutliers"), negativeColor, 3);

            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(sc);
            }
        }

        /// <summary>
        /// With a semantic axis, vertical charts color the axis through the chart itself, while
        /// horizontal charts color the line of the "Axis" series; both use the base column's
        /// scenario. Without a semantic axis, the category axis gets the style's axis color and
        /// weight, and its font is styled in either case.
        /// </summary>
        public override void ApplyStyleToAxis()
        {
            // This collection is released only in the last finally block, after the semantic-axis
            // work.
            dynamic sc = chart.SeriesCollection();

            // set semantic axis color and label color (used for base value)
            if (UseSemanticAxis())
            {
                if (IsVerticalChart())
                    StyleApplicator.ApplyColorToSemanticAxis(data.BaseColumn.scenario, chart, Style);
                else
                {
                    Series s = null;
                    try
                    {
                        s = ChartHelpers.GetSeries(sc, "Axis");
                        StyleApplicator.ApplyLineColorToSemanticAxis(s, data.BaseColumn.scenario, Style);
                    }
                    finally
                    {
                        Helpers.Helpers.ReleaseComObject(s);
                    }
                }
            }


            // set category axis properties
            Microsoft.Office.Interop.Excel.Axis bottomAxis = null;
            try
            {
                bottomAxis = chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
                if (!UseSemanticAxis())
                    StyleApplicator.ApplyColorToAxis(bottomAxis, Style.axisColor, Style.axisWeight, MsoLineStyle.msoLineSingle, MsoLineDashStyle.msoLineSolid);
                StyleApplicator.ApplyFontToAxis(bottomAxis, Style);
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(sc);
                Helpers.Helpers.ReleaseComObject(bottomAxis);
            }
        }

        /// <summary>
        /// Refreshes the dot labels, the positive and negative label number format and the outlier
        /// label names while calculation and screen updating are off; any exception is logged and
        /// swallowed, and the Excel state is restored in every case.
        /// </summary>
        protected override void SetChartFormat()
        {
            // Disable calculations and screen updating
            ExcelState excelState = new ExcelState();

            try
            {
                excelState.DisableCalulationsAndScreenUpdating();

                // Set legend format
                string prefix = IsInReport == true ? "RE" + ReportId + "_" : chartPrefix;
                string format = GetFormat();
                
                this.constructor.SetDotLabels(absolute, LabelDensityBaseSeries);

                // Set data labels format
                ChartHelpers.FormatDataLabels(GetSeries(), "PositiveLabels", format, Style.labelsFontSettings.IsBold, true, false, false, UseItalicLabelsForVariances());
                ChartHelpers.FormatDataLabels(GetSeries(), "NegativeLabels", format, Style.labelsFontSettings.IsBold, true, false, false, UseItalicLabelsForVariances());

                // Set Outlier Labels
                constructor.SetOutlierLabelNames(absolute, Segment.First, data.ComparisonColumn1.scenarioStart, data.ComparisonColumn1.scenarioEnd, format, prefix, false);
                FormatOutlierDataLabels();
            }
            catch (System.Exception e)
            {
                LogHelper.Write(Logging.DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(e));
            }
            finally
            {
                excelState.RestoreCalculationsAndScreenUpdating();
            }
        }

        /// <summary>
        /// Reapplies the format, then shows the outlier label series only when the base label
        /// density is not None, and hides them otherwise.
        /// </summary>
        protected override void ChangeLabelDensity()
        {

            SetFormat();

            bool shouldShowOutlierLabels = labelDensityBaseSeries != LabelDensity.None;

            SeriesCollection sc = null;
            try
            {
                sc = chart.SeriesCollection();


                ShowOrHideLabels(sc, shouldShowOutlierLabels);

            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(sc);
            }
        }

        /// <summary>
        /// Visits every series by 1-based index and releases each one after use; only series
        /// recognised as outlier label series are changed, and they show their series name as the
        /// label.
        /// </summary>
        private void ShowOrHideLabels(SeriesCollection sc, bool shouldShowOutlierLabels)
        {
            for (int i = 1; i <= sc.Count; i++)
            {
                Series s = null;
                try
                {
                    s = sc.Item(i);
                    // don't hide the data labels. instead hierarchical colors are not applied
                    if (IsOutlierLabelSeries(s))
                        ChartHelpers.ShowOrHideLabels(s, shouldShowOutlierLabels, ChartHelpers.LabelType.SeriesName);
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(s);
                }
            }
        }

        /// <summary>
        /// A series counts as an outlier label series when its formula mentions
        /// "PositiveOutlierLabel" or "NegativeOutlierLabel"; the first read of Formula only tests
        /// whether the property can be read at all.
        /// </summary>
        public bool IsOutlierLabelSeries(Microsoft.Office.Interop.Excel.Series series)
        {
            try
            {
                string formula = series.Formula;
            }
            catch
            {
                // this (for now) includes the toggle series
                return true;
            }
            return series.Formula.Contains("PositiveOutlierLabel") || series.Formula.Contains("NegativeOutlierLabel");
        }

        /// <summary>
        /// The mode flips first, because the limits, deviations, min and max, and labels below are
        /// all rebuilt from the new Absolute value; each existing difference highlight is then
        /// recalculated for the new mode.
        /// </summary>
        public override void ToggleRelativeAbsolute()
        {
            this.Absolute = !Absolute;
            AddMinAndMaxLimit();
            SetDeviationsAndLabels();
            SetMinAndMax();
            ChartHelpers.FormatDataLabels(GetSeries(), "Labels", UseItalicLabelsForVariances(), Style.labelsFontSettings.IsBold);
            FormatOutlierDataLabels();
            SetFormat();
            // Set the new difference highlight values.
            foreach (DifferenceHighlight.DifferenceHighlight differenceHighlight in differenceHighlights)
                SetDifferenceHighlightValues(differenceHighlight.index);
        }

        /// <summary>
        /// For every outlier label series, applies the label colors, the font and the data label
        /// format, then the builder's outlier formatting with the current number format and
        /// orientation; each series and the collection are released even on failure.
        /// </summary>
        public void FormatOutlierDataLabels()
        {

            SeriesCollection sc = null;
            try
            {
                sc = chart.SeriesCollection();
                for (int i = 1; i <= sc.Count; i++)
                {
                    Series s = null;
                    try
                    {
                        s = sc.Item(i);
                        if (IsOutlierLabelSeries(s))
                        {
                            ChartHelpers.SetDataLabelsColor(s, Color.Black, Standards.Scenario.Pattern.DarkUpwardDiagonal, this.Style.labelsFontSettings.Color);
                            ChartHelpers.ApplyFontToDataLabels(s, Style, UseItalicLabelsForVariances(), Style.labelsFontSettings.IsBold);
                            ChartHelpers.FormatDataLabels(s, UseItalicLabelsForVariances(), Style.labelsFontSettings.IsBold);
                            constructor.ApplyOutlierFormatting(s, GetFormat(), IsVerticalChart());
                        }
                    }
                    finally
                    {
                        Helpers.Helpers.ReleaseComObject(s);
                    }
                }
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(sc);
            }

            
        }

        /// <summary>
        /// The first segment is always updated; the second is updated only when the data has one.
        /// </summary>
        public void SetDeviationsAndLabels()
        {
            SetDeviation(data.ComparisonColumn1.scenario.ToString(), Segment.First);
            if (data.HasSecondSegment)
                SetDeviation(data.ComparisonColumn2.scenario.ToString(), Segment.Second);
        }

        /// <summary>
        /// Picks the second comparison column for Segment.Second and the first column otherwise,
        /// then updates the deviation values and outlier names for "Positive" and then for
        /// "Negative" over that column's scenario range.
        /// </summary>
        private void SetDeviation(string scenarioName, Segment segment)
        {
            var column = segment == Segment.Second ? data.ComparisonColumn2 : data.ComparisonColumn1;
            constructor.SetDeviation(absolute, segment, scenarioName, column.scenarioStart, column.scenarioEnd, "Positive");
            constructor.SetOutlierNames(column.scenario.ToString(), "Positive", absolute, column.scenarioStart,
                column.scenarioEnd, segment, data.HasCategoriesClass1);
            constructor.SetDeviation(absolute, segment, scenarioName, column.scenarioStart, column.scenarioEnd, "Negative");
            constructor.SetOutlierNames(column.scenario.ToString(), "Negative", absolute, column.scenarioStart,
                column.scenarioEnd, segment, data.HasCategoriesClass1);
        }

        /// <summary>
        /// After the base class joins the report, the outlier error bars (only when outliers exist)
        /// and the first segment's outlier label names are pointed at reportPrefix.
        /// </summary>
        public override void AddToGroup(int reportIdentifier, string reportPrefix)
        {
            base.AddToGroup(reportIdentifier, reportPrefix);
            if (HasOutliers)
            {
                SetErrorBars(reportPrefix);
            }
            constructor.SetOutlierLabelNames(absolute, Segment.First, data.ComparisonColumn1.scenarioStart, data.ComparisonColumn1.scenarioEnd, GetFormat(), reportPrefix, false);
        }

        /// <summary>
        /// Mirrors AddToGroup, pointing the same names back at chartPrefix.
        /// </summary>
        public override void RemoveFromGroup()
        {
            base.RemoveFromGroup();
            if (hasOutliers)
            {
                SetErrorBars(chartPrefix);
            }
            constructor.SetOutlierLabelNames(absolute, Segment.First, data.ComparisonColumn1.scenarioStart, data.ComparisonColumn1.scenarioEnd, GetFormat(), chartPrefix, false);
        }

        /// <summary>
        /// Sets error bars for positive and negative deviations in each segment; with
        /// HasCategoriesClass1, a second pair is set with the last flag true.
        /// </summary>
        private void SetErrorBars(string prefix)
        {
            constructor.SetErrorBars(data.ComparisonColumn1.scenario.ToString(), "Positive", prefix, false);
            constructor.SetErrorBars(data.ComparisonColumn1.scenario.ToString(), "Negative", prefix, false);
            if (data.HasCategoriesClass1)
            {
                constructor.SetErrorBars(data.ComparisonColumn1.scenario.ToString(), "Positive", prefix, true);
                constructor.SetErrorBars(data.ComparisonColumn1.scenario.ToString(), "Negative", prefix, true);
            }

            if (data.HasSecondSegment)
            {
                constructor.SetErrorBars(data.ComparisonColumn2.scenario.ToString(), "Positive", prefix, false);
                constructor.SetErrorBars(data.ComparisonColumn2.scenario.ToString(), "Negative", prefix, false);
                if (data.HasCategoriesClass1)
                {
                    constructor.SetErrorBars(data.ComparisonColumn2.scenario.ToString(), "Positive", prefix, true);
                    constructor.SetErrorBars(data.ComparisonColumn2.scenario.ToString(), "Negative", prefix, true);
                }
            }
        }

        /// <summary>
        /// Defines MinLimit on the active worksheet as the number's text, then creates or refreshes
        /// the outliers.
        /// </summary>
        public void AddMinLimit(object number)
        {
            WorksheetHelpers.AddNameToActiveWorksheet(MinLimit, number.ToString(), false);
            AddOutliers();
        }

        /// <summary>
        /// Binds MaxLimit to the given range on the active worksheet, then creates or refreshes the
        /// outliers.
        /// </summary>
        public void AddMaxLimit(Microsoft.Office.Interop.Excel.Range range)
        {
            WorksheetHelpers.AddRangeNameToActiveWorksheet(MaxLimit, range);
            AddOutliers();
        }
        /// <summary>
        /// Stores the R1C1 input under MinLimit+"Range", then defines MinLimit as a call to the
        /// "MinLimit" UDF that depends on that name.
        /// </summary>
        public void AddMinLimitR1C1(string r1c1formatInput)
        {
            WorksheetHelpers.AddR1C1FormatName(MinLimit + "Range", r1c1formatInput);
            var dependendNames = new List<string>(1) { MinLimit + "Range" };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(MinLimit, "MinLimit", dependendNames, "");
            AddOutliers();
        }

        /// <summary>
        /// The maximum stores the R1C1 input directly under MaxLimit, without a UDF name.
        /// </summary>
        public void AddMaxLimitR1C1(string r1c1formatInput)
        {
            WorksheetHelpers.AddR1C1FormatName(MaxLimit, r1c1formatInput);
            AddOutliers();
        }

        /// <summary>
        /// Same as the range overload, but MaxLimit holds the number's text.
        /// </summary>
        public void AddMaxLimit(object number)
        {
            WorksheetHelpers.AddNameToActiveWorksheet(MaxLimit, number.ToString(), false);
            AddOutliers();
        }

        /// <summary>
        /// The first limit creates the outliers: it sets HasOutliers, adds outlier values, series
        /// and labels for each segment, and colors their error bars with the KPI colors. Later
        /// calls only recompute deviations and labels. The outlier labels are formatted either way,
        /// exceptions are logged and swallowed, and calculation and screen updating are always
        /// restored.
        /// </summary>
        private void AddOutliers()
        {
            ExcelState excelState = new ExcelState();
            try
            {
                // Disable calculations and screen updating
                excelState.DisableCalulationsAndScreenUpdating();

                if (HasOutliers)
                {
                    SetDeviationsAndLabels();
                }
                else
                {
                    // Set before the series are built, so if a later step throws, the flag stays
                    // true and the next limit change takes the update branch.
                    HasOutliers = true;
                    Color kpiPositiveColor = this.kpiMeaning == KpiMeaning.PositiveIsGood ? this.Style.positive : this.Style.negative;
                    Color kpiNegativeColor = this.kpiMeaning == KpiMeaning.PositiveIsGood ? this.Style.negative : this.Style.positive;
                    constructor.AddOutlierValues();
                    AddOutliersForScenario(Segment.First, this.data.ComparisonColumn1, XlChartType.xlLineMarkers);

                    if (data.HasSecondSegment)
                    {
                        AddOutliersForScenario(Segment.Second, this.data.ComparisonColumn2, XlChartType.xlLineMarkers);
                    }

                    ApplyColorToOutliers(this.data.ComparisonColumn1.scenario.ToString(), kpiPositiveColor, kpiNegativeColor);

                    if (data.HasSecondSegment)
                    {
                        ApplyColorToOutliers(this.data.ComparisonColumn2.scenario.ToString(), kpiPositiveColor, kpiNegativeColor);
                    }


                    // Switching PlotVisibleOnly on and back off leaves it false; the pair runs
                    // twice when IsExcel2013 reports true and once otherwise.
                    if (MimeRo.Helpers.Helpers.IsExcel2013())
                    {
                        this.chart.PlotVisibleOnly = true;
                        this.chart.PlotVisibleOnly = false;
                    }

                    this.chart.PlotVisibleOnly = true;
                    this.chart.PlotVisibleOnly = false;
                }

                FormatOutlierDataLabels();
            }
            catch (System.Exception e)
            {
                LogHelper.Write(Logging.DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(e));
            }
            finally
            {
                excelState.RestoreCalculationsAndScreenUpdating();
            }
        }

        /// <summary>
        /// Adds the positive and negative outlier series and the outlier labels for one segment
        /// over the column's scenario range, named with the report prefix inside a report or
        /// chartPrefix otherwise.
        /// </summary>
        private void AddOutliersForScenario(Segment segment, DataParsing.ColumnTypes.SeriesColumn s, XlChartType chartType)
        {
            string prefix = IsInReport ? "RE" + ReportId + "_" : chartPrefix;
            constructor.AddOutliers(absolute, segment, s.scenario.ToString(), s.scenarioStart, s.scenarioEnd, "Positive", chartType, data.HasCategoriesClass1, prefix);
            constructor.AddOutliers(absolute, segment, s.scenario.ToString(), s.scenarioStart, s.scenarioEnd, "Negative", chartType, data.HasCategoriesClass1, prefix);
            constructor.AddOutlierLabels(absolute, segment, s.scenarioStart, s.scenarioEnd, GetFormat(), prefix);
        }

        /// <summary>
        /// Vertical charts return a factor of 1 and all others return 0.
        /// </summary>
        public override double GetMaxLabelOffsetFactor()
        {
            if (IsVerticalChart())
            {
                return 1;
            }
            else
            {
                bool hasTitle = this.chart.HasTitle;
                return 0;
            }
        }

        /// <summary>
        /// Same rule as the maximum: 1 for vertical charts, 0 otherwise.
        /// </summary>
        public override double GetMinLabelOffsetFactor()
        {
            if (IsVerticalChart())
            {
                return 1;
            }
            else
            {
                bool hasCategories = this.HasCategories;

                return 0;
            }
        }

        /// <summary>
        /// Appends the outlier flag to the base description.
        /// </summary>
        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append(base.ToString());
            s.Append(" HasOutliers:" + HasOutliers.ToString());
            return s.ToString();
        }

        /// <summary>
        /// Applies label separator format to outlier labels.
        /// </summary>
        public override void UpdateWhenCopyingOrMoving()
        {
            SeriesCollection seriesCol = null;
            try
            {
                // Only outlier label series that currently have data labels get the separator; the
                // labels and the series are released on each pass.
                seriesCol = chart.SeriesCollection();
                for (int i = 1; i <= seriesCol.Count; i++)
                {
                    Series series = null;
                    DataLabels dataLabels = null;
                    try
                    {
                        series = seriesCol.Item(i);
                        if (IsOutlierLabelSeries(series)
                            && series.HasDataLabels)
                        {
                            dataLabels = series.DataLabels();
                            constructor.SetLabelSeparator(dataLabels);
                        }
                    }
                    finally
                    {
                        Helpers.Helpers.ReleaseComObject(dataLabels);
                        Helpers.Helpers.ReleaseComObject(series);
                    }
                }
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(seriesCol);
            }
        }

        /// <summary>
        /// Uses the current absolute/relative mode for the highlight values.
        /// </summary>
        public override void SetDifferenceHighlightValues(int number)
        {
            constructor.SetDifferenceHighlight(Absolute, number);
        }

        /// <summary>
        /// No connector width is used by this chart.
        /// </summary>
        public override double GetDifferenceConnectorColumnWidth()
        {
            return 0;
        }

        /// <summary>
        /// Returns the worksheet name of the first comparison column with chartPrefix added; Plot
        /// and AddScatterAxis both bind the scatter axis to it.
        /// </summary>
        public override string GetValuesColumn()
        {
            return this.chartPrefix + "ComparisonColumn1";
        }

        public override void AddScatterAxis()
        {
            constructor.AddScatterAxis(this.GetValuesColumn());
        }

        /// <summary>
        /// Only the second difference highlight can be offset, and only when
        /// shouldOffsetDifferenceHighlight is set.
        /// </summary>
        public override void SetDifferenceHighlightLabel(int number)
        {
            bool shouldOffset = this.shouldOffsetDifferenceHighlight && number == 2;
            constructor.SetDifferenceHighlightLabel(AbsoluteFormat, RelativeFormat, number, shouldOffset);
        }

        /// <summary>
        /// Difference highlights between scenarios are reported as unsupported for this chart.
        /// </summary>
        public override bool SupportsDifferenceHighlightOnScenarios()
        {
            return false;
        }
    }
}
