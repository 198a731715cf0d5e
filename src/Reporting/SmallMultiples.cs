/*
 * Combines the selected Excel chart shapes into one grouped report and arranges the charts in a
 * grid of rows and columns. GroupVisualizations builds the group, counts the charts, sets the
 * shared scale, picks a column count from the requested ratio, and then saves the settings once.
 * Layout places the charts in the order of the visualizations list, so column changes, reordering,
 * size updates, highlight changes and a successful Sort all finish by calling it. The title shape
 * is found by the alternative text "T" plus the report id, and the property setters persist
 * changes only while the inherited saveProperties flag is set.
 */
using System;
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using MimeRo.ExcelHandlers;
using MimeRo.Helpers;
using MimeRo.Helpers.Sorters;
using MimeRo.Localizations;
using MimeRo.Logging;
using MimeRo.Reporting.CategoriesAndLegends;
using MimeRo.VisualizationLogic;
using Ratio = MimeRo.Reporting.Ratio;
using Chart = MimeRo.VisualizationLogic.Chart;
using Rectangle = System.Drawing.Rectangle;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

namespace MimeRo.Reporting
{
    public sealed class SmallMultiples : Report
    {
        private const string REPORT_MESSAGE = "Write your message here";
        /// <summary>
        /// Code that assigns this field directly, as ReportHasTitleShape does on an exception,
        /// skips the save that the HasTitle setter would trigger.
        /// </summary>
        private bool hasTitle;
        private string sortMetric;
        private string sortColumn;
        private int numberOfColumns;
        /// <summary>
        /// Last group position recorded by SetPosition and HasPositionChanged; comparing it with
        /// the live group position detects moves.
        /// </summary>
        private float left;
        private float top;

        /// <summary>
        /// Gaps in points between grid cells; Layout resets both to 10 each time it runs.
        /// </summary>
        private double rowsOffset;
        private double columnsOffset;
        /// <summary>
        /// Target rows-to-columns ratio, set by GroupVisualizations and read only by
        /// DetermineNumberOfColumns.
        /// </summary>
        private Ratio ratio;

        /// <summary>
        /// Like the other setters below, this one calls SaveReportProperties only while
        /// saveProperties is true; otherwise the assignment changes only memory.
        /// </summary>
        private bool HasTitle
        {
            
            get
            {
                return hasTitle;
            }
            set
            {
                hasTitle = value;
                if (saveProperties)
                {
                    SaveReportProperties();
                }
            }
        }

        public string SortMetric
        {
            get
            {
                return sortMetric;
            }
            set
            {
                sortMetric = value;
                if (saveProperties)
                {
                    SaveReportProperties();
                }
            }
        }

        public string SortColumn
        {
            get
            {
                return sortColumn;
            }
            set
            {
                sortColumn = value;
                if (saveProperties)
                {
                    SaveReportProperties();
                }
            }
        }

        public int NumberOfColumns
        {
            get
            {
                return numberOfColumns;
            }
            private set
            {
                numberOfColumns = value;
                if (saveProperties)
                {
                    SaveReportProperties();
                }
            }
        }

        /// <summary>
        /// A new report starts with "Max" as its sort metric, the same value ParseProperties falls
        /// back to.
        /// </summary>
        public SmallMultiples(ReportType reportType)
            : base(reportType)
        {
            this.sortMetric = "Max";
        }

        /// <summary>
        /// Sorts the caller's list in place with ChartPositionComparer, so the list order, which
        /// Layout treats as grid order, follows that comparer from the start.
        /// </summary>
        public SmallMultiples(Dictionary<string, string> properties,
            int id, List<Chart> visualizations, Shape group)
            : base(properties, id, visualizations, group)
        {
            var orderComparer = new ChartPositionComparer();
            visualizations.Sort(orderComparer);
        }

