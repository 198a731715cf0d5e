/*
 * Keeps a group of Excel charts in step as one report. It tracks the member charts and computes a
 * shared minimum, maximum, axis breaks and label offsets, then stores each as a worksheet-scoped
 * name built on the report's RE{id}_ stem. Report state (type, chart count, highlight flag) is
 * written through ToString into a workbook custom property, and the loading constructor reads it
 * back through ParseProperties. RedoCalculations runs breaks, then min/max, then label offsets,
 * because the offset step consumes the first two results. Bulk chart edits go through
 * ApplyReportSetting, which suspends UDF calculation and, on request, Excel calculation and screen
 * updating around each per-chart action.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.VisualizationLogic;
using MimeRo.VisualizationLogic.DifferenceHighlight;
using Chart = MimeRo.VisualizationLogic.Chart;

namespace MimeRo.Reporting
{
    public abstract class Report
    {
        /// <summary>
        /// Gates the HasHighlights and NumberOfVisualizations setters: while false, changing them
        /// does not rewrite the custom property. The loading constructor holds it false during
        /// parsing so the property is saved once at the end rather than on every assignment. The
        /// ReportType setter ignores this flag and always saves.
        /// </summary>
        protected bool saveProperties;
        /// <summary>
        /// Member charts of the report; every min/max, break, label-offset and bulk-setting pass
        /// iterates this list. It is replaced wholesale when charts are re-read from the shape
        /// group, and RemoveChartFromReport shrinks it.
        /// </summary>
        protected List<Chart> visualizations;
        /// <summary>
        /// Called by RemoveChartFromReport right after a chart has actually been removed from the
        /// list and the count decremented.
        /// </summary>
        protected abstract void CleanUpReport();
        public abstract bool ShouldDisplaySettingsForm();
        public abstract void GroupVisualizations(Ratio groupRatio);
        public abstract bool ShowGridlinesOnVerticalCharts();
        /// <summary>
        /// Excel group shape holding the report's charts; it is the source for re-reading charts
        /// and the target of SetId. ReleaseObjects releases it as a COM object.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Shape group;
        /// <summary>
        /// Unqualified name stem "RE{id}_", used when reading or deleting names and when building
        /// the VisibleMin/VisibleMax formulas; writes mostly go through the sheet-qualified
        /// ReportPrefix instead.
        /// </summary>
        public readonly string name;

        /// <summary>
        /// Report number; for new reports it comes from the workbook's report counter, and it is
        /// also the key under which the report is removed from the add-in's report collection.
        /// </summary>
        public int id { get; }

        /// <summary>
        /// Sheet-qualified prefix for names written on the active worksheet; for id 3 on a sheet
        /// called Data it yields 'Data'!RE3_, so the maximum is stored as 'Data'!RE3_Max. It is
        /// re-evaluated on every use, so it follows whichever sheet is active at that moment.
        /// </summary>
        private string ReportPrefix => "'" + WorksheetHelpers.GetActiveWorksheetName() + "'!RE" + id + "_";

        private ReportType reportType;
        /// <summary>
        /// Setting the type always persists the report's properties, whatever saveProperties says,
        /// so every assignment, including the one in each constructor, writes the custom property.
        /// </summary>
        public ReportType ReportType
        {
            get { return reportType; }
            private set
            {
                reportType = value;
                SaveReportProperties();
            }
        }

        private bool hasHighlights;
        /// <summary>
        /// Flag read by DeleteHighlights to skip work when nothing is highlighted; it is persisted
        /// only when saveProperties is true.
        /// </summary>
        private bool HasHighlights
        {
            get { return hasHighlights; }
            set
            {
                hasHighlights = value;
                if (saveProperties)
                {
                    SaveReportProperties();
                }
            }
        }

        protected int numberOfVisualizations;
        /// <summary>
        /// Chart count as persisted; the setter saves the properties when saveProperties is true,
        /// so the decrement in RemoveChartFromReport is written straight back to the workbook.
        /// </summary>
        public int NumberOfVisualizations
        {
            get { return numberOfVisualizations; }
            protected set
            {
                numberOfVisualizations = value;
                if (saveProperties)
                {
                    SaveReportProperties();
                }
            }
        }

        /// <summary>
        /// Constructor for a brand-new report: it claims the current report count as id and then
        /// bumps the workbook counter, so the next report gets the following number. Setting
        /// ReportType last writes the initial property string.
        /// </summary>
        protected Report(ReportType reportType)
        {
            id = CustomPropertiesHelpers.GetReportCount();
            name = "RE" + id + "_" ;
            CustomPropertiesHelpers.IncreaseReportsCount();
            visualizations = new List<Chart>();
            this.ReportType = reportType;
        }

        /// <summary>
        /// Constructor for a report rebuilt from stored properties, with an id and charts already
        /// found. Saving is switched off while the count and parsed values are assigned, then
        /// switched back on, and the combined state is written once.
        /// </summary>
        protected Report(Dictionary<string, string> properties, int id, List<Chart> visualizations,
            Microsoft.Office.Interop.Excel.Shape group)
        {
            saveProperties = false;
            this.id = id;
            name = "RE" + id + "_";
            this.visualizations = visualizations;
            NumberOfVisualizations = visualizations.Count;
            this.group = group;
            ParseProperties(properties);
            saveProperties = true;
            SaveReportProperties();
        }

        /// <summary>
        /// Restores type, highlight flag and chart count from the stored key/value pairs, with
        /// missing keys falling back to SmallMultiples and false. Enum.Parse, Boolean.Parse and
        /// Int32.Parse throw on text they cannot read, so a malformed value propagates out of the
        /// constructor.
        /// </summary>
        protected virtual void ParseProperties(Dictionary<string, string> properties)
        {
            string property;
            properties.TryGetValue("ReportType", out property);
            if (property != null)
            {
                ReportType = (ReportType)Enum.Parse(typeof(ReportType), property);
            }
            else
            {
                ReportType = ReportType.SmallMultiples;
            }
            properties.TryGetValue("HasHighlights", out property);
            if (property != null)
            {
               HasHighlights = Boolean.Parse(property);
            }
            else
            {
                HasHighlights = false;
            }

            // A stored count larger than the number of charts handed in means the list is
            // incomplete. In that case the charts are re-read from the group, Min and Max are
            // reset to 0, and all report values are recomputed. An equal or smaller stored count
            // leaves the list as given.
            properties.TryGetValue("NumberOfVisualizations", out property);
            if (property != null)
            {
                var numberOfCharts = Int32.Parse(property);
                if (numberOfCharts > numberOfVisualizations)
                {
                    SetReportMinimumMaximumAndVisualizations();
                    RedoCalculations();
                }
            }
        }

        /// <summary>
        /// Writes the id, formatted with the invariant culture, into the group shape's alternative
        /// text; a COM failure is logged and swallowed.
        /// </summary>
        public void SetId()
        {
            try
            {
                group.AlternativeText = id.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Index is zero-based into the current list; an out-of-range index throws from the list.
        /// </summary>
        public Chart GetVisualization(int index)
        {
            return visualizations[index];
        }

        /// <summary>
        /// Re-reads the charts only when at least one group item resolves to a chart; either way
        /// both report range names are reset to the formula text "0" on the active sheet.
        /// </summary>
        protected void SetReportMinimumMaximumAndVisualizations()
        {
            if (GetAChartFromTheGroup() != null)
            {
                GetVisualizations();
            }
            WorksheetHelpers.AddNameToActiveWorksheet(name + "Min", "0", true);
            WorksheetHelpers.AddNameToActiveWorksheet(name + "Max", "0", true);
        }

        /// <summary>
        /// Replaces the chart list with the charts found in the group and releases the GroupShapes
        /// COM object even if enumeration throws.
        /// </summary>
        private void GetVisualizations()
        {
            GroupShapes groupShapes = null;
            try
            {
                groupShapes = group.GroupItems;
                visualizations = GetVisualizations(groupShapes);
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(groupShapes);
            }
        }

        /// <summary>
        /// Walks the group items with COM's one-based indexing. Items that are not charts, and
        /// items that throw, are skipped (failures are logged). The finally block releases each
        /// item even when the loop continues early.
        /// </summary>
        private List<Chart> GetVisualizations(GroupShapes groupShapes)
        {
            var charts = new List<Chart>();
           
            for (int i = 1; i <= groupShapes.Count; i++)
            {
                Microsoft.Office.Interop.Excel.Shape groupItem = null;
                try
                {
                    groupItem = groupShapes.Item(i);
                    var chart = ChartHelpers.GetChartFromChartObject(groupItem);
                    if (chart != null)
                    {
                        charts.Add(chart);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
                    continue;
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(groupItem);
                }
            }
            return charts;
        }

        /// <summary>
        /// Drops every report chart whose id is missing from the given dictionary, clearing that
        /// chart's data, and then recomputes the report. The list is copied to an array first
        /// because RemoveChartFromReport changes the list while it is being walked.
        /// </summary>
        public void RedoCalculations(Dictionary<int, Microsoft.Office.Interop.Excel.Chart> currentCharts)
        {
            var tempVisualizations = visualizations.ToArray();
            foreach (var visualization in tempVisualizations)
            {
                if (!currentCharts.Keys.Contains(visualization.id))
                {
                    RemoveChartFromReport(visualization.id);
                    ChartHelpers.ClearChartData(visualization.id);
                }
            }
            RedoCalculations();
        }

        /// <summary>
        /// Order matters here: the breaks are computed first because the label offset subtracts
        /// them from the range, and min/max comes before the offset for the same reason. Any
        /// exception is logged with the report id rather than rethrown.
        /// </summary>
        public void RedoCalculations()
        {
            try
            {
                double maxAllowedPositiveBreak, maxAllowedNegativeBreak;
                SetBreaks(out maxAllowedNegativeBreak, out maxAllowedPositiveBreak);
                double min, max;
                SetMinAndMax(out min, out max);
                SetReportLabelOffset(min, max, maxAllowedNegativeBreak, maxAllowedPositiveBreak);
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, string.Format("Problem with redoing calculations on report: {0}\n{1}", id, Helpers.Helpers.FormatExceptionMessage(ex)));
            }
        }

        /// <summary>
        /// Parameterless form, used as the follow-up action after adding breaks; it refreshes the
        /// report's break names and discards the computed values.
        /// </summary>
        private void SetBreaks()
        {
            double maxAllowedPositiveBreak, maxAllowedNegativeBreak;
            SetBreaks(out maxAllowedPositiveBreak, out maxAllowedNegativeBreak);
        }

        /// <summary>
        /// Tightest break across contribution charts that use breaks in the report: the smallest
        /// positive limit and the largest negative one. For example, positive limits 300 and 150
        /// give 150. Charts of other types, and charts with no break in use, are ignored.
        /// </summary>
        private void SetBreaks(out double maxAllowedNegativeBreak, out double maxAllowedPositiveBreak)
        {
            maxAllowedPositiveBreak = double.MaxValue;
            maxAllowedNegativeBreak = double.MinValue;
            var anyWithPositiveBreak = false;
            var anyWithNegativeBreak = false;
            foreach (var chart in visualizations)
            {
                var contributionChart = chart as ContributionChart;
                if (contributionChart != null)
                {
                    if (contributionChart.HasPositiveBreak && contributionChart.UseBreakInReport)
                    {
                        var currentMax = WorksheetHelpers.GetValueFromNamedRange(chart.name, "MaxAllowedPositiveBreak");
                        if (currentMax < maxAllowedPositiveBreak)
                        {
                            anyWithPositiveBreak = true;
                            maxAllowedPositiveBreak = currentMax;
                        }
                    }
                    if (contributionChart.HasNegativeBreak && contributionChart.UseBreakInReport)
                    {
                        var currentMin = WorksheetHelpers.GetValueFromNamedRange(chart.name, "MaxAllowedNegativeBreak");
                        if (currentMin > maxAllowedNegativeBreak)
                        {
                            anyWithNegativeBreak = true;
                            maxAllowedNegativeBreak = currentMin;
                        }
                    }
                }
            }

            // With no chart contributing a break, the name is deleted and the out value becomes 0,
            // so the later subtraction and addition in SetReportLabelOffset leave min and max
            // unchanged.
            if (anyWithNegativeBreak)
            {
                ChangeNameIfValueChanged("MaxAllowedNegativeBreak", maxAllowedNegativeBreak);
            }
            else
            {
                maxAllowedNegativeBreak = 0;
                WorksheetHelpers.DeleteNameFromActiveWorksheet(name + "MaxAllowedNegativeBreak");
            }
            if (anyWithPositiveBreak)
            {
                ChangeNameIfValueChanged("MaxAllowedPositiveBreak", maxAllowedPositiveBreak);
            }
            else
            {
                maxAllowedPositiveBreak = 0;
                WorksheetHelpers.DeleteNameFromActiveWorksheet(name + "MaxAllowedPositiveBreak");
            }


        }

        /// <summary>
        /// Both results start at 0, so the report range always includes zero. Charts whose values
        /// run from 5 to 40, for example, give min 0 and max 40. A chart whose GetMax or GetMin
        /// throws is logged and skipped for that side only. Both values are then written to the
        /// report's Min and Max names.
        /// </summary>
        internal void SetMinAndMax(out double min, out double max)
        {
            max = 0;
            min = 0;
            foreach (var chart in visualizations)
            {
                 try
                 {
                    var currentMax = chart.GetMax();
                    if (currentMax > max)
                    {
                        max = currentMax;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Write(DebugLogger.LogOutput.Exceptions, string.Format("Problem with getting chart max on chart: {0}\n{1}", chart?.id, Helpers.Helpers.FormatExceptionMessage(ex)));
                }
                 try
                 {
                    var currentMin = chart.GetMin();
                    if (currentMin < min)
                    {
                        min = currentMin;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Write(DebugLogger.LogOutput.Exceptions, string.Format("Problem with getting chart min on chart: {0}\n{1}", chart?.id, Helpers.Helpers.FormatExceptionMessage(ex)));
                }
            }
            ChangeNameIfValueChanged("Max", max);
            ChangeNameIfValueChanged("Min", min);
        }

        /// <summary>
        /// Recomputes the label offsets from the values already stored in the report names instead
        /// of scanning the charts. Missing break names count as 0. This is the follow-up action
        /// that several setting changes pass to ApplyReportSetting.
        /// </summary>
        public void SetReportLabelOffset()
        {
            if (visualizations.Any(chart => chart.ShouldUseLabelOffset()))
            {
                var maxAllowedNegativeBreakName = WorksheetHelpers.GetNameFromActiveWorksheet(name + "MaxAllowedNegativeBreak");
                var maxAllowedPositiveBreakName = WorksheetHelpers.GetNameFromActiveWorksheet(name + "MaxAllowedPositiveBreak");

                // A null name lookup means SetBreaks deleted the name because no chart uses a
                // break.
                var maxAllowedNegativeBreak = maxAllowedNegativeBreakName == null ? 0 : WorksheetHelpers.GetValueFromNamedRange(name, "MaxAllowedNegativeBreak");
                var maxAllowedPositiveBreak = maxAllowedPositiveBreakName == null ? 0 : WorksheetHelpers.GetValueFromNamedRange(name, "MaxAllowedPositiveBreak");
                var max = WorksheetHelpers.GetValueFromNamedRange(name, "Max");
                var min = WorksheetHelpers.GetValueFromNamedRange(name, "Min");
                SetReportLabelOffset(min, max, maxAllowedNegativeBreak, maxAllowedPositiveBreak);
            }
            else
            {
                ChangeNameIfValueChanged("LabelOffsetMax", 0);
                ChangeNameIfValueChanged("LabelOffsetMin", 0);
            }
        }

        /// <summary>
        /// Picks the chart with the most free plot space. Its format, orientation and min/max
        /// factors drive the offset calculation. When no chart wants a label offset, both offsets
        /// are set to 0.
        /// </summary>
        public void SetReportLabelOffset(double min, double max, double maxAllowedNegativeBreak, double maxAllowedPositiveBreak)
        {
            double spaceInPoints = 0;
            bool verticalChart = false;
            string format = string.Empty;
            double minFactor = 0;
            double maxFactor = 0;

            if (visualizations.Any(chart => chart.ShouldUseLabelOffset()))
            {
                foreach (var visualization in visualizations)
                {
                    Axis xAxis = null;
                    PlotArea plotArea = null;
                    double currentSpace;
                    //Get the space in two steps, from the bottom / left axis of their respective charts
                    try
                    {
                        plotArea = visualization.chart.PlotArea;
                        try
                        {
                            xAxis = (Axis)visualization.chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
                            if (visualization.IsVerticalChart())
                            {
                                // this is the space from the bottom of the chart to the very bottom of the excel workbook
                                currentSpace = plotArea.Width - xAxis.Width;
                            }
                            else
                            {
                                //this is the space from the left of the chart to the very left of the excel workbook
                                currentSpace = plotArea.Height - xAxis.Height;
                            }
                        }
                        catch
                        {
                            //if the chart has no axis defined, use the whole plot width or heght for calculations
                            if (visualization.IsVerticalChart())
                            {
                                currentSpace = plotArea.Width;
                            }
                            else
                            {
                                currentSpace = plotArea.Height;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
                        // A chart whose plot area cannot be read gets 0 space, so it can never be
                        // chosen as the widest chart.
                        currentSpace = 0;
                    }
                    finally
                    {
                        Helpers.Helpers.ReleaseComObject(xAxis);
                        Helpers.Helpers.ReleaseComObject(plotArea);
                    }
                    // Strictly greater: on a tie the earlier chart in the list keeps its format
                    // and factors.
                    if (currentSpace > spaceInPoints)
                    {
                        spaceInPoints = currentSpace;
                        format = visualization.Absolute ? visualization.AbsoluteFormat : visualization.RelativeFormat;
                        verticalChart = visualization.IsVerticalChart();
                        minFactor = visualization.GetMinLabelOffsetFactor();
                        maxFactor = visualization.GetMaxLabelOffsetFactor();
                    }
                }
                //Adjust minimum and maximum according to breaks (if existing) and the foramt of the chart with the widest labels
                max = Math.Max(0, max - maxAllowedPositiveBreak);
                // The break trims the range. With max 120 and a positive break of 100, the max
                // becomes 20; with min -80 and a negative break of -50, the min becomes -30. Both
                // results are clamped so zero stays inside the range.
                min = Math.Min(0, min + Math.Abs(maxAllowedNegativeBreak));
                //Calculate offset for minimum and maximum and save in the named ranges
                var resultMin = GetLabelOffset(max, min, spaceInPoints, verticalChart, minFactor, false, format);
                var resultMax = GetLabelOffset(max, min, spaceInPoints, verticalChart, maxFactor, true, format);
                ChangeNameIfValueChanged("LabelOffsetMin", resultMin);
                ChangeNameIfValueChanged("LabelOffsetMax", resultMax);
            }
            else
            {
                ChangeNameIfValueChanged("LabelOffsetMax", 0);
                ChangeNameIfValueChanged("LabelOffsetMin", 0);
            }
        }

        /// <summary>
        /// The parameter shadows the field: this.name is the report stem and name is the suffix
        /// such as "Max". The name is written only when it does not exist yet or its current value
        /// differs, so an unchanged value leaves the existing name untouched.
        /// </summary>
        private void ChangeNameIfValueChanged(string name, double newValue)
        {
            if (WorksheetHelpers.GetNameFromActiveWorksheet(this.name + name) == null)
            {
                WorksheetHelpers.AddNameToActiveWorksheet(ReportPrefix + name, newValue);
            }
            else
            {
                if (WorksheetHelpers.GetValueFromNamedRange(this.name, name) != newValue)
                {
                    WorksheetHelpers.AddNameToActiveWorksheet(ReportPrefix + name,
                        newValue);
                }
            }
        }

        /// <summary>
        /// Replaces the report's numeric break, min/max and label-offset names with formulas. Label
        /// offsets come last because their formulas reference the Min and Max names that the
        /// previous step defines.
        /// </summary>
        public void AdjustReportForSharepoint()
        {
            SetBreaksForSharePoint();
            SetGroupMinAndMaxForSharepoint();
            SetReportLabelOffsetForSharepoint();
        }

        /// <summary>
        /// Builds Excel MIN/MAX formulas over the break limits of contribution charts that use
        /// breaks. Each value is followed by the workbook list separator, and the last character is
        /// then replaced by a closing parenthesis. Limits 150 and 300 with a comma separator give
        /// Min(150,300). Positive limits go into MIN and negative limits into MAX, matching the
        /// tightest-break rule in SetBreaks.
        /// </summary>
        private void SetBreaksForSharePoint()
        {
            var anyWithPositiveBreak = false;
            var anyWithNegativeBreak = false;
            var anyContributionChart = false;
            var formulaMin = "Min(";
            var formulaMax = "Max(";
            var listSeparator = Helpers.Helpers.GetListSeparator();
            foreach (var chart in visualizations)
            {
                var contributionChart = chart as ContributionChart;
                if (contributionChart != null)
                {
                    anyContributionChart = true;
                    if (contributionChart.HasPositiveBreak && contributionChart.UseBreakInReport)
                    {
                        formulaMin = formulaMin
                            + contributionChart.MaxAllowedPositiveBreak + listSeparator;
                        anyWithPositiveBreak = true;
                    }
                    if (contributionChart.HasNegativeBreak && contributionChart.UseBreakInReport)
                    {
                        formulaMax = formulaMax
                            + contributionChart.MaxAllowedNegativeBreak + listSeparator;
                        anyWithNegativeBreak = true;
                    }
                }
            }

            if (anyWithNegativeBreak)
            {
                formulaMax = formulaMax.Substring(0, formulaMax.Length - 1) + ")";
                WorksheetHelpers.AddNameToActiveWorksheet(ReportPrefix + "MaxAllowedNegativeBreak",
                    formulaMax, true);
            }
            else
            {
                // With contribution charts present but none using a break, the name is set to "0"
                // so formulas that reference it still resolve; with no contribution charts at all,
                // the name is not touched.
                if (anyContributionChart)
                {
                    WorksheetHelpers.AddNameToActiveWorksheet(ReportPrefix + "MaxAllowedNegativeBreak", "0", true);
                }
            }
            if (anyWithPositiveBreak)
            {
                formulaMin = formulaMin.Substring(0, formulaMin.Length - 1) + ")";
                WorksheetHelpers.AddNameToActiveWorksheet(ReportPrefix + "MaxAllowedPositiveBreak",
                    formulaMin, true);
            }
            else
            {
                if (anyContributionChart)
                {
                    WorksheetHelpers.AddNameToActiveWorksheet(ReportPrefix + "MaxAllowedPositiveBreak", "0", true);
                }
            }
        }

        /// <summary>
        /// The report range becomes a formula over every non-null chart's own Min and Max names.
        /// For charts RE1_ and RE2_ with a comma separator this gives Min(RE1_Min,RE2_Min), so the
        /// report follows its charts on recalculation.
        /// </summary>
        private void SetGroupMinAndMaxForSharepoint()
        {
            var formulaMin = "Min(";
            var formulaMax = "Max(";
            var listSeparator = Helpers.Helpers.GetListSeparator();
            foreach (var chart in visualizations)
            {
                if (chart != null)
                {
                    formulaMin = formulaMin + chart.name + "Min" + listSeparator;
                    formulaMax = formulaMax + chart.name + "Max" + listSeparator;
                }
            }
            formulaMin = formulaMin.Substring(0, formulaMin.Length - 1) + ")";
            formulaMax = formulaMax.Substring(0, formulaMax.Length - 1) + ")";

            WorksheetHelpers.AddNameToActiveWorksheet(ReportPrefix + "Min", formulaMin, true);
            WorksheetHelpers.AddNameToActiveWorksheet(ReportPrefix + "Max", formulaMax, true);
        }

        /// <summary>
        /// Same widest-chart selection as SetReportLabelOffset, but the offsets are written as
        /// calls to the LabelOffset worksheet function so they recompute in the workbook. Unlike
        /// the other version there is no outer catch here, so a plot area that cannot be read
        /// propagates instead of counting as 0 space.
        /// </summary>
        private void SetReportLabelOffsetForSharepoint()
        {
            double spaceInPoints = 0;
            bool verticalChart = false;
            string format = string.Empty;
            double minFactor = 0;
            double maxFactor = 0;
            if (visualizations.Any(chart => chart.ShouldUseLabelOffset()))
            {
                foreach (var visualization in visualizations)
                {
                    Axis xAxis = null;
                    PlotArea plotArea = null;
                    double currentSpace;
                    //Get the space in two steps, from the bottom / left axis of their respective charts
                    try
                    {
                        plotArea = visualization.chart.PlotArea;
                        try
                        {
                            xAxis = (Axis)visualization.chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
                            if (visualization.IsVerticalChart())
                            {
                                // this is the space from the bottom of the chart to the very bottom of the excel workbook
                                currentSpace = plotArea.Width - xAxis.Width;
                            }
                            else
                            {
                                //this is the space from the left of the chart to the very left of the excel workbook
                                currentSpace = plotArea.Height - xAxis.Height;
                            }
                        }
                        catch
                        {
                            //if the chart has no axis defined, use the whole plot width or heght for calculations
                            currentSpace = visualization.IsVerticalChart() ? plotArea.Width : plotArea.Height;
                        }
                    }
                    finally
                    {
                        Helpers.Helpers.ReleaseComObject(xAxis);
                        Helpers.Helpers.ReleaseComObject(plotArea);
                    }
                        if (currentSpace > spaceInPoints)
                        {
                            spaceInPoints = currentSpace;
                            format = visualization.Absolute ? visualization.AbsoluteFormat : visualization.RelativeFormat;
                            verticalChart = visualization.IsVerticalChart();
                            minFactor = visualization.GetMinLabelOffsetFactor();
                            maxFactor = visualization.GetMaxLabelOffsetFactor();
                        }
                }
                // Double quotes in the format are swapped for | so it can sit inside a quoted
                // formula string; ReturnVerticalLabelOffset swaps them back.
                var quotedFormat = "\"" + format.Replace("\"", "|") + "\"";
                var maxName = ReportPrefix + "Max";
                var minName = ReportPrefix + "Min";
                // Label size 10 matches the font size that GetLabelOffset passes in the in-process
                // calculation.
                var sizeOfLabel = 10.ToString(CultureInfo.InvariantCulture);
                var labelOffsetParameters = new List<string>
                {   minName,
                    maxName,
                    ((int)spaceInPoints).ToString(CultureInfo.InvariantCulture),
                    sizeOfLabel,
                    quotedFormat,
                    Convert.ToInt16(true).ToString(CultureInfo.InvariantCulture),
                    Convert.ToInt16(verticalChart).ToString(CultureInfo.InvariantCulture),
                    maxFactor.ToString(CultureInfo.InvariantCulture)
                };
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(ReportPrefix + "LabelOffsetMax", "LabelOffset", labelOffsetParameters, "");
                // The same list is reused, so the LabelOffsetMax name has to be added before
                // entries 5 and 7 are overwritten for the minimum.
                // Entry 5 is the flag that selects the maximum (1) or minimum (0) offset, and
                // entry 7 is that side's factor; the order must match the LabelOffset function's
                // parameters.
                labelOffsetParameters[5] = Convert.ToInt16(false).ToString(CultureInfo.InvariantCulture);
                labelOffsetParameters[7] = minFactor.ToString(CultureInfo.InvariantCulture);
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(ReportPrefix + "LabelOffsetMin", "LabelOffset", labelOffsetParameters, "");
            }
            else
            {
                WorksheetHelpers.AddNameToActiveWorksheet(ReportPrefix + "LabelOffsetMax", "0", true);
                WorksheetHelpers.AddNameToActiveWorksheet(ReportPrefix + "LabelOffsetMin", "0", true);
            }
        }

        /// <summary>
        /// Returns 0 when the requested side has no extent: a zero max for the upper offset, a zero
        /// min for the lower one, or an empty range. For example, max 0 and min -50 give no upper
        /// offset. Otherwise vertical charts size the offset from the label text width, and
        /// horizontal charts from the font height.
        /// </summary>
        private static double GetLabelOffset(double max, double min, double spaceInPoints, bool verticalChart, double factor, bool maximumOffset, string format)
        {
            var rangeOfValues = max - min;
            if ((max == 0 && maximumOffset) || (min == 0 && (!maximumOffset)) || rangeOfValues == 0)
            {
                return 0; 
            }
            if (verticalChart)
            {
                return ReturnVerticalLabelOffset(spaceInPoints, 10, min, max, maximumOffset, factor, rangeOfValues, format);
            }
            return ReturnHorizontalLabelOffset(spaceInPoints, 10, factor, rangeOfValues);
        }

        /// <summary>
        /// Space left after reserving room for the labels is turned into points per value unit, and
        /// the label width is converted back into value units. Suppose the font-width helper
        /// returned 5, with a label length of 4 plus factor 1 giving 5, space 200, min 0 and range
        /// 100. The usable span is then 200 - 25 = 175, points per unit 1.75, and offset 5 / 1.75 *
        /// 5 ≈ 14.3.
        /// </summary>
        private static double ReturnVerticalLabelOffset(double spaceInPoints, double fontSize, double min, double max, bool maximumOffset, double factor, double rangeOfValues, string format)
        {
            format = format.Replace("|", "\"");
            var rangeOfPoints = spaceInPoints;
            var textLength = GetTotalLabelLength(min, max, format, maximumOffset);
            double fontWidth = Helpers.UDFHelpers.GetHorizontalFontSize(fontSize);

            textLength += factor;
            // When the range touches zero, labels occupy only one end; otherwise room is reserved
            // for labels at both ends.
            if (min == 0 || max == 0)
            {
                rangeOfPoints = Math.Max(0, spaceInPoints - (fontWidth * textLength));
            }
            else
            {
                rangeOfPoints = Math.Max(0, spaceInPoints - (fontWidth * textLength * 2));
            }
            var pointsInValue = rangeOfPoints / rangeOfValues;
            // Zero usable space would make the division below infinite, so it returns 0.
            if (pointsInValue == 0)
            {
                return 0;
            }
            return (fontWidth / pointsInValue) * textLength;
        }

        private static double ReturnHorizontalLabelOffset(double spaceInPoints, double fontSize, double factor, double rangeOfValues)
        {
            // Rescales the space by (space + 70) / 300: 230 points stays 230, while 80 points
            // shrinks to 40. With 230 points, range 100 and factor 0.5, the result is 10 / 2.3 *
            // 1.5 ≈ 6.5.
            spaceInPoints = spaceInPoints / ((300.0 / (spaceInPoints + 70)));
            var pointsInValue = spaceInPoints / rangeOfValues;
            if (pointsInValue == 0)
            {
                return 0; 
            }
            var ratio = 1 + factor;
            return (fontSize / pointsInValue) * ratio;
        }

        private static double GetTotalLabelLength(double min, double max, string format, bool maximumOffset)
        {
            var value = maximumOffset ? max : min;
            return GetTotalLabelLength(value, format);
        }

        /// <summary>
        /// Estimates label length in characters: the integer digits of the scaled value without its
        /// sign, plus 2 for percentage formats, plus any currency or unit symbol. When decimals are
        /// shown, it adds the decimal count plus 0.5, presumably for the decimal point. For value
        /// 1234 with scale 1 and 2 decimals, that is 4 + 2 + 0.5 = 6.5.
        /// </summary>
        private static double GetTotalLabelLength(double value, string format)
        {
            int scale = Helpers.UDFHelpers.GetScaleFromFormat(format);
            int decimalPlaces = Helpers.UDFHelpers.GetDecimalPlacesFromFormat(format);
            // The cast to int truncates before the division, so fractional values contribute only
            // their integer digits.
            int lengthOfValue = ((int)value / scale).ToString(CultureInfo.InvariantCulture)
                .Replace("-", String.Empty).Replace("+", String.Empty).Length;
            if (Helpers.UDFHelpers.PercentageFormat(format))
            {
                lengthOfValue = lengthOfValue + 2;
            }
            lengthOfValue = lengthOfValue + GetSymbolLength(format);
            return decimalPlaces > 0 ? lengthOfValue + decimalPlaces + 0.5 : lengthOfValue;
        }

        /// <summary>
        /// Checks run in order, so the first match wins. A format with both % and EUR counts 1, not
        /// 3. The checks are plain substring tests, so any format containing "pp" counts 2.
        /// </summary>
        private static int GetSymbolLength(string format)
        {
            var symbolLength = 0;
            if (format.Contains("$") || format.Contains("€") ||
                format.Contains("£") || format.Contains("%"))
            {
                symbolLength = 1;
            }
            else if (format.Contains("EUR") || format.Contains("USD") ||
                format.Contains("GBP") || format.Contains("CHF"))
            {
                symbolLength = 3;
            }
            else if (format.Contains("pp"))
            {
                symbolLength = 2;
            }
            return symbolLength;
        }

        /// <summary>
        /// Defines the visible range as the report range widened by the label offsets. With Max 120
        /// and LabelOffsetMax 15, VisibleMax evaluates to 135. These are formulas, so they follow
        /// later changes to the underlying names.
        /// </summary>
        public void SetReportVisibleMinAndMax()
        {
            var formula = name + "Max + " + name + "LabelOffsetMax";
            WorksheetHelpers.AddNameToActiveWorksheet(name + "VisibleMax", formula, true);
            formula = name + "Min - " + name + "LabelOffsetMin";
            WorksheetHelpers.AddNameToActiveWorksheet(name + "VisibleMin", formula, true);
        }

        /// <summary>
        /// Finds a chart by selecting each group item in turn and asking Excel for the active
        /// chart, so this changes the user's selection. Items that cannot be selected are skipped.
        /// It returns the first chart found, or null when no item yields one.
        /// </summary>
        private Chart GetAChartFromTheGroup()
        {
            GroupShapes groupShapes = null;
            try
            {
                groupShapes = group.GroupItems;
                for (int i = 1; i <= groupShapes.Count; i++)
                {
                    Microsoft.Office.Interop.Excel.Shape groupItem = groupShapes.Item(i);
                    try
                    {
                        groupItem.Select();
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    finally
                    {
                        Helpers.Helpers.ReleaseComObject(groupItem);
                    }
                    Chart chart = ChartHelpers.GetActiveChart();
                    if (chart != null)
                    {
                        return chart;
                    }
                }
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(groupShapes);
            }
            return null;
        }

        /// <summary>
        /// Hands every non-null chart the report id and the sheet-qualified prefix.
        /// </summary>
        protected void SetVisualizationsMinimumMaximum()
        {
            foreach (var visualization in visualizations.Where(visualization => visualization != null))
            {
                visualization.AddToGroup(id, ReportPrefix);
            }
        }

        /// <summary>
        /// Stores the ToString text under the custom property "RE{id}". Its keys (ReportType,
        /// NumberOfVisualizations, HasHighlights) are the ones ParseProperties looks up.
        /// </summary>
        protected void SaveReportProperties()
        {
            CustomPropertiesHelpers.AddCustomProperty("RE" + id, ToString());
        }

        /// <summary>
        /// Detaches the charts first, each going back to its own label-offset calculation. The
        /// report is then dropped from the add-in's collection and its data cleared, and the active
        /// sheet is recalculated when one exists.
        /// </summary>
        public virtual void Ungroup()
        {
            RemoveVisualizationsFromGroup();
            AddinModule.CurrentInstance.reports.Remove(id);
            ReportHelpers.ClearReportData(id);
            var worksheet = WorksheetHelpers.GetActiveWorksheet();
            worksheet?.Calculate();
        }

        private void RemoveVisualizationsFromGroup()
        {
            foreach (var visualization in visualizations)
            {
                visualization.RemoveFromGroup();
                visualization.SetLabelOffsetCalculation();
            }
        }

        /// <summary>
        /// Runs one action on every chart that satisfies the condition, then the optional follow-up
        /// once. UDF calculation is suspended for the duration, along with whichever of Excel
        /// calculation and screen updating was requested. The finally block restores exactly the
        /// state that was suspended, using the same branch choice. Exceptions are logged, not
        /// rethrown, so callers cannot tell whether every chart was updated.
        /// </summary>
        public void ApplyReportSetting(Action<Chart> applyChartSetting, Func<Chart, bool> condition, Action additionalSettings, bool disableCalculations, bool disableScreenUpdating)
        {
            var excelState = new ExcelHandlers.ExcelState();
            try
            {
                AddinModule.CurrentInstance.disableUdfCalculations = true;
                if (disableCalculations & disableScreenUpdating)
                {
                    excelState.DisableCalulationsAndScreenUpdating();
                }
                else if (disableCalculations)
                {
                    excelState.DisableCalculations();
                }
                else if (disableScreenUpdating)
                {
                    excelState.DisableScreenUpdating();
                }
                foreach (var visualization in visualizations.Where(condition))
                {
                    applyChartSetting(visualization);
                }
                if (additionalSettings != null)
                {
                    additionalSettings();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }
            finally
            {
                AddinModule.CurrentInstance.disableUdfCalculations = false;
                if (disableCalculations & disableScreenUpdating)
                {
                    excelState.RestoreCalculationsAndScreenUpdating();
                }
                else if (disableCalculations)
                {
                    excelState.RestoreCalculations();
                }
                else if (disableScreenUpdating)
                {
                    excelState.RestoreScreenUpdating();
                }
            }
        }

        /// <summary>
        /// Adds the category highlight to every non-null chart and then marks the report as
        /// highlighted, which is persisted when saveProperties is on.
        /// </summary>
        public void AddHighlights(string category)
        {
            Action<Chart> action = chart => chart.AddHighlight(category);
            ApplyReportSetting(action, ChartHelpers.IsNotNull, null, true, true);
            HasHighlights = true;
        }

        public void DeleteHighlights(string category)
        {
            if (!HasHighlights)
            {
                return;
            }
            Action<Chart> action = chart =>
            {
                // A null or empty category removes all highlights from the chart; otherwise only
                // that category's highlight is removed.
                if (string.IsNullOrEmpty(category))
                {
                    chart.DeleteHighlight();
                }
                else
                {
                    chart.DeleteHighlight(category);
                }
            };
            ApplyReportSetting(action, ChartHelpers.IsNotNull, null, true, true);
            // The flag is recomputed from the charts that remain, so it stays true while any chart
            // still carries a highlight.
            HasHighlights = visualizations.Where(visualization => visualization.IsChartNotNull).Any(v => v.hasHighlight);
        }

        public void ApplyStyle(Standards.Style selectedStyle)
        {
            //These values need to be here since AddinModule.CurrentInstance.ExcelApp.Selection 
            //changes values after the first change of Style
            object selection = AddinModule.CurrentInstance.ExcelApp.Selection;
            Action<Chart> applyStyle = chart =>
            {
                chart.Style = selectedStyle;
            };
            // Restores the selection captured before the loop, once all styles have been applied.
            Action additionalSettings = () => { dynamic dyn = selection; dyn.Select(); };
            // Only screen updating is suspended here; calculation keeps running while styles
            // change.
            ApplyReportSetting(applyStyle, ChartHelpers.IsNotNull, additionalSettings, false, true);
        }

        public void SetKpiMeaning(KpiMeaning kpiMeaning)
        {
            Action<Chart> action = chart => chart.SetKpiMeaning(kpiMeaning);
            ApplyReportSetting(action, ChartHelpers.IsNotNull, null, false, true);
        }

        internal virtual void AddDifferenceHighlight()
        {
            // Only charts whose difference position is 0 or 1 get a new highlight; the highlight
            // is created at that position and then added by number.
            Action<Chart> action = chart =>
            {
                var differenceNumber = chart.GetDifferenceNumber();
                var differencePosition = chart.GetDifferencePosition();
                if (differencePosition > 1)
                {
                    return;
                }
                chart.CreateDifferenceHighlight(differenceNumber, differencePosition);
                chart.AddDifferenceHighlight(differenceNumber);
            };
            ApplyReportSetting(action, ChartHelpers.IsNotNull, null, true, true);
        }
        
        internal virtual void DeleteDifferenceHighlightAtPosition(int position)
        {
            Action<Chart> action = chart => chart.DeleteDifferenceHighlightAtPosition(position);
            ApplyReportSetting(action, ChartHelpers.IsNotNull, null, true, true);
        }

        /// <summary>
        /// Runs only on charts that already have difference highlights. Each chart with a highlight
        /// at the given position receives a copy of the supplied highlight and then applies that
        /// copy's parameters by its index.
        /// </summary>
        internal void SetDifferenceHighlightParameters(DifferenceHighlight differenceHighlight, int position)
        {
            Action<Chart> action = chart =>
            {
                var d = chart.GetDifferenceHighlightFromPosition(position);
                if (d == null)
                {
                    return;
                }
                d = differenceHighlight.Copy(chart);
                chart.SetDifferenceHighlightParameters(d.index);
            };
            ApplyReportSetting(action, ChartHelpers.HasDifferenceHighlight, null, true, true);
        }

        internal void SetShowDifferenceLabel(ShowDifferenceLabel showDifferenceLabel, int position)
        {
            Action<Chart> action = chart =>
            {
                var d = chart.GetDifferenceHighlightFromPosition(position);
                if (d != null)
                {
                    d.ShowLabel = showDifferenceLabel;
                }
            };
            ApplyReportSetting(action, ChartHelpers.HasDifferenceHighlight, null, true, true);
        }

        public void SetDifferenceHighlightKpiMeaning(KpiMeaning kpiMeaning, int position)
        {
            Action<Chart> action = chart =>
            {
                var d = chart.GetDifferenceHighlightFromPosition(position);
                if (d == null)
                {
                    return;
                }
                chart.SetDifferenceHighlightKpiMeaning(kpiMeaning, d.index);
            };
            // Neither calculation nor screen updating is suspended for this change.
            ApplyReportSetting(action, ChartHelpers.HasDifferenceHighlight, null, false, false);
        }

        /// <summary>
        /// Flips only variance charts whose current Absolute flag equals the argument; the others
        /// are left as they are. Afterwards the label offsets are recomputed and the sheet
        /// recalculated, since the label format depends on absolute versus relative mode.
        /// </summary>
        public void ToggleRelativeAbsolute(bool absolute)
        {
            var worksheet = WorksheetHelpers.GetActiveWorksheet();
            Action<Chart> action = chart =>
            {
                var variance = chart as VarianceChart;
                if (variance != null && variance.Absolute == absolute)
                {
                    variance.ToggleRelativeAbsolute();
                }
            };
            var additionalSettings = new Action(SetReportLabelOffset);
            ApplyReportSetting(action, ChartHelpers.IsNotNull, additionalSettings, true, true);
            worksheet.Calculate();
        }

        /// <summary>
        /// Flips the suppress flag only on part-to-whole charts whose current value equals the
        /// argument, reformats them, and recomputes label offsets.
        /// </summary>
        public void ToggleSuppressSmallLabels(bool supressLabels)
        {
            Action<Chart> action = chart =>
            {
                var partToWholeChart = chart as PartToWholeChart;
                if (partToWholeChart != null && partToWholeChart.SupressLabels == supressLabels)
                {
                    partToWholeChart.SupressLabels = !supressLabels;
                    partToWholeChart.SetFormat();
                }
            };
            var additionalSettings = new Action(SetReportLabelOffset);
            ApplyReportSetting(action, ChartHelpers.IsNotNull, additionalSettings, true, true);
        }

        /// <summary>
        /// Only part-to-whole charts get the legend; the cast yields null for other chart types and
        /// they are skipped.
        /// </summary>
        public void AddFirstPointLegend()
        {
            Action<Chart> action = chart =>
            {
                var partToWholeChart = chart as PartToWholeChart;
                partToWholeChart?.AddFirstPointLegend();
            };
            var additionalSettings = new Action(SetReportLabelOffset);
            ApplyReportSetting(action, ChartHelpers.IsNotNull, additionalSettings, true, true);
        }

        public void AddLastPointLegend()
        {
            Action<Chart> action = chart =>
            {
                var partToWholeChart = chart as PartToWholeChart;
                partToWholeChart?.AddLastPointLegend();
            };
            ApplyReportSetting(action, ChartHelpers.IsNotNull, null, true, true);
        }

        /// <summary>
        /// Sets either the absolute or the relative format on every non-null chart and reformats
        /// it. It then recomputes the label offsets, since label width depends on the format, and
        /// recalculates the active sheet.
        /// </summary>
        public void SetFormat(string format, bool absolute)
        {
            Action<Chart> action = chart =>
            {
                if (absolute)
                {
                    chart.AbsoluteFormat = format;
                }
                else
                {
                    chart.RelativeFormat = format;
                }
                chart.SetFormat();
            };
            var additionalSettings = new Action(SetReportLabelOffset);
            ApplyReportSetting(action, ChartHelpers.IsNotNull, additionalSettings, true, true);
            var worksheet = WorksheetHelpers.GetActiveWorksheet();
            worksheet.Calculate();
        }

        /// <summary>
        /// Detaches every chart, including ones the null check would skip, then unregisters and
        /// clears the report and releases the group object. The release comes last because the
        /// group is not used after that.
        /// </summary>
        protected void DeleteReport()
        {
            Action<Chart> action = chart => chart.DeleteVisualizationFromReport();
            Action additionalSettings = () =>
            {
                AddinModule.CurrentInstance.reports.Remove(id);
                ReportHelpers.ClearReportData(id);
                ReleaseObjects();
            };
            ApplyReportSetting(action, ChartHelpers.AllCharts, additionalSettings, true, true);
        }

        /// <summary>
        /// Only charts whose size changed are resized, but the label offsets are always recomputed
        /// afterwards because the widest chart may have changed.
        /// </summary>
        public void ReportOnResize()
        {
            Action<Chart> action = chart => chart.ChartOnResize();
            var additionalSettings = new Action(SetReportLabelOffset);
            Func<Chart, bool> condition = chart => chart.HasSizeChanged();
            ApplyReportSetting(action, condition, additionalSettings, true, true);
        }


        /// <summary>
        /// The limit overloads apply only to plus-minus-dot charts. They differ in input: an R1C1
        /// reference string, a Range or a fixed number.
        /// </summary>
        public void SetMinLimit(string r1C1Value)
        {
            Action<Chart> action = chart => (chart as PlusMinusDotChart)?.AddMinLimitR1C1(r1C1Value);
            ApplyReportSetting(action, ChartHelpers.IsPlusMinusDotChart, null, true, true);
        }


        public void SetMaxLimit(Range range)
        {
            Action<Chart> action = chart => (chart as PlusMinusDotChart)?.AddMaxLimit(range);
            ApplyReportSetting(action, ChartHelpers.IsPlusMinusDotChart, null, true, true);
        }

        public void SetMinLimit(double value)
        {
            Action<Chart> action = chart => (chart as PlusMinusDotChart)?.AddMinLimit(value);
            ApplyReportSetting(action, ChartHelpers.IsPlusMinusDotChart, null, true, true);
        }


        public void SetMaxLimit(string value)
        {
            Action<Chart> action = chart => (chart as PlusMinusDotChart)?.AddMaxLimitR1C1(value);
            ApplyReportSetting(action, ChartHelpers.IsPlusMinusDotChart, null, true, true);
        }

        /// <summary>
        /// Adds the break to every contribution chart, then refreshes the report's own break names
        /// from the updated charts.
        /// </summary>
        internal void AddPositiveBreak(double value)
        {
            Action<Chart> action = chart => (chart as ContributionChart)?.AddPositiveBreak(value, true);
            var additionalSettings = new Action(SetBreaks);
            ApplyReportSetting(action, ChartHelpers.IsContributionChart, additionalSettings, true, true);
        }

        internal void AddNegativeBreak(double value)
        {
            Action<Chart> action = chart => (chart as ContributionChart)?.AddNegativeBreak(value, true);
            var additionalSettings = new Action(SetBreaks);
            ApplyReportSetting(action, ChartHelpers.IsContributionChart, additionalSettings, true, true);
        }

        /// <summary>
        /// Returns the smallest cumulative minimum across contribution charts, or double.MaxValue
        /// when the report has none.
        /// </summary>
        internal double GetMinCumulativeValue()
        {
            var min = double.MaxValue;
            foreach (var visualization in visualizations.Where(ChartHelpers.IsContributionChart))
            {
                var contributionChart = visualization as ContributionChart;
                if (contributionChart != null)
                {
                    var value = contributionChart.GetMinCumulativeValue();
                    if (value < min)
                    {
                        min = value;
                    }
                }
            }
            return min;
        }

        /// <summary>
        /// Merges each contribution chart's cumulative range. The result starts inverted (Min =
        /// double.MaxValue, Max = double.MinValue), so with no contribution charts it comes back
        /// unchanged.
        /// </summary>
        internal ContributionCumulative GetCumulativeValue()
        {
            var cumulative = new ContributionCumulative {Min = double.MaxValue, Max = double.MinValue};
            foreach (var visualization in visualizations.Where(ChartHelpers.IsContributionChart))
            {
                var contributionChart = visualization as ContributionChart;
                if (contributionChart != null)
                {
                    var c = contributionChart.GetContributionCumulative();
                    if (c.Max > cumulative.Max)
                    {
                        cumulative.Max = c.Max;
                    }
                    if (c.Min < cumulative.Min)
                    {
                        cumulative.Min = c.Min;
                    }
                }
            }
            return cumulative;
        }
        /// <summary>
        /// Largest cumulative maximum across contribution charts, or double.MinValue when there are
        /// none.
        /// </summary>
        internal double GetMaxCumulativeValue()
        {
            var max = double.MinValue;
            foreach (var visualization in visualizations.Where(ChartHelpers.IsContributionChart))
            {
                var contributionChart = visualization as ContributionChart;
                if (contributionChart != null)
                {
                    var value = contributionChart.GetContributionCumulative().Max;
                    if (value > max)
                    {
                        max = value;
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// The chart is looked up by id and removed by reference. The count is decremented and
        /// cleanup runs only when it was actually in the list, so an unknown id changes nothing.
        /// </summary>
        public void RemoveChartFromReport(int chartId)
        {
            var chart = ChartHelpers.GetChart(chartId);
            if (visualizations.Remove(chart))
            {
                NumberOfVisualizations--;
                CleanUpReport();
            }
        }

        /// <summary>
        /// Smallest left and top over all chart areas, clamped to at least 0 and truncated to whole
        /// points. Each ChartArea COM object is released after it is read.
        /// </summary>
        internal Forms.Position GetTopLeftPositionFromCharts()
        {
            double minLeft = double.MaxValue;
            double minTop = double.MaxValue;
            foreach (var chart in visualizations)
            {
                var chartArea = chart.chart.ChartArea;
                var left = chartArea.Left;
                if (left < minLeft)
                {
                    minLeft = left;
                }
                var top = chartArea.Top;
                if (top < minTop)
                {
                    minTop = top;
                }
                Helpers.Helpers.ReleaseComObject(chartArea);
            }
            // Truncation via the int cast means a left of 12.7 becomes 12.
            return new Forms.Position { Left = (int)Math.Max(0, minLeft), Top = (int)Math.Max(0, minTop) };
        }

        /// <summary>
        /// Produces the persisted property text, for example "ReportType:SmallMultiples
        /// NumberOfVisualizations:3 HasHighlights:False", which SaveReportProperties stores.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("ReportType:" + reportType);
            sb.Append(" NumberOfVisualizations:" + NumberOfVisualizations);
            sb.Append(" HasHighlights:" + HasHighlights);
            return sb.ToString();
        }

        /// <summary>
        /// Releases only the group shape; the charts in the list are not released here.
        /// </summary>
        public void ReleaseObjects()
        {
            Helpers.Helpers.ReleaseComObject(group);
        }
    }
}
