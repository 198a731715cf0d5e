/*
 * Moves the currency sign in each loaded chart's absolute format to the front, reapplies the
 * format, and stamps every chart with version 2.1.0. Custom properties are saved and chart objects
 * released only after all formats are migrated, so an exception during loading or migration is
 * logged and no chart is saved.
 */
using System;
using System.Collections.Generic;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.VisualizationLogic;

namespace MimeRo.Migration {
    internal class MigrationTo_2_1_0 : Migration {
        
        private const string MigrationVersion = "2.1.0";

        public MigrationTo_2_1_0()
            : base(MigrationVersion) {
        }

        public override void Execute() {
            LogHelper.Write(DebugLogger.LogOutput.Events, string.Format("Migrating sheet: {0} to: {1}", WorksheetHelpers.GetActiveWorksheetName(), MigrationVersion));
            try { 
                Dictionary<int, Chart> charts = ChartHelpers.LoadCharts();
                MigrateChartFormats(charts);
                foreach (var chart in charts.Values) {
                    chart.SaveCustomProperties();
                    chart.ReleaseObjects();
                }
            }
            catch (Exception e) {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(e));
            }
        }

        private void MigrateChartFormats(Dictionary<int, Chart> charts) {
            foreach (var chart in charts.Values) {
                if (chart.AbsoluteFormat.Contains("$")) {
                    // Replace strips every "$", and one is then prepended; for example "#,##0 $"
                    // becomes "$#,##0 ". A format holding both signs takes only this branch.
                    chart.AbsoluteFormat = "$" + chart.AbsoluteFormat.Replace("$", string.Empty);
                    chart.SetFormat();
                }
                else if (chart.AbsoluteFormat.Contains("£")) {
                    chart.AbsoluteFormat = "£" + chart.AbsoluteFormat.Replace("£", string.Empty);
                    chart.SetFormat();
                }
                // The version is set on every chart, including charts whose format has no currency
                // sign.
                chart.Version = MigrationVersion;
            }
        }
    }
}
