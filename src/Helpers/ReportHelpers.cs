/*
 * Loads, creates and looks up reports: groups of charts on the active worksheet, each found by a
 * numeric id kept in a shape's alternative text, with its settings in a custom property keyed "RE"
 * plus the id and its worksheet names prefixed "RE{id}_". LoadReports first builds reports from
 * sheet shapes whose alternative text is a number. It then rebuilds any report that a loaded chart
 * points to but no shape supplied, can delete leftover data, and finally recalculates every
 * report. The selection helpers resolve the current report from a selected group, a group title
 * text box or a grouped chart, looking it up in AddinModule.CurrentInstance.reports. Many steps
 * select shapes and then read the active chart, so they change Excel's selection as they go. COM
 * objects taken here are released in finally blocks or once they are no longer needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRo.VisualizationLogic;
using MimeRo.Logging;
using Microsoft.Office.Interop.Excel;
using MimeRo.ExcelHandlers;
using MimeRo.Forms;
using XlCalculation = Microsoft.Office.Interop.Excel.XlCalculation;
using Chart = MimeRo.VisualizationLogic.Chart;
using MimeRo.Reporting;
using System.Windows.Media;
using MimeRo.Localizations;

namespace MimeRo.Helpers
  {
    partial class ReportHelpers
      {
        /// <summary>
        /// Builds a fresh id-to-report map for the active sheet and returns it. It starts by
        /// releasing and emptying the add-in's report dictionary. An empty map comes back when
        /// there is no active sheet or workbook, or when the workbook is in compatibility mode.
        /// </summary>
        public static Dictionary<int, Report> LoadReports(bool cleanMissingReports)
          {
            ReleaseCurrentlyLoadedReports();
            // Taken before the scan because loading a report selects its member shapes;
            // CleanMissingReports puts this selection back afterwards.
            var selection = AddinModule.CurrentInstance.ExcelApp.Selection;
            Dictionary<int, Report> loadedReports = new();
            Worksheet worksheet = WorksheetHelpers.GetActiveWorksheet();
            Workbook workbook = WorkbookHelpers.GetActiveWorkbook();
            if(worksheet is null || workbook is null || workbook.Excel8CompatibilityMode)
              return loadedReports;
            // Keys take the form "RE" plus the id, which GetReportProperties and
            // CleanMissingReports rely on.
            var allReportsProperties = CustomPropertiesHelpers.GetAllReportCustomProperties(null);

            Shapes shapes = worksheet.Shapes;
            // The COM Shapes collection is 1-based, so the loop runs from 1 to Count inclusive.
            for(int i = 1; i <= shapes.Count; i++)
              {
                Shape shape = null;
                try
                  {
                    // A shape that cannot be fetched is skipped and the scan goes on.
                    shape = shapes.Item(i);
                  }
                catch(Exception)
                  {
                    Helpers.ReleaseComObject(shape);
                    continue;
                  }
                // Shapes that are not reports are released at once. Report shapes are handed to
                // the report being built.
                if(IsShapeAReport(shape))
                  {
                    Report report = LoadCurrentReport(shape, allReportsProperties);
                    if(report != null)
                      {
                        // When a second shape carries an id that is already loaded, its
                        // alternative text is cleared. Later scans then no longer treat it as a
                        // report, and the first shape with that id wins.
                        if(loadedReports.ContainsKey(report.id))
                            shape.AlternativeText = string.Empty;
                        else
                            loadedReports.Add(report.id, report);
                      }
                  }
                else
                    Helpers.ReleaseComObject(shape);
              }
            Helpers.ReleaseComObject(shapes);
            // Catches charts that name a report whose group shape the scan did not find, so the
            // report is rebuilt from its charts and stored properties instead.
            foreach(var chart in AddinModule.CurrentInstance.visualizations.Values)
              {
                if(chart.IsInReport && !loadedReports.ContainsKey(chart.ReportId))
                  {
                    Report report = LoadCurrentReportFromId(chart.ReportId, allReportsProperties);
                    if(report != null)
                      {
                        // A SmallMultiples rebuilt this way whose group shape has empty
                        // alternative text calls SetId before it is stored under report.id.
                        if(report is SmallMultiples)
                          {
                            if(string.IsNullOrEmpty(report.group.AlternativeText))
                                report.SetId();
                          }
                        loadedReports.Add(report.id, report);
                        (report as ScaleGroup)?.UngroupTheCharts();
                      }
                  }
              }
            // Cleanup runs only after both passes, so any id that either pass loaded counts as
            // present and its data is kept.
            if(cleanMissingReports)
              {
                CleanMissingReports(allReportsProperties, loadedReports, worksheet, selection);
              }
            // Recalculation comes last, once the set of reports is final.
            foreach(var report in loadedReports.Values)
              {
                report.RedoCalculations();
              }
            return loadedReports;
          }

        /// <summary>
        /// Deletes stored data for reports that did not load, then restores the selection captured
        /// in LoadReports if any report exists.
        /// </summary>
        private static void CleanMissingReports(Dictionary<string, string> allReportsProperties, Dictionary<int, Report> reports, Worksheet worksheet, dynamic selection)
          {
            //reports does properties, but they are not on the sheet
            HashSet<int> reportIdsToDelete = new();
            foreach(var reportIdString in allReportsProperties.Keys)
              {
                // Drops the two-letter prefix, so "RE12" gives 12. A key whose remainder is not a
                // number makes int.Parse throw, and nothing here catches it.
                int reportId = int.Parse(reportIdString.Substring(2));
                if(!reports.ContainsKey(reportId))
                    reportIdsToDelete.Add(reportId);
              }

            //reports / visualizations that have Names but no other data
            List<string> missingReportDataStrings = new();
            // Also covers ids that have worksheet names but no custom property. Names that yield
            // -1 are ignored, and each prefix such as "RE7_" is kept once.
            foreach(Name name in worksheet.Names)
              {
                int reportId = Helpers.GetReportIdFromName(name);
                var reportString = "RE" + reportId + "_";
                if(reportId != -1 && !reports.ContainsKey(reportId) && !missingReportDataStrings.Contains(reportString))
                  {
                    missingReportDataStrings.Add(reportString);
                  }
              }
            // Calculation and screen updating are turned off only when there is something to
            // delete. They are restored in finally even if a deletion fails, and a failure is
            // logged rather than rethrown.
            if(reportIdsToDelete.Any() || missingReportDataStrings.Any())
              {
                var excelState = new ExcelState();
                try
                  {
                    excelState.DisableCalulationsAndScreenUpdating();
                    foreach(int reportId in reportIdsToDelete)
                      {
                        ClearReportData(reportId);
                      }
                    foreach(var reportString in missingReportDataStrings)
                      {
                        WorksheetHelpers.DeleteAllNamesStartingWith(reportString);
                      }
                  }
                catch(Exception ex)
                  {
                    LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));
                  }
                finally
                  {
                    excelState.RestoreCalculationsAndScreenUpdating();
                  }
              }

            // Reselects the range or shape that was selected before loading began, because member
            // shapes were selected while building reports.
            if(reports.Count > 0)
                selection.Select();
          }

        /// <summary>
        /// Releases the COM objects of every registered report and replaces the dictionary with an
        /// empty one. Reports made before this call must not be used afterwards.
        /// </summary>
        public static void ReleaseCurrentlyLoadedReports()
          {
            ReleaseReports(AddinModule.CurrentInstance.reports.Values);
            AddinModule.CurrentInstance.reports = new Dictionary<int, Report>();
          }

        public static void ReleaseReports(IEnumerable<Report> reports)
          {
            foreach(var report in reports)
              {
                report.ReleaseObjects();
              }
          }

        /// <summary>
        /// Builds a report from a group shape found on the sheet. It returns null when there are no
        /// stored properties or no ReportType entry, and on any exception, which is logged.
        /// </summary>
        private static Report LoadCurrentReport(Shape shape, Dictionary<string, string> allReportProperties)
          {
            try
              {
                int reportId = GetReportId(shape);
                // Selects each member of the group in turn to find its chart, so the selection
                // changes here.
                List<Chart> chartsInGroup = GetAllVisualizationsInReport(shape);

                Dictionary<string, string> propertiesDictionary = GetReportProperties(allReportProperties, reportId);
                if(propertiesDictionary is null)
                    return null;
                propertiesDictionary.TryGetValue("ReportType", out var reportTypeString);
                if(reportTypeString is null)
                    return null;
                // A ReportType string that is not a member name makes Enum.Parse throw. The catch
                // below logs it and null is returned.
                switch((ReportType)Enum.Parse(typeof(ReportType), reportTypeString))
                  {
                    case ReportType.SmallMultiples:
                      return new SmallMultiples(propertiesDictionary, reportId, chartsInGroup, shape);
                    case ReportType.ScaleGroup:
                      // A ScaleGroup left with one chart is not rebuilt. That chart is taken out
                      // of the group and the method returns null.
                      if(chartsInGroup.Count == 1)
                        {
                          chartsInGroup[0].RemoveFromGroup();
                          return null;
                        }
                      else
                        return new ScaleGroup(propertiesDictionary, reportId, chartsInGroup, shape, true);
                    default:
                      return new SmallMultiples(propertiesDictionary, reportId, chartsInGroup, shape);
                  }
              }
            catch(Exception ex)
              {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));
                return null;
              }
          }

        /// <summary>
        /// Looks up the raw string under "RE" plus the id, for example "RE5", and parses it into a
        /// dictionary. It returns null when the key is absent.
        /// </summary>
        private static Dictionary<string, string> GetReportProperties(Dictionary<string, string> allReportProperties, int reportId)
          {
            allReportProperties.TryGetValue("RE" + reportId, out var propertiesString);
            if(propertiesString is null)
                return null;
            return CustomPropertiesHelpers.CreateDictionaryFromProperties(propertiesString);
          }

        /// <summary>
        /// Rebuilds a report from charts that share a ReportId when no group shape was found by the
        /// sheet scan. If only one chart has the id, or there are no stored properties, every such
        /// chart is removed from the group and null is returned.
        /// </summary>
        private static Report LoadCurrentReportFromId(int reportId, Dictionary<string, string> allReportProperties)
          {
            try
              {
                List<Chart> visualizationsInReport = GetAllVisualizationsInReport(reportId);
                if(visualizationsInReport.Count == 1)
                  {
                    visualizationsInReport[0].RemoveFromGroup();
                    return null;
                  }
                var propertiesDictionary = GetReportProperties(allReportProperties, reportId);
                if(propertiesDictionary is null)
                  {
                    foreach(var vis in visualizationsInReport)
                      {
                        vis.RemoveFromGroup();
                      }
                    return null;
                  }
                Worksheet worksheet = WorksheetHelpers.GetActiveWorksheet();
                Shape shape = null;
                // On a protected sheet the group shape is not read, so the report is built with a
                // null shape.
                if(worksheet.ProtectContents)
                    LogHelper.Write(DebugLogger.LogOutput.Events, "Worksheet protected, did not load the shape.");
                else
                    shape = GetShapeFromVisualizations(visualizationsInReport);
                if(propertiesDictionary is null)
                    return null;
                propertiesDictionary.TryGetValue("ReportType", out var reportTypeString);
                if(reportTypeString is null)
                    return null;
                // Any type other than SmallMultiples is built as a ScaleGroup here, with false as
                // the last argument, unlike the shape-based path.
                switch((ReportType)Enum.Parse(typeof(ReportType), reportTypeString))
                  {
                    case ReportType.SmallMultiples:
                      return new SmallMultiples(propertiesDictionary, reportId, visualizationsInReport, shape);
                    case ReportType.ScaleGroup:
                      return new ScaleGroup(propertiesDictionary, reportId, visualizationsInReport, shape, false);
                    default:
                      return new ScaleGroup(propertiesDictionary, reportId, visualizationsInReport, shape, false);
                  }
              }
            catch(Exception ex)
              {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));
                return null;
              }
          }

        private static List<Chart> GetAllVisualizationsInReport(int reportId)
          {
            // Filters the add-in's loaded visualizations by ReportId. This overload reads no
            // shapes and changes no selection.
            return AddinModule.CurrentInstance.visualizations.Values.Where(chart => chart.ReportId == reportId).ToList();
          }

        /// <summary>
        /// Returns the group shape that holds the report's charts, reached from the first chart's
        /// shape, or null when the charts are not grouped.
        /// </summary>
        private static Shape GetShapeFromVisualizations(List<Chart> visualizations)
          {
            ChartObject chartObject = null;
            ShapeRange shapeRange = null;
            try
              {
                // Only the first chart is used: its Parent is the ChartObject, and the group is
                // reached through that object's ShapeRange.
                chartObject = visualizations[0].chart.Parent;
                shapeRange = chartObject.ShapeRange;
                return shapeRange.ParentGroup;
              }
            catch(Exception)
              {
                // ParentGroup throws for a shape that is not in a group.
                return null;
              }
            finally
              {
                // Both intermediate COM objects are released on every path, including the null
                // return.
                Helpers.ReleaseComObject(shapeRange);
                Helpers.ReleaseComObject(chartObject);
              }
          }

        /// <summary>
        /// Returns the chart shapes among the members of a group, leaving out its title.
        /// </summary>
        public static dynamic GetChartsInGroup(ShapeRange group)
          {
            GroupShapes groupItems = group.GroupItems;
            List<object> chartNames = new();
            for(int i = 1; i <= groupItems.Count; i++)
              {
                Shape shape = groupItems.Item(i);
                // Members without a chart, such as the title text box, are left out.
                if(shape.HasChart == Microsoft.Office.Core.MsoTriState.msoTrue)
                    chartNames.Add(shape.Name);
                Helpers.ReleaseComObject(shape);
              }
            // Indexing GroupItems.Range by an array of names gives one ShapeRange holding just the
            // chart members.
            return groupItems.Range[chartNames.ToArray()];
          }

        /// <summary>
        /// Removes both kinds of stored data for one id, for example the "RE7" property and every
        /// name starting with "RE7_".
        /// </summary>
        public static void ClearReportData(int reportId)
          {
            LogHelper.Write(DebugLogger.LogOutput.Other, "Deleting report data");
            CustomPropertiesHelpers.DeleteCustomProperty("RE" + reportId);
            WorksheetHelpers.DeleteAllNamesStartingWith("RE" + reportId + "_");
          }

        private static int GetReportId(Shape shape)
          {
            // Throws when the alternative text is not an integer. The load path calls it only
            // after IsShapeAReport has checked this.
            return int.Parse(shape.AlternativeText);
          }

        /// <summary>
        /// Finds the charts of a group shape by selecting each member and then asking ChartHelpers
        /// for the active chart. Members that cannot be selected are logged with shape and
        /// permission details and skipped, and members that yield no chart are also skipped.
        /// </summary>
        private static List<Chart> GetAllVisualizationsInReport(Shape shape)
          {
            List<Chart> charts = new();
            GroupShapes groupedShapes = null;
            try
              {
                groupedShapes = shape.GroupItems;
                for(int i = 1; i <= groupedShapes.Count; i++)
                  {
                    Shape shapeFromGroup = groupedShapes.Item(i);
                    try
                      {
                        shapeFromGroup.Select();
                      }
                    catch(Exception ex)
                      {
                        LogHelper.Write(DebugLogger.LogOutput.Exceptions, LogHelper.GetShapeInfo(shapeFromGroup));
                        LogHelper.Write(DebugLogger.LogOutput.Exceptions, LogHelper.GetWorkbookPermissionInfo());
                        LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));
                        continue;
                      }
                    finally
                      {
                        // The member is released before the active chart is read. That lookup goes
                        // through the application's selection, not through this object.
                        Helpers.ReleaseComObject(shapeFromGroup);
                      }

                    var chartFromShape = ChartHelpers.GetActiveChart();
                    if(chartFromShape != null)
                      {
                        charts.Add(chartFromShape);
                      }
                  }
              }
            finally
              {
                Helpers.ReleaseComObject(groupedShapes);
              }
            return charts;
          }

        private static bool IsShapeAReport(Shape shape)
          {
            // Any shape whose alternative text parses as an integer counts as a report, negative
            // values included.
            return int.TryParse(shape.AlternativeText, out var id);
          }

        /// <summary>
        /// Reads the report id from the alternative text of the selected shapes. It gives -1 when
        /// the text is empty, cannot be parsed, or the selection has no ShapeRange, because
        /// accessing it then throws.
        /// </summary>
        public static int GetReportId()
          {
            dynamic selection = null;
            ShapeRange shapeRange = null;
            try
              {
                selection = AddinModule.CurrentInstance.ExcelApp.Selection;
                shapeRange = selection.ShapeRange;
                if(shapeRange.AlternativeText == string.Empty) return -1;
                return int.Parse(shapeRange.AlternativeText);
              }
            catch(Exception)
              {
                return -1;
              }
            finally
              {
                Helpers.ReleaseComObject(shapeRange);
                Helpers.ReleaseComObject(selection);
              }
          }

        /// <summary>
        /// Gives null when no report is registered under the id, which covers the -1 returned by
        /// GetReportId unless a report uses that id.
        /// </summary>
        public static Report GetReportFromId(int reportId)
          {
            AddinModule.CurrentInstance.reports.TryGetValue(reportId, out var group);
            return group;
          }

        public static Report GetActiveReportFromSelection()
          {
            return GetReportFromId(GetReportId());
          }

        /// <summary>
        /// Makes a new report from the selected shapes, registers it in the add-in's dictionary and
        /// groups its charts using ratios[0]. It returns null if the selection has no shape range,
        /// if any shape already belongs to a report, or if anything throws.
        /// </summary>
        public static Report GroupObjects(ReportType reportType, bool afterInsert)
          {
            Report createdReport = null;
            dynamic selection = null;
            ShapeRange selectedRange = null;
            ExcelState excelState = new ExcelState();
            try
              {
                excelState.DisableCalulationsAndScreenUpdating();

                selection = AddinModule.CurrentInstance.ExcelApp.Selection;
                selectedRange = selection.ShapeRange;
                if(selectedRange != null)
                  {
                    // The check is skipped when afterInsert is true. When it runs, it selects each
                    // shape and reselects the whole range only if none is in a report.
                    if(!afterInsert && AreShapesAlreadyInAReport(selectedRange))
                      {
                        new MessageBox(Notifications.GroupingExistingReport, null).ShowDialog();
                        // Returning here still runs the finally block, so calculation and screen
                        // updating are restored.
                        return null;
                      }

                    switch(reportType)
                      {
                        case ReportType.SmallMultiples:
                          createdReport = new SmallMultiples(ReportType.SmallMultiples);
                          break;
                        case ReportType.ScaleGroup:
                          createdReport = new ScaleGroup(ReportType.ScaleGroup);
                          break;
                        default:
                          createdReport = new SmallMultiples(ReportType.ScaleGroup);
                          break;
                      }

                    // Registered before grouping so the report can be found by id during
                    // GroupVisualizations.
                    AddinModule.CurrentInstance.reports.Add(createdReport.id, createdReport);
                    createdReport.GroupVisualizations(AddinModule.CurrentInstance.ratios[0]);
                  }
              }
            catch(Exception ex)
              {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));
                // Removes the entry only when it is this very object, so a different report
                // already stored under the same id is left in place.
                if(createdReport != null && AddinModule.CurrentInstance.reports.TryGetValue(createdReport.id, out var registered) && ReferenceEquals(registered, createdReport))
                    AddinModule.CurrentInstance.reports.Remove(createdReport.id);
                createdReport = null;
              }
            finally
              {
                excelState.RestoreCalculationsAndScreenUpdating();
                Helpers.ReleaseComObject(selection);
                Helpers.ReleaseComObject(selectedRange);
              }

            return createdReport;
          }

        /// <summary>
        /// Selects each shape in turn. A shape counts as taken if its active chart is in a report,
        /// or, when it has no chart, if its alternative text names a registered report. On a true
        /// result the last shape tested stays selected; otherwise the whole range is selected
        /// again.
        /// </summary>
        private static bool AreShapesAlreadyInAReport(dynamic test)
          {
            var shapeRange = (ShapeRange)test;
            if(shapeRange == null)
                return false;
            for(int i = 1; i <= shapeRange.Count; i++)
              {
                Shape shape = shapeRange.Item(i);
                try
                  {
                    shape.Select();
                  }
                catch(Exception ex)
                  {
                    LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));
                  }
                finally
                  {
                    Helpers.ReleaseComObject(shape);
                  }

                var chart = ChartHelpers.GetActiveChart();
                var report = GetActiveReportFromSelection();
                if(chart != null)
                  {
                    if(chart.IsInReport)
                        return true;
                  }
                else if(report != null)
                    return true;
              }
            shapeRange.Select();
            return false;
          }

        public static SmallMultiples CreateSmallMultiples(bool afterInsert, dynamic selection = null)
          {
            Report report = GroupObjects(ReportType.SmallMultiples, afterInsert);

            if(report is null)
              return null;

            // Only whether an argument was passed matters: if one was, the new report's group is
            // selected.
            if(selection != null)
              {
                report.group.Select();
              }
            // In manual calculation mode, the active sheet is recalculated explicitly so the new
            // report's cells get computed.
            if(AddinModule.CurrentInstance.ExcelApp.Calculation == XlCalculation.xlCalculationManual)
                WorksheetHelpers.GetActiveWorksheet()?.Calculate();
            return report as SmallMultiples;
          }

        /// <summary>
        /// Starts with one entry of 1 and then appends 1 through the given count. For 3 the result
        /// is 1, 1, 2, 3; for 0 or a negative count it is just 1.
        /// </summary>
        public static DoubleCollection GetTicks(int numberOfVisualizations)
          {
            DoubleCollection ticks = new DoubleCollection() { 1 };
            for(int i = 1; i <= numberOfVisualizations; i++)
              {
                ticks.Add(i);
              }
            return ticks;
          }

        /// <summary>
        /// Tries a selected group, then a selected group title, then a selected chart that belongs
        /// to a report, returning the first match.
        /// </summary>
        public static Report GetReportFromChildElement()
          {
            dynamic selection = AddinModule.CurrentInstance.ExcelApp.Selection;
            if(IsGroupSelected())
                return GetActiveReportFromSelection();
            if(IsGroupTitleSelected())
                return GetGroupFromSelectedTitle();
            if(IsChartInAGroupSelected())
                return GetGroupOfActiveChart();

            selection.Select();// something has to be selected to prevent crash on excel's events after thi function
            return null;
          }

        private static bool IsGroupSelected()
          {
            // A selected group of shapes comes through COM as a GroupObject.
            return AddinModule.CurrentInstance.ExcelApp.Selection is GroupObject;
          }

        private static bool IsGroupTitleSelected()
          {
            // A title counts as a group title only if it is a TextBox whose ShapeRange has a
            // ParentGroup. Any exception while reading that is treated as not a title.
            dynamic selection = AddinModule.CurrentInstance.ExcelApp.Selection;
            if(selection is TextBox)
              {
                ShapeRange shapeRange = ((TextBox)selection).ShapeRange;
                //when you shift+click a object into selection shape parent is null probably
                try
                  {
                    Shape parentGroup = null;
                    try
                      {
                        parentGroup = shapeRange.ParentGroup;
                        if(parentGroup != null)
                            return true;
                      }
                    finally
                      {
                        Helpers.ReleaseComObject(parentGroup);
                      }
                  }
                catch
                  {
                    //do nothing - it's just not a chart group
                  }
                finally
                  {
                    Helpers.ReleaseComObject(shapeRange);
                  }
              }
            return false;
          }

        /// <summary>
        /// Expects IsGroupTitleSelected to have returned true, because the cast to TextBox and the
        /// call on ParentGroup throw otherwise. It selects the parent group and then resolves the
        /// report from that group's alternative text.
        /// </summary>
        private static Report GetGroupFromSelectedTitle()
          {
            dynamic selection = AddinModule.CurrentInstance.ExcelApp.Selection;
            ShapeRange shapeRange = null;
            Shape parentGroup = null;
            try
              {
                shapeRange = ((TextBox)selection).ShapeRange;
                parentGroup = shapeRange.ParentGroup;
                parentGroup.Select();
              }
            finally
              {
                Helpers.ReleaseComObject(shapeRange);
                Helpers.ReleaseComObject(parentGroup);
              }
            return GetActiveReportFromSelection();
          }

        private static bool IsChartInAGroupSelected()
          {
            Microsoft.Office.Interop.Excel.Chart chart = AddinModule.CurrentInstance.ExcelApp.ActiveChart;
            try
              {
                // Needs both an application-level active chart and an add-in chart wrapper that is
                // marked as in a report.
                if(chart != null && ChartHelpers.GetActiveChart()?.IsInReport == true)
                    return true;
                return false;
              }
            finally
              {
                Helpers.ReleaseComObject(chart);
              }
          }

        private static Report GetGroupOfActiveChart()
          {
            // Called only after IsChartInAGroupSelected, which ensures GetActiveChart does not
            // return null here.
            return GetReportFromId(ChartHelpers.GetActiveChart().ReportId);
          }

        /// <summary>
        /// Makes the same GroupObject test as IsGroupSelected, but also returns false for a null
        /// selection and releases the selection afterwards.
        /// </summary>
        public static bool IsReportSelected()
          {
            dynamic selection = AddinModule.CurrentInstance.ExcelApp.Selection;
            try
              {
                if(selection == null)
                    return false;
                return selection is GroupObject;
              }
            finally
              {
                Helpers.ReleaseComObject(selection);
              }
          }

        public static List<Ratio> LoadRatios()
          {
            // Gives twelve Ratio objects. GroupObjects uses the first of the add-in's ratios when
            // it groups a new report.
            return new List<Ratio>
            {
                new Ratio(1), new Ratio(16.0/9), 
                new Ratio(4.0/3), new Ratio(4.0/3), new Ratio(4.0/3), new Ratio(4.0/3), new Ratio(4.0/3), new Ratio(4.0/3), new Ratio(4.0/3), new Ratio(4.0/3), new Ratio(4.0/3), new Ratio(4.0/3)
            };
          }
      }
  }