        /// <summary>
        /// Reads stored settings, with defaults for missing values; int.Parse and bool.Parse throw
        /// on text that is not a number or a boolean.
        /// </summary>
        protected override void ParseProperties(Dictionary<string, string> properties)
        {
            base.ParseProperties(properties);
            string propertyValue;
            properties.TryGetValue("NumberOfColumns", out propertyValue);
            if (propertyValue != null)
            {
                NumberOfColumns = int.Parse(propertyValue);
                // A stored 0, or a missing value, becomes 1 column, so Layout and the row
                // calculation never divide by zero.
                if (NumberOfColumns == 0)
                {
                    NumberOfColumns = 1;
                }
            }
            else
            {
                NumberOfColumns = 1;
            }

            properties.TryGetValue("SortMetric", out propertyValue);
            SortMetric = String.IsNullOrEmpty(propertyValue) ? "Max" : propertyValue;

            // TryGetValue writes straight into the field, and the setter then turns a null into
            // String.Empty, which is the value Sort tests for.
            properties.TryGetValue("SortColumn", out sortColumn);
            SortColumn = sortColumn ?? String.Empty;

            // The title flag changes only when the key exists, and ReportHasTitleShape then clears
            // it if the group no longer contains the title shape.
            properties.TryGetValue("HasTitle", out propertyValue);
            if (propertyValue != null)
            {
                HasTitle = bool.Parse(propertyValue);
                ReportHasTitleShape();
            }
        }

        /// <summary>
        /// Handles three cases. An empty report loses its title and is deleted. A single chart with
        /// no title is detached and the report record dropped, so the chart stands alone. Any other
        /// report has its scale and label offset recomputed.
        /// </summary>
        protected override void CleanUpReport()
        {
            if (NoVisualizationsInTheReport())
            {
                RemoveTitleShape();
                DeleteReport();
            }
            else if (OnlyOneChartWithoutTitleShapeInReport())
            {
                if (visualizations.Count > 0)
                {
                    visualizations.First().RemoveFromGroup(); ;
                }
                ReportHelpers.ClearReportData(id);
                AddinModule.CurrentInstance.reports.Remove(id);
            }
            else
            {
                SetReportMinimumMaximumAndVisualizations();
                SetReportLabelOffset();
            }
        }

        private bool NoVisualizationsInTheReport()
        {
            return numberOfVisualizations == 0;
        }

        private bool OnlyOneChartWithoutTitleShapeInReport()
        {
            // ReportHasTitleShape can clear HasTitle as a side effect, so calling it may also
            // change and save that flag.
            return numberOfVisualizations == 1 && !ReportHasTitleShape();
        }

        /// <summary>
        /// Searches every shape on the active worksheet, not only the group, compares the trimmed
        /// alternative text with "T" plus id, and deletes the first match.
        /// </summary>
        private void RemoveTitleShape()
        {
            if (!hasTitle)
            {
                return;
            }

            Worksheet sheet = WorksheetHelpers.GetActiveWorksheet();

            if (sheet != null)
            {
                foreach (Shape shape in sheet.Shapes)
                {
                    if (shape.AlternativeText.Trim().Equals("T" + id))
                    {
                        shape.Delete();
                        return;
                    }
                }
            }
        }

        public override bool ShouldDisplaySettingsForm()
        {
            return true;
        }

        /// <summary>
        /// The order matters: the group must exist before its items can be counted, the count is
        /// needed by the scale and column steps, and saveProperties is enabled only at the end, so
        /// the setters used during setup don't save repeatedly before the single explicit save.
        /// </summary>
        public override void GroupVisualizations(Ratio groupRatio)
        {
            ratio = groupRatio;
            GroupShapes();
            SetNumberOfVisualizations();
            SetId();
            SetReportMinimumMaximumAndVisualizations();
            SetReportLabelOffset();
            SetReportVisibleMinAndMax();
            SetVisualizationsMinimumMaximum();
            DetermineNumberOfColumns();
            group.Select();
            saveProperties = true;
            SaveReportProperties();
        }

        public override bool ShowGridlinesOnVerticalCharts()
        {
            return true;
        }

