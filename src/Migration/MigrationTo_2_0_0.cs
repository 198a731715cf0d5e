/*
 * Upgrades the active worksheet's charts to the 2.0.0 format. It first rewrites the stored
 * difference-highlight custom properties into per-highlight "DH" entries. It then loads every
 * chart and fixes three groups in place: charts with a difference highlight, structure line charts
 * and variance area charts. Label series and markers are rebuilt for the second and third groups.
 * Each migrated chart is stamped with the new version, and in the end every loaded chart is saved
 * and its objects released. Any exception stops the remaining steps and is only logged, so a
 * partly migrated sheet is possible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Excel;
using Series = Microsoft.Office.Interop.Excel.Series;
using Chart = MimeRo.VisualizationLogic.Chart;
using static MimeRo.DataParsing.VisualizationData.ChartDataHandlers.VisualizationData;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.Constants;
using MimeRo.Standards;
using MimeRo.VisualizationLogic;
using MimeRo.VisualizationLogic.DifferenceHighlight;
using MimeRo.VisualizationLogic.SeriesConstructors;


namespace MimeRo.Migration
{
    class MigrationTo_2_0_0 : Migration
    {
        /// <summary>
        /// Used for three things: the base migration's version, the log messages, and the Version
        /// stamped on each migrated chart.
        /// </summary>
        private const string MigrationVersion = "2.0.0";

        public MigrationTo_2_0_0()
            : base(MigrationVersion)
        {
        }

        /// <summary>
        /// Property migration runs before LoadCharts, so charts are loaded after the new DH entries
        /// are in the sheet's custom properties. A chart matching more than one filter below is
        /// migrated by each matching step in turn.
        /// </summary>
        public override void Execute()
        {
            LogHelper.Write(DebugLogger.LogOutput.Events,
                String.Format("Migrating sheet: {0} to: {1}", WorksheetHelpers.GetActiveWorksheetName(), MigrationVersion));
            
            try
            {
                if (DifferenceHighlightPropertiesMigrationNeeded())
                {
                    MigrateDifferenceHighlightProperties();
                }

                // The loaded dictionary is enumerated three times by lazy Where filters. Each
                // filter is evaluated only when its migration method iterates it.
                var loadedCharts = ChartHelpers.LoadCharts(false, false);
                var differenceHighlightCharts = loadedCharts.Values.Where(ChartHelpers.HasDifferenceHighlight);
                MigrateDifferenceHighlightCharts(differenceHighlightCharts);

                var timeAndStructureLineCharts = loadedCharts.Values.Where(IsTimeAndStructureLineChart);
                MigrateTimeAndStructureLineCharts(timeAndStructureLineCharts);

                var varianceAreaCharts = loadedCharts.Values.Where(ChartHelpers.IsVarianceAreaChart);
                MigrateVarianceAreaCharts(varianceAreaCharts);

                // This save-and-release pass runs only on success; after an exception the catch
                // block is reached first and no loaded chart is released here.
                foreach (var chart in loadedCharts.Values)
                {
                    chart.SaveCustomProperties();
                    chart.ReleaseObjects();
                }

            }
            catch (Exception exception)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(exception));
            }
        }

        /// <summary>
        /// Difference Highlight properties migration is needed when at least one Difference Highlight has
        /// a "ShowDifferenceLabel" property
        /// </summary>
        private bool DifferenceHighlightPropertiesMigrationNeeded()
        {
            // An empty result, for example when there is no active worksheet, yields false.
            foreach (var properties in GetPropertiesWithDifferenceHighlight())
            {
                string v;
                // TryGetValue leaves v null when the key is absent, so only a present key counts.
                properties.Value.TryGetValue("ShowDifferenceLabel", out v);
                if (v != null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a map from chart ID to the parsed property dictionary, for every "VI"-prefixed
        /// worksheet property whose chart has a difference highlight. Charts without one are left
        /// out entirely.
        /// </summary>
        private static Dictionary<int, Dictionary<string, string>> GetPropertiesWithDifferenceHighlight()
        {
            var worksheet = WorksheetHelpers.GetActiveWorksheet();
            var chartProperties = new Dictionary<int, Dictionary<string, string>>();

            if (worksheet == null)
                return chartProperties;

            foreach (CustomProperty customProperty in worksheet.CustomProperties)
            {
                if (IsChartProperty(customProperty.Name))
                {
                    var properties = CustomPropertiesHelpers.CreateDictionaryFromProperties(customProperty.Value);
                    if (ChartHasDifferenceHighlight(properties))
                    {
                        // The ID is everything after the two-letter prefix. A remainder that isn't
                        // a valid integer makes Int32.Parse throw, and two names parsing to the
                        // same ID make Add throw. Either way the exception ends up in Execute's
                        // catch.
                        var id = Int32.Parse(customProperty.Name.Substring(2)); // VI16 ==> 16
                        chartProperties.Add(id, properties);
                    }
                }
            }

            return chartProperties;
        }

        /// <summary>
        /// The prefix test is case-sensitive, so "vi16" is not treated as a chart property.
        /// </summary>
        private static bool IsChartProperty(string name)
        {
            return name.StartsWith("VI");
        }

        private static bool ChartHasDifferenceHighlight(Dictionary<string, string> properties)
        {
            string hasDifferenceHighlight;
            properties.TryGetValue("HasDifferenceHighlight", out hasDifferenceHighlight);
            if (hasDifferenceHighlight == null)
                return false;

            // The comparison is exact and case-sensitive: "True" qualifies, while "true" or "1" do
            // not.
            return hasDifferenceHighlight == "True";
        }

        /// <summary>
        /// In a new version of Difference Highlight we introduce full support for between segment
        /// differences. In order to migrate old charts, we need to update custom properties of the 
        /// sheets with older versions so that now even ones that were created with different 
        /// Difference Highlight have complete list of custom properties for between segment difference.
        /// </summary>
        public static void MigrateDifferenceHighlightProperties()
        {
            // Writes one new property per highlighted chart. The VI property itself is not
            // modified here.
            foreach (var dh in GetPropertiesWithDifferenceHighlight())
            {
                string v;

                var chartId = dh.Key;
                var properties = dh.Value;

                properties.TryGetValue("ShowDifferenceLabel", out v);
                ShowDifferenceLabel showLabel;
                // A missing ShowDifferenceLabel falls back to Relative. Enum.Parse is
                // case-sensitive and throws on an unknown name, which aborts the whole migration.
                if (v == null)
                {
                    showLabel = ShowDifferenceLabel.Relative;
                }
                else
                {
                    showLabel = (ShowDifferenceLabel)Enum.Parse(typeof(ShowDifferenceLabel), v);
                }
                
                properties.TryGetValue("DifferenceHighlightKpiMeaning", out v);
                KpiMeaning kpiMeaning;
                // A missing DifferenceHighlightKpiMeaning falls back to PositiveIsGood.
                if (v == null)
                {
                    kpiMeaning = KpiMeaning.PositiveIsGood;
                }
                else
                {
                    kpiMeaning = (KpiMeaning)Enum.Parse(typeof(KpiMeaning), v);
                }
                
                // The value is a space-separated list of Name:Value pairs, each enum rendered by
                // its ToString. The From and To sides both start as Category differences on
                // ComparisonColumn1 with no scenario. MigrateDifferenceHighlightCharts later sets
                // the scenarios from the chart's data.
                var dhProperties = new StringBuilder();
                dhProperties.Append("KpiMeaning:" + kpiMeaning);
                dhProperties.Append(" ShowLabel:" + showLabel);
                dhProperties.Append(" FromScenario:" + ChartConstant.Scenario.None);
                dhProperties.Append(" FromDataColumn:" + ChartConstant.DataColumn.ComparisonColumn1);
                dhProperties.Append(" FromType:" + ChartConstant.DifferenceType.Category);
                dhProperties.Append(" ToScenario:" + ChartConstant.Scenario.None);
                dhProperties.Append(" ToDataColumn:" + ChartConstant.DataColumn.ComparisonColumn1);
                dhProperties.Append(" ToType:" + ChartConstant.DifferenceType.Category);

                // The index is fixed at 1, so chart 16 gets the key "DH16_1". This is the same
                // index requested later through GetDifferenceHighlight(1).
                var index = 1;
                CustomPropertiesHelpers.AddCustomProperty(String.Format("DH{0}_{1}", chartId, index), dhProperties.ToString());
            }
        }

        /// <summary>
        /// For each chart, fills in the scenario of highlight 1 from the chart's data and renames
        /// the highlight series. It then stamps and saves the chart.
        /// </summary>
        private void MigrateDifferenceHighlightCharts(IEnumerable<Chart> charts)
        {
            foreach (var chart in charts)
            {
                LogHelper.Write(DebugLogger.LogOutput.Events, String.Format("Migrating chart: {0} with difference highlight", chart.id));

                var differenceHighlightConstructor = chart.differenceHighlightConstructor;
                var presentComparisonDataColumns = chart.data.GetSeriesColumns(chart);
                var differenceHighlight = chart.GetDifferenceHighlight(1);

                // Only a ComparisonColumn1 entry changes anything. The From and To scenarios both
                // become that column's scenario, replacing the None written during property
                // migration. If no such column is present, the saved scenarios stay unchanged.
                foreach (var presentComparisonDataColumn in presentComparisonDataColumns)
                {
                    if (presentComparisonDataColumn.dataColumn == ChartConstant.DataColumn.ComparisonColumn1)
                    {
                        differenceHighlight.from.differenceScenario = presentComparisonDataColumn.column.scenario;
                        differenceHighlight.to.differenceScenario = presentComparisonDataColumn.column.scenario;
                        differenceHighlight.SaveCustomProperties();
                    }
                }

                // Renaming runs for every chart, whether or not a scenario was updated above.
                differenceHighlightConstructor.SetDifferenceHighlightNames(
                    differenceHighlight.ShowLabel, differenceHighlight.index, false);

                chart.Version = MigrationVersion;
                chart.SaveCustomProperties();
            }
        }

        /// <summary>
        /// Find all time and structure line charts that have to have their series corrected, so that
        /// labels are displayed properly
        /// </summary>
        private bool IsTimeAndStructureLineChart(Chart chart)
        {
            return chart.ChartTask == ChartTask.Structure && chart.ChartShape == ChartShape.Line;
        }

        /// <summary>
        /// Charts that pass the filter but are not TimeAndStructureChart instances are skipped
        /// silently and keep their old version.
        /// </summary>
        private void MigrateTimeAndStructureLineCharts(IEnumerable<Chart> timeAndStructurLineCharts)
        {
            foreach (var chart in timeAndStructurLineCharts)
            {
                var timeChart = chart as TimeAndStructureChart;
                if (timeChart != null)
                {
                    LogHelper.Write(DebugLogger.LogOutput.Events,
                        String.Format("Migrating time and structure line chart: {0}", timeChart.id));

                    // Old label series are removed first so the rebuild below does not leave
                    // duplicates next to the newly added ones.
                    DeleteLabelSeries(timeChart);

                    var chartSeries = timeChart.GetSeries();
                    foreach (var series in chartSeries.Values)
                    {
                        // Line and base line series are on secondary axes so we need to move them to primary axes
                        if (series.AxisGroup != XlAxisGroup.xlPrimary)
                        {
                            series.Select();
                            series.AxisGroup = XlAxisGroup.xlPrimary;
                        }
                    }

                    // Single charts get one label series per data segment. All other options take
                    // the multiple-line path, which labels the comparison and base columns.
                    if (timeChart.ChartOptions == ChartOptions.Single)
                    {
                        MigrateSingleChart(timeChart);
                    }
                    else
                    {
                        MigrateMultipleChart(timeChart);
                    }

                    // The series are fetched again because the dictionary read before the rebuild
                    // no longer reflects the deleted and added label series.
                    chartSeries = timeChart.GetSeries();
                    timeChart.ApplyStyleToLabels(chartSeries);
                    timeChart.SetSeriesOrder();
                    timeChart.SetFormat();
                    timeChart.Version = MigrationVersion;
                    Helpers.Helpers.SafelyTogglePlotVisibleOnly(timeChart.chart);
                    chart.SaveCustomProperties();
                }
            }
        }

        /// <summary>
        /// Deletes every series whose name contains "Labels", a case-sensitive substring match.
        /// Matches are collected first and deleted only after the indexed loop: deleting inside the
        /// 1-based loop would shift later items down and skip some of them.
        /// </summary>
        private void DeleteLabelSeries(TimeAndStructureChart timeChart)
        {
            SeriesCollection seriesCollection = null;
            var invalidLabelsSeries = new List<Series>();
            try
            {
                seriesCollection = timeChart.chart.SeriesCollection();
                for (int i = 1; i <= seriesCollection.Count; i++)
                {
                    var series = seriesCollection.Item(i);
                    if (series.Name.Contains("Labels"))
                    {
                        invalidLabelsSeries.Add(series);
                    }
                    else
                    {
                        // Non-matching series are released at once; matched ones stay referenced
                        // until they are deleted.
                        Helpers.Helpers.ReleaseComObject(series);
                    }
                }

                foreach (var series in invalidLabelsSeries)
                {
                    try
                    {
                        series.Delete();
                    }
                    finally
                    {
                        // Each matched series is released even when its Delete throws, and that
                        // exception then leaves the method after the collection is released.
                        Helpers.Helpers.ReleaseComObject(series);
                    }
                }
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(seriesCollection);
            }
        }

        private void MigrateSingleChart(TimeAndStructureChart timeChart)
        {
            var constructor = timeChart.constructor;
            // Label indexes are 1-based: a chart with three segments calls SetLabelsSingleLine
            // with indexes 1, 2 and 3, each with that segment's scenario name.
            for (int i = 0; i < timeChart.data.segments.Count; i++)
            {
                var scenario = timeChart.data.segments[i].scenario.ToString();
                constructor.SetLabelsSingleLine(scenario, i + 1, -1, -1, timeChart.LabelDensityBaseSeries);
                constructor.AddAndFormatLabelsSeries(scenario, timeChart.Style);
            }
        }

        private void MigrateMultipleChart(TimeAndStructureChart timeChart)
        {
            var constructor = timeChart.constructor;

            // ComparisonColumn1 is dereferenced without a check, so this path expects a first
            // comparison column to exist.
            var scenario = timeChart.data.ComparisonColumn1.scenario.ToString();
            constructor.SetLabelsMultipleLine(scenario, 1, -1, -1, timeChart.LabelDensityComparisonSeries);
            constructor.AddAndFormatLabelsSeries(scenario, timeChart.Style);

            string scenarioToUse;
            // Without a second segment, scenarioToUse falls back to the first comparison scenario.
            // The base-line labels then receive the same scenario for both of their comparison
            // arguments.
            if (timeChart.data.HasSecondSegment)
            {
                scenarioToUse = timeChart.data.ComparisonColumn2.scenario.ToString();
                constructor.SetLabelsMultipleLine(scenarioToUse, 2, -1, -1, timeChart.LabelDensityComparisonSeries);
                constructor.AddAndFormatLabelsSeries(scenarioToUse, timeChart.Style);
            }
            else
            {
                scenarioToUse = scenario;
            }

            // Base labels are added last, after the comparison label series they are given the
            // scenarios of.
            var baseScenario = timeChart.data.BaseColumn.scenario.ToString();
            constructor.SetLabelsMultipleBaseLine(baseScenario, scenario, scenarioToUse, timeChart.LabelDensityBaseSeries);
            constructor.AddAndFormatLabelsSeries(baseScenario, timeChart.Style);
        }

        /// <summary>
        /// Adds label markers for the base column and each present comparison column. Upper and
        /// lower marker series are styled in the scenario's color. A scenario S yields the label
        /// series "LabelsS" and the markers "LabelsUpperS" and "LabelsLowerS".
        /// </summary>
        private void MigrateVarianceAreaCharts(IEnumerable<Chart> varianceAreaCharts)
        {
            foreach (var chart in varianceAreaCharts)
            {
                var varianceAreaChart = chart as VarianceAreaChart;
                if (varianceAreaChart != null)
                {
                    var varianceAreaConstructor = varianceAreaChart.constructor;
                    // The series dictionary is read once, before any SetLabels call in this
                    // method, and every marker styling call below uses that same dictionary.
                    var chartSeries = chart.GetSeries();

                    LabelDensity labelDensity;

                    // Base markers
                    if (varianceAreaChart.data.HasBase && varianceAreaChart.ChartOptions != ChartOptions.PlusMinus)
                    {
                        var baseScenario = chart.data.BaseColumn.scenario;
                        varianceAreaConstructor.SetLabels("Labels" + baseScenario, Segment.Base,
                            varianceAreaChart.LabelDensityBaseSeries);
                        StyleApplicator.ApplyToMarkersWithScenarioColor(chartSeries, 
                            "LabelsUpper" + baseScenario,
                            StyleApplicator.GetScenarioStyleFromScenario(baseScenario, varianceAreaChart.Style), varianceAreaChart.Style,
                            varianceAreaChart.Style.innerMarkerSize);
                        StyleApplicator.ApplyToMarkersWithScenarioColor(chartSeries,
                            "LabelsLower" + baseScenario,
                            StyleApplicator.GetScenarioStyleFromScenario(baseScenario, varianceAreaChart.Style), varianceAreaChart.Style,
                            varianceAreaChart.Style.innerMarkerSize);
                    }

                    // Comparison markers
                    labelDensity = varianceAreaChart.ChartOptions == ChartOptions.PlusMinus
                        ? varianceAreaChart.LabelDensityBaseSeries
                        : varianceAreaChart.LabelDensityComparisonSeries;

                    // Comparison columns 1 to 3 map to Segment.First, Second and Third. Each one
                    // is handled only when present, so a chart with one comparison column gets
                    // only the First markers.
                    if (varianceAreaChart.data.ComparisonColumn1 != null)
                    {
                        var comparisonScenario = chart.data.ComparisonColumn1.scenario;
                        varianceAreaConstructor.SetLabels("Labels" + comparisonScenario, Segment.First, labelDensity);
                        StyleApplicator.ApplyToMarkersWithScenarioColor(chartSeries, 
                            "LabelsUpper" + comparisonScenario,
                            StyleApplicator.GetScenarioStyleFromScenario(comparisonScenario, varianceAreaChart.Style), varianceAreaChart.Style,
                            varianceAreaChart.Style.innerMarkerSize);
                        StyleApplicator.ApplyToMarkersWithScenarioColor(chartSeries, 
                            "LabelsLower" + comparisonScenario,
                            StyleApplicator.GetScenarioStyleFromScenario(comparisonScenario, varianceAreaChart.Style), varianceAreaChart.Style,
                            varianceAreaChart.Style.innerMarkerSize);
                    }

                    if (varianceAreaChart.data.ComparisonColumn2 != null)
                    {
                        var comparisonScenario = chart.data.ComparisonColumn2.scenario;
                        varianceAreaConstructor.SetLabels("Labels" + comparisonScenario, Segment.Second, labelDensity);
                        StyleApplicator.ApplyToMarkersWithScenarioColor(chartSeries, 
                            "LabelsUpper" + comparisonScenario,
                            StyleApplicator.GetScenarioStyleFromScenario(comparisonScenario, varianceAreaChart.Style), varianceAreaChart.Style,
                            varianceAreaChart.Style.innerMarkerSize);
                        StyleApplicator.ApplyToMarkersWithScenarioColor(chartSeries, 
                            "LabelsLower" + comparisonScenario,
                            StyleApplicator.GetScenarioStyleFromScenario(comparisonScenario, varianceAreaChart.Style), varianceAreaChart.Style,
                            varianceAreaChart.Style.innerMarkerSize);
                    }

                    if (varianceAreaChart.data.ComparisonColumn3 != null)
                    {
                        var comparisonScenario = chart.data.ComparisonColumn3.scenario;
                        varianceAreaConstructor.SetLabels("Labels" + comparisonScenario, Segment.Third, labelDensity);
                        StyleApplicator.ApplyToMarkersWithScenarioColor(chartSeries, 
                            "LabelsUpper" + comparisonScenario,
                            StyleApplicator.GetScenarioStyleFromScenario(comparisonScenario, varianceAreaChart.Style), varianceAreaChart.Style,
                            varianceAreaChart.Style.innerMarkerSize);
                        StyleApplicator.ApplyToMarkersWithScenarioColor(chartSeries, 
                            "LabelsLower" + comparisonScenario,
                            StyleApplicator.GetScenarioStyleFromScenario(comparisonScenario, varianceAreaChart.Style), varianceAreaChart.Style,
                            varianceAreaChart.Style.innerMarkerSize);
                    }

                    // The version is set on the cast reference, but since it is the same object as
                    // chart, the save below stores it.
                    varianceAreaChart.Version = MigrationVersion;
                    chart.SaveCustomProperties();
                }
            }
        }
    }
}
