/*
 * Upgrades the active worksheet to 2.2.0 in a fixed order. Stored structure-chart properties are
 * rewritten first, before any chart is loaded. The loaded charts then pass through steps that
 * rebuild contribution series, reset small-multiple sort columns, replace delimiter named ranges
 * on horizontal charts, rebuild plus-minus dot outlier labels and rename difference highlights.
 * The same chart objects are used by every step and are saved and released together at the end. An
 * exception from any step other than the per-chart delimiter step stops the remaining steps and is
 * only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.Reporting;
using MimeRo.Standards;
using MimeRo.VisualizationLogic;
using MimeRo.VisualizationLogic.SeriesConstructors;
using Excel = Microsoft.Office.Interop.Excel;

namespace MimeRo.Migration {
    internal class MigrationTo_2_2_0 : Migration {
        private const string MigrationVersion = "2.2.0";

        public MigrationTo_2_2_0()
            : base(MigrationVersion) {
        }

        public override void Execute() {
            LogHelper.Write(DebugLogger.LogOutput.Events, string.Format("Migrating sheet: {0} to: {1}", WorksheetHelpers.GetActiveWorksheetName(), MigrationVersion));
            try {
                // Works on the raw custom property strings, so it runs before LoadCharts reads any
                // chart.
                MigrateContributionStructureDataAndNames();
                Dictionary<int, Chart> charts = ChartHelpers.LoadCharts();
                // Where returns a lazy sequence, so the predicate runs only when
                // MigrateContributionCharts iterates it.
                IEnumerable<Chart> contributionCharts = charts.Values.Where(ChartHelpers.IsContributionChart);
                MigrateContributionCharts(contributionCharts);
                MigrateReportPreviousYearSortMetric();
                MigrateChartsWithDelimiters(charts);
                IEnumerable<Chart> plusMinusDotCharts = charts.Values.Where(ChartHelpers.IsPlusMinusDotChart);
                MigratePlusMinusDotOutliers(plusMinusDotCharts);
                IEnumerable<Chart> chartsWithDifferenceHighlights = charts.Values.Where(ChartHelpers.HasDifferenceHighlight);
                MigrateDifferenceHighlights(chartsWithDifferenceHighlights);
                // Version values set by the earlier steps are persisted here, once per chart,
                // after all steps have run.
                foreach (var chart in charts.Values) {
                    chart.SaveCustomProperties();
                    chart.ReleaseObjects();
                }
            }
            catch (Exception e) {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(e));
            }
        }

        /// <summary>
        /// Keys starting with "VI" hold a chart's properties, and "DA" plus the same id holds its
        /// data. For example, key "VI7" gives id 7 and data key "DA7". Enum.Parse throws on an
        /// unknown ChartTask text and int.Parse throws on a non-numeric suffix, which aborts the
        /// whole Execute. Charts without a matching "DA" entry are skipped.
        /// </summary>
        private void MigrateContributionStructureDataAndNames() {
            Dictionary<string, string> allCustomProperties = CustomPropertiesHelpers.GetAllChartCustomPropertiesAndData();
            foreach (var keyVal in allCustomProperties) {
                if (keyVal.Key.StartsWith("VI")) {
                    Dictionary<string, string> chartProperties = CustomPropertiesHelpers.ParseProperties(keyVal.Value);
                    string chartTask = null;
                    if (chartProperties.TryGetValue("ChartTask", out chartTask)) {
                        if ((ChartTask)Enum.Parse(typeof(ChartTask), chartTask) == ChartTask.Structure) {
                            // Substring(2) drops the two-letter "VI" prefix, so "VI12" yields 12.
                            int id = int.Parse(keyVal.Key.Substring(2));
                            string dataProperites = null;
                            if (allCustomProperties.TryGetValue("DA" + id, out dataProperites)) {
                                Dictionary<string, string> dataProperties = CustomPropertiesHelpers.ParseProperties(dataProperites);
                                MigrateData(id, chartProperties, dataProperties);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a qualifying chart, the first data property is renamed to "S1" and the data is
        /// re-saved as segment data under the same id. The range named VI{id}_ComparisonColumn1
        /// then gets a second name, VI{id}_Segment1, referring to the same cells.
        /// </summary>
        private void MigrateData(int id, Dictionary<string, string> chartProperties, Dictionary<string, string> dataProperties) {
            if (ShouldMigrateComparisonToSegment(id, chartProperties, dataProperties)) {
                LogHelper.Write(DebugLogger.LogOutput.Events, string.Format("Migrating contribution chart data: {0}", id));
                var property = dataProperties.First();
                dataProperties.Remove(property.Key);
                // Dictionary.Add throws if an "S1" key is already present.
                dataProperties.Add("S1", property.Value);
                var data = new VisualizationDataSegments(dataProperties);
                data.SaveData(id);
                var namedRange = WorksheetHelpers.GetNameFromActiveWorksheet("VI" + id + "_ComparisonColumn1");
                WorksheetHelpers.AddRangeNameToActiveWorksheet("VI" + id + "_Segment1", namedRange.RefersToRange);
            }
        }

        /// <summary>
        /// Dependency charts always qualify. Deviation charts qualify only when their variance data
        /// has no base, and in that case their stored options are switched to ContributionBridge as
        /// a side effect. If "ChartOptions" is missing, the string stays null and Enum.Parse
        /// throws.
        /// </summary>
        private bool ShouldMigrateComparisonToSegment(int id, Dictionary<string, string> chartProperties, Dictionary<string, string> dataProperties) {
            string chartOptionsString = null;
            chartProperties.TryGetValue("ChartOptions", out chartOptionsString);
            ChartOptions chartOptions = (ChartOptions)Enum.Parse(typeof(ChartOptions), chartOptionsString);
            if (chartOptions == ChartOptions.ContributionDependency) {
                return true;
            }
            else if (chartOptions == ChartOptions.ContributionDeviation) {
                VisualizationDataVariance varianceData = new VisualizationDataVariance(dataProperties);
                if (!varianceData.HasBase) {
                    // This rewrites the stored property directly. The chartProperties dictionary
                    // passed in still holds the old option.
                    ChangeChartOptionsToBridge(id);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A plain text replace on the whole serialized property string changes every occurrence of
        /// "ContributionDeviation" in that value.
        /// </summary>
        private void ChangeChartOptionsToBridge(int id) {
            string customProperty = CustomPropertiesHelpers.GetCustomPropertyValue("VI" + id);
            CustomPropertiesHelpers.AddCustomProperty("VI" + id, customProperty.Replace("ContributionDeviation", "ContributionBridge"));
        }

        /// <summary>
        /// Rebuilds each contribution chart's cumulative, offset, fix, deviation, label and
        /// axis-offset series through its constructor. Deviation charts read their scenario from
        /// the first comparison column. All other options read it from the first segment.
        /// </summary>
        private void MigrateContributionCharts(IEnumerable<Chart> charts) {
            foreach (var chart in charts) {
                ContributionChart contributionChart = chart as ContributionChart;
                if (contributionChart == null) { return; };
                LogHelper.Write(DebugLogger.LogOutput.Events, string.Format("Migrating contribution chart: {0}", chart.id));
                ContributionConstructor constructor = contributionChart.constructor;
                var data = contributionChart.data;
                string prefix = contributionChart.GetPrefix(contributionChart.IsInReport);
                // The prefix from GetPrefix is replaced by the chart's own prefix when the chart
                // has no break, or when it is grouped with a chart-only break.
                if (contributionChart.DoesntHaveBreak() || contributionChart.GroupedChartWithChartOnlyBreak()) {
                    prefix = contributionChart.chartPrefix;
                }
                // Each break side uses the computed prefix only if that side has a break and the
                // chart is not grouped with a chart-only break. Otherwise it falls back to
                // chartPrefix.
                string positiveBreakPrefix = contributionChart.HasPositiveBreak && !contributionChart.GroupedChartWithChartOnlyBreak() ? prefix : contributionChart.chartPrefix;
                string negativeBreakPrefix = contributionChart.HasNegativeBreak && !contributionChart.GroupedChartWithChartOnlyBreak() ? prefix : contributionChart.chartPrefix;

                if (contributionChart.ChartOptions == ChartOptions.ContributionDeviation) {
                    constructor.SetCumulative();
                    constructor.SetOffset(negativeBreakPrefix, positiveBreakPrefix);
                    // Fix series names join a fixed word with the scenario; for scenario value S
                    // they are "FixPositiveS" and "FixNegativeS".
                    constructor.SetFix(true, "FixPositive" + data.ComparisonColumn1.scenario, prefix, Segment.First);
                    constructor.SetFix(false, "FixNegative" + data.ComparisonColumn1.scenario, prefix, Segment.First);
                    constructor.SetDeviations(data.ComparisonColumn1.scenario.ToString(), Segment.First);
                    constructor.SetLabels(contributionChart.Absolute, contributionChart.AbsoluteFormat, contributionChart.RelativeFormat);
                }
                else {
                    // The segment path indexes segments[0] and passes segment number 1, so it
                    // throws when the data has no segments.
                    constructor.SetCumulativeSegments();
                    constructor.SetOffsetSegments(negativeBreakPrefix, positiveBreakPrefix);
                    constructor.SetFixSegments(true, 1, "FixPositive" + data.segments[0].scenario, prefix);
                    constructor.SetFixSegments(false, 1, "FixNegative" + data.segments[0].scenario, prefix);
                    constructor.SetDeviationsSegment(1, data.segments[0].scenario.ToString());
                    constructor.SetLabelsSegments(contributionChart.Absolute, contributionChart.AbsoluteFormat, contributionChart.RelativeFormat);

                }

                constructor.SetAxisOffsetSeries();

                contributionChart.Version = MigrationVersion;

                // Saved here and again at the end of Execute.
                contributionChart.SaveCustomProperties();
            }
        }

        /// <summary>
        /// Loads reports with the argument false. For small multiples, any sort column starting
        /// with "Previous" is set to "PreviousYear". A column already equal to "PreviousYear" is
        /// reassigned unchanged.
        /// </summary>
        private void MigrateReportPreviousYearSortMetric() {
            Dictionary<int, Report> reports = ReportHelpers.LoadReports(false);
            foreach (var report in reports.Values) {
                if (report is SmallMultiples) {
                    SmallMultiples smallMultiple = report as SmallMultiples;
                    if (smallMultiple.SortColumn.StartsWith("Previous")) {
                        LogHelper.Write(DebugLogger.LogOutput.Events, string.Format("Migrating report sort metric on report: {0}", report.id));
                        smallMultiple.SortColumn = "PreviousYear";
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other steps, each chart has its own try/catch, so one failing chart is logged
        /// and the rest are still migrated.
        /// </summary>
        private void MigrateChartsWithDelimiters(Dictionary<int, Chart> charts) {
            foreach (var chart in charts.Values) {
                if (chart.IsHorizontalChart()) {                     //Delimiters only in horizontal charts
                    try {
                        LogHelper.Write(DebugLogger.LogOutput.Events, string.Format("Migrating chart: {0} with delimiter", chart.id));
                        MigrateDelimiter(chart);
                    }
                    catch (Exception e) {
                        LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(e));
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the delimiter migration by chart task. Structure, part-to-whole and plus-minus
        /// charts have their old delimiter named ranges deleted and their delimiter series given
        /// constant values and restyled. Variance ACT charts only get delimiters set and styled.
        /// Variance and VarianceArea charts are left unchanged, and unlisted tasks return early.
        /// </summary>
        private void MigrateDelimiter(Chart chart) {
            Dictionary<string, Excel.Series> seriesCollection = chart.GetSeries();
            switch (chart.ChartTask) {
                case ChartTask.Structure:
                    TimeAndStructureChart timeAndStructureChart = chart as TimeAndStructureChart;
                    if (timeAndStructureChart == null) { return; }
                    TimeAndStructureConstructor timeAndStructureConstructor = timeAndStructureChart.constructor;
                    
                    if (timeAndStructureChart.ChartOptions == ChartOptions.Single) {
                        // In Single mode every segment after the first gets a delimiter at
                        // position j + 1. For example, three segments produce delimiters at
                        // positions 2 and 3.
                        for (int j = 1; j < timeAndStructureChart.data.segments.Count; j++) {
                            string scenario = timeAndStructureChart.data.segments[j].scenario.ToString();
                            timeAndStructureConstructor.SetDelimiter(scenario, j + 1);
                            WorksheetHelpers.DeleteNameFromActiveWorksheet(chart.chartPrefix + scenario + "Delimiter");
                        }
                    }
                    else {
                        // Other options handle at most one delimiter, at position 2, taken from
                        // the second comparison column.
                        if (timeAndStructureChart.data.HasSecondSegment) {
                            string scenario = timeAndStructureChart.data.ComparisonColumn2.scenario.ToString();
                            timeAndStructureConstructor.SetDelimiter(scenario, 2);
                            WorksheetHelpers.DeleteNameFromActiveWorksheet(chart.chartPrefix + scenario + "Delimiter");
                        }
                    }
                    // Every series whose name contains "Delimiter" gets the array constant {0}, a
                    // single zero, instead of a range reference.
                    foreach (Excel.Series tempSeries in seriesCollection.Values) {
                        if (tempSeries.Name.Contains("Delimiter")) {
                            tempSeries.Values = "={0}";
                        }
                    }
                    timeAndStructureChart.ApplyStyleToDelimiters(seriesCollection);
                    chart.Version = MigrationVersion;
                    break;
                case ChartTask.PartToWhole:
                    PartToWholeChart partToWholeChart = chart as PartToWholeChart;
                    // Only charts with first-class categories get their four fixed delimiter
                    // series restyled and named ranges deleted. The version is set in either case.
                    if (partToWholeChart.IsHorizontalChart() && partToWholeChart.data.HasCategoriesClass1) {
                        foreach (Excel.Series tempSeries in seriesCollection.Values) {
                            if (tempSeries.Name.Contains("Delimiter")) {
                                tempSeries.Values = "={0}";
                            }
                        }
                        StyleApplicator.ApplyStyleToDelimiter(seriesCollection, "DelimiterPreviousYear", partToWholeChart.Style);
                        StyleApplicator.ApplyStyleToDelimiter(seriesCollection, "DelimiterActual", partToWholeChart.Style);
                        StyleApplicator.ApplyStyleToDelimiter(seriesCollection, "DelimiterForecast", partToWholeChart.Style);
                        StyleApplicator.ApplyStyleToDelimiter(seriesCollection, "DelimiterTarget", partToWholeChart.Style);

                        WorksheetHelpers.DeleteNameFromActiveWorksheet(partToWholeChart.chartPrefix + "DelimiterPreviousYear");
                        WorksheetHelpers.DeleteNameFromActiveWorksheet(partToWholeChart.chartPrefix + "DelimiterActual");
                        WorksheetHelpers.DeleteNameFromActiveWorksheet(partToWholeChart.chartPrefix + "DelimiterForecast");
                        WorksheetHelpers.DeleteNameFromActiveWorksheet(partToWholeChart.chartPrefix + "DelimiterTarget");
                    }
                    chart.Version = MigrationVersion;
                    break;
                case ChartTask.PlusMinus:
                    PlusMinusChart plusMinusChart = chart as PlusMinusChart;
                    if (plusMinusChart == null) {
                        return;
                    }
                    else {
                        PlusMinusConstructor constructor = plusMinusChart.constructor;
                        MigratePlusMinusChart(plusMinusChart, constructor, seriesCollection);
                    }
                    break;
                case ChartTask.PlusMinusDot:
                    PlusMinusDotChart plusMinusDotChart = chart as PlusMinusDotChart;
                    if (plusMinusDotChart == null) {
                        return;
                    }
                    else {
                        PlusMinusConstructor constructor = plusMinusDotChart.constructor;
                        MigratePlusMinusChart(plusMinusDotChart, constructor, seriesCollection);
                    }
                    break;
                case ChartTask.VarianceACT:
                    VarianceACTHorizontalChart varianceACTHorizontalChart = chart as VarianceACTHorizontalChart;
                    if (varianceACTHorizontalChart == null) { return; }
                    VarianceACTHorizontalConstructor varianceACTHorizontalConstructor = varianceACTHorizontalChart.constructor;
                    // Variance ACT delimiters are set per segment. The second segment is handled
                    // only when the data has one.
                    varianceACTHorizontalConstructor.SetDelimiters(Segment.First, varianceACTHorizontalChart.data.ComparisonColumn1.scenario.ToString());
                    if (varianceACTHorizontalChart.data.HasSecondSegment) {
                        varianceACTHorizontalConstructor.SetDelimiters(Segment.Second, varianceACTHorizontalChart.data.ComparisonColumn2.scenario.ToString());
                    }
                    StyleApplicator.ApplyStyleToDelimiter(seriesCollection, "DelimiterPreviousYear", varianceACTHorizontalChart.Style);
                    StyleApplicator.ApplyStyleToDelimiter(seriesCollection, "DelimiterActual", varianceACTHorizontalChart.Style);
                    StyleApplicator.ApplyStyleToDelimiter(seriesCollection, "DelimiterForecast", varianceACTHorizontalChart.Style);
                    StyleApplicator.ApplyStyleToDelimiter(seriesCollection, "DelimiterTarget", varianceACTHorizontalChart.Style);
                    break;
                case ChartTask.Variance:
                case ChartTask.VarianceArea:
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Shared by the PlusMinus and PlusMinusDot branches. Delimiter work happens only when the
        /// data has a second segment. The version is stamped either way.
        /// </summary>
        public static void MigratePlusMinusChart(Chart chart, PlusMinusConstructor constructor, Dictionary<string, Excel.Series> sc) {
            if (chart.data.HasSecondSegment) {
                constructor.SetDelimiter();
                StyleApplicator.ApplyStyleToDelimiter(sc, "Delimiter", chart.Style);
                foreach (Excel.Series tempSeries in sc.Values) {
                    if (tempSeries.Name.Contains("Delimiter")) {
                        // The series is given constant values before its old named range is
                        // deleted.
                        tempSeries.Values = "={0}";
                    }
                }
                WorksheetHelpers.DeleteNameFromActiveWorksheet(chart.chartPrefix + "Delimiter");
            }
            chart.Version = MigrationVersion;
        }

        /// <summary>
        /// Only dot charts that report outliers are touched. Label names are set once with the
        /// final argument true, then positive and negative labels 4 and 5 are added (four labels in
        /// all), then the names are set again with false. Finally the labels are formatted and
        /// plot-visible-only is toggled.
        /// </summary>
        private void MigratePlusMinusDotOutliers(IEnumerable<Chart> charts) {
            foreach (var chart in charts) {
                PlusMinusDotChart plusMinusDotChart = chart as PlusMinusDotChart;
                if (plusMinusDotChart != null && plusMinusDotChart.HasOutliers) {
                    PlusMinusConstructor constructor = plusMinusDotChart.constructor;
                    string prefix = plusMinusDotChart.GetPrefix(plusMinusDotChart.IsInReport);
                    var format = plusMinusDotChart.GetFormat();
                    var data = plusMinusDotChart.data;
                    // Both SetOutlierLabelNames calls use the same format, prefix and scenario
                    // range, read once above the loop.
                    constructor.SetOutlierLabelNames(plusMinusDotChart.Absolute, Segment.First, data.ComparisonColumn1.scenarioStart, data.ComparisonColumn1.scenarioEnd, format, prefix, true);
                    for (int i = 4; i <= 5; i++) {
                        constructor.AddOutlierLabel("Positive", i.ToString(), format);
                        constructor.AddOutlierLabel("Negative", i.ToString(), format);
                    }
                    constructor.SetOutlierLabelNames(plusMinusDotChart.Absolute, Segment.First, plusMinusDotChart.data.ComparisonColumn1.scenarioStart, plusMinusDotChart.data.ComparisonColumn1.scenarioEnd, format, prefix, false);
                    plusMinusDotChart.FormatOutlierDataLabels();
                    Helpers.Helpers.SafelyTogglePlotVisibleOnly(chart.chart);
                }
            }
        }

        /// <summary>
        /// Every difference highlight on each chart has its names regenerated with useMax false,
        /// keeping its own label flag and index.
        /// </summary>
        private void MigrateDifferenceHighlights(IEnumerable<Chart> charts) {
            foreach (var chart in charts) {
                DifferenceHighlightConstructor differenceHighlightConstructor = chart.differenceHighlightConstructor;
                foreach (var differenceHighlight in chart.differenceHighlights) {
                    differenceHighlightConstructor.SetDifferenceHighlightNames(differenceHighlight.ShowLabel, differenceHighlight.index, useMax: false);
                }
                // The version is stamped even when a chart's highlight list is empty.
                chart.Version = MigrationVersion;
            }
        }
    }
}
