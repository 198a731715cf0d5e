/*
 * Brings worksheets that were copied from chart-bearing sheets back in line with their origin, so
 * the copied charts read their data from the copy. UpdateTheCopiedWorksheets switches off Excel
 * events, calculation, screen updating and the add-in's UDF and chart-event flags, then hands each
 * origin/destination pair supplied by a subclass to the subclass's per-pair update, and restores
 * everything in a finally block. The shared steps are here: UpdateChartsAndPropertes refreshes the
 * destination's worksheet ID, copies custom properties, and then rewrites every series formula so
 * that its sheet prefix names the destination. Error bars are rebuilt from the rewritten formula
 * parts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using MimeRo.ExcelHandlers.EventHandlers;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.VisualizationLogic;

namespace MimeRo.ExcelHandlers.WorksheetCopy
{
    /// <summary>
    /// Subclasses decide which sheet pairs to process and how to update each one; this base class
    /// keeps the add-in's global switches off while they run.
    /// </summary>
    internal abstract class WorksheetCopier
    {
        /// <summary>
        /// Indexes into a SERIES formula split on commas: "=SERIES(name,x,y,order)" gives [0]
        /// "=SERIES(name", [1] the x values and [2] the y values.
        /// </summary>
        protected const int SERIESNAME = 0;
        protected const int XVALUES = 1;
        protected const int YVALUES = 2;

        protected abstract void UpdateTheCopiedWorksheet(OriginDestination originAndDestination);

        protected abstract IEnumerable<OriginDestination> GetOriginsAndDestinations();

        public void UpdateTheCopiedWorksheets()
        {
            // The Excel state object is created before anything is disabled, and the finally block
            // uses it to restore calculation and screen updating.
            var state = new ExcelState();
            AddinModule.CurrentInstance.ExcelApp.EnableEvents = false;

            try
            {
                // These flags stay off during the copy work; while triggerChartEvents is false,
                // the after-calculate handler returns at once.
                AddinModule.CurrentInstance.disableUdfCalculations = true;
                AddinModule.CurrentInstance.triggerChartEvents = false;

                state.DisableCalulationsAndScreenUpdating();

                // The selection is held so it can be selected again once every pair has been
                // processed; if an exception is thrown, this step is skipped.
                var selectedRange = AddinModule.CurrentInstance.ExcelApp.Selection;

                foreach (OriginDestination item in GetOriginsAndDestinations())
                {
                    UpdateTheCopiedWorksheet(item);

                    // The destination passes through a unique temporary name and then gets its own
                    // name back, so its final name is unchanged and the first rename cannot clash
                    // with another sheet.
                    string name = item.Destination.Name;
                    item.Destination.Name = WorksheetHelpers.GetUniqueWorksheetName();
                    item.Destination.Name = name;
                }

                selectedRange.Select();
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed, so a failure on one pair stops the
                // remaining pairs without reaching the caller.
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(exception));
            }
            finally
            {
                // Runs on both success and failure, so the add-in never stays with events,
                // calculation or chart events switched off.
                AddinModule.CurrentInstance.disableUdfCalculations = false;
                state.RestoreCalculationsAndScreenUpdating();
                AddinModule.CurrentInstance.triggerChartEvents = true;
                AddinModule.CurrentInstance.ExcelApp.EnableEvents = true;
            }
        }

        /// <summary>
        /// True only for names that pass IsZebraName, do not contain "ZebraID", and whose
        /// RefersToRange cannot be read.
        /// </summary>
        protected static bool ShouldUpdateName(Name name)
        {
            if (!EventHandlerHelpers.IsZebraName(name))
            {
                return false;
            }

            if (name.Name.Contains("ZebraID"))
            {
                return false;
            }

            // Reading RefersToRange is used as a probe: a readable reference means the name needs
            // no update.
            try
            {
                ////try to get RefersToRange, if it works the range reference in the name is correct
                var temp = name.RefersToRange;
                return false;
            }
            catch (Exception)
            {
                ////if an exception is thrown the reference in the name is bad
                ////this is probably when we moved a chart
            }

            return true;
        }

        /// <summary>
        /// The worksheet ID is always refreshed; properties and series are touched only when a
        /// chart is found on the destination.
        /// </summary>
        public void UpdateChartsAndPropertes(Worksheet origin, Worksheet destination, CopyType copyType)
        {
            WorksheetHelpers.UpdateWorksheetID(destination);

            Microsoft.Office.Interop.Excel.Chart chartDestination = ChartHelpers.GetZebraChartFromWorksheet(destination); // chart exists and is not deleted
            if (chartDestination != null)
            {
                CopyCustomPropertiesFromOriginToDestination(origin, destination);
                PointChartSeriesToDestination(destination, copyType);
            }

            Helpers.Helpers.ReleaseComObject(chartDestination);
        }

        private static void CopyCustomPropertiesFromOriginToDestination(Worksheet origin, Worksheet destination)
        {
            // Each origin property is added to the destination with its value converted to text.
            foreach (CustomProperty prop in origin.CustomProperties)
            {
                CustomPropertiesHelpers.AddCustomProperty(destination, prop.Name, prop.Value.ToString());
            }
        }

        /// <summary>
        /// All chart properties are loaded once, and each chart's entries are then looked up by ID,
        /// so chart 7 uses the keys "VI7" and "DA7"; a chart is reloaded only when both entries
        /// exist.
        /// </summary>
        private void PointChartSeriesToDestination(Worksheet destination, CopyType copyType)
        {
            var destinationNameWithQuoteMarks = GetDestinationWorksheetName(destination);
            ChartObjects chartObjectsOnDestination = destination.ChartObjects() as ChartObjects; // we suppose that in this worksheet there is a chart , but we do nto know the id so we use the general form
            Dictionary<string, string> chartCustomPropertiesAndDatasets = CustomPropertiesHelpers.GetAllChartCustomPropertiesAndData(destination);

            // Interop collections are 1-based, so the loop runs from 1 to Count.
            for (int i = 1; i <= chartObjectsOnDestination.Count; i++)
            {
                ChartObject chartObject = chartObjectsOnDestination.Item(i);
                Microsoft.Office.Interop.Excel.Chart chart = chartObject.Chart;
                int chartId = ChartHelpers.GetChartId(chart);

                if (IsZebraChart(chartId))
                {
                    string visualizationProperties, dataAsJson;
                    chartCustomPropertiesAndDatasets.TryGetValue("VI" + chartId, out visualizationProperties);
                    chartCustomPropertiesAndDatasets.TryGetValue("DA" + chartId, out dataAsJson);

                    if (visualizationProperties != null && dataAsJson != null)
                    {
                        var visualization = ChartHelpers.LoadChart(chartId, chart, CustomPropertiesHelpers.CreateDictionaryFromProperties(visualizationProperties), CustomPropertiesHelpers.CreateDictionaryFromProperties(dataAsJson), false);
                        UpdateTheChart(destinationNameWithQuoteMarks, visualization, copyType);

                        // The chart object and chart are released only on the path where the chart
                        // was reloaded.
                        Helpers.Helpers.ReleaseComObject(chartObject);
                        Helpers.Helpers.ReleaseComObject(chart);
                    }
                }
            }

            Helpers.Helpers.ReleaseComObject(chartObjectsOnDestination);
        }

        /// <summary>
        /// For chart 3 the marker is "!VI3_", so "Sheet1!VI3_Values" becomes "'Copy'!VI3_Values"
        /// when the destination is named Copy. Report charts also have their "!RE&lt;reportId&gt;_"
        /// references rewritten in the same way.
        /// </summary>
        private void UpdateTheChart(string destinationNameWithQuoteMarks, VisualizationLogic.Chart chart, CopyType copyType)
        {
            var suffixInReference = "!VI" + chart.id + "_";
            var suffixReportInReference = "!RE" + chart.ReportId + "_";
            SeriesCollection seriesCollection = ((_Chart)chart.chart).SeriesCollection();
            // Starts as the categories name fragment; once matched, it instead holds the full
            // x-values text that was set aside.
            var categories = "VI" + chart.id + "_Categories";
            bool firstCategories = true;
            bool formulaChanged = false;
            bool changingWorkbook = copyType == CopyType.CopyInADifferentWorkbook;

            Series series = null;
            for (int i = 1; i <= seriesCollection.Count; i++)
            {
                series = seriesCollection.Item(i);
                try
                {
                    // Series whose formula is not a SERIES formula are left unchanged but still
                    // released.
                    if (series.Formula.StartsWith("=SERIES("))
                    {
                        string[] formulaSplit = series.Formula.Split(',');

                        if (formulaSplit[SERIESNAME].Contains(suffixInReference))
                        {
                            series.Name = "SeriesName";
                            // ReplaceSheetName drops everything before the marker, including
                            // "=SERIES(", so that prefix is added back here.
                            formulaSplit[SERIESNAME] = "=SERIES(" + ReplaceSheetName(formulaSplit[SERIESNAME], suffixInReference, destinationNameWithQuoteMarks);
                        }

                        formulaSplit[XVALUES] = ReplaceSheetName(formulaSplit[XVALUES], suffixInReference, destinationNameWithQuoteMarks);
                        formulaSplit[YVALUES] = ReplaceSheetName(formulaSplit[YVALUES], suffixInReference, destinationNameWithQuoteMarks);

                        // When copying to another workbook, the first series whose x values use
                        // the categories range has that range set aside once (firstCategories becomes false) and
                        // replaced with the constant {0}. It is put back after the formula has
                        // been written.
                        if (changingWorkbook & firstCategories)
                        {
                            // Only the first matching series in the chart is handled this way,
                            // because firstCategories is cleared after the first match.
                            if (formulaSplit[XVALUES].Contains(categories))
                            {
                                categories = formulaSplit[XVALUES];
                                formulaSplit[XVALUES] = "{0}";   ////this will be changed later when x values are set to array
                                firstCategories = false;
                                formulaChanged = true;
                            }
                        }

                        if (chart.IsInReport)
                        {
                            formulaSplit[XVALUES] = ReplaceSheetName(formulaSplit[XVALUES], suffixReportInReference, destinationNameWithQuoteMarks);
                            formulaSplit[YVALUES] = ReplaceSheetName(formulaSplit[YVALUES], suffixReportInReference, destinationNameWithQuoteMarks);
                        }

                        // For a different workbook, the values and x values are first set to the
                        // constant {1}, and the formula is written after that.
                        if (changingWorkbook)
                        {
                            ////this updates the series so sets the values and xvalues as and array instead og yhe reference
                            series.XValues = "={1}";
                            series.Values = "={1}";
                        }

                        series.Formula = string.Join(",", formulaSplit);

                        // A second write puts the saved categories reference back in place of {0}.
                        if (formulaChanged)
                        {
                            ////this makes the formula point to the values again
                            formulaChanged = false;
                            // This puts back the categories reference that was saved earlier.
                            formulaSplit[XVALUES] = categories;
                            series.Formula = string.Join(",", formulaSplit);
                        }

                        // Error bars are rebuilt from the already rewritten formula parts.
                        if (series.HasErrorBars)
                        {
                            UpdateErrorBars(series, chart, formulaSplit);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // A failing series is logged and skipped, and the loop goes on to the next
                    // series; each series is released either way.
                    LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(exception));
                }

                Helpers.Helpers.ReleaseComObject(series);
            }

            // Once every series is done, the chart updates itself, its events are unhooked and its
            // COM objects are freed.
            chart.UpdateWhenCopyingOrMoving();
            chart.UnhookEvents();
            Helpers.Helpers.ReleaseComObject(seriesCollection);
            chart.ReleaseObjects();
        }

        /// <summary>
        /// -1 is the ID value that marks a chart as not belonging to the add-in.
        /// </summary>
        protected static bool IsZebraChart(int id)
        {
            return id != -1;
        }

        /// <summary>
        /// The name is always wrapped in single quotes, and embedded quotes are doubled, so Q3's
        /// data becomes 'Q3''s data'.
        /// </summary>
        protected static string GetDestinationWorksheetName(Worksheet destination)
        {
            string destinationNameWithQuoteMarks;
            if (destination.Name.Contains("'"))
            {
                destinationNameWithQuoteMarks = "'" + destination.Name.Replace("'", "''") + "'";
            }
            else
            {
                destinationNameWithQuoteMarks = "'" + destination.Name + "'";
            }

            return destinationNameWithQuoteMarks;
        }

        /// <summary>
        /// Keeps the text from the first ordinal match of the marker onwards and puts the
        /// destination prefix in front of it, so "[Book1]Sheet1!VI3_X" becomes "'Copy'!VI3_X". If
        /// the marker is not found, the text is returned unchanged.
        /// </summary>
        protected string ReplaceSheetName(string fullName, string namedRange, string destinationNameWithQuoteMarks)
        {
            var position = fullName.IndexOf(namedRange, StringComparison.Ordinal);
            if (position != -1)
            {
                return destinationNameWithQuoteMarks + fullName.Substring(position);
            }

            return fullName;
        }

        /// <summary>
        /// Outlier series take their plus values from the chart prefix plus the series name with
        /// "Outliers" replaced by "EB": prefix P_ with Outliers1 gives P_EB1. Other series use the
        /// x values on vertical charts and the y values otherwise, and minus values are always
        /// empty.
        /// </summary>
        protected static void UpdateErrorBars(Series series, VisualizationLogic.Chart chart, string[] formulaSplit)
        {
            var plusValuesExtract = string.Empty;
            var include = XlErrorBarInclude.xlErrorBarIncludeMinusValues;
            if (series.Name.Contains("Outliers"))
            {
                include = XlErrorBarInclude.xlErrorBarIncludePlusValues;
                var errorBarSeriesName = chart.chartPrefix + series.Name.Replace("Outliers", "EB");

                plusValuesExtract = errorBarSeriesName;
            }
            else
            {
                // The Lines series of a contribution chart keeps its existing error bars.
                if (chart is ContributionChart && series.Name == "Lines")
                {
                    return;
                }

                if (chart.IsVerticalChart())
                {
                    plusValuesExtract = formulaSplit[XVALUES];
                }
                else
                {
                    plusValuesExtract = formulaSplit[YVALUES];
                }
            }

            ChartHelpers.SetErrorBars(series, plusValuesExtract, string.Empty, chart.ChartOrientation, include);
        }

        /// <summary>
        /// Both sheets must hold a chart, and exactly one of those charts must belong to its own
        /// sheet; that sheet is the origin. In every other case the second sheet gets a fresh ID
        /// and null is returned.
        /// </summary>
        protected OriginDestination? GetOriginAndDestinationWorksheets(Worksheet first, Worksheet second)
        {
            var chartOfFirstWorksheet = ChartHelpers.GetZebraChartFromWorksheet(first);
            var chartOfSecondWorksheet = ChartHelpers.GetZebraChartFromWorksheet(second);

            if (chartOfFirstWorksheet == null || chartOfSecondWorksheet == null)
            {
                WorksheetHelpers.UpdateWorksheetID(second);
                return null;
            }

            var isFirstSheetTheOrigin = ChartHelpers.IsChartFromWorksheet(chartOfFirstWorksheet, first);
            var isSecondSheetTheOrigin = ChartHelpers.IsChartFromWorksheet(chartOfSecondWorksheet, second);

            if (isFirstSheetTheOrigin && !isSecondSheetTheOrigin)
            {
                return new OriginDestination { Origin = first, Destination = second };
            }

            if (isSecondSheetTheOrigin && !isFirstSheetTheOrigin)
            {
                return new OriginDestination { Origin = second, Destination = first };
            }

            WorksheetHelpers.UpdateWorksheetID(second);

            return null;
        }
    }
}