        /// <summary>
        /// Groups whatever shapes make up Excel's current selection; both COM references are
        /// released in finally even when Group throws.
        /// </summary>
        private void GroupShapes()
        {
            dynamic excel = null;
            ShapeRange range = null;
            try
            {
                excel = AddinModule.CurrentInstance.ExcelApp.Selection;
                range = excel.ShapeRange;
                group = range.Group();
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(excel);
                Helpers.Helpers.ReleaseComObject(range);
            }
        }

        /// <summary>
        /// When the report has a title, one group item is the title shape and is not counted; for
        /// example, 5 items with a title gives 4 visualizations.
        /// </summary>
        private void SetNumberOfVisualizations()
        {
            GroupShapes groupShapes = null;

            try
            {
                groupShapes = group.GroupItems;
                if (hasTitle)
                {
                    NumberOfVisualizations = groupShapes.Count - 1;
                }
                else
                {
                    NumberOfVisualizations = groupShapes.Count;
                }
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(groupShapes);
            }
        }

        /// <summary>
        /// Tries every column count from the chart total down to 1 and keeps the one whose
        /// rows/columns value is closest to the target ratio. With 6 charts and ratio 0.5: 6
        /// columns gives 1/6 (off by 0.33), 5 gives 2/5 (0.1), and 4 gives 2/4 (0), so 4 is chosen.
        /// A strict comparison means ties keep the larger count, and with no charts the current
        /// count stays.
        /// </summary>
        private void DetermineNumberOfColumns()
        {
            double desiredfactor = ratio.ratio;
            double factor = numberOfVisualizations;
            int columns = numberOfColumns;
            for (int currentColumns = numberOfVisualizations; currentColumns >= 1; currentColumns--)
            {
                int rows = CalculateNumberOfRowsForNumberOfColumn(currentColumns);
                double currentFactor = (rows * 1.0) / currentColumns;
                if (CurrentFactorIsBetter(currentFactor, desiredfactor, factor))
                {
                    factor = Math.Abs(currentFactor - desiredfactor);
                    columns = currentColumns;
                }
            }

            NumberOfColumns = columns;
        }

        /// <summary>
        /// Rounds up so a partly filled last row counts; for example, 7 charts in 3 columns need 3
        /// rows.
        /// </summary>
        private int CalculateNumberOfRowsForNumberOfColumn(int columns)
        {
            return (int)Math.Ceiling(numberOfVisualizations * 1.0 / columns);
        }

        private static bool CurrentFactorIsBetter(double currentFactor, double desiredFactor, double currentlyBestFactor)
        {
            return Math.Abs(currentFactor - desiredFactor) < currentlyBestFactor;
        }

        /// <summary>
        /// Places the charts left to right from the group's current corner and wraps after
        /// numberOfColumns. Each column step uses that chart's own width, while every row step uses
        /// the tallest chart area in the whole report, so rows line up even when heights differ. A
        /// title adds 40 points at the top.
        /// </summary>
        public void Layout()
        {
            int maximumColumn = numberOfColumns - 1;
            // Zero-based last row index; for example, 7 charts in 3 columns gives ceil(7/3) - 1 =
            // 2.
            int maximumRow = (int)Math.Ceiling(visualizations.Count * 1.0 / numberOfColumns) - 1;

            // The first chart's orientation chooses the setter for all charts, so at least one
            // visualization is needed. The setter receives the last column and row indices so it
            // can treat each grid cell by its position.
            var setter = CategoriesAndLegendsSetterFactory.CreateSetter(visualizations[0].ChartOrientation, maximumColumn, maximumRow);
            setter.Initialize(visualizations);
            int currentColumn = 0;
            int currentRow = 0;

            columnsOffset = 10;
            rowsOffset = 10;

            double maximumHeight = 0;
            foreach (Chart visualization in this.visualizations)
            {
                var area = visualization.chart.ChartArea;
                if (area.Height > maximumHeight)
                {
                    maximumHeight = area.Height;
                }
                Helpers.Helpers.ReleaseComObject(area);
            }

            // The start is taken from the group itself, so laying out again keeps the report
            // anchored where the user left it.
            float initialLeft = group.Left;
            double currentLeft = initialLeft;
            double currentTop = group.Top;
            if (ReportHasTitleShape())
            {
                currentTop += 40;
            }
            foreach (Chart visualization in visualizations)
            {
                setter.SetCategoriesAndLegends(visualization, currentColumn, currentRow);
                dynamic chartObj = visualization.chart.Parent;
                SetChartPosition(chartObj, currentLeft, currentTop);
                currentLeft += (double)chartObj.Width + columnsOffset;
                Helpers.Helpers.ReleaseComObject(chartObj);
                currentColumn++;

                // After the last column, the next chart starts a new row at the left edge, one
                // maximum height plus the gap lower.
                if (EndOfCurrentRowReached(currentColumn))
                {
                    currentColumn = 0;
                    currentRow++;
                    currentLeft = initialLeft;
                    currentTop += maximumHeight + rowsOffset;
                }
            }
        }

