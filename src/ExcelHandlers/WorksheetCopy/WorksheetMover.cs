/*
 * After a worksheet is moved, repoints the series formulas of its charts at the destination sheet.
 * It reads the active sheet, finds its chart objects and rebuilds each series' SERIES formula from
 * its comma-split arguments, with sheet references rewritten through ReplaceSheetName. Each chart
 * is loaded as a VisualizationLogic.Chart and refreshed, and its events and objects are released.
 * Excel calculation and screen updating are turned off for the whole pass and restored in the
 * finally block, including after an early return or an exception.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.Logging;
using Excel = Microsoft.Office.Interop.Excel;

namespace MimeRo.ExcelHandlers.WorksheetCopy
{
    class WorksheetMover : WorksheetCopier
    {
        /// <summary>
        /// Returns an empty list, so the base class's origin-to-destination pass gets no pairs to
        /// copy.
        /// </summary>
        protected override IEnumerable<OriginDestination> GetOriginsAndDestinations()
        {
            return new List<OriginDestination>();
        }

        /// <summary>
        /// Deliberately empty; all the updating here is done in UpdateTheMovedWorksheet.
        /// </summary>
        protected override void UpdateTheCopiedWorksheet(OriginDestination originAndDestination) { }

        public void UpdateTheMovedWorksheet()
        {
            ExcelState state = new ExcelState();
            try
            {
                Worksheet newWorksheet = WorksheetHelpers.GetActiveWorksheet();
                state.DisableCalulationsAndScreenUpdating();

                // Sheets without a "ZebraID" name are left alone; finally still restores the Excel
                // state.
                if (WorksheetHelpers.GetName(newWorksheet, "ZebraID") == null) return;
                if (ChartHelpers.GetZebraChartFromWorksheet(newWorksheet) != null)
                {
                    ChartObjects charts = ((_Worksheet)newWorksheet).ChartObjects(Type.Missing) as ChartObjects;
                    for (int i = 1; i <= charts.Count; i++)
                    {
                        dynamic chartObject = charts.Item(i);
                        dynamic excelChart = chartObject.Chart;
                        dynamic chartId = ChartHelpers.GetChartId(excelChart);

                        // Returns from the whole method, not just this chart, so charts after a
                        // non-Zebra one are never processed.
                        if (!IsZebraChart(chartId)) return;

                        VisualizationLogic.Chart chart = ChartHelpers.LoadChart(chartId, excelChart, false, newWorksheet);

                        Excel.SeriesCollection seriesCollection = excelChart.SeriesCollection();
                        // Built from the chart id, so id 7 gives "VI7_Categories" and a reference
                        // suffix of "!VI7_".
                        dynamic categoriesName = "VI" + chartId + "_" + "Categories";
                        dynamic suffixInReference = "!VI" + chartId + "_";
                        string reportName = "!RE" + chart.ReportId + "_";
                        // Only the first series whose X values hold the categories name gets the
                        // categories treatment.
                        bool firstCategories = true;
                        bool categoriesReplaced = false;
                        string destination = WorksheetCopier.GetDestinationWorksheetName(newWorksheet);

                        Series series = null;
                        for (int j = 1; j <= seriesCollection.Count; j++)
                        {
                            series = seriesCollection.Item(j);
                            // Series without a SERIES formula are skipped but still released
                            // below.
                            if (series.Formula.StartsWith("=SERIES("))
                            {
                                // The formula is split on commas and the pieces are indexed by
                                // SERIESNAME, XVALUES and YVALUES; "=SERIES(" is put back on the
                                // name piece after it is rewritten.
                                string[] args = series.Formula.Split(',');
                                if (args[SERIESNAME].Contains(suffixInReference))
                                {
                                    series.Name = "SeriesName";
                                    args[SERIESNAME] = "=SERIES(" + this.ReplaceSheetName(args[SERIESNAME], suffixInReference, destination);
                                }

                                args[XVALUES] = this.ReplaceSheetName(args[XVALUES], suffixInReference, destination);
                                args[YVALUES] = this.ReplaceSheetName(args[YVALUES], suffixInReference, destination);

                                if (firstCategories && args[XVALUES].Contains(categoriesName))
                                {
                                    categoriesName = args[XVALUES];
                                    args[XVALUES] = "{0}";
                                    firstCategories = false;
                                    categoriesReplaced = true;
                                }

                                if (chart.IsInReport)
                                {
                                    args[XVALUES] = ReplaceSheetName(args[XVALUES], reportName, destination);
                                    args[YVALUES] = ReplaceSheetName(args[YVALUES], reportName, destination);
                                }

                                // Constant arrays go into X and Y values before the rebuilt
                                // formula is assigned.
                                series.XValues = "={1}";
                                series.Values = "={1}";
                                series.Formula = string.Join(",", args);

                                // The second assignment puts back the categories reference held in
                                // categoriesName.
                                if (categoriesReplaced)
                                {
                                    categoriesReplaced = false;
                                    args[XVALUES] = categoriesName;
                                    series.Formula = string.Join(",", args);
                                }

                                if (series.HasErrorBars)
                                {
                                    WorksheetCopier.UpdateErrorBars(series, chart, args);
                                }
                            }

                            // Released for each item, whether or not its formula was rewritten.
                            Helpers.Helpers.ReleaseComObject(series);
                        }

                        // Runs after every series of this chart has been rewritten, then the chart
                        // drops its events and objects.
                        chart.UpdateWhenCopyingOrMoving();
                        chart.UnhookEvents();
                        chart.ReleaseObjects();
                        Helpers.Helpers.ReleaseComObject(chartObject);
                        Helpers.Helpers.ReleaseComObject(seriesCollection);
                    }

                    Helpers.Helpers.ReleaseComObject(charts);
                    state.RestoreScreenUpdating();
                }
            }
            catch (Exception ex)
            {
                // On any failure the flag is set and the exception is logged instead of being
                // thrown.
                AddinModule.CurrentInstance.WorksheetMoved = true;
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }
            finally
            {
                // Runs on every exit path, including both early returns.
                state.RestoreCalculationsAndScreenUpdating();
            }
        }
    }
}
