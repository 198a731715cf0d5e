/*
 * Builds and styles an Excel time-and-structure chart from scenario columns through the Excel
 * interop object model. ParseData restores the parsed selection and registers worksheet names for
 * its columns and categories. Plot then adds series through a TimeAndStructureConstructor and sets
 * min/max, gaps and, for Line charts, plot order. The style and format overrides look those series
 * up by name to colour and label them. The `data` object is a segments variant for the Single
 * option or a variance variant otherwise, chosen in LoadChartData, and nearly every branch
 * switches on chartOptions and chartShape. Interop objects fetched here are handed to
 * Helpers.ReleaseComObject in finally blocks.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office;
using MimeRo.Constants;
using MimeRo.DataParsing.ColumnTypes;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.Helpers;
using MimeRo.Helpers.Sorters;
using MimeRo.Localizations;
using MimeRo.Standards;
using static MimeRo.Standards.Scenario;
using static MimeRo.Constants.ChartConstant;
using Scenario = MimeRo.Constants.ChartConstant.Scenario;
using MimeRo.VisualizationLogic.SeriesConstructors;
using MimeRo.DataParsing.VisualizationData;
using MimeRo.Forms;

namespace MimeRo.VisualizationLogic
{
    /// <summary>
    /// The Time and Structure visualization.
    /// </summary>
    internal class TimeAndStructureChart : Chart
    {
        /// <summary>
        /// Helper that creates and formats the series. The new-chart constructor leaves it null, so
        /// it is only set once Plot runs or when an existing chart is reloaded. SetChartFormat,
        /// SetDifferenceHighlightValues and AddScatterAxis all call it and therefore need one of
        /// those two paths first.
        /// </summary>
        public TimeAndStructureConstructor constructor;

        /// <summary>
        /// Creates a chart from a fresh user selection. Everything is forwarded to the base class,
        /// and the `constructor` field stays null until Plot assigns it.
        /// </summary>
        public TimeAndStructureChart(ChartTask chartTask, ChartShape chartShape, ChartOrientation chartOrientation, ChartOptions chartOptions, bool absolute,
            DataParsing.VisualizationData.ChartDataHandlers.VisualizationData data, Standards.Style style, Excel.Range fullSelection) :
            base(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection)
        {
        }

        /// <summary>
        /// Rebuilds an existing chart object from its stored property dictionaries. Unlike the
        /// new-chart path, it creates the constructor right away, from the restored name,
        /// orientation, shape and options.
        /// </summary>
        public TimeAndStructureChart(Dictionary<string, string> properties, Dictionary<string, string> dataProperties, Excel.Chart chart, int id, bool hookEvents)
            : base(properties, dataProperties, chart, id)
        {
            // saveProperties stays false while events are hooked and the constructor is built, and
            // is set back to true only at the end of this constructor.
            saveProperties = false;

            if (hookEvents)
                HookEvents();

            constructor = new TimeAndStructureConstructor(name, chart, ChartOrientation, ChartShape, ChartOptions);
            saveProperties = true;
        }

        /// <summary>
        /// Tells the base class that this chart accepts category highlights, which AddHighlight and
        /// DeleteHighlight implement below.
        /// </summary>
        protected override bool SupportsHighlights
        {
            get { return true; }
        }

        /// <summary>
        /// Reloads the parsed selection for this chart id and defines the worksheet names the
        /// series formulas refer to. It returns false, after showing a message, when a multiple
        /// layout lacks its required columns, and true otherwise. For example, a Single chart with
        /// three segments gets the names name+"Segment1" through name+"Segment3", plus a "…Header"
        /// name for each segment that has a header range.
        /// </summary>
        public override bool ParseData()
        {
            // Re-construct from saved values and add ranges into the worksheet
            data.SetData(id);

            // In the Single layout every segment is registered under a 1-based index, so
            // segments[0] becomes "Segment1".
            if (chartOptions == ChartOptions.Single)
            {
                for (int i = 0; i < data.segments.Count; i++)
                {
                    SeriesColumn c = data.segments[i];
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Segment" + (i + 1), c.columnRange);
                    if (c.headerRange != null)
                        WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Segment" + (i + 1) + "Header", c.headerRange);
                }
            }
            else
            {
                // Both multiple layouts need a base column and a first comparison column.
                // Returning false here stops before any name is added for the comparison columns.
                if (data.BaseColumn == null || data.ComparisonColumn1 == null)
                {
                    new MessageBox(Notifications.SelectTwoColumns, null).ShowDialog();
                    return false;
                }

                // The arrows layout also needs a second comparison column. It is checked
                // separately because the plain Multiple layout works without one.
                if (chartOptions == ChartOptions.MultiplesWithArrows && data.ComparisonColumn2 == null)
                {
                    new MessageBox(Notifications.SelectThreeColumns, null).ShowDialog();
                    return false;
                }

                // The base column and the comparison columns get fixed names: comparison 1 becomes
                // Segment1, comparison 2 Segment2 and comparison 3 Segment3. A header name is
                // added only when a header range was parsed.
                WorksheetHelpers.AddRangeNameToActiveWorksheet(BaseColumn, data.BaseColumn.columnRange);
                if (data.BaseColumn.headerRange != null)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(BaseColumn + "Header", data.BaseColumn.headerRange);
                }

                WorksheetHelpers.AddRangeNameToActiveWorksheet(Segment1, data.ComparisonColumn1.columnRange);
                if (data.ComparisonColumn1.headerRange != null)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(Segment1 + "Header", data.ComparisonColumn1.headerRange);
                }

                // Later code also uses HasSecondSegment and HasThirdSegment to guard every access
                // to ComparisonColumn2 and ComparisonColumn3.
                if (data.HasSecondSegment)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(Segment2, data.ComparisonColumn2.columnRange);

                    if (data.ComparisonColumn2.headerRange != null)
                    {
                        WorksheetHelpers.AddRangeNameToActiveWorksheet(Segment2 + "Header", data.ComparisonColumn2.headerRange);
                    }
                }

                if (data.HasThirdSegment)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(Segment3, data.ComparisonColumn3.columnRange);

                    if (data.ComparisonColumn3.headerRange != null)
                    {
                        WorksheetHelpers.AddRangeNameToActiveWorksheet(Segment3 + "Header", data.ComparisonColumn3.headerRange);
                    }
                }
            }

            // The categories name always gets a value. It points to the real category range when
            // one exists; otherwise it gets numeric placeholder labels.
            if (data.HasCategories)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesColumn, data.categories.columnRange);
            }
            else
            {
                // The placeholder count is the number of values in one data range. When categories
                // lie in rows, the values run across columns, so the column count is used;
                // otherwise the row count is. For example, a 12-row column range in the other
                // orientation yields 12 labels.
                int length = 0;
                if (ChartOptions == ChartOptions.Single)
                    length = data.Orientation == VisualizationDataOrganizer.CategoriesLocation.Rows ? data.segments[0].columnRange.Columns.Count : data.segments[0].columnRange.Rows.Count;
                else
                    if (data.ComparisonColumn1 != null) length = data.Orientation == VisualizationDataOrganizer.CategoriesLocation.Rows ? data.ComparisonColumn1.columnRange.Columns.Count : data.ComparisonColumn1.columnRange.Rows.Count;

                // Builds the labels "1", "2", … up to length. With length 0 the list stays empty.
                List<string> emptyLabels = new List<string>();
                for (int i = 1; i <= length; i++)
                    emptyLabels.Add(string.Empty + i);

                WorksheetHelpers.AddArrayNameOnActiveWorksheet(CategoriesColumn, emptyLabels);
            }

            // We need to check we have two class categories
            if (data.HasCategoriesClass1)
            {
                // Without a first class category, the name is still defined, with the "#NA" text,
                // so that formulas referring to it find a definition. No such fallback is written
                // for the second class.
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesClass1, data.categoryClass1.columnRange);
            }
            else
            {
                WorksheetHelpers.AddNameToActiveWorksheet(CategoriesClass1, "#NA", false);
            }

            // The second class category name is only defined when that column exists.
            if (data.HasCategoriesClass2)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesClass2, data.categoryClass2.columnRange);
            }

            return true;
        }

        /// <summary>
        /// Chooses the data holder by layout. Single uses VisualizationDataSegments, read through
        /// data.segments; every other option uses VisualizationDataVariance, read through the base
        /// and comparison columns. ParseData, Plot and SetChartFormat depend on this pairing.
        /// </summary>
        protected override void LoadChartData(Dictionary<string, string> dataProperties)
        {
            if (ChartOptions == ChartOptions.Single)
                data = new VisualizationDataSegments(dataProperties);
            else
                data = new VisualizationDataVariance(dataProperties);
        }

        /// <summary>
        /// Order matters here. The chart is initialised, the ChartMax and ChartMin names get the
        /// values 1 and -1, and a new constructor is created. Series are then added and
        /// SetMinAndMax runs. The visible min/max names are defined next, then the horizontal
        /// scatter axis, and only then is the chart finalised and gaps and plot order adjusted.
        /// </summary>
        public override void Plot()
        {
            InitializeChart();

            // These starting names exist before any series is added. Series formulas created by
            // the constructor can therefore refer to them, and SetMinAndMax can update them
            // afterwards.
            WorksheetHelpers.AddNameToActiveWorksheet(ChartMax, "1", true);
            WorksheetHelpers.AddNameToActiveWorksheet(ChartMin, "-1", true);

            // The constructor is recreated on every plot, so it always works with the current
            // name, chart, orientation, shape and options.
            constructor = new TimeAndStructureConstructor(name, chart, ChartOrientation, ChartShape, ChartOptions);

            if (ChartOptions == ChartOptions.Single)
            {
                PlotSingle();
            }
            else
            {
                PlotMultiple();
            }

            // SetMinAndMax() will also call polish.
            constructor.SetMinAndMax();

            // Visibility
            SetVisibleMinOrMax("Min");
            // Both the Min and the Max visibility names are defined only after SetMinAndMax, so
            // the values they read already exist.
            SetVisibleMinOrMax("Max");


            // The scatter axis reads its values from the Segment1 name returned by
            // GetValuesColumn.
            if (IsHorizontalChart())
            {
                // We will use the scatter again, we can only delete it after setting min and max - so that's why after.
                constructor.AddScatterAxis(GetValuesColumn());
            }

            FinalizeChart();

            // Gap and overlap changes apply only to the two multiple layouts. PlotSingle sets its
            // own gap width for Dot and Line shapes.
            if (chartOptions == ChartOptions.Multiple || chartOptions == ChartOptions.MultiplesWithArrows)
                SetGapsAndOverlaps();

            // SetSeriesOrder moves every series to the primary axis group and renumbers plot
            // order. It is only run for Line charts, after the chart is finalised.
            if (chartShape == ChartShape.Line)
            {
                SetSeriesOrder();
            }
        }

        /// <summary>
        /// The constructor's interop objects are released before the base class releases its own.
        /// The null-conditional call covers charts created through the new-chart constructor that
        /// were never plotted.
        /// </summary>
        internal override void ReleaseObjects()
        {
            constructor?.ReleaseObjects();

            base.ReleaseObjects();
        }



        /// <summary>
        /// Adds one segment series per entry in data.segments, keeping their order and 1-based
        /// indices. It then adds the min/max series on the primary axis. For example, segments
        /// Actual and Forecast produce AddSegment("Actual", 1, …) and AddSegment("Forecast", 2, …).
        /// </summary>
        private void PlotSingle()
        {
            // Add specific segments
            for (int i = 0; i < data.segments.Count; i++)
            {
                // Each segment series is named after its scenario text.
                // ApplyStyleToSeriesAndHighlights and SetChartFormat later find it by that name.
                constructor.AddSegment(data.segments[i].scenario.ToString(), i + 1, LabelDensityComparisonSeries, Style);
            }

            // Always add min and max
            constructor.AddMinMaxSeries(ChartOrientation, XlAxisGroup.xlPrimary, chartOptions);
            // The +/- symbols
            if (chartShape == ChartShape.Dot || chartShape == ChartShape.Line)
            {
                ChartGroup group = null;
                try
                {
                    // ChartGroups is 1-based, so this is the first group. A gap width of 500 is
                    // the widest Excel allows and makes the columns in that group as narrow as
                    // possible for dot and line drawing.
                    group = chart.ChartGroups(1);
                    group.GapWidth = 500;
                }
                finally
                {
                    // The group is released in finally, so an exception from GapWidth does not
                    // leave the reference open.
                    Helpers.Helpers.ReleaseComObject(group);
                }
            }

            // Line charts get their labels per segment in SetChartFormat through
            // SetLabelsSingleLine, so the single label series is only added for the other shapes.
            if (chartShape != ChartShape.Line)
                constructor.AddLabelsSingle(LabelDensityBaseSeries, Style);
        }

        /// <summary>
        /// HasSecondSegment selects the layout. With a second comparison column the chart is built
        /// from several segments; otherwise it is built from one comparison against the base.
        /// </summary>
        private void PlotMultiple()
        {
            if (data.HasSecondSegment)
            {
                InsertSegmentedChart();
            }
            else
            {
                InsertNonSegmentedChart();
            }
        }

        /// <summary>
        /// Builds a layout with a base and two or three comparison columns. It is only reached when
        /// HasSecondSegment is true. How the second and third columns are drawn depends on the
        /// arrows option: with arrows and a third column, column 2 is a segment and column 3 a
        /// point series turned into a scatter. With arrows and no third column, column 2 is a point
        /// series turned into a scatter. Without arrows, column 2 is a plain segment.
        /// </summary>
        private void InsertSegmentedChart()
        {
            Series srSegment1 = null, srSegment2 = null, srSegment3 = null;
            SeriesCollection sc = null;

            try
            {
                sc = chart.SeriesCollection();

                // The first comparison segment is kept in a variable because it is moved to the
                // secondary axis group further down.
                srSegment1 = constructor.AddSegment(data.ComparisonColumn1.scenario.ToString(), 1, LabelDensityComparisonSeries, Style);
                // Forecast Series
                if (chartOptions == ChartOptions.MultiplesWithArrows && data.HasThirdSegment)
                {
                    srSegment2 = constructor.AddSegment(data.ComparisonColumn2.scenario.ToString(), 2, LabelDensityComparisonSeries, Style);
                    // We add a point segment in the chart with the third segment values, so we can override the labels and place them as desired above and below the point segment
                    srSegment3 = constructor.AddBaseSeries(data.ComparisonColumn3.scenario.ToString(), true, true);
                }
                else if (ChartOptions == ChartOptions.MultiplesWithArrows && data.HasSecondSegment)
                {
                    // With arrows but no third column, the second column is added as a base-type
                    // series, not as a segment. It is converted to a scatter below.
                    srSegment2 = constructor.AddBaseSeries(data.ComparisonColumn2.scenario.ToString(), true, false);
                }
                else
                {
                    // Without arrows, both comparison columns are ordinary segments with indices 1
                    // and 2.
                    srSegment2 = constructor.AddSegment(data.ComparisonColumn2.scenario.ToString(), 2, LabelDensityComparisonSeries, Style);
                }

                // The next two will appear above the highlight segments (srSegment3 and sr2Segment2)

                // Zero base
                if (data.BaseColumn.scenario == Scenario.Zero)
                {
                    Series srBase = null, temp = null;
                    try
                    {
                        // srBase and temp are released in this inner finally. The outer finally
                        // only covers the segment series and the collection.
                        srBase = constructor.AddBaseSeries(data.BaseColumn.scenario.ToString(), false, false);
                        temp = constructor.AddMinMaxSeries(ChartOrientation, XlAxisGroup.xlPrimary, chartOptions);
                        // get the plot orders from Zeros and bring on top too
                        temp.PlotOrder = srBase.PlotOrder;
                    }
                    finally
                    {
                        Helpers.Helpers.ReleaseComObject(srBase);
                        Helpers.Helpers.ReleaseComObject(temp);
                    }
                }
                else // previous year base
                {
                    // This is actually the first visible series, the two additional ones are invisible and should be in the background, from 'behind'
                    // This is the first series that bring above the highlight segments, mark them
                    // Previous year or forecast base series (always black) + min max series
                    constructor.AddMinMaxSeries(ChartOrientation, XlAxisGroup.xlPrimary, chartOptions);
                    // For a non-zero base, the min/max series is added before the base series, the
                    // reverse of the zero-base order. Neither returned series is kept here.
                    constructor.AddBaseSeries(data.BaseColumn.scenario.ToString(), false, false);
                }

                // Secondary Axis
                srSegment1.AxisGroup = XlAxisGroup.xlSecondary;

                // Axis and chart type assignments follow the three cases set up above. The third
                // column, or the second one when there is no third, becomes an XY scatter;
                // otherwise the second column moves to the secondary axis beside the first.
                if (chartOptions == ChartOptions.MultiplesWithArrows)
                {
                    if (data.HasThirdSegment)
                    {
                        // Forecast series, point
                        srSegment3.ChartType = XlChartType.xlXYScatter;
                        // Base series
                        srSegment2.AxisGroup = XlAxisGroup.xlSecondary;
                    }
                    else
                    {
                        // in this case we don't need a third segment, the forecast series is the never series for the datapoint
                        srSegment2.ChartType = XlChartType.xlXYScatter;
                    }
                }
                else
                {
                    // Base series (previous year, forecast)
                    srSegment2.AxisGroup = XlAxisGroup.xlSecondary;
                }
                // So we can see them on top with their highlight color

                Series highlightSeries = null;

                try
                {
                    // Highlight series are found by the name "Highlights" plus the scenario. They
                    // are moved to the secondary group with their segment so they stay drawn
                    // together with it.
                    highlightSeries = ChartHelpers.GetSeries(sc, "Highlights" + data.ComparisonColumn1.scenario);
                    highlightSeries.AxisGroup = XlAxisGroup.xlSecondary;
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(highlightSeries);
                }

                // In the arrows layout only the first comparison's highlight series is moved.
                // Without arrows, the second comparison's highlights follow it to the secondary
                // axis. The variable is reused after the first one has been released.
                if (chartOptions != ChartOptions.MultiplesWithArrows)
                {
                    try
                    {
                        highlightSeries = ChartHelpers.GetSeries(sc, "Highlights" + data.ComparisonColumn2.scenario);
                        highlightSeries.AxisGroup = XlAxisGroup.xlSecondary;
                    }
                    finally
                    {
                        Helpers.Helpers.ReleaseComObject(highlightSeries);
                    }
                }

                // Moving series to the secondary group brings a secondary value axis into play.
                // This hides it, so only the primary value scale is displayed.
                chart.SetElement(Office.Core.MsoChartElementType.msoElementSecondaryValueAxisNone);

                // Line charts use the line variant of the base labels. Both variants receive the
                // base, first and second comparison scenario names.
                if (chartShape == ChartShape.Line)
                {
                    constructor.AddLabelsMultipleBaseLine(data.BaseColumn.scenario.ToString(), data.ComparisonColumn1.scenario.ToString(), data.ComparisonColumn2.scenario.ToString(), labelDensityBaseSeries, Style);
                }
                else
                {
                    constructor.AddLabelsMultipleBase(data.BaseColumn.scenario.ToString(), data.ComparisonColumn1.scenario.ToString(), data.ComparisonColumn2.scenario.ToString(), LabelDensityBaseSeries, Style);
                }
            }
            finally
            {
                // All three segment series and the collection are released here, whichever branch
                // assigned them.
                Helpers.Helpers.ReleaseComObject(srSegment1);
                Helpers.Helpers.ReleaseComObject(srSegment2);
                Helpers.Helpers.ReleaseComObject(srSegment3);
                Helpers.Helpers.ReleaseComObject(sc);
            }
        }
        /// <summary>
        /// Builds the layout with one comparison column. A zero base adds base, segment and min/max
        /// series in that order, with min/max on the secondary axis, and moves nothing afterwards.
        /// Any other base adds segment, min/max on the primary axis and then the base, and moves
        /// the segment and its highlights to the secondary axis.
        /// </summary>
        private void InsertNonSegmentedChart()
        {
            if (data.BaseColumn.scenario == Scenario.Zero)
            {
                constructor.AddBaseSeries(data.BaseColumn.scenario.ToString(), false, false);
                constructor.AddSegment(data.ComparisonColumn1.scenario.ToString(), 1, LabelDensityComparisonSeries, Style);
                // This branch puts the min/max series on the secondary axis, unlike every other
                // plotting path, which uses the primary one.
                constructor.AddMinMaxSeries(ChartOrientation, XlAxisGroup.xlSecondary, chartOptions);
            }
            else
            {
                Series segment1 = null, minMax = null, baseSeries = null, highlight = null;
                SeriesCollection sc = null;

                try
                {
                    sc = chart.SeriesCollection();

                    segment1 = constructor.AddSegment(data.ComparisonColumn1.scenario.ToString(), 1, LabelDensityComparisonSeries, Style);
                    minMax = constructor.AddMinMaxSeries(ChartOrientation, XlAxisGroup.xlPrimary, chartOptions);
                    baseSeries = constructor.AddBaseSeries(data.BaseColumn.scenario.ToString(), false, false);

                    segment1.AxisGroup = XlAxisGroup.xlSecondary;

                    // The highlight series of the single comparison is looked up by name and moved
                    // with its segment, so it is drawn on the same axis group.
                    highlight = ChartHelpers.GetSeries(sc, "Highlights" + data.ComparisonColumn1.scenario);
                    highlight.AxisGroup = XlAxisGroup.xlSecondary;

                    // Hides the secondary value axis that the moves above bring into use, as
                    // InsertSegmentedChart also does.
                    chart.SetElement(Office.Core.MsoChartElementType.msoElementSecondaryValueAxisNone);
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(segment1);
                    Helpers.Helpers.ReleaseComObject(minMax);
                    Helpers.Helpers.ReleaseComObject(baseSeries);
                    Helpers.Helpers.ReleaseComObject(highlight);
                    Helpers.Helpers.ReleaseComObject(sc);
                }
            }

            if (chartShape == ChartShape.Line)
            {
                // With only one comparison column, ComparisonColumn1 fills both comparison slots
                // of the base-label call. SetChartFormat passes the same pair later.
                constructor.AddLabelsMultipleBaseLine(data.BaseColumn.scenario.ToString(), data.ComparisonColumn1.scenario.ToString(), data.ComparisonColumn1.scenario.ToString(), labelDensityBaseSeries, Style);
            }
            else
            {
                constructor.AddLabelsMultipleBase(data.BaseColumn.scenario.ToString(), data.ComparisonColumn1.scenario.ToString(), data.ComparisonColumn1.scenario.ToString(), LabelDensityBaseSeries, Style);
            }
        }

        /// <summary>
        /// Sets up the primary value axis and the category axis. Category names are bound to the
        /// chartPrefix+"Categories" name when categories exist; otherwise the tick labels are
        /// hidden. Vertical charts reverse the category order and handle a secondary axis element
        /// depending on layout and shape. The primary value axis units are set last, after every
        /// other element change.
        /// </summary>
        public override void SetAxisAndCategories()
        {
            // The primary value axis is kept in valueAxis so the final major/minor unit call
            // applies to it after the category axis work.
            Excel.Axis valueAxis = (Excel.Axis)chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary);
            AxisHelpers.SetPrimaryValueAxis(valueAxis, true, false, true, true, false);
            Excel.Axis axis = (Excel.Axis)chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);

            // Tick marks are removed and the label offset is set to 0, so category labels sit
            // directly against the axis.
            axis.MajorTickMark = XlTickMark.xlTickMarkNone;
            axis.TickLabels.Offset = 0;

            if (data.HasCategories)
            {
                // The categories are added with a flag telling whether a first class category
                // exists.
                constructor.AddCategories(data.HasCategoriesClass1, ChartOrientation);

                axis.CategoryNames = chartPrefix + "Categories";

                if (IsVerticalChart())
                {
                    axis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionLow;
                }
                else
                {
                    axis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionLow;
                }

                IfNeededSetDateAxis(axis);
            }
            else
            {
                // Without categories the axis gets no names and no tick labels, so nothing is
                // printed along the category axis.
                axis.CategoryNames = string.Empty;
                axis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNone;
            }

            if (IsVerticalChart())
            {
                // Reversing the category axis changes the order in which the categories run along
                // it for vertical charts.
                axis.ReversePlotOrder = true;

                // The primary category axis is fetched again and then formatted with a 1-point
                // line and no major gridlines.
                axis = (Excel.Axis)chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
                axis.Format.Line.Weight = 1;
                axis.MajorGridlines.Delete();

                if (chartOptions == ChartOptions.Multiple || chartOptions == ChartOptions.MultiplesWithArrows)
                {
                    // The multiple layouts place series on the secondary group. Its category axis
                    // is reversed to match the primary reversal and then hidden, and the reversal
                    // has to be applied before the axis is hidden.
                    chart.SetElement(Office.Core.MsoChartElementType.msoElementSecondaryCategoryAxisReverse);
                    chart.SetElement(Office.Core.MsoChartElementType.msoElementSecondaryCategoryAxisNone);
                }
                else if (chartShape == ChartShape.Dot)
                {
                    // We need this, because we delete the value axis and we don't want to lose the grid lines..
                    chart.SetElement(Office.Core.MsoChartElementType.msoElementSecondaryValueAxisShow);
                    // The Dot branch differs from the branch below only in also setting the
                    // secondary value axis to log base 2 before deleting it. Both reverse the
                    // axis, start it at 0 and set its units first.
                    axis = (Excel.Axis)chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlSecondary);
                    axis.ReversePlotOrder = true;
                    axis.MinimumScale = 0;
                    AxisHelpers.SetAxisMajorAndMinorUnit(axis);
                    axis.LogBase = 2; // doesn't delete tick marks if instead of this, we use AxisLabelsConstructor.SetLogBase(2);
                    axis.Delete();
                }
                else
                {
                    // We need this, because we delete the value axis and we don't want to lose the grid lines..
                    chart.SetElement(Office.Core.MsoChartElementType.msoElementSecondaryValueAxisShow);
                    axis = (Excel.Axis)chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlSecondary);
                    axis.ReversePlotOrder = true;
                    axis.MinimumScale = 0;

                    AxisHelpers.SetAxisMajorAndMinorUnit(axis);
                    axis.Delete();
                }
            }
            else
            {
                axis.Format.Line.Visible = Office.Core.MsoTriState.msoFalse;
            }
            // The secondary value axis is left alone only when the shape is Dot and the
            // orientation is VerticalDown. In every other multiple-layout case it is hidden. For
            // example, Bar + VerticalDown + Multiple hides it, while Dot + VerticalDown + Multiple
            // does not. Single charts never reach the call.
            if (chartShape != ChartShape.Dot || (ChartOrientation != ChartOrientation.VerticalDown))
                if (chartOptions != ChartOptions.Single)
                    chart.SetElement(Office.Core.MsoChartElementType.msoElementSecondaryValueAxisNone);

            // Units are computed for the primary value axis after all secondary-axis changes.
            AxisHelpers.SetAxisMajorAndMinorUnit(valueAxis);
        }

        /// <summary>
        /// Sets column spacing for the multiple layouts. Dot and Line use the maximum gap of 500 on
        /// the first group. Bar-like shapes without a second comparison column get settings that
        /// depend on whether the base is Zero. Otherwise both chart groups are set: group 2 holds
        /// the secondary-axis series, and its overlap of 100 draws them exactly on top of each
        /// other.
        /// </summary>
        private void SetGapsAndOverlaps()
        {
            if (chartShape == ChartShape.Dot || chartShape == ChartShape.Line)
            {
                Excel.ChartGroup chartGroup = chart.ChartGroups(1);
                chartGroup.GapWidth = 500;
            }
            else if (data.ComparisonColumn2 == null)
            {
                if (data.BaseColumn.scenario == Scenario.Zero)
                {
                    // In this case we don't show the arrows for sure - we don't have a forecast part - we only have base + comparison.
                    if (data.HasSecondSegment) // base + 2x comparison
                    {
                        // With a zero base and two segments, a gap of 0 and an overlap of 85 place
                        // the bars nearly on top of one another.
                        chart.ChartGroups(1).GapWidth = 0;
                        chart.ChartGroups(1).Overlap = 85;
                    }
                    else // base + 1x comparison
                    {
                        // With a zero base and one comparison, a gap of 20 and an overlap of 80
                        // are used.
                        chart.ChartGroups(1).GapWidth = 20;
                        chart.ChartGroups(1).Overlap = 80;
                    }
                }
                else
                {
                    // A non-zero base uses both groups. The primary group gets overlap 70 and gap
                    // 20; the secondary group gets full overlap 100 with gap 60, so its columns
                    // are narrower than the primary ones.
                    chart.ChartGroups(1).Overlap = 70;
                    chart.ChartGroups(1).GapWidth = 20;
                    chart.ChartGroups(2).Overlap = 100;
                    chart.ChartGroups(2).GapWidth = 60;
                }
            }
            else
            {
                chart.ChartGroups(1).Overlap = 70;
                chart.ChartGroups(1).GapWidth = 20;
                chart.ChartGroups(2).Overlap = 100;
                chart.ChartGroups(2).GapWidth = 60;
            }
        }

        /// <summary>
        /// Sorts series into buckets by name and assigns plot orders. Main series get 1, labels the
        /// main count, points main plus labels, and highlights main plus labels plus points. For
        /// example, 3 main, 4 label, 2 point and 2 highlight series give labels 3, points 7 and
        /// highlights 9. For Line charts, "Zeros" series are first turned into lines, and every
        /// series is moved to the primary group.
        /// </summary>
        public void SetSeriesOrder()
        {
            var seriesCollection = chart.SeriesCollection();
            var mainSeries = new List<Series>();
            var points = new List<Series>();
            var highlightSeries = new List<Series>();
            var labelSeries = new List<Series>();

            // The count is read once before the loop. SeriesCollection.Item is 1-based, so the
            // loop runs from 1 to the count inclusive.
            int numberOfSeries = seriesCollection.Count;

            try
            {
                // Collect series
                for (int i = 1; i <= numberOfSeries; i++)
                {
                    // Each fetched series is stored in exactly one list, and the finally block
                    // releases it through that list.
                    var series = seriesCollection.Item(i);

                    if (chartShape == ChartShape.Line)
                    {
                        // Any series whose name contains "Zeros" is turned into a line series, and
                        // the axis group is then forced to primary.
                        if (series.Name.Contains("Zeros")) series.ChartType = XlChartType.xlLine;

                        if (series.AxisGroup != XlAxisGroup.xlPrimary) series.AxisGroup = XlAxisGroup.xlPrimary;
                    }


                    // The checks run in order, so a name containing several keywords lands in the
                    // first matching bucket. "LabelsActualUpper" goes to labels, "ActualPoint" to
                    // points and "HighlightsActual" to highlights.
                    if (series.Name.Contains("Labels")) labelSeries.Add(series);
                    else if (series.Name.Contains("Point")) points.Add(series);
                    else if (series.Name.Contains("Highlights")) highlightSeries.Add(series);
                    else mainSeries.Add(series);
                }

                // Set plot order for the main series
                SetSeriesPlotOrder(mainSeries, 1);

                // Move base series to the back if applicable
                if (chartOptions == ChartOptions.Multiple || chartOptions == ChartOptions.MultiplesWithArrows)
                    MoveBaseSeriesToTheBack(mainSeries);

                // Set plot order for label, point, and highlight series
                SetSeriesPlotOrder(labelSeries, mainSeries.Count);
                // Points start after the labels, using the combined counts of the main and label
                // lists.
                SetSeriesPlotOrder(points, mainSeries.Count + labelSeries.Count);
                // Highlights get the highest starting position, after main, label and point
                // series.
                SetSeriesPlotOrder(highlightSeries, mainSeries.Count + labelSeries.Count + points.Count);
            }
            finally
            {
                ReleaseListOfSeries(mainSeries);
                ReleaseListOfSeries(labelSeries);
                ReleaseListOfSeries(points);
                ReleaseListOfSeries(highlightSeries);
                Helpers.Helpers.ReleaseComObject(seriesCollection);
            }
        }

        /// <summary>
        /// Assigns the same PlotOrder value to each series in the order given. Excel moves each one
        /// to that position in turn.
        /// </summary>
        private static void SetSeriesPlotOrder(IEnumerable<Series> listOfSeries, int plotOrder)
        {
            foreach (var series in listOfSeries)
                series.PlotOrder = plotOrder;
        }

        /// <summary>
        /// Finds the main series whose name equals the base scenario text exactly and sets its plot
        /// order to 1. If no name matches, nothing changes.
        /// </summary>
        private void MoveBaseSeriesToTheBack(List<Series> listOfSeries)
        {
            string baseScenario = data.BaseColumn.scenario.ToString();
            // Find the base series by its name
            var seriesToMove = listOfSeries.FirstOrDefault(series => series.Name == baseScenario);

            // If the series is found, move it to the first spot in its series category
            if (seriesToMove != null)
                seriesToMove.PlotOrder = 1;
        }

        /// <summary>
        /// Releases every interop series held in the list.
        /// </summary>
        private void ReleaseListOfSeries(IEnumerable<Series> listOfSeries)
        {
            foreach (var series in listOfSeries)
                Helpers.Helpers.ReleaseComObject(series);
        }

        /// <summary>
        /// Defines a name "&lt;name&gt;VisibleMin" or "&lt;name&gt;VisibleMax" that calls the
        /// worksheet function VisibleMin or VisibleMax. For "Min" its arguments are
        /// chartPrefix+"Min" and chartPrefix+"LabelOffsetMin".
        /// </summary>
        private void SetVisibleMinOrMax(string minOrMax)
        {
            // First two are strings, which should we take on comparison of min and max. The second string denotes what kind of labels should be settable (upper or lower)
            List<string> arguments = new List<string>()
            {
                chartPrefix + minOrMax,
                chartPrefix + "LabelOffset" + minOrMax,
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(name + "Visible" + minOrMax, "Visible" + minOrMax, arguments, "");
        }


        /// <summary>
        /// The base class's min/max step is disabled here. The min/max series are added by
        /// constructor.AddMinMaxSeries inside the plotting methods instead.
        /// </summary>
        protected override void AddMinAndMax() { }

        /// <summary>
        /// The first- and last-point legend overrides are all empty, so those actions do nothing
        /// for this chart.
        /// </summary>
        public override void ShowFirstPointLegend()
        {
        }

        public override void HideFirstPointLegend()
        {
        }

        public override void ShowLastPointLegend()
        {
        }

        public override void HideLastPointLegend()
        {
        }

        /// <summary>
        /// Appends the category and rebuilds the full highlight text from the whole list. With
        /// highlights "Jan" and "Mar" and separator ";", the joined text is Jan";"Mar. The list is
        /// not checked for duplicates, so adding a category twice repeats it.
        /// </summary>
        public override void AddHighlight(string category)
        {
            HasHighlight = true;
            highlights.Add(category);

            // Quote, separator, quote between items means each category ends up as its own quoted
            // element once the outer quotes are added around the whole text.
            string fullName = string.Join("\"" + Helpers.Helpers.GetExcelRowSeparator() + "\"", highlights);

            ChartHelpers.SetHighlights(name, fullName);
        }

        /// <summary>
        /// Does nothing when no highlight is set. Otherwise it clears the flag, removes the
        /// highlight names and empties the list, so a later AddHighlight starts from scratch.
        /// </summary>
        public override void DeleteHighlight()
        {
            if (hasHighlight)
            {
                HasHighlight = false;
                ChartHelpers.DeleteHighlights(name);
                highlights.Clear();
            }
        }

        /// <summary>
        /// Returns localized display names for the PreviousYear, Actual, Forecast and Target series
        /// that exist in the chart, in that fixed order. Scenarios without a series are left out.
        /// Each found series reference is released in its own finally.
        /// </summary>
        public override IDictionary<string, string> GetLocalizedColumns()
        {
            Dictionary<string, string> localization = new Dictionary<string, string>();

            Dictionary<string, Series> sc = GetSeries();

            Series sr = null;

            try
            {
                try
                {
                    // When TryGetValue finds no series, sr is set to null.
                    if (sc.TryGetValue("PreviousYear", out sr))
                    {
                        localization.Add("PreviousYear", ReportSettings.PreviousYear);
                    }
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(sr);
                }

                try
                {
                    if (sc.TryGetValue("Actual", out sr))
                    {
                        localization.Add("Actual", ReportSettings.Actual);
                    }
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(sr);
                }

                try
                {
                    if (sc.TryGetValue("Forecast", out sr))
                    {
                        localization.Add("Forecast", ReportSettings.Forecast);
                    }
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(sr);
                }

                try
                {
                    if (sc.TryGetValue("Target", out sr))
                    {
                        localization.Add("Target", ReportSettings.Target);
                    }
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(sr);
                }
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(sr);
            }

            return localization;
        }

        public override double GetSortValue(string column, Sorter sorter)
        {
            // Spaces are removed to turn a column caption into a name suffix. For example,
            // "Previous Year" becomes "PreviousYear".
            string valuesRangeString = column.Replace(" ", string.Empty);

            dynamic values = WorksheetHelpers.GetValuesFromNamedRange(name, valuesRangeString);

            // The values come back as an Excel array, whose indices start at 1. The sorter is
            // therefore given the full first dimension, from 1 to its length.
            return sorter.GetValue(values, 1, values.GetLength(0));
        }

        /// <summary>
        /// The multiple layouts need a label offset when either the base or the comparison series
        /// shows labels. Single charts check only the base label density.
        /// </summary>
        public override bool ShouldUseLabelOffset()
        {
            if (chartOptions == ChartOptions.Multiple || chartOptions == ChartOptions.MultiplesWithArrows)
        {
                return labelDensityBaseSeries != LabelDensity.None || LabelDensityComparisonSeries != LabelDensity.None;
        }
            else
            {
                return LabelDensityBaseSeries != LabelDensity.None;
            }
        }

        /// <summary>
        /// Vertical charts put tick labels at the low end of the value axis. Other orientations
        /// keep them next to the axis.
        /// </summary>
        protected override XlTickLabelPosition AxisLabelPosition()
        {
            if (IsVerticalChart())
            {
                return XlTickLabelPosition.xlTickLabelPositionLow;
            }
            else
            {
                return XlTickLabelPosition.xlTickLabelPositionNextToAxis;
            }
        }

        protected override void ApplyChartStyle()
        {
            // The highlight colour is read once and shared by every highlight series. The series
            // dictionary is also fetched once and passed to the label, series and delimiter
            // styling.
            Color highlightColor = ChartHelpers.GetHighlightColor(name, Style.highlight);

            Dictionary<string, Series> sc = GetSeries();

            ApplyStyleToLabels(sc);
            ChangeTitleFont();
            ApplyStyleToSeriesAndHighlights(sc, highlightColor);
            ApplyStyleToDelimiters(sc);
            // The axis styling runs last and fetches its own series and axis objects.
            ApplyStyleToAxis();
        }

        /// <summary>
        /// Coloring for labels in T&amp;S
        /// </summary>
        /// <param name="sc"></param>
        public void ApplyStyleToLabels(Dictionary<string, Series> sc)
        {
            // Line charts style their label series as markers in each scenario colour. The
            // multiple layouts have separate Upper and Lower label series per scenario, and Single
            // has one per scenario. Label markers use the inner marker size, and the point series
            // use the full marker size.
            if (chartShape == ChartShape.Line)
            {
                if (ChartOptions == ChartOptions.Multiple || ChartOptions == ChartOptions.MultiplesWithArrows)
                {
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "LabelsActualUpper", Style.actual, Style, Style.innerMarkerSize);
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "LabelsActualLower", Style.actual, Style, Style.innerMarkerSize);
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "LabelsPreviousYearUpper", Style.previousYear, Style, Style.innerMarkerSize);
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "LabelsPreviousYearLower", Style.previousYear, Style, Style.innerMarkerSize);
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "LabelsTargetUpper", Style.target, Style, Style.innerMarkerSize);
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "LabelsTargetLower", Style.target, Style, Style.innerMarkerSize);
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "LabelsForecastUpper", Style.forecast, Style, Style.innerMarkerSize);
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "LabelsForecastLower", Style.forecast, Style, Style.innerMarkerSize);
                }
                else
                {
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "LabelsActual", Style.actual, Style, Style.innerMarkerSize);
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "LabelsPreviousYear", Style.previousYear, Style, Style.innerMarkerSize);
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "LabelsTarget", Style.target, Style, Style.innerMarkerSize);
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "LabelsForecast", Style.forecast, Style, Style.innerMarkerSize);
                }


                // Point series exist for both Line layouts, so their markers are styled outside
                // the multiple/single split.
                StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "PreviousYearPoint", Style.previousYear, Style, Style.markerSize);
                StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "ActualPoint", Style.actual, Style, Style.markerSize);
                StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "TargetPoint", Style.target, Style, Style.markerSize);
                StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "ForecastPoint", Style.forecast, Style, Style.markerSize);
            }
            else
            {
                // Bar-like shapes style text labels instead of markers. The multiple layouts use
                // one label series per scenario, with a white DarkUpwardDiagonal fill. Single uses
                // a single "Labels" series with a solid white fill.
                if (chartOptions == ChartOptions.Multiple || chartOptions == ChartOptions.MultiplesWithArrows)
                {
                    // Multiple

                    ChartHelpers.ApplyFontToDataLabels(sc, "LabelsActual", Style);
                    ChartHelpers.ApplyFontToDataLabels(sc, "LabelsPreviousYear", Style);
                    ChartHelpers.ApplyFontToDataLabels(sc, "LabelsTarget", Style);
                    ChartHelpers.ApplyFontToDataLabels(sc, "LabelsForecast", Style);

                    ChartHelpers.SetDataLabelsColor(sc, "LabelsActual", Color.White, Pattern.DarkUpwardDiagonal, Style.labelsFontSettings.Color);
                    ChartHelpers.SetDataLabelsColor(sc, "LabelsPreviousYear", Color.White, Pattern.DarkUpwardDiagonal, Style.labelsFontSettings.Color);
                    ChartHelpers.SetDataLabelsColor(sc, "LabelsTarget", Color.White, Pattern.DarkUpwardDiagonal, Style.labelsFontSettings.Color);
                    ChartHelpers.SetDataLabelsColor(sc, "LabelsForecast", Color.White, Pattern.DarkUpwardDiagonal, Style.labelsFontSettings.Color);
                }
                else
                {
                    // Single
                    ChartHelpers.ApplyFontToDataLabels(sc, "Labels", Style);
                    ChartHelpers.SetDataLabelsColor(sc, "Labels", Color.White, Pattern.SolidColor, Style.labelsFontSettings.Color);
                }
            }
        }
        /// <summary>
        /// Dot and Line charts colour highlight markers and error bars in the highlight colour. Dot
        /// draws each scenario series as markers with error bars in its line colour, and Line draws
        /// it as a line of the scenario's weight. Bar-like shapes fill Target and Actual, add the
        /// forecast triangle overlay for the arrows layout, and colour every highlight series in
        /// the highlight colour.
        /// </summary>
        private void ApplyStyleToSeriesAndHighlights(Dictionary<string, Series> sc, Color highlightColor)
        {
            if (chartShape == ChartShape.Dot || chartShape == ChartShape.Line)
            {
                StyleApplicator.ApplyToMarkersWithSpecifiedColor(sc, "HighlightsPreviousYear", Style.previousYear, Style, Style.markerSize, highlightColor);
                StyleApplicator.ApplyToMarkersWithSpecifiedColor(sc, "HighlightsActual", Style.actual, Style, Style.markerSize, highlightColor);
                StyleApplicator.ApplyToMarkersWithSpecifiedColor(sc, "HighlightsForecast", Style.forecast, Style, Style.markerSize, highlightColor);
                StyleApplicator.ApplyToMarkersWithSpecifiedColor(sc, "HighlightsTarget", Style.target, Style, Style.markerSize, highlightColor);
                StyleApplicator.ApplyToErrorBars(sc, "HighlightsPreviousYear", highlightColor, 1);
                StyleApplicator.ApplyToErrorBars(sc, "HighlightsActual", highlightColor, 1);
                StyleApplicator.ApplyToErrorBars(sc, "HighlightsForecast", highlightColor, 1);
                StyleApplicator.ApplyToErrorBars(sc, "HighlightsTarget", highlightColor, 1);

                if (chartShape == ChartShape.Dot)
                {
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "PreviousYear", Style.previousYear, Style, Style.markerSize);
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "Actual", Style.actual, Style, Style.markerSize);
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "Forecast", Style.forecast, Style, Style.markerSize);
                    StyleApplicator.ApplyToMarkersWithScenarioColor(sc, "Target", Style.target, Style, Style.markerSize);
                    StyleApplicator.ApplyToErrorBars(sc, "PreviousYear", Style.PreviousYearLineColor, 1);
                    StyleApplicator.ApplyToErrorBars(sc, "Actual", Style.ActualLineColor, 1);
                    StyleApplicator.ApplyToErrorBars(sc, "Forecast", Style.ForecastLineColor, 1);
                    StyleApplicator.ApplyToErrorBars(sc, "Target", Style.TargetLineColor, 1);
                }
                else
                {
                    // Each line series uses the line colour and the lineWeight of its own scenario
                    // style.
                    StyleApplicator.ApplyColorToSeries(sc, "Actual", Style.ActualLineColor, Style.actual,                                   false, true, true, Style.actual.lineWeight, false, null);
                    StyleApplicator.ApplyColorToSeries(sc, "Target", Style.TargetLineColor, Style.target,                                   false, true, true, Style.target.lineWeight, false, null);
                    StyleApplicator.ApplyColorToSeries(sc, "Forecast", Style.ForecastLineColor, Style.forecast,                             false, true, true, Style.forecast.lineWeight, false, null);
                    StyleApplicator.ApplyColorToSeries(sc, "PreviousYear", Style.PreviousYearLineColor, Style.previousYear,                 false, true, true, Style.previousYear.lineWeight, false, null);
                }
            }
            else
            {
                // Target
                StyleApplicator.ApplyColorToSeries(sc, "Target", Style.TargetFillColor, Style.target);
                StyleApplicator.ApplyColorToSeries(sc, "HighlightsTarget", highlightColor, Style.target);

                // Actual 
                StyleApplicator.ApplyColorToSeries(sc, "Actual", Style.ActualFillColor, Style.actual);
                StyleApplicator.ApplyColorToSeries(sc, "HighlightsActual", highlightColor, Style.actual);

                // In the arrows layout the forecast segment is the third comparison column when
                // one exists, otherwise the second, found by its scenario name. If no series by
                // that name exists, the triangle overlay is skipped.
                if (ChartOptions == ChartOptions.MultiplesWithArrows)
                {
                    // If we have a forecast segment
                    Series forecastSegment = null;

                    if (data.HasThirdSegment)
                    {
                        sc.TryGetValue(data.ComparisonColumn3.scenario.ToString(), out forecastSegment);
                    }
                    else
                    {
                        sc.TryGetValue(data.ComparisonColumn2.scenario.ToString(), out forecastSegment);
                    }

                    if (forecastSegment != null)
                    {
                        // The full Standards.Scenario name is needed because the plain name
                        // Scenario is aliased to ChartConstant.Scenario at the top of the file.
                        Standards.Scenario shapeOverlayScenario = null;

                        // It is black in this case
                        if (data.HasThirdSegment)
                        {
                            // With a third segment, the overlay takes its style from column 3, and
                            // the Forecast series is also filled with the forecast colour.
                            shapeOverlayScenario = StyleApplicator.GetScenarioStyleFromScenario(data.ComparisonColumn3.scenario, Style);
                            StyleApplicator.ApplyColorToSeries(sc, "Forecast", Style.ForecastFillColor, Style.forecast);
                        }
                        else
                        {
                            // if for some reason one forecaset is black...
                            // in this case we draw the Base Series with forecast color without arrows and connectos
                            // But actually we don't even put an arrow
                            shapeOverlayScenario = StyleApplicator.GetScenarioStyleFromScenario(data.ComparisonColumn2.scenario, Style);
                        }

                        // Triangle - No weirdness yet but we have it like this to be consistent for when we fix 303038
                        Color secondStyle = Style.GetScenarioFillColor(shapeOverlayScenario);
                        // Copy the whole Series
                        StyleApplicator.CopyPasteTheShapeOnSeries(forecastSegment, DeviationShapes.Triangle, 0, secondStyle, shapeOverlayScenario);
                    }

                    // With arrows, the second column decides what else gets coloured. A Zero
                    // scenario colours Forecast and its highlights. Forecast without a third
                    // segment colours the PreviousYear series. Any other scenario colours nothing
                    // further here.
                    if (data.ComparisonColumn2 != null)
                    {
                        if (data.ComparisonColumn2.scenario == Scenario.Zero)
                        {
                            StyleApplicator.ApplyColorToSeries(sc, "Forecast", Style.ForecastFillColor, Style.forecast);
                            StyleApplicator.ApplyColorToSeries(sc, "HighlightsForecast", highlightColor, Style.forecast);
                        }
                        else if (data.ComparisonColumn2.scenario == Scenario.Forecast && !data.HasThirdSegment)
                        {
                            // In this case second comparison is forecast scenario season + variance
                            StyleApplicator.ApplyColorToSeries(sc, "PreviousYear", Style.PreviousYearFillColor, Style.previousYear);
                        }
                    }
                }
                else
                {
                    // Forecast 
                    StyleApplicator.ApplyColorToSeries(sc, "Forecast", Style.ForecastFillColor, Style.forecast);
                    StyleApplicator.ApplyColorToSeries(sc, "HighlightsForecast", highlightColor, Style.forecast);

                    // Previous Year 
                    StyleApplicator.ApplyColorToSeries(sc, "PreviousYear", Style.PreviousYearFillColor, Style.previousYear);
                }
                // The PreviousYear highlight series gets the highlight colour in every bar-like
                // layout.
                StyleApplicator.ApplyColorToSeries(sc, "HighlightsPreviousYear", highlightColor, Style.previousYear);
            }
        }

        /// <summary>
        /// All delimiters and axis
        /// </summary>
        /// <param name="sc"></param>
        public void ApplyStyleToDelimiters(Dictionary<string, Series> sc)
        {
            // Every scenario's delimiter series is styled the same way, by name.
            StyleApplicator.ApplyStyleToDelimiter(sc, "ActualDelimiter", Style);
            StyleApplicator.ApplyStyleToDelimiter(sc, "TargetDelimiter", Style);
            StyleApplicator.ApplyStyleToDelimiter(sc, "ForecastDelimiter", Style);
            StyleApplicator.ApplyStyleToDelimiter(sc, "PreviousYearDelimiter", Style);
        }
        /// <summary>
        /// Horizontal charts draw their axis with a series named "Axis", which is styled as a line
        /// in the axis colour and weight. Other orientations colour the real category axis line
        /// instead. The axis font is applied in both cases, and the fetched axis is released at the
        /// end.
        /// </summary>
        public override void ApplyStyleToAxis()
        {
            Excel.Axis axis = null;

            try
            {
                if (IsHorizontalChart())
                {
                    StyleApplicator.ApplyColorToSeries(GetSeries(), "Axis", Style.axisColor, null, false, true, true, Style.axisWeight, false, null);
                }

                axis = (Excel.Axis)chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);

                if (!IsHorizontalChart())
                {
                    StyleApplicator.ApplyColorToAxis(axis, Style.axisColor, Style.axisWeight, Office.Core.MsoLineStyle.msoLineSingle, Office.Core.MsoLineDashStyle.msoLineSolid);
                }

                StyleApplicator.ApplyFontToAxis(axis, Style);
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(axis);
            }
        }

        /// <summary>
        /// Applies label settings and number formats to every label series the plotting methods
        /// created. Label series names are "Labels" plus the scenario, with "Upper"/"Lower"
        /// suffixes for Line in the multiple layouts. For example, a Bar chart with a PreviousYear
        /// base and an Actual comparison formats "LabelsActual" and then "LabelsPreviousYear".
        /// </summary>
        protected override void SetChartFormat()
        {
            Dictionary<string, Series> sc = GetSeries();

            // The vertical flag passed to the formatter is true only for vertical charts that are
            // neither Dot nor Line.
            bool vertical = IsVerticalChart() && (chartShape != ChartShape.Dot && chartShape != ChartShape.Line);

            if (chartOptions == ChartOptions.Multiple || chartOptions == ChartOptions.MultiplesWithArrows)
            {
                if (chartShape == ChartShape.Line)
                {
                    constructor.SetLabelsMultipleLine(data.ComparisonColumn1.scenario.ToString(), 1, -1, -1, LabelDensityComparisonSeries);
                    ChartHelpers.FormatDataLabels(sc, "Labels" + data.ComparisonColumn1.scenario + "Upper", AbsoluteFormat, false, false, true, false, false, 0f, 0f, vertical);
                    ChartHelpers.FormatDataLabels(sc, "Labels" + data.ComparisonColumn1.scenario + "Lower", AbsoluteFormat, false, false, true, false, false, 0f, 0f, vertical);
                }
                else
                {
                    constructor.SetLabelsMultiple(LabelDensityComparisonSeries, data.ComparisonColumn1.scenario.ToString());
                    ChartHelpers.FormatDataLabels(sc, "Labels" + data.ComparisonColumn1.scenario, AbsoluteFormat, false, false, true, false, false, 0f, 0f, vertical);
                }

                // With a second comparison column, its labels are set first, then the base labels,
                // using both comparison scenarios.
                if (data.HasSecondSegment)
                {
                    if (chartShape == ChartShape.Line)
                    {
                        constructor.SetLabelsMultipleLine(data.ComparisonColumn2.scenario.ToString(), 2, -1, -1, LabelDensityComparisonSeries);
                        ChartHelpers.FormatDataLabels(sc, "Labels" + data.ComparisonColumn2.scenario + "Upper", AbsoluteFormat, false, false, true, false, false, 0f, 0f, vertical);
                        ChartHelpers.FormatDataLabels(sc, "Labels" + data.ComparisonColumn2.scenario + "Lower", AbsoluteFormat, false, false, true, false, false, 0f, 0f, vertical);
                        constructor.SetLabelsMultipleBaseLine(data.BaseColumn.scenario.ToString(), data.ComparisonColumn1.scenario.ToString(), data.ComparisonColumn2.scenario.ToString(), LabelDensityBaseSeries);
                        ChartHelpers.FormatDataLabels(sc, "Labels" + data.BaseColumn.scenario + "Upper", AbsoluteFormat, false, false, true, false, false, 0f, 0f, vertical);
                        ChartHelpers.FormatDataLabels(sc, "Labels" + data.BaseColumn.scenario + "Lower", AbsoluteFormat, false, false, true, false, false, 0f, 0f, vertical);
                    }
                    else
                    {
                        constructor.SetLabelsMultiple(LabelDensityComparisonSeries, data.ComparisonColumn2.scenario.ToString());
                        ChartHelpers.FormatDataLabels(sc, "Labels" + data.ComparisonColumn2.scenario, AbsoluteFormat, false, false, true, false, false, 0f, 0f, vertical);
                        constructor.SetLabelsMultipleBase(data.BaseColumn.scenario.ToString(), data.ComparisonColumn1.scenario.ToString(), data.ComparisonColumn2.scenario.ToString(), LabelDensityBaseSeries);
                        ChartHelpers.FormatDataLabels(sc, "Labels" + data.BaseColumn.scenario, AbsoluteFormat, false, false, true, false, false, 0f, 0f, vertical);
                    }
                }
                else
                {
                    if (chartShape == ChartShape.Line)
                    {
                        // Without a second column, the base labels get ComparisonColumn1 in both
                        // comparison slots, matching InsertNonSegmentedChart.
                        constructor.SetLabelsMultipleBaseLine(data.BaseColumn.scenario.ToString(), data.ComparisonColumn1.scenario.ToString(), data.ComparisonColumn1.scenario.ToString(), LabelDensityBaseSeries);
                        ChartHelpers.FormatDataLabels(sc, "Labels" + data.BaseColumn.scenario + "Upper", AbsoluteFormat, false, false, true, false, false, 0f, 0f, vertical);
                        ChartHelpers.FormatDataLabels(sc, "Labels" + data.BaseColumn.scenario + "Lower", AbsoluteFormat, false, false, true, false, false, 0f, 0f, vertical);
                    }
                    else
                    {
                        constructor.SetLabelsMultipleBase(data.BaseColumn.scenario.ToString(), data.ComparisonColumn1.scenario.ToString(), data.ComparisonColumn1.scenario.ToString(), labelDensityBaseSeries);
                        ChartHelpers.FormatDataLabels(sc, "Labels" + data.BaseColumn.scenario, AbsoluteFormat, false, false, true, false, false, 0f, 0f, vertical);
                    }
                }
            }
            else
            {
                if (chartShape == ChartShape.Line)
                {
                    // Single Line charts get one label series per segment, indexed from 1 like in
                    // PlotSingle.
                    for (int i = 0; i < data.segments.Count; i++)
                    {
                        constructor.SetLabelsSingleLine(data.segments[i].scenario.ToString(), i + 1, -1, -1, LabelDensityBaseSeries);
                        ChartHelpers.FormatDataLabels(sc, "Labels" + data.segments[i].scenario.ToString(), AbsoluteFormat, false, false, true, false, false, 0f, 0f, vertical);
                    }
                }
                else
                {
                    constructor.SetLabelsSingle(LabelDensityBaseSeries);
                    ChartHelpers.FormatDataLabels(sc, "Labels", AbsoluteFormat, false, false, true, false, false, 0f, 0f, vertical);
                }
            }

        }

        /// <summary>
        /// The maximum label offset factor is 1 only for vertical Dot charts and 0 for everything
        /// else.
        /// </summary>
        public override double GetMaxLabelOffsetFactor()
        {
            if (IsVerticalChart() && chartShape == ChartShape.Dot)
                return 1;
            else return 0;
        }

        /// <summary>
        /// Same rule as the maximum offset factor: 1 for vertical Dot charts, 0 otherwise.
        /// </summary>
        public override double GetMinLabelOffsetFactor()
        {
            if (IsVerticalChart() && chartShape == ChartShape.Dot)
                return 1;
            else return 0;
        }

        /// <summary>
        /// A label density change is handled by running the whole SetFormat pass again.
        /// </summary>
        protected override void ChangeLabelDensity()
        {
            SetFormat();
        }

        /// <summary>
        /// Adds any missing names using the prefix "VI" + id + "_". For id 3 the first is
        /// "VI3_BaseColumn". Names that already exist are kept. The column and scenario names get
        /// one quoted error text, and Segment2 to Segment4 get another.
        /// </summary>
        public override void AddMissingNamesForSharePoint(Excel.Worksheet worksheet)
        {
            string vi = "VI" + id + "_";
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "BaseColumn", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "ComparisonColumn1", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "ComparisonColumn2", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "ComparisonColumn3", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "PreviousYear", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "PreviousYearNW", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "Actual", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "ActualNW", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "Target", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "TargetNW", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "Forecast", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "ForecastNW", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "Segment2", "\"xlErrorNA\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "Segment3", "\"xlErrorNA\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, vi + "Segment4", "\"xlErrorNA\"");
        }

        /// <summary>
        /// Passes whether this is one of the multiple layouts, together with the number, to the
        /// constructor.
        /// </summary>
        public override void SetDifferenceHighlightValues(int number)
        {
            constructor.SetDifferenceHighlight(chartOptions == ChartOptions.Multiple || chartOptions == ChartOptions.MultiplesWithArrows, number);
        }

        /// <summary>
        /// Dot and Line charts have no connector column width. Other shapes use 0.667.
        /// </summary>
        public override double GetDifferenceConnectorColumnWidth()
        {
            if (chartShape == ChartShape.Dot || chartShape == ChartShape.Line)
            {
                return 0;
            }

            return 0.667;
        }

        /// <summary>
        /// The values that drive the scatter axis come from the first comparison segment's name.
        /// </summary>
        public override string GetValuesColumn()
        {
            return chartPrefix + "Segment1";
        }
        /// <summary>
        /// Adds the same scatter axis that Plot adds for horizontal charts, built from the Segment1
        /// values.
        /// </summary>
        public override void AddScatterAxis()
        {
            constructor.AddScatterAxis(GetValuesColumn());
        }

        /// <summary>
        /// Both multiple layouts always support difference highlights between scenarios. Single
        /// charts do only when the data reports at least two segments.
        /// </summary>
        public override bool SupportsDifferenceHighlightOnScenarios()
        {
            if (chartOptions == ChartOptions.Multiple || chartOptions == ChartOptions.MultiplesWithArrows)
                return true;
            else if (data.HasAtLeastTwoSegments(this))
                return true;
            else return false;
        }
    }
}