        /// <summary>
        /// Scans the group's items (a COM collection indexed from 1) for alternative text exactly
        /// equal to "T" plus id, without the trimming RemoveTitleShape uses. Each item is released
        /// in finally, even on the early return. If no item matches, the flag is cleared through
        /// the property, which may save. If reading throws, only the field is cleared and false is
        /// returned.
        /// </summary>
        private bool ReportHasTitleShape()
        {
            if (HasTitle)
            {
                string titleTag = "T" + id;
                GroupShapes shapes = group.GroupItems;
                try
                {
                    for (int i = 1; i <= shapes.Count; ++i)
                    {
                        Shape shape = shapes.Item(i);
                        try
                        {
                            if (shape.AlternativeText == titleTag)
                            {
                                return true;
                            }
                        }
                        finally
                        {
                            Helpers.Helpers.ReleaseComObject(shape);
                        }
                    }

                    HasTitle = false;
                }
                catch (Exception)
                {
                    hasTitle = false;
                    return false;
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(shapes);
                }
            }
            return HasTitle;
        }

        private static void SetChartPosition(dynamic chartObj, double currentLeft, double currentTop)
        {
            chartObj.Left = currentLeft;
            chartObj.Top = currentTop;
        }

        private bool EndOfCurrentRowReached(int currentColumn)
        {
            return currentColumn == numberOfColumns;
        }

        /// <summary>
        /// Stores the new count, which may save it, and lays out again right away.
        /// </summary>
        public void ChangeNumberOfColumns(int newNumberOfColumns)
        {
            NumberOfColumns = newNumberOfColumns;
            Layout();
        }

        /// <summary>
        /// The item is removed before it is inserted, so newLocation is an index into the shortened
        /// list; for example, moving index 0 to 2 in [A,B,C,D] gives [B,C,A,D].
        /// </summary>
        public void ChangeReportLayoutPosition(int currentLocation, int newLocation)
        {
            Chart visualization = visualizations[currentLocation];
            visualizations.Remove(visualization);
            visualizations.Insert(newLocation, visualization);
            Layout();
        }

