/*
 * Publishes the active workbook to a SharePoint folder by rewriting its report worksheets and
 * saving a copy there. ExportAndSave first saves the workbook unchanged, then calls Export, then
 * uses SaveAs to write to the target folder, then closes without saving again. The publishing
 * edits therefore reach only the saved copy. Export stops when a VI/RE name's value contains the
 * workbook's own name; otherwise it runs PublishWorksheet on each report worksheet while Excel
 * events are off. PublishWorksheet gives each qualifying name a column on a new very hidden sheet,
 * writes the name's formula there, and points the name at that range.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Excel;
using MimeRo.ExcelHandlers;
using MimeRo.Forms;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.Localizations;
using MimeRo.Reporting;
using MimeRo.VisualizationLogic;

#endregion

namespace MimeRo.SharePoint
{
    internal class SharePointPublisher
    {
        /// <summary>
        /// Runs the whole publish with screen updating off. On every exit path the finally block
        /// restores the status bar and screen updating and turns Excel events back on.
        /// </summary>
        public static void ExportAndSave(string sharePointPath)
        {
            var state = new ExcelState();

            var statusBar = new StatusBar();
            bool wasTracking = false;
            dynamic app = null;
            var appCanTrack = false;
            // Assigned only after the first Save succeeds, so the catch block closes the workbook
            // only when its file already holds the user's state; an earlier failure leaves it
            // open.
            Workbook savedWorkbook = null;

            try
            {
                state.DisableScreenUpdating();

                var workbook = WorkbookHelpers.GetActiveWorkbook();
                
                //The wookbook needs to be saved before publishing to avoid add-in messages about unsaved charts
                workbook.Save();
                savedWorkbook = workbook;
				
                // Workaround for Excel 2013 and 2016
                if (Helpers.Helpers.IsExcel2013() || Helpers.Helpers.IsExcel2016())
                {
                    // ChartDataPointTrack is read and set on the workbook through this dynamic
                    // handle. Its prior value is kept so it can be put back after SaveAs.
                    app = workbook;
                    wasTracking = app.ChartDataPointTrack;
                    // Marks that tracking was changed, so the restore below runs only when this
                    // block ran.
                    appCanTrack = true;
                    app.ChartDataPointTrack = false;
                }

                statusBar.SetMessage("Publishing: 10%");
                
                // Export moves the status from 10% to at most 70%.
                var exported = Export(statusBar);
                if (!exported)
                {
                    new MessageBox(Notifications.ExportUnsuccessful).ShowDialog();
                }
                else
                {
                    // Ensures a separator between folder and file, e.g. "Docs" becomes "Docs/" and
                    // the target becomes "Docs/Book1.xlsx". A null or empty path is left alone, so
                    // only the bare workbook name is used.
                    if (!string.IsNullOrEmpty(sharePointPath) && !sharePointPath.EndsWith("/"))
                    {
                        sharePointPath += "/";
                    }

                    string filepath = sharePointPath + workbook.Name;
                    // SaveAs writes the published state to the target and makes that file the open
                    // workbook. The local file keeps the state written by the earlier Save.
                    workbook.SaveAs(filepath, AccessMode: XlSaveAsAccessMode.xlNoChange);
                    statusBar.SetMessage("Publishing: 80%");
                }

                // Workaround for Excel 2013 and 2016
                if ((Helpers.Helpers.IsExcel2013() || Helpers.Helpers.IsExcel2016()) && appCanTrack)
                {
                    app.ChartDataPointTrack = wasTracking;
                }
                
                // Close(false) discards the publishing edits that were not saved. After a failed
                // export, or an exception once the workbook is saved, the workbook is still closed,
                // with the renames and hidden sheets not saved.
                workbook.Close(false);
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
                new MessageBox(Notifications.ExportUnsuccessful).ShowDialog();
                // Closes without saving, so a partly rewritten workbook is discarded.
                savedWorkbook?.Close(false);
            }
            finally
            {
                statusBar.RestoreStatusBar();
                state.RestoreScreenUpdating();
                // Re-enabled here because Export turns events off and can throw before turning
                // them back on.
                AddinModule.CurrentInstance.ExcelApp.EnableEvents = true;
            }
        }

        /// <summary>
        /// Returns false without touching any sheet when there is no active workbook, or when a
        /// VI/RE name refers to the workbook by name; in that case the worksheets holding such
        /// sheet-level names are listed once each in a message. Otherwise every report worksheet is
        /// published and true is returned, whatever PublishWorksheet returns.
        /// </summary>
        public static bool Export(StatusBar statusBar)
        {
            var sourceWorkbook = WorkbookHelpers.GetActiveWorkbook();

            if (sourceWorkbook == null)
            {
                return false;
            }

            if (NamesHaveProblematicReferences())
            {
                var problematicWorksheets = new List<string>();
                
                foreach (Worksheet ws in sourceWorkbook.Worksheets)
                {
                    if (ws != null)
                    {
                        foreach (Name wsName in ws.Names)
                        {
                            if (IsRalteTraName(wsName) && wsName.Value.Contains(sourceWorkbook.Name) && !problematicWorksheets.Contains(ws.Name))
                            {
                                problematicWorksheets.Add(ws.Name);
                            }
                        }
                    }
                }

                //Show message
                var problematicWorksheetList = string.Join(", ", problematicWorksheets);
                new MessageBox(string.Format(Notifications.SharePointExportProblem, problematicWorksheetList)).ShowDialog();
                return false;
            }

            // Events are turned off while sheets are activated, added and renamed. A path that
            // throws leaves them off until the finally in ExportAndSave re-enables them.
            AddinModule.CurrentInstance.ExcelApp.EnableEvents = false;

            // Kept because PublishWorksheet activates sheets and adds new ones. If the active
            // sheet is not a worksheet the cast gives null and nothing is reactivated.
            var originalWorksheet = sourceWorkbook.ActiveSheet as Worksheet;

            //Pulish visualizations
            int count = sourceWorkbook.Sheets.Count;
            var i = 1;
            foreach (Worksheet ws in sourceWorkbook.Worksheets)
            {
                if (ws != null && WorksheetHelpers.IsRalteTraWorksheet(ws))
                {
                    PublishWorksheet(ws);
                    // Progress covers 10% to 70%, based on the sheet count taken before
                    // publishing; that count includes sheets that are not report sheets. For count
                    // 4 and i 2: 0.1 + 2/4 × 0.6 = 0.4, shown as "Publishing: 40%".
                    double progress = 0.1 + (i * 1.0 / count * 0.6);
                    i++;
                    statusBar.SetMessage("Publishing: " + Math.Round(progress * 100) + "%");
                }
            }

            if (originalWorksheet != null)
            {
                originalWorksheet.Activate();
            }

            AddinModule.CurrentInstance.ExcelApp.EnableEvents = true;

            return true;
        }

        /// <summary>
        /// Charts and reports are adjusted first. The sheet then gets a temporary unique name while
        /// each qualifying name is copied into a column of a new "_C" sheet and redirected there.
        /// Finally the original sheet name is restored. Returns false only when the new sheet
        /// cannot be created.
        /// </summary>
        public static bool PublishWorksheet(Worksheet worksheet)
        {
            // AddNameToActiveWorksheet below relies on this sheet being active until the export
            // sheet is added.
            worksheet.Activate();
            AddinModule.CurrentInstance.visualizations =
                ChartHelpers.LoadCharts(false, false);

            //Adding missing names for visualizations ...
            foreach (VisualizationLogic.Chart chart in AddinModule.CurrentInstance.visualizations.Values)
            {
                chart.AddMissingNamesForSharePoint(worksheet);
            }

            //Adjusting reports for publishing
            foreach (Report chart in ReportHelpers.LoadReports(false).Values)
            {
                chart.AdjustReportForSharepoint();

                // ungroup small multiples shape(s) for exporting
                var smallMultiples = chart as SmallMultiples;
                // Only SmallMultiples reports are ungrouped; for other reports the cast gives null
                // and the call is skipped.
                smallMultiples?.group.Ungroup();
            }

            WorksheetHelpers.AddNameToActiveWorksheet("ZBI_SharePoint", "\"True\"", true);

            //Add new worksheet for exported names
            var exportSheet = AddinModule.CurrentInstance.ExcelApp.Sheets.Add() as Worksheet;
            if (exportSheet == null)
            {
                return false;
            }

            //Change name of current worksheet
            string originalName = worksheet.Name;
            // While the sheet carries this name, each sheet-level name reads newName!local, and
            // the header cells strip that prefix back to the local part.
            string newName = WorksheetHelpers.GetUniqueWorksheetName(); // The name should not collide with potential user defined names 
            // The export sheet is active now, so the name is added to the report sheet itself.
            WorksheetHelpers.AddName(worksheet, "ZBI_SharePoint_WorksheetName", newName, true);
            worksheet.Name = newName;

            //Change name of exportWorksheet
            exportSheet.Name = originalName.Substring(0, Math.Min(29, originalName.Length)) + "_C";
            // xlSheetVeryHidden keeps the sheet out of Excel's Unhide dialog.
            exportSheet.Visible = XlSheetVisibility.xlSheetVeryHidden;

            //Export names to newly added worksheet
            int dynamicExcelRow = 1;
            var listSeparator = Helpers.Helpers.GetListSeparator();
            
            foreach (Name name in worksheet.Names)
            {
                if (ShouldEvaluateTheName(name))
                {
                    ((Range) exportSheet.Cells[1, dynamicExcelRow]).Value2 = name.Name.Replace(newName + "!", string.Empty);
                    // Evaluated before any RefersTo rewrite below, so the row count comes from the
                    // original formula.
                    dynamic nameValue = AddinModule.CurrentInstance.ExcelApp.Evaluate(name.Name);
                    int totalNumberOfRows = 1;

                    // Matches on the bare scenario words but rewrites only the underscore forms,
                    // e.g. "=F(VI_Actual)" becomes "=F(VI_ActualNW)". Later reads of name.Value
                    // see the rewritten formula.
                    if (ShouldRenameScenarioParameters(name.Value))
                    {
                        var renamedNamedValue = name.Value
                            .Replace("_PreviousYear", "_PreviousYearNW")
                            .Replace("_Actual", "_ActualNW")
                            .Replace("_Target","_TargetNW")
                            .Replace("_Forecast", "_ForecastNW");
                        name.RefersTo = renamedNamedValue;
                    }

                    var isArrayValueConstant = false;
                    // Only a constant with exactly one quoted item counts here. ={"a","b"} splits
                    // into five pieces and is not treated as an array constant.
                    if (name.Value.StartsWith("={\""))
                    {
                        isArrayValueConstant = name.Value.Split('\"').Count() == 3; //Example ={"High";42} -> <"={", "High", ";42}">
                    }

                    var isSpecialFunction = (isArrayValueConstant || name.Value.Contains("DelimiterXValues(")); //Special function=array constant

                    // Single values and special functions get one cell, holding the formula text
                    // in row 2. totalNumberOfRows stays 1, so the name later points at that cell.
                    // MaxFromScenarios and MinFromScenarios always gain eight more "xlErrorName"
                    // arguments, however many they already have.
                    if (isSpecialFunction || Helpers.Helpers.IsSingleValue(name, nameValue))
                    {
                        // Adding missing parameters
                        if (ShouldAddMissingParameters(name))
                        {
                            (exportSheet.Cells[2, dynamicExcelRow] as Range).Value2 = name.Value.Substring(0, name.Value.Length - 1) + ",\"xlErrorName\",\"xlErrorName\",\"xlErrorName\",\"xlErrorName\",\"xlErrorName\",\"xlErrorName\",\"xlErrorName\",\"xlErrorName\")";
                        }
                        // Missing parameters for part to whole chart
                        else if (ShouldAddMissingParametersForPartWholeChart(name.Value))
                        {
                            // Legend functions are padded to 10 arguments and the others to 8,
                            // using "xlErrorName" as filler; =PartToWholeMax(a,b,c) gains five
                            // fillers.
                            var valueWithMissingParameters = name.Value.Contains("=PartToWholeVerticalLegendXValues") || name.Value.Contains("=PartToWholeLegend")
                                ? AddMissingParameters(name, 10, "\"xlErrorName\"")
                                : AddMissingParameters(name, 8, "\"xlErrorName\"");
                            
                            (exportSheet.Cells[2, dynamicExcelRow] as Range).Value2 = valueWithMissingParameters;
                        }
                        // Missing parameters for difference index
                        else if (ShouldAddMissingParameterForDifferenceIndex(name.Name))
                        {
                            // Chosen by the name, not its value. Only the two dynamic-index
                            // functions are padded with zeros, to 7 and 3 arguments; any other
                            // formula is copied unchanged.
                            string valueOfName;
                            if (name.Value.Contains("DifferenceCalculatedDynamicIndexSegments("))
                            {
                                valueOfName = AddMissingParameters(name, 7, "0");
                            }
                            else if (name.Value.Contains("DifferenceCalculatedDynamicIndex("))
                            {
                                valueOfName = AddMissingParameters(name, 3, "0");
                            }
                            else
                            {
                                valueOfName = name.Value;
                            }
                            (exportSheet.Cells[2, dynamicExcelRow] as Range).Value2 = valueOfName; 
                        }
                        else
                        {
                            (exportSheet.Cells[2, dynamicExcelRow] as Range).Value2 = name.Value;
                        }
                    }
                    else
                    {
                        // The row count comes from the evaluated result: Length for an array,
                        // otherwise the dynamic object's Count.
                        Type nameValueType = nameValue
                            .GetType();

                        if (nameValueType.IsArray)
                        {
                            totalNumberOfRows = nameValue.Length;
                        }
                        else
                        {
                            totalNumberOfRows = nameValue.Count;
                        }

                        if (ShouldExtendTheRange(name.Value))
                        {
                            // Area functions reserve twice the evaluated rows, e.g. 5 values
                            // occupy rows 2 to 11.
                            totalNumberOfRows = totalNumberOfRows * 2;
                        }
                        
                        if (ShouldAddMissingParametersForPartWholeChart(name.Value))
                        {
                            // Here, unlike the single-value case, PartToWholeSum is padded to 10
                            // and the others to 8. The padding is written back to RefersTo so the
                            // array formula below includes it.
                            var valueWithMissingParameters = name.Value.Contains("=PartToWholeSum(")
                                ? AddMissingParameters(name, 10, "\"xlErrorName\"")
                                : AddMissingParameters(name, 8, "\"xlErrorName\"");

                            name.RefersTo = valueWithMissingParameters;
                        }
                        else if (ShouldAddMissingParameterForDifferenceLabel(name.Value))
                        {
                            // DifferenceLabel is padded to six arguments, e.g. three arguments
                            // gain ",0,0,0".
                            name.RefersTo = AddMissingParameters(name, 6, "0");
                        }

                        if (ShouldWrapUdf(name.Value))
                        {
                            // TimeAndStructureSeries and TimeAndStructureBaseSeries also keep an
                            // unwrapped copy. Their raw formula fills this column under the header
                            // name plus "NW", a matching NW range name points at it, and the
                            // wrapped version moves to the next column.
                            if (UnwrappedUdfsNeeded(name.Value))
                            {
                                (exportSheet.Cells[1, dynamicExcelRow] as Range).Value2 = name.Name.Replace(newName + "!", string.Empty) + "NW";
                                exportSheet.Range[exportSheet.Cells[2, dynamicExcelRow], exportSheet.Cells[1 + totalNumberOfRows, dynamicExcelRow]].FormulaArray =
                                    ReplaceSeparatorIfNeeded(name.Value, listSeparator);

                                WorksheetHelpers.AddRangeName(worksheet, name.Name + "NW",
                                    exportSheet.Range[exportSheet.Cells[2, dynamicExcelRow], exportSheet.Cells[1 + totalNumberOfRows, dynamicExcelRow]]);
                                dynamicExcelRow++;
                            }
                            
                            // RefersToLocal without its leading "=", so "=F(a)" gives "F(a)", with
                            // commas converted to the list separator.
                            var value = ReplaceSeparatorIfNeeded(name.RefersToLocal.ToString().Substring(1), listSeparator);
                            var formula =
                                ReplaceSeparatorIfNeeded("=IF(ISTEXT(dummy()),NA(),dummy())", listSeparator);
                            (exportSheet.Cells[1, dynamicExcelRow] as Range).Value2 = name.Name.Replace(newName + "!", string.Empty);
                            
                            // The short placeholder is entered as the array formula, then Replace
                            // puts the real expression in both dummy() spots, giving
                            // =IF(ISTEXT(F(a)),NA(),F(a)), so text results show #N/A. This keeps
                            // the string passed to FormulaArray within its 255-character limit.
                            exportSheet.Range[exportSheet.Cells[2, dynamicExcelRow], exportSheet.Cells[1 + totalNumberOfRows, dynamicExcelRow]].FormulaArray = formula;
                            exportSheet.Range[exportSheet.Cells[2, dynamicExcelRow], exportSheet.Cells[1 + totalNumberOfRows, dynamicExcelRow]].Replace("dummy()", value);
                        }
                        else
                        {
                            // Other multi-valued names are copied unchanged as one array formula
                            // over the reserved rows.
                            exportSheet.Range[exportSheet.Cells[2, dynamicExcelRow], exportSheet.Cells[1 + totalNumberOfRows, dynamicExcelRow]].FormulaArray = name.RefersToLocal;
                        }
                    }

                    // The formula the name had before redirection is kept as its comment.
                    string nameValueString = name.RefersToLocal.ToString();

                    // Shorten the value string for comment
                    if (nameValueString.Length > 255)
                    {
                        // Only swaps two long tokens for shorter ones; nothing is truncated.
                        nameValueString = ShortenNameValueString(nameValueString);
                    }

                    name.Comment = nameValueString;

                    // Redirects the name to its exported cells, rows 2 through 1 +
                    // totalNumberOfRows of the current column.
                    name.RefersTo = exportSheet.Range[exportSheet.Cells[2, dynamicExcelRow], exportSheet.Cells[1 + totalNumberOfRows, dynamicExcelRow]];
                    
                    dynamicExcelRow++;
                }
            }

            // The export sheet already holds this name with "_C" added, so the two do not collide.
            worksheet.Name = originalName;

            return true;
        }
        
        private static string ShortenNameValueString(string value)
        {
            var shortenedValue = value
                .Replace("_Difference", "_Diff_")
                .Replace("_ComparisonColumn", "_CmpCol_");

            return shortenedValue;
        }
        
        /// <summary>
        /// Converts comma separators to the given list separator. With "," the value is returned
        /// unchanged, and with no quote every comma is replaced. With quotes, =F("a","b") and ";"
        /// gives =F("a";"b"): the lone comma between the strings becomes ";", and the string
        /// contents are re-quoted as they were.
        /// </summary>
        private static string ReplaceSeparatorIfNeeded(string value, string listSeparator)
        {
            if (listSeparator == ",")
            {
                return value;
            }

            if (ValueContainsFormat(value))
            {
                // Splitting on quotes makes the odd indices the text inside strings. Commas there
                // are kept, except a lone "," or an item containing "!", which is treated as
                // argument text like the even indices between strings, so commas used as argument
                // separators become the local separator.
                var strings = value.Split('"');
                var result = new StringBuilder(strings[0].Replace(",", listSeparator));
                // Only the inner pieces are handled here; the first and last pieces lie outside
                // quotes and are always converted.
                for (var i = 1; i < strings.Length-1; i++)
                {
                    if (strings[i] == "," || strings[i] == listSeparator)
                    {
                        result.Append(listSeparator);
                    }
                    // If there is a reference to sheet than a comma is the argument separator
                    else if (strings[i].Contains("!") && strings[i].Contains(",") || i % 2 == 0)
                    {
                        result.Append(strings[i].Replace(",",listSeparator));
                    }
                    else
                    {
                        // Odd pieces are string contents, re-wrapped in the quotes that Split
                        // removed.
                        result.Append("\"" + strings[i] + "\"");
                    }
                }
                result.Append(strings[strings.Length-1].Replace(",", listSeparator));
                return result.ToString();
            }

            return value.Replace(",", listSeparator);
        }

        private static bool ValueContainsFormat(string value)
        {
            return value.Contains("\"");
        }

        /// <summary>
        /// True when any VI/RE name in the active workbook has a value containing that workbook's
        /// name; Export then stops before changing anything.
        /// </summary>
        private static bool NamesHaveProblematicReferences()
        {
            var workbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
            var workbookName = workbook.Name;

            foreach (Name wbName in workbook.Names)
            {
                if (IsRalteTraName(wbName) && wbName.Value.Contains(workbookName))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool ShouldExtendTheRange(string value)
        {
            if (value.Contains("=AreaNegative(") || value.Contains("=AreaPositive(") ||
                value.Contains("=AreaBlanks(") || value.Contains("=AreaXValues("))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the formula's final character with the filler arguments and a closing
        /// parenthesis, so "=F(a,b)" with 4 and "0" gives "=F(a,b,0,0)". A zero or negative count
        /// adds nothing.
        /// </summary>
        private static string AddMissingParameters(Name name, int totalNumberOfParameters, string missingParameterValue)
        {
            var missingParameters = new StringBuilder();
            var totalNumberOfMissingParameters = GetTotalNumberOfMissingParameters(name, totalNumberOfParameters);

            for (var i = 0; i < totalNumberOfMissingParameters; i++)
            {
                missingParameters.Append("," + missingParameterValue);
            }

            return name.Value.Substring(0, name.Value.Length - 1) + missingParameters + ")";
        }

        /// <summary>
        /// Arguments are counted by splitting on commas, so commas in nested calls also count. For
        /// PartToWholeSum only the text from "Series1" on is split and two more slots are
        /// subtracted: "=PartToWholeSum(x,Series1,b,c)" with 10 gives 10 - 2 - 3 = 5.
        /// </summary>
        private static int GetTotalNumberOfMissingParameters(Name name, int totalNumberOfParameters)
        {
            // Exception for Part To Whole chart because of missing parameters in a series name
            if (name.Value.Contains("=PartToWholeSum("))
            {
                var seriesName = name.Value.Substring(name.Value.IndexOf("Series1"));
                var seriesNameParameters = seriesName.Split(',');
                return totalNumberOfParameters - 2 - seriesNameParameters.Length;
            }

            return totalNumberOfParameters - name.Value.Split(',').Length;
        }

        private static bool ShouldAddMissingParametersForPartWholeChart(string value)
        {
            var partWholeChartFunctionNames = new[] { "=PartToWholeMax(", "=PartToWholeMin(", "=PartToWholeLegend(",
                                                        "=PartToWholeVerticalLegendXValues(", "=PartToWholeSum(", "=PartToWholeSumPositive(" };

            foreach (var partWholeChartFunctionName in partWholeChartFunctionNames)
            {
                if (value.Contains(partWholeChartFunctionName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Called with the name's own text, not its formula.
        /// </summary>
        private static bool ShouldAddMissingParameterForDifferenceIndex(string value)
        {
            return value.Contains("Difference1CalculatedIndex1") || value.Contains("Difference2CalculatedIndex1");
        }

        private static bool ShouldAddMissingParameterForDifferenceLabel(string value)
        {
            return value.Contains("DifferenceLabel(");
        }

        /// <summary>
        /// Matches any of the four scenario words anywhere, with or without an underscore before
        /// them.
        /// </summary>
        public static bool ShouldRenameScenarioParameters(string value)
        {
            var arr = new[] { "PreviousYear", "Actual", "Target", "Forecast" };
            foreach (var item in arr)
            {
                if (value.Contains(item)) return true;
            }
            return false;
        }
        
        /// <summary>
        /// Applied to the name itself, to skip names that already carry an NW scenario suffix.
        /// </summary>
        private static bool IsNonWrappedName(string value)
        {
            var arr = new[] { "PreviousYearNW", "ActualNW", "TargetNW", "ForecastNW" };
            foreach (var item in arr)
            {
                if (value.Contains(item)) return true;
            }
            return false;
        }

        /// <summary>
        /// Multi-valued names matching these entries are wrapped in IF(ISTEXT(...),NA(),...) on
        /// export. Several entries lack the opening parenthesis, so they also match longer function
        /// names with the same start.
        /// </summary>
        private static bool ShouldWrapUdf(string nameValue)
        {
            var unwrappedCharts = new[] {"=PlusMinusPositive(", "=PlusMinusNegative(", "=PlusMinusOutliers",
                "=PlusMinusZeros", "=PlusMinusOutlierLabel",
                "=ContributionLabelsFixNegative", "=ContributionLabelsFixPositive",
                "=ContributionLabelsNegative", "=ContributionLabelsPositive",
                "=Highlights",
                "=TimeAndStructurePoint", "=TimeAndStructureSeries", "=TimeAndStructureBaseSeries", "=TimeAndStructureDelimiterXValues", 
                "=SemanticAxisXValues(", "=DifferenceY(", 
                "=DelimiterXValues(", "=TimeAndStructureLabelsMultipleLine(", "=TimeAndStructureLabelsMultipleBaseLine("}; // Special functions

            foreach (var unwrappedUdf in unwrappedCharts)
            {
                if (nameValue.Contains(unwrappedUdf))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool UnwrappedUdfsNeeded(string name)
        {
            if (name.Contains("=TimeAndStructureSeries") || name.Contains("=TimeAndStructureBaseSeries"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses StartsWith, so only formulas that begin with these calls qualify.
        /// </summary>
        private static bool ShouldAddMissingParameters(Name name)
        {
            return name.Value.StartsWith("=MaxFromScenarios") ||
                    name.Value.StartsWith("=MinFromScenarios");
        }

        /// <summary>
        /// A name is exported only if it is a VI/RE name whose formula is not MAX or MIN and
        /// contains neither "!$" nor "xlError", it is not an NW name, and its formula is not a
        /// numeric array constant.
        /// </summary>
        private static bool ShouldEvaluateTheName(Name name)
        {
            return IsRalteTraName(name) && NotMinMaxOrRangeOrError(name) && !IsNonWrappedName(name.Name) && !FixedValueSeries(name.Value);
        }
        /// <summary>
        /// Array constants whose first item is unquoted, such as ={1,2,3}, count as fixed values;
        /// ={"High";42} does not.
        /// </summary>
        private static bool FixedValueSeries(string value)
        {
            return value.StartsWith("={") && !value.StartsWith("={\"");
        }

        /// <summary>
        /// Matches names whose text contains "!VI" or "!RE", as in "Sheet1!VI_Data".
        /// </summary>
        private static bool IsRalteTraName(Name name)
        {
            return name.Name.Contains("!VI") || name.Name.Contains("!RE");
        }

        private static bool NotMinMaxOrRangeOrError(Name name)
        {
            return !name.Value.Contains("=MAX(") && !name.Value.Contains("=MIN(") &&
                    !name.Value.Contains("!$") && !name.Value.Contains("xlError");
        }

    }
}
