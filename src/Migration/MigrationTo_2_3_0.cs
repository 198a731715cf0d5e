/*
 * Brings the active worksheet's charts up to format version 2.3.0. Execute loads the charts once
 * and rewrites the sum function names and difference highlights of part-to-whole charts. It then
 * refreshes difference highlight values, and where supported scenario parameters, on structure
 * charts. After both passes it saves every loaded chart's custom properties and releases its
 * objects. Exceptions are logged and not rethrown.
 */
using System.Collections.Generic;
using System.Linq;
using MimeRo.DataParsing.ColumnTypes;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.VisualizationLogic;

namespace MimeRo.Migration
{
    class MigrationTo_2_3_0 : Migration
    {
        private const string MigrationVersion = "2.3.0";

        public MigrationTo_2_3_0()
            : base(MigrationVersion)
        { }

        public override void Execute()
        {
            LogHelper.Write(DebugLogger.LogOutput.Events, string.Format("Migrating sheet: {0} to: {1}", WorksheetHelpers.GetActiveWorksheetName(), MigrationVersion));

            try
            {
                // The result is keyed, so the passes below filter by each entry's value and the
                // last loop walks its Values.
                var charts = ChartHelpers.LoadCharts(false, false);

                foreach (var p in charts.Where(c => ChartHelpers.IsPartWholeChart(c.Value)))
                {
                    MigratePartWholeChart(p.Value);
                }

                foreach (var s in charts.Where(c => ChartHelpers.IsStructureChart(c.Value)))
                {
                    MigrateTimeAndStructureCharts(s.Value);
                }

                // Covers all loaded charts, not only migrated ones, so each is saved and released.
                foreach (var chart in charts.Values)
                {
                    chart.SaveCustomProperties();
                    chart.ReleaseObjects();
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }
        }

        private void MigratePartWholeChart(Chart chart)
        {
            PartToWholeChart partToWholeChart = chart as PartToWholeChart;

            List<SeriesColumn> series = partToWholeChart.data.series;
            // The sum function names come from the chart's series and its absolute format, and are
            // set before the highlights.
            partToWholeChart.constructor.SetSumUdfNames(series, partToWholeChart.AbsoluteFormat);

            foreach (var differenceHighlight in partToWholeChart.differenceHighlights)
            {
                LogHelper.Write(DebugLogger.LogOutput.Events, string.Format("Migrating part whole chart: {0}", chart.id));
                // Each existing highlight is re-applied by its index, so a chart without
                // highlights gets only the name update.
                partToWholeChart.constructor.SetDifferenceHighlight(differenceHighlight.index);    
            }
        }

        private void MigrateTimeAndStructureCharts(Chart chart)
        {
            if (!chart.hasDifferenceHighlight)
            {
                return; // this migration is only for charts with difference highlights
            }

            LogHelper.Write(DebugLogger.LogOutput.Events, string.Format("Migrating time chart: {0}", chart.id));

            foreach (var diffHighlight in chart.differenceHighlights)
            {
                LogHelper.Write(DebugLogger.LogOutput.Events, string.Format("Migrating difference highlight: {0}", diffHighlight.index));
                chart.SetDifferenceHighlightValues(diffHighlight.index);

                // Values are set for every highlight, but parameters only when the chart supports
                // highlights on scenarios.
                if (chart.SupportsDifferenceHighlightOnScenarios())
                {
                    chart.SetDifferenceHighlightParameters(diffHighlight.index);
                }
            }
        }
    }
}
