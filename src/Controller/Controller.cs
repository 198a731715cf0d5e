/*
 * Inserts one or more charts into the active Excel worksheet from the current selection, and
 * groups them into a small-multiples report when the selection yields several visualizations.
 * InsertVisualization runs the whole flow: the guard checks in CannotInsert, suspended calculation
 * and screen updating, data organization, then one InsertAChart call per visualization, then
 * either report creation or selection of the single new chart. lastInsertedChart is state shared
 * by these helpers; it is reset at the start of each insertion and rolled back when a chart's data
 * fails to parse. Flags on the add-in instance that suppress UDF calculation and chart events are
 * restored in finally blocks, even when insertion throws.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using MimeRo.DataParsing.VisualizationData;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.ExceptionHandling;
using MimeRo.ExcelHandlers;
using MimeRo.ExcelHandlers.EventHandlers;
using MimeRo.Forms;
using MimeRo.Helpers;
using MimeRo.Localizations;
using MimeRo.Logging;
using MimeRo.Reporting;
using MimeRo.Standards;
using MimeRo.VisualizationLogic;
using XlCalculation = Microsoft.Office.Interop.Excel.XlCalculation;
using XlDisplayDrawingObjects = Microsoft.Office.Interop.Excel.XlDisplayDrawingObjects;
using Chart = MimeRo.VisualizationLogic.Chart;
using Style = MimeRo.Standards.Style;

namespace MimeRo.Controller
{
    public partial class Controller
    {
        /// <summary>
        /// The chart most recently created by InsertAChart, read afterwards to decide whether to
        /// select it and to reach its chart area.
        /// </summary>
        private static Chart lastInsertedChart;

        public static void InsertVisualization(ChartTask chartTask, ChartShape chartShape, ChartOrientation chartOrientation, bool absolute = false, ChartOptions chartOptions = ChartOptions.None)
        {
            // Returns before any Excel state or add-in flag is changed, so nothing needs restoring
            // on this path.
            if (CannotInsert()) return;
            var smallMultiples = default(SmallMultiples);
            var timeStart = DateTime.Now;
            // UDF recalculation and chart event handling are suspended while shapes are created;
            // the finally block turns both back on.
            AddinModule.CurrentInstance.disableUdfCalculations = true;
            AddinModule.CurrentInstance.triggerChartEvents = false;
            Range fullSelection = null;
            Range selection = null;
            List<string> chartNames = new List<string>();
            var state = new ExcelState();
            try
            {
                lastInsertedChart = null;
                state.DisableCalulationsAndScreenUpdating();
                // The user's selection is kept so it can be reselected after insertion, while the
                // possibly expanded selection is what the data is read from.
                fullSelection = AddinModule.CurrentInstance.ExcelApp.Selection as Range;
                UpdateVersionAndGuid();
                selection = Helpers.Helpers.ExpandSelectionWhenOnlyOneCellSelected();
                // If the selection is still a single cell after expansion, a timeline chart is not
                // built; this return still passes through the finally block.
                if (Convert.ToInt64(selection.CountLarge) == 1 && chartTask == ChartTask.CreateTimelineChart) return;
                Style style = AddinModule.CurrentInstance.DefaultStyle;
                VisualizationDataOrganizer sourceData = new VisualizationDataOrganizer(chartTask, chartOptions, chartOrientation, style, selection);
                sourceData.GetData();
                bool isInsertionOk = true;
                // Each visualization becomes its own chart; the first one whose data fails to
                // parse stops the loop, and the charts already inserted stay in place.
                foreach (var visualizationData in sourceData.visualizationsData)
                {
                    isInsertionOk = InsertAChart(chartTask, chartShape, chartOrientation, absolute, chartOptions, visualizationData, style, selection, chartNames);
                    if (!isInsertionOk) break;
                }
                fullSelection?.Select();
                // Example: three data sets that all parse produce three names and a report; if the
                // second fails, isInsertionOk is false, chartNames holds one name, and that first
                // chart is selected instead.
                if (ShouldProduceAReport(sourceData, isInsertionOk))
                {
                    LogHelper.Write(DebugLogger.LogOutput.Events, "Create report from inserted charts.");
                    smallMultiples = ProduceAReport(chartNames, selection);
                }
                else if (ShouldSelectInsertedChart(chartNames))
                {
                    dynamic chartObject = lastInsertedChart.chart.ChartArea;
                    chartObject.Select();
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleInsertionException(chartTask, chartOrientation, exception);
            }
            finally
            {
                AddinModule.CurrentInstance.disableUdfCalculations = false;
                AddinModule.CurrentInstance.triggerChartEvents = true;
                state.RestoreCalculationsAndScreenUpdating();
                Helpers.Helpers.ReleaseComObject(fullSelection);
                // Runs after calculation mode is restored, so a sheet in manual mode still shows
                // results for the new charts.
                CalculateTheWorksheetIfInManualMode();
            }

            // Report layout and positioning run after the flags and calculation state are
            // restored, with chart events suppressed only for this step; failures go to the same
            // insertion exception handler.
            if (smallMultiples != null)
            {
                AddinModule.CurrentInstance.triggerChartEvents = false;
                try { smallMultiples.Layout();
                    smallMultiples.SetPosition(selection); 
                }
                catch (Exception exception)
                {
                    ExceptionHandler.HandleInsertionException(chartTask, chartOrientation, exception);
                }
                finally
                {
                    AddinModule.CurrentInstance.triggerChartEvents = true;
                }
            }
            // The expanded selection is released only here because SetPosition on the report still
            // uses it.
            state.RestoreScreenUpdating();
            Helpers.Helpers.ReleaseComObject(selection);
            LogHelper.Write(DebugLogger.LogOutput.RunningTimes, "Insert: " + (DateTime.Now - timeStart).TotalSeconds);
        }

        /// <summary>
        /// Returns true, showing a message for every failed check except the license, at the first
        /// failure among license, protected view, no workbook, hidden drawing objects, final
        /// workbook, no active sheet and protected sheet; the active workbook is read only after
        /// the open-workbook check passes.
        /// </summary>
        private static bool CannotInsert()
        {
            AfterStartupCompleteHandler.CheckLicence();
            if (AddinModule.CurrentInstance.license.Status != LogicNP.CryptoLicensing.LicenseStatus.Valid) return true;

            if (Helpers.Helpers.IsWorkbookProtected())
            {
                new MessageBox(Notifications.WorkbookInProtectedView).ShowDialog();
                return true;
            }

            if (WorkbookHelpers.NoWorkbookOpened())
            {
                new MessageBox(Notifications.NoWorkbookOpened).ShowDialog();
                return true;
            }

            var workbook = WorkbookHelpers.GetActiveWorkbook();
            if (workbook.DisplayDrawingObjects == XlDisplayDrawingObjects.xlHide)
            {
                new MessageBox(Notifications.DrawingObjectsHidden).ShowDialog();
                return true;
            }

            if (workbook.Final)
            {
                new MessageBox(Notifications.WorkbookMarkedAsFinal).ShowDialog();
                return true;
            }

            var activeWorksheet = WorksheetHelpers.GetActiveWorksheet();
            if (activeWorksheet == null)
            {
                new MessageBox(Notifications.NoWorksheetIsActive).ShowDialog();
                return true;
            }

            if (activeWorksheet.ProtectContents)
            {
                new MessageBox(Notifications.WorksheetIsProtected).ShowDialog();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stamps the workbook with the add-in version as a custom property and the active
        /// worksheet with a GUID, on every insertion that passes the guards.
        /// </summary>
        private static void UpdateVersionAndGuid()
        {
            CustomPropertiesHelpers.AddCustomProperty("Version", Helpers.Helpers.GetVersion());
            Helpers.Helpers.SetGuidToWorksheet(WorksheetHelpers.GetActiveWorksheet());
        }

        /// <summary>
        /// Creates, parses, registers, plots and positions one chart, adding its shape name to
        /// chartNames. When parsing fails it clears that chart's data, puts lastInsertedChart back
        /// to the previous chart and returns false. On an exception the partly built chart is
        /// deleted and the exception is rethrown to InsertVisualization's handler.
        /// </summary>
        private static bool InsertAChart(ChartTask chartTask, ChartShape chartShape, ChartOrientation chartOrientation, bool absolute, ChartOptions chartOptions, VisualizationData visualizationData, Style style, dynamic fullSelection, List<string> chartNames)
        {
            bool isDataOk;
            var previousChart = lastInsertedChart;
            try
            {
                lastInsertedChart = ChartFactory.CreateChart(chartTask, chartShape, chartOrientation, absolute, visualizationData, chartOptions, style, fullSelection);
                isDataOk = lastInsertedChart.ParseData();
                if (isDataOk)
                {
                    // Registering before Plot lets DeleteCharts find this chart by id if plotting
                    // or positioning throws.
                    AddinModule.CurrentInstance.visualizations.Add(lastInsertedChart.id, lastInsertedChart);
                    lastInsertedChart.Plot();
                    lastInsertedChart.SetPosition(fullSelection);
                    dynamic chartObject = lastInsertedChart.chart.Parent;
                    // The name of the chart's parent object is the shape name later used to select
                    // all charts for the report.
                    chartNames.Add(chartObject.Name);
                    Helpers.Helpers.ReleaseComObject(chartObject);
                }
                else
                {
                    ChartHelpers.ClearChartData(lastInsertedChart.id);
                    lastInsertedChart = previousChart;
                }
            }
            catch
            {
                if (lastInsertedChart != null) DeleteCharts(lastInsertedChart.id);
                throw;
            }
            return isDataOk;
        }

        /// <summary>
        /// Removes the embedded chart shape and the visualization for an id; an unregistered id
        /// does nothing, and errors during this cleanup are swallowed so the exception rethrown by
        /// InsertAChart is what reaches the caller.
        /// </summary>
        private static void DeleteCharts(int id)
        {
            try
            {
                Chart chart;
                AddinModule.CurrentInstance.visualizations.TryGetValue(id, out chart);
                if (chart != null)
                {
                    dynamic chartObject = chart.chart.Parent;
                    chartObject.Delete();
                    Helpers.Helpers.ReleaseComObject(chartObject);
                    chart.DeleteVisualization();
                }
            }
            catch (Exception)
            {
            }
        }


        private static bool ShouldProduceAReport(VisualizationDataOrganizer sourceData, bool isDataOk)
        {
            // A single data set never produces a report, even when it parses; the
            // non-short-circuit & gives the same result here as && because both operands are plain
            // booleans.
            return sourceData.visualizationsData.Count > 1 & isDataOk;
        }

        /// <summary>
        /// Selects the inserted charts by their shape names and groups them into a small-multiples
        /// report, which is left selected.
        /// </summary>
        private static SmallMultiples ProduceAReport(List<string> chartNames, Range selection)
        {
            // chartNames here names every chart from this insertion, since a report is only made
            // when no insertion failed.
            WorksheetHelpers.GetActiveWorksheet().Shapes.Range[chartNames.ToArray()].Select();
            return ReportHelpers.CreateSmallMultiples(true, selection);
        }

        private static bool ShouldSelectInsertedChart(List<string> chartNames)
        {
            // True only when exactly one chart was inserted and a chart is still referenced to
            // select.
            return chartNames.Count == 1 && AddinModule.CurrentInstance.visualizations.Count > 0 && lastInsertedChart != null;
        }

        private static bool ShouldShowChartSettingsForm(List<string> chartNames)
        {
            return ShouldSelectInsertedChart(chartNames) && lastInsertedChart != null;
        }

        private static void CalculateTheWorksheetIfInManualMode()
        {
            if (AddinModule.CurrentInstance.ExcelApp.Calculation == XlCalculation.xlCalculationManual) WorksheetHelpers.GetActiveWorksheet()?.Calculate();
        }
    }
}
