/*
 * Refreshes add-in state that depends on the current selection each time the command bars update.
 * It first syncs the Enabled state of the FullScreen button. It then stops unless an active
 * worksheet and workbook exist, ZebraInactive is false and Excel is not in edit mode. Past that
 * gate it finishes a close that WorkbookBeforeCloseHandler flagged but that did not happen,
 * refreshes number formatting and the active chart, and either ungroups a ScaleGroup the selection
 * has left or cleans up SmallMultiples reports. Last, it records the newly selected report id in
 * lastSelectedReport. The static properties read and write fields on AddinModule.CurrentInstance,
 * so this state is shared with the other handlers.
 */
using System.Linq;
using MimeRo.Exporting;
using MimeRo.Helpers;
using MimeRo.VisualizationLogic;

namespace MimeRo.ExcelHandlers.EventHandlers
{
    internal class CommandbarsOnUpdateHandler
    {
        /// <summary>
        /// Write-only pass-through to the shared flag; the other handlers set the same field on
        /// AddinModule.CurrentInstance directly.
        /// </summary>
        private static bool triggerChartEvents
        {
            set => AddinModule.CurrentInstance.triggerChartEvents = value;
        }
        /// <summary>
        /// Id of the report selected on an earlier update; -1 means none, which is the value
        /// LoadSettings, SheetActivateHandler and WorkbookActivateHandler reset it to.
        /// </summary>
        private static int lastSelectedReport
        {
            get => AddinModule.CurrentInstance.lastSelectedReport;
            set => AddinModule.CurrentInstance.lastSelectedReport = value;
        }
        private static Chart lastNonDeactivatedChart => AddinModule.CurrentInstance.lastNonDeactivatedChart;

        public static void Handle()
        {
            // Runs ahead of the gate below, so the button is also disabled while Excel is in edit
            // mode, a case in which the gate returns early.
            EnableOrDisablePresentButton();
            if (ShouldNotTriggerCommandbarsEvent())
            {
                return;
            }

            // BeforeClose still being true here means WorkbookDeactivateHandler did not consume
            // it, so the workbook stayed open; the reference cleared at close time is re-acquired
            // and the flag cleared.
            if (AddinModule.CurrentInstance.BeforeClose)
            {
                LogHelper.Write(Logging.DebugLogger.LogOutput.Events, "Workbook close canceled");
                Helpers.Helpers.ReleaseComObject(AddinModule.CurrentInstance.LastActiveWorkbook);
                AddinModule.CurrentInstance.LastActiveWorkbook = WorkbookHelpers.GetActiveWorkbook();
                AddinModule.CurrentInstance.BeforeClose = false;
            }

            AddinModule.CurrentInstance.CurrentNumberFormatInfo = FormatHelpers.GetNumberFormatInfo();

            ChartHelpers.GetActiveChart();

            if (ShouldUngroupScaledGroup())
            {
                UngroupScalledGroup();
            }
            else
            {
                // Chart events are switched off only for the duration of the SmallMultiples
                // cleanup.
                triggerChartEvents = false;
                IfAnyReportWasDeletedCleanUpReportNames();
                triggerChartEvents = true;
            }

            // Example: last = 3 and report 5 selected gives 5; last = -1 with any report selected
            // is updated too; with no report selected the value is left as it was.
            if (ShouldUpdateLastSelectedReport())
            {
                lastSelectedReport = ReportHelpers.GetReportId();
            }

            if (!AddinModule.CurrentInstance.ExcelApp.DisplayFullScreen)
            {
                EventHandlerHelpers.CloseFullscreenModeIfNeeded();
            }
        }

        private static void EnableOrDisablePresentButton()
        {
            if (WorksheetHelpers.IsExcelInEditModeCheckViaMenu())
            {
                if (AddinModule.CurrentInstance.FullScreen.Enabled)
                {
                    AddinModule.CurrentInstance.FullScreen.Enabled = false;
                }
            }
            else
            {
                if (!AddinModule.CurrentInstance.FullScreen.Enabled)
                {
                    AddinModule.CurrentInstance.FullScreen.Enabled = true;
                }
            }
        }

        private static bool ShouldNotTriggerCommandbarsEvent()
        {
            return WorksheetHelpers.GetActiveWorksheet() == null || Helpers.Helpers.ZebraInactive() ||
                   WorkbookHelpers.GetActiveWorkbook() == null ||
                   WorksheetHelpers.IsExcelInEditModeCheckViaMenu();
        }

        private static void ResizeChartsIfNeeded()
        {

        }

        private static bool ShouldUpdateLastSelectedReport()
        {
            return ReportHelpers.IsReportSelected() && (IsDifferentReportSelected() || lastSelectedReport == -1);
        }

        private static bool ChartWasNotDeactivated(Chart activeChart)
        {
            return lastNonDeactivatedChart != null && activeChart != lastNonDeactivatedChart;
        }

        /// <summary>
        /// True only when both ids are known (not -1) and differ: 3 against 5 gives true, while -1
        /// against 5, or 5 against 5, gives false.
        /// </summary>
        private static bool IsDifferentReportSelected()
        {
            var activeReportId = ReportHelpers.GetReportId();
            if (activeReportId == -1 || lastSelectedReport == -1 || activeReportId == lastSelectedReport)
            {
                return false;
            }

            return true;
        }

        private static bool WasPreviousGroupScalledGroup()
        {
            return ReportHelpers.GetReportFromId(lastSelectedReport) is Reporting.ScaleGroup;
        }

        /// <summary>
        /// Applies only when the previous report is a ScaleGroup. With a report selected, the group
        /// is ungrouped only if that report is a different one. With none selected, the group is
        /// kept while the active chart still belongs to it and is ungrouped otherwise.
        /// </summary>
        private static bool ShouldUngroupScaledGroup()
        {
            if (WasPreviousGroupScalledGroup())
            {
                if (ReportHelpers.IsReportSelected())
                {
                    if (IsDifferentReportSelected())
                    {
                        return true;
                    }
                    return false;
                }
                var lastReport = ReportHelpers.GetReportFromId(AddinModule.CurrentInstance.lastSelectedReport);
                var activeChart = ChartHelpers.GetActiveChart();
                if(activeChart != null && activeChart.ReportId == lastReport.id)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        private static void UngroupScalledGroup()
        {
            (ReportHelpers.GetReportFromId(lastSelectedReport) as Reporting.ScaleGroup)?.UngroupTheCharts();
        }


        /// <summary>
        /// ToArray copies the values first, so if TryToDeleteReport removes entries from reports
        /// the loop is not enumerating a changed dictionary, which would throw.
        /// </summary>
        private static void IfAnyReportWasDeletedCleanUpReportNames()
        {
            foreach (var report in AddinModule.CurrentInstance.reports.Values.ToArray())
            {
                (report as Reporting.SmallMultiples)?.TryToDeleteReport();
            }
        }
    }
}