        /// <summary>
        /// Suspends calculation and screen updating during the reorder, and the finally block
        /// restores them. It sorts only when both the column and the metric are set, and an empty
        /// column prompts the user instead. Exceptions are logged and not rethrown.
        /// </summary>
        public void Sort(Sorting sorting)
        {
            ExcelState state = new ExcelState();
            try
            {
                state.DisableCalulationsAndScreenUpdating();
                if (sortColumn != String.Empty && sortMetric != String.Empty)
                {
                    var visualizationsOrderedByMetric = SortVisualizationsBasedOnMetric(); ;
                    this.visualizations = visualizationsOrderedByMetric.ToList();
                    if (sorting == Sorting.Descending)
                    {
                        // The metric sort is ascending, so reversing it gives descending order.
                        visualizations.Reverse();
                    }
                    Layout();
                }

                if (sortColumn == String.Empty)
                {
                    MessageBox.Show(Notifications.SelectTheColumnToSortOn);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }
            finally
            {
                state.RestoreCalculationsAndScreenUpdating();
            }
        }

        /// <summary>
        /// Gets each chart's value for the sort column from the sorter built for the metric name.
        /// Array.Sort(keys, items) then reorders the charts in step with their values, ascending.
        /// That sort is not stable, so charts with equal values may change places.
        /// </summary>
        private IEnumerable<Chart> SortVisualizationsBasedOnMetric()
        {
            Sorter sorter = SorterFactory.CreateSorter(sortMetric);
            Chart[] charts = new Chart[visualizations.Count];
            double[] factors = new double[visualizations.Count];
            for (int i = 0; i < visualizations.Count; ++i)
            {
                charts[i] = visualizations[i];
                factors[i] = visualizations[i].GetSortValue(sortColumn, sorter);
            }
            Array.Sort(factors, charts);
            return charts;
        }

        /// <summary>
        /// With one chart, the group is ungrouped first, and the title is then removed with a
        /// search of the whole sheet, because it is no longer inside a group. Otherwise the title
        /// is removed from inside the group before ungrouping, and the freed shapes are selected.
        /// </summary>
        public override void Ungroup()
        {
            base.Ungroup();

            if (numberOfVisualizations == 1)
            {
                group.Select();
                AddinModule.CurrentInstance.ExcelApp.Selection.ShapeRange.Ungroup();
                RemoveTitleShape();
                return;
            }

            RemoveTitle();
            group.Select();
            AddinModule.CurrentInstance.ExcelApp.Selection.ShapeRange.Ungroup().Select();
        }

        /// <summary>
        /// Selects each group item in turn and treats it as the title only if no chart becomes
        /// active and the trimmed alternative text matches. An error on one item is logged and the
        /// loop continues, while an error enumerating the group is ignored.
        /// </summary>
        private void RemoveTitle()
        {
            if (!hasTitle)
            {
                return;
            }

            try
            {
                foreach (Shape shape in group.GroupItems)
                {
                    try
                    {
                        shape.Select();
                        if (
                        AddinModule.CurrentInstance.ExcelApp.ActiveChart == null &&
                        shape.AlternativeText.Trim().Equals("T" + id))
                        {
                            shape.Delete();
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
                    }

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recomputes the offsets of every chart that still has a live chart object. Layout runs
        /// after the finally block, so it also runs when the update failed, and exceptions from
        /// Layout itself reach the caller.
        /// </summary>
        public void UpdateSizes()
        {
            ExcelState state = new ExcelState();
            try
            {
                state.DisableCalulationsAndScreenUpdating();
                foreach (var visualization in visualizations.Where(visualization => visualization.chart != null))
                {
                    visualization.SetMinimumAndMaximumOffset();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }
            finally
            {
                state.RestoreCalculationsAndScreenUpdating();
            }
            Layout();
        }

        /// <summary>
        /// SortColumn is added only when set, while the other settings always appear.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder(base.ToString());
            builder.Append(" NumberOfColumns:" + NumberOfColumns);
            builder.Append(" SortMetric:" + SortMetric);
            if (!String.IsNullOrEmpty(sortColumn))
            {
                builder.Append(" SortColumn:" + SortColumn);
            }
            builder.Append(" HasTitle:" + HasTitle);
            return builder.ToString();
        }

        /// <summary>
        /// Reading the Name of the group probes whether the COM shape still exists; if the read
        /// throws, the group is gone and the report is deleted.
        /// </summary>
        public void TryToDeleteReport()
        {
            try
            {
                var _ = group.Name;
            }
            catch
            {
                DeleteReport();
            }
        }

        /// <summary>
        /// Tries two placements, to the right of the selection and below it, and measures how much
        /// of the group's area each would show inside the visible range. Above 30% the better one
        /// wins, with a 20-point gap; otherwise the group is centred in the visible range. For
        /// example, 0.2 to the right and 0.5 below puts the group 20 points under the selection.
        /// </summary>
        public void SetPosition(dynamic selection)
        {
            dynamic rect = null;
            try
            {
                rect = Helpers.Helpers.GetVisibleRange(selection);
                Rectangle visibleRangeRect = new Rectangle(
                    (int)rect.Left,
                    (int)rect.Top,
                    (int)rect.Width,
                    (int)rect.Height);
                Rectangle reportRec = new Rectangle(
                    (int)(selection.Left + selection.Width),
                    (int)selection.Top,
                    (int)group.Width,
                    (int)group.Height);

                double firstPercentage = CalculateIntersectionPercentage(visibleRangeRect, reportRec);

                Rectangle reportRec_2 = new Rectangle(
                    (int)(selection.Left),
                    (int)(selection.Top + selection.Height),
                    (int)group.Width,
                    (int)group.Height);

                double secondPercentage = CalculateIntersectionPercentage(visibleRangeRect, reportRec_2);

                if (Math.Max(secondPercentage, firstPercentage) > 0.3)
                {
                    if (secondPercentage > firstPercentage)
                    {
                        group.Top = reportRec_2.Top + 20;
                        group.Left = reportRec_2.Left;
                    }
                    else
                    {
                        group.Top = reportRec.Top;
                        group.Left = reportRec.Left + 20;
                    }
                }
                else
                {
                    group.Top = (float)Math.Max(rect.Top + (rect.Height - group.Height) / 2, 20);
                    group.Left = (float)Math.Max(rect.Left + (rect.Width - group.Width) / 2, 20);
                }

                // Whichever branch ran, the group is kept at least 40 points from the top and 20
                // from the left, and the result is recorded as the baseline for
                // HasPositionChanged.
                group.Top = Math.Max(group.Top, 40);
                group.Left = Math.Max(group.Left, 20);
                left = group.Left;
                top = group.Top;
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(rect);
            }
        }

        /// <summary>
        /// Updates the stored position when it detects a move, so each move is reported once.
        /// </summary>
        public bool HasPositionChanged()
        {
            if (group != null)
            {
                if ((left != group.Left || top != group.Top))
                {
                    left = group.Left;
                    top = group.Top;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the overlap as a fraction of the group's area; for example, a 200x100 group with
        /// a 100x100 overlap gives 10000 / 20000 = 0.5. Rectangle.Intersect returns an empty
        /// rectangle when there is no overlap, giving 0.
        /// </summary>
        private double CalculateIntersectionPercentage(Rectangle visibleRangeRect, Rectangle reportRec)
        {
            float reportArea = group.Height * group.Width;
            Rectangle intersection = Rectangle.Intersect(visibleRangeRect, reportRec);
            return intersection.Height * intersection.Width / reportArea;
        }

        /// <summary>
        /// Adding a highlight changes the charts, so the grid is laid out again.
        /// </summary>
        internal override void AddDifferenceHighlight()
        {
            base.AddDifferenceHighlight();
            Layout();
        }

        /// <summary>
        /// Deleting a highlight changes the charts, so the grid is laid out again.
        /// </summary>
        internal override void DeleteDifferenceHighlightAtPosition(int number)
        {
            base.DeleteDifferenceHighlightAtPosition(number);
            Layout();
        }

        /// <summary>
        /// Applies the offset setting through ApplyReportSetting to charts that pass
        /// ChartHelpers.HasDifferenceHighlight, then lays out again because the chart sizes may
        /// change.
        /// </summary>
        internal void ChangeShouldOffsetDifferenceHighlight(bool shouldOffset)
        {
            Action<Chart> action = chart => chart.ChangeShouldOffsetDifferenceHighlight(shouldOffset);
            ApplyReportSetting(action, ChartHelpers.HasDifferenceHighlight, null, true, true);
            Layout();
        }
    }
}
