/*
 * Helpers for Excel user-defined functions and add-in commands. UDFHelpers works on object[,]
 * arrays passed in from worksheet cells: it picks the present columns, finds the first, last, min
 * and max rows, thins out data labels, and reads scale, percentage and decimal settings from
 * number format strings. WorkbookHelpers and WorksheetHelpers reach the running Excel instance
 * through AddinModule.CurrentInstance. They find the active workbook and sheet, read, add and
 * delete sheet-level defined names, detect cell edit mode and move between visible sheets. Many
 * interop calls are wrapped so that a failure is logged through LogHelper and turned into null,
 * empty or false, while the range and R1C1 name writers let exceptions reach the caller. New names
 * get their visibility from the add-in's showNamedRanges setting, and UpdateWorksheetID writes a
 * GUID under the sheet-level name ZebraID, which IsRalteTraWorksheet and GetWorksheetID look up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Office.Interop.Excel;

using MimeRo.Constants;
using MimeRo.Logging;

namespace MimeRo.Helpers {
    /// <summary>
    /// The array helpers treat an object[,] as a column of rows, read either as [row, 0] or through
    /// a DataHandler built from it.
    /// </summary>
    public static class UDFHelpers {
        private static int GetNumberOfRows(object[,] column) {
            return column.GetLength(0);
        }

        /// <summary>
        /// Collects the leading run of present columns. It walks the arguments in order and stops
        /// at the first one whose top cell is Type.Missing, so a column after a gap is dropped even
        /// if it holds data. Example: (a, Missing, c) yields only [a]. Every argument must be an
        /// object[,], or the cast throws.
        /// </summary>
        public static List<object[,]> GetPresentColumns(params object[] values) {
            List<object[,]> list = new List<object[,]>();
            foreach (var arrayValues in values) {
                object[,] array = (object[,])arrayValues;
                // Reference comparison works because Type.Missing is one shared instance, used
                // here as the marker of an omitted argument.
                if (array[0, 0] != Type.Missing) {
                    list.Add(array);
                }
                else {
                    break;
                }
            }
            return list;
        }

        /// <summary>
        /// Only a boxed double comes back as its value. Null, the xlErrorNA text and every other
        /// type, such as a boxed int or the string "5", give 0.0.
        /// </summary>
        public static double GetValueOrZero(object o) {
            if (o == null) {
                return 0.0;
            }
            if (o.ToString() == "xlErrorNA") {
                return 0.0;
            }
            if (o is double) {
                return (double)o;
            }
            return 0.0;
        }

        /// <summary>
        /// Blanks out data labels in place by writing missingValue over rows that should not show a
        /// label, and returns the same array. minIndex and maxIndex are the rows the MinMax modes
        /// keep. When both start and end are given, they bound the data rows, with end exclusive;
        /// otherwise GetStartAndEnd finds them.
        /// </summary>
        public static object[,] LabelsDensity(object[,] labels, VisualizationLogic.LabelDensity density, int minIndex, int maxIndex, object missingValue = null, int start = -1, int end = -1) {
            int numberOfRows = GetNumberOfRows(labels);
            switch (density) {
                // Every row is cleared, including the data rows.
                case VisualizationLogic.LabelDensity.None:
                    for (var i = 0; i < numberOfRows; i++) {
                        labels[i, 0] = missingValue;
                    }
                    return labels;
                // Keeps only the first and last data rows. Example: start 1 and end 6 clear rows 2
                // to 4 and keep rows 1 and 5.
                case VisualizationLogic.LabelDensity.FirstLast:
                    if (start == -1 || end == -1) {
                        GetStartAndEnd(labels, numberOfRows, out start, out end);
                    }
                    // end is exclusive, so end - 1 is the last data row and the loop stops before
                    // it. Empty rows before start and after end are left untouched.
                    for (var j = start + 1; j < end - 1; j++) {
                        labels[j, 0] = missingValue;
                    }
                    return labels;
                // Keeps only the rows at minIndex and maxIndex across the whole column, leading
                // and trailing empty rows included.
                case VisualizationLogic.LabelDensity.MinMax:
                    for (var k = 0; k < numberOfRows; k++) {
                        if (k != minIndex && k != maxIndex) {
                            labels[k, 0] = missingValue;
                        }
                    }
                    return labels;
                // Uses the same range as FirstLast, but rows at minIndex or maxIndex inside that
                // range are kept as well.
                case VisualizationLogic.LabelDensity.FirstLastAndMinMax:
                    if (start == -1 || end == -1) {
                        GetStartAndEnd(labels, numberOfRows, out start, out end);
                    }
                    for (var l = start + 1; l < end - 1; l++) {
                        if (l != minIndex && l != maxIndex) {
                            labels[l, 0] = missingValue;
                        }
                    }
                    return labels;
                // Clears from start itself up to, but not including, the last data row, so only
                // the last label remains. Example: start 1 and end 6 clear rows 1 to 4.
                case VisualizationLogic.LabelDensity.Last:
                    if (start == -1 || end == -1) {
                        GetStartAndEnd(labels, numberOfRows, out start, out end);
                    }
                    for (var i = start; i < end - 1; i++) {
                        labels[i, 0] = missingValue;
                    }
                    return labels;
                // Any other density returns the labels unchanged.
                default:
                    return labels;
            }
        }

        /// <summary>
        /// Finds the first data row and one past the last one. It skips leading and trailing cells
        /// that are null or hold the xlErrorNA text; blanks inside the data do not matter. Example:
        /// [null, 5, null, 7, null] gives start 1 and end 4. If every cell is empty, start reaches
        /// numOfRows and end reaches 0, so the clearing loops in LabelsDensity run zero times.
        /// </summary>
        public static void GetStartAndEnd(object[,] labels, int numOfRows, out int start, out int end) {
            start = 0;
            end = numOfRows;
            // Cast over a two-dimensional array enumerates in row-major order, so for a single
            // column the flat index equals the row index.
            object[] array = Enumerable.ToArray(labels.Cast<object>());
            while (start < numOfRows && (array[start] == null || array[start].ToString() == "xlErrorNA")) {
                start++;
            }
            while (end > 0 && (array[end - 1] == null || array[end - 1].ToString() == "xlErrorNA")) {
                end--;
            }
        }

        /// <summary>
        /// A null array means the argument is absent. A null top cell means an empty range that was
        /// still supplied, and it counts as present. Type.Missing, or the xlErrorName or xlErrorRef
        /// text in the top cell, means not present. Only the first cell is checked.
        /// </summary>
        public static bool IsColumnPresent(object[,] values) {
            if (values == null) {
                return false;
            }
            if (values[0, 0] == null) {
                return true;
            }
            if (values[0, 0] == Type.Missing) {
                return false;
            }
            string text = values[0, 0].ToString();
            return text != "xlErrorName" && text != "xlErrorRef";
        }

        /// <summary>
        /// Finds the block of rows whose category matches one of the aliases, ignoring case. start
        /// is the first matching row. end is the first later non-blank row that does not match, or
        /// dh.Count when the block runs to the end. Blank rows inside the block do not end it.
        /// Example: categories ["", "AC", "ac", "", "PL"] with alias "AC" give start 1 and end 4.
        /// </summary>
        public static void GetStartAndEndOfScenario(DataParsing.UDFDataHandling.DataHandler dh, object[,] categoriesClass1, out int start, out int end, object[] aliases) {
            start = -1;
            end = dh.Count;
            // A top cell of #NA means there is no category column. In that case start stays -1 and
            // end stays dh.Count, unlike the no-match case below.
            if (categoriesClass1[0, 0] != null && categoriesClass1[0, 0].ToString().Trim() == "#NA") {
                return;
            }
            for (int i = 0; i < dh.Count; i++) {
                object valueAt = dh.GetValueAt(categoriesClass1, i);
                if (valueAt != null && valueAt.ToString().Trim() != string.Empty && IsCategoryInScenarioArray(valueAt, aliases)) {
                    start = i;
                    break;
                }
            }
            // No row matched, so the scenario is empty. Both bounds become 0, and any loop from
            // start to end runs zero times.
            if (start == -1) {
                start = (end = 0);
                return;
            }
            for (int j = start; j < dh.Count; j++) {
                object valueAt2 = dh.GetValueAt(categoriesClass1, j);
                if (valueAt2 != null && valueAt2.ToString().Trim() != string.Empty && !IsCategoryInScenarioArray(valueAt2, aliases)) {
                    end = j;
                    break;
                }
            }
        }

        /// <summary>
        /// Matches by upper-casing the ToString of both sides. The aliases array must not hold null
        /// elements, because calling ToString on one would throw.
        /// </summary>
        private static bool IsCategoryInScenarioArray(object currentCategory, object[] aliases) {
            foreach (var alias in aliases) {
                if (currentCategory.ToString().ToUpper() == alias.ToString().ToUpper()) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds y values that double from one row to the next, for a base-2 log scale: row i gets
        /// 2^(i + 1 + offset) / 2. With offset 0.5, row 0 gets about 1.414 and row 1 about 2.828.
        /// The contents of values are never read here; they only feed the DataHandler that supplies
        /// the row count and the array being filled.
        /// </summary>
        public static object[,] CalculateLogaritmicYValues(object[,] values, double offset = 0.5) {
            DataParsing.UDFDataHandling.DataHandler dataHandler = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(values);
            object[,] array = dataHandler.GetArray();
            for (int i = 0; i < dataHandler.Count; i++) {
                double num = i + 1 + offset;
                array[i, 0] = Math.Pow(2.0, num) * 0.5;
            }
            return array;
        }

        /// <summary>
        /// Reads the display scale from the commas in a number format. Each comma multiplies the
        /// scale by 1000, but one comma is discounted when a #,## grouping pattern is present.
        /// Examples: "0," gives 1000; "#,##0,," has three commas, less one for grouping, so the
        /// scale is 1000^2 = 1000000; "#,##0" gives 1.
        /// </summary>
        public static int GetScaleFromFormat(string format) {
            bool flag = IsAbsoluteFormat(format);
            int num = format.Count((char c) => c == ',') - (flag ? 1 : 0);
            return (int)Math.Pow(1000.0, num);
        }

        private static bool IsAbsoluteFormat(string format) {
            return format.Contains("#,##");
        }

        /// <summary>
        /// A % sign counts as a percentage unless it appears only as the quoted literal "%". A %
        /// placed directly before that literal still counts. Examples: 0% is true, 0"%" is false,
        /// 0%"%" is true.
        /// </summary>
        public static bool PercentageFormat(string format) {
            return (format.Contains("%") && !format.Contains("\"%\"")) || format.Contains("%\"%\"");
        }

        /// <summary>
        /// Counts every 0 in the format and subtracts one for the integer digit. So 0.00 gives 2
        /// and #,##0.0 gives 1. A format with no 0 gives -1, and 00.0 gives 2 because every zero is
        /// counted.
        /// </summary>
        public static int GetDecimalPlacesFromFormat(string format) {
            return format.Count((char c) => c == '0') - 1;
        }

        /// <summary>
        /// Scales the font size to 60 percent; for example, 10 gives 6.
        /// </summary>
        public static double GetHorizontalFontSize(double fontSize) {
            return fontSize * 0.6;
        }

        /// <summary>
        /// Maps the scenario number onto its column. Values that cast to PreviousYear, Actual,
        /// Target or Forecast return py, act, tgt or fc directly. Any other number merges all four
        /// into one column through CombineScenariosWithZeroes.
        /// </summary>
        internal static object[,] GetValuesBasedOnScenario(object[,] py, object[,] act, object[,] fc, object[,] tgt, int scenarioInt) {
            ChartConstant.Scenario scenario = (ChartConstant.Scenario)scenarioInt;
            object[,] result;
            switch (scenario) {
                case ChartConstant.Scenario.PreviousYear:
                    result = py;
                    break;
                case ChartConstant.Scenario.Actual:
                    result = act;
                    break;
                case ChartConstant.Scenario.Target:
                    result = tgt;
                    break;
                case ChartConstant.Scenario.Forecast:
                    result = fc;
                    break;
                default:
                    // The handler is built from the first present column in the order py, act, fc,
                    // tgt, so at least one must pass IsColumnPresent. If none does, indexing the
                    // empty list throws ArgumentOutOfRangeException.
                    result = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(new List<object[,]> { py, act, fc, tgt }.Where(IsColumnPresent).ToList()[0]).CombineScenariosWithZeroes(py, act, fc, tgt);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Scans from the bottom for the last non-null cell, as read by the DataHandler. An
        /// all-null column returns 0, the same result as a single value in the first row.
        /// </summary>
        internal static int GetIndexOfLastValue(object[,] values) {
            DataParsing.UDFDataHandling.DataHandler dataHandler = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(values);
            for (int i = dataHandler.Count - 1; i >= 0; i--) {
                if (dataHandler.GetValueAt(values, i) != null) {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Works like GetIndexOfLastValue but returns the second non-null cell found from the
        /// bottom; the flag records that the last one has already been passed. Example: [1, null,
        /// 3, 4] gives 2. Fewer than two values gives 0.
        /// </summary>
        internal static int GetIndexOfBeforeLastValue(object[,] values) {
            DataParsing.UDFDataHandling.DataHandler dataHandler = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(values);
            bool flag = false;
            for (int i = dataHandler.Count - 1; i >= 0; i--) {
                if (dataHandler.GetValueAt(values, i) != null) {
                    if (flag) {
                        return i;
                    }
                    flag = true;
                }
            }
            return 0;
        }

        /// <summary>
        /// Scans from the top for the first non-null cell, returning 0 when there is none.
        /// </summary>
        internal static int GetIndexOfFirstValue(object[,] values) {
            DataParsing.UDFDataHandling.DataHandler dataHandler = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(values);
            for (int i = 0; i < dataHandler.Count; i++) {
                if (dataHandler.GetValueAt(values, i) != null) {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Only cells holding a boxed double take part; nulls and other types are skipped. The
        /// strict greater-than keeps the first of tied maxima, and a column with no doubles returns
        /// 0. Example: [2.0, 5.0, 5.0] gives 1.
        /// </summary>
        internal static int GetIndexOfMaxValue(object[,] values) {
            DataParsing.UDFDataHandling.DataHandler dataHandler = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(values);
            double num = double.MinValue;
            int result = 0;
            for (int i = 0; i < dataHandler.Count; i++) {
                double? num2 = dataHandler.GetValueAt(values, i) as double?;
                if (num2 != null && num2.Value > num) {
                    num = num2.Value;
                    result = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Mirrors GetIndexOfMaxValue. The strict less-than keeps the first of tied minima, and a
        /// column with no doubles returns 0.
        /// </summary>
        internal static int GetIndexOfMinValue(object[,] values) {
            DataParsing.UDFDataHandling.DataHandler dataHandler = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(values);
            double num = double.MaxValue;
            int result = 0;
            for (int i = 0; i < dataHandler.Count; i++) {
                double? num2 = dataHandler.GetValueAt(values, i) as double?;
                if (num2 != null && num2.Value < num) {
                    num = num2.Value;
                    result = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Valid indexes run from 0 to dh.Count - 1, so an empty handler accepts none.
        /// </summary>
        internal static bool IsIndexInRange(int index, DataParsing.UDFDataHandling.DataHandler dh) {
            return index >= 0 && index < dh.Count;
        }

        /// <summary>
        /// Decides whether a label shows on the upper or lower side of a comparison. A null value
        /// never shows. With no comparison value, only the upper label shows. Otherwise upper needs
        /// value &gt;= comparison and lower needs value &lt; comparison, so equal values show only
        /// the upper label. Example: 5 against 5 is true for upper and false for lower.
        /// </summary>
        internal static bool ShouldShowLabel(double? value, double? comparisonValue, bool upper) {
            if (value == null) {
                return false;
            }
            if (comparisonValue == null) {
                return upper;
            }
            if (upper && value.Value >= comparisonValue.Value) {
                return true;
            }
            if (!upper && value.Value < comparisonValue.Value) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Static values are returned only while an add-in instance exists and its
        /// disableUdfCalculations flag is set.
        /// </summary>
        internal static bool ShouldReturnStaticValues() {
            return AddinModule.CurrentInstance != null && AddinModule.CurrentInstance.disableUdfCalculations;
        }

        /// <summary>
        /// A missing base column, or one whose top cell reads #NA after trimming, counts as a
        /// one-column contribution.
        /// </summary>
        internal static bool IsOneColumnContribution(object[,] baseColumn) {
            return baseColumn == null || (baseColumn[0, 0] != null && baseColumn[0, 0].ToString().Trim() == "#NA");
        }

        /// <summary>
        /// Unlike GetValueOrZero, the fallback can be chosen and the xlErrorNA text gets no special
        /// check. Anything that is not a boxed double gives defaultValue.
        /// </summary>
        internal static double GetDoubleValueOrDefault(object value, double defaultValue = 0) {
            double? num = value as double?;
            if (num == null) {
                return defaultValue;
            }
            return num.Value;
        }
    }
}

namespace MimeRo.Helpers {
    internal class WorkbookHelpers {
        /// <summary>
        /// Any failure, including a missing add-in instance, is logged and turned into null. Excel
        /// returns null for ActiveWorkbook when no workbook is open, and NoWorkbookOpened depends
        /// on that.
        /// </summary>
        public static Workbook GetActiveWorkbook() {
            try {
                return AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
            } catch (Exception e) {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(e));
                return null;
            }
        }

        /// <summary>
        /// An empty string stands for both no workbook and a failure while reading Name.
        /// </summary>
        public static string GetActiveWorkbookName() {
            Workbook activeWorkbook = GetActiveWorkbook();
            try {
                if (activeWorkbook == null) {
                    return string.Empty;
                }
                return activeWorkbook.Name;
            } catch {
                return string.Empty;
            }
        }

        /// <summary>
        /// Excel's Sheets collection is 1-based, hence the loop from 1 to Count. Sheets that are
        /// not worksheets, such as chart sheets, are skipped. Names lose their apostrophes and are
        /// upper-cased to match the candidates in GetUniqueWorksheetName; for example, Q1's Data
        /// becomes Q1S DATA.
        /// </summary>
        public static List<string> GetAllWorksheetNamesFromWorkbook(Workbook wb) {
            List<string> list = new List<string>();
            for (int i = 1; i <= wb.Sheets.Count; i++) {
                object obj = wb.Sheets[i];
                Worksheet worksheet = obj as Worksheet;
                if (worksheet != null) {
                    list.Add(worksheet.Name.Replace("'", string.Empty).ToUpper());
                }
            }
            return list;
        }

        internal static bool NoWorkbookOpened() {
            return GetActiveWorkbook() == null;
        }
    }
}

namespace MimeRo.Helpers {
    internal class WorksheetHelpers {
        /// <summary>
        /// ActiveSheet is late-bound and may be a chart sheet, so it is returned only when it is a
        /// Worksheet. Otherwise the result is null, and so is any exception, which is also logged.
        /// </summary>
        public static Worksheet GetActiveWorksheet() {
            try {
                dynamic dynamicExcelApp = AddinModule.CurrentInstance.ExcelApp.ActiveSheet;
                if (dynamicExcelApp is Worksheet) {
                    return (Worksheet)dynamicExcelApp;
                }
                return null;
            } catch (Exception e) {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(e));
                return null;
            }
        }

        /// <summary>
        /// There is no try block here, so exceptions from reading ActiveSheet reach the caller. The
        /// result is true when no sheet is active, because null is not a Worksheet.
        /// </summary>
        public static bool IsNotRegularWorksheet() {
            return !(AddinModule.CurrentInstance.ExcelApp.ActiveSheet is Worksheet);
        }

        /// <summary>
        /// True when the worksheet carries the ZebraID name that UpdateWorksheetID writes. A null
        /// worksheet gives false through GetName.
        /// </summary>
        internal static bool IsRalteTraWorksheet(Worksheet worksheet) {
            return GetName(worksheet, "ZebraID") != null;
        }

        public static string GetActiveWorksheetName() {
            return GetWorksheetName(GetActiveWorksheet());
        }

        /// <summary>
        /// Doubles each apostrophe, which is how a quoted sheet name escapes it inside a formula
        /// reference: Q1's becomes Q1''s. A null sheet gives an empty string.
        /// </summary>
        public static string GetWorksheetName(Worksheet ws) {
            if (ws != null) {
                return ws.Name.Replace("'", "''");
            }
            return string.Empty;
        }

        /// <summary>
        /// The full name is the chart name with the column suffix appended, so Chart1 and Values
        /// give Chart1Values. A missing name is logged.
        /// </summary>
        public static dynamic GetValuesFromNamedRange(string chartName, string columnNamedRange) {
            return GetValuesFromNamedRange(chartName + columnNamedRange);
        }

        /// <summary>
        /// Looks up a sheet-level name on the active worksheet and returns what it evaluates to.
        /// Names.Item throws for an unknown name; that is caught and reported as null, and logged
        /// only when logMissingName is set.
        /// </summary>
        public static dynamic GetValuesFromNamedRange(string namedRange, bool logMissingName = true) {
            Worksheet activeWorksheet = GetActiveWorksheet();
            if (activeWorksheet == null) {
                return null;
            }
            Microsoft.Office.Interop.Excel.Name name = null;
            try {
                name = activeWorksheet.Names.Item(namedRange, Type.Missing, Type.Missing);
            } catch (Exception e) {
                if (logMissingName) {
                    LogHelper.Write(DebugLogger.LogOutput.Exceptions, "Could not get the name: " + namedRange + " " + Helpers.FormatExceptionMessage(e));
                }
                return null;
            }
            // A name that points directly at cells on this sheet evaluates to a Range, so its
            // Value is read to return the cell contents. Any other formula, such as a function
            // call, returns the Evaluate result itself. Example: on sheet Data, =Data!$A$1:$A$5
            // takes this branch.
            if (NamedRangeDirectlyFromExcelRange(name.Value, activeWorksheet)) {
                return AddinModule.CurrentInstance.ExcelApp.Evaluate(name.Name).Value;
            }
            try {
                return AddinModule.CurrentInstance.ExcelApp.Evaluate(name.Name);
            } catch (Exception e2) {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, "Could not evaluate the name: " + namedRange + " " + Helpers.FormatExceptionMessage(e2));
            }
            return null;
        }

        /// <summary>
        /// There is no exception handling: a missing name makes Names.Item throw to the caller. The
        /// Evaluate result is converted to double through dynamic binding.
        /// </summary>
        public static double GetValueFromNamedRange(string prefix, string namedRange) {
            Worksheet activeWorksheet = GetActiveWorksheet();
            if (activeWorksheet == null) {
                return 0.0;
            }
            Microsoft.Office.Interop.Excel.Name name = activeWorksheet.Names.Item(prefix + namedRange, Type.Missing, Type.Missing);
            return AddinModule.CurrentInstance.ExcelApp.Evaluate(name.Name);
        }

        /// <summary>
        /// Checks only the start of the formula, with the sheet name either bare or quoted. Example
        /// on sheet My Sheet: ='My Sheet'!$B$2 matches, while =SUM(1,2) does not.
        /// </summary>
        private static bool NamedRangeDirectlyFromExcelRange(string namedRangeFormula, Worksheet activeWorksheet) {
            return namedRangeFormula.StartsWith("=" + activeWorksheet.Name) || namedRangeFormula.StartsWith("='" + activeWorksheet.Name + "'");
        }

        public static void AddNameToActiveWorksheet(string name, string value, bool useEqual = true) {
            AddName(GetActiveWorksheet(), name, value, useEqual);
        }

        /// <summary>
        /// Adds a sheet-level name. With useEqual, the value gets a leading = so it is read as a
        /// formula; for example, A1 becomes =A1. The Visible argument follows the add-in's
        /// showNamedRanges setting. A null worksheet does nothing, and interop errors are logged
        /// with the name and value rather than rethrown.
        /// </summary>
        public static void AddName(Worksheet worksheet, string name, string value, bool useEqual = true) {
            if (worksheet == null) {
                return;
            }
            try {
                if (useEqual) {
                    worksheet.Names.Add(name, "=" + value, AddinModule.CurrentInstance.showNamedRanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
                else {
                    worksheet.Names.Add(name, value, AddinModule.CurrentInstance.showNamedRanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
            } catch (Exception e) {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, "Name:" + name + " Value: " + value + Environment.NewLine + Helpers.FormatExceptionMessage(e));
            }
        }

        public static void AddNameToActiveWorksheet(string name, double value) {
            AddName(GetActiveWorksheet(), name, value);
        }

        /// <summary>
        /// Stores a numeric constant as the name's RefersTo; errors are logged and not rethrown.
        /// </summary>
        public static void AddName(Worksheet worksheet, string name, double value) {
            if (worksheet == null) {
                return;
            }
            try {
                worksheet.Names.Add(name, value, AddinModule.CurrentInstance.showNamedRanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            } catch (Exception e) {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(e));
            }
        }

        public static void AddRangeNameToActiveWorksheet(string name, Range value) {
            AddRangeName(GetActiveWorksheet(), name, value);
        }

        /// <summary>
        /// The name refers to the given Range. Unlike the other AddName overloads, there is no try
        /// block, so interop errors reach the caller.
        /// </summary>
        public static void AddRangeName(Worksheet worksheet, string name, Range value) {
            if (worksheet != null) {
                worksheet.Names.Add(name, value, AddinModule.CurrentInstance.showNamedRanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
        }

        public static void AddR1C1FormatName(string name, string r1c1value) {
            AddR1C1FormatName(GetActiveWorksheet(), name, r1c1value);
        }

        /// <summary>
        /// RefersTo is left missing and the text goes into the tenth argument, RefersToR1C1, so it
        /// is read in R1C1 notation, such as =R1C1:R10C1. Errors reach the caller.
        /// </summary>
        public static void AddR1C1FormatName(Worksheet worksheet, string name, string r1c1value) {
            if (worksheet != null) {
                worksheet.Names.Add(name, Type.Missing, AddinModule.CurrentInstance.showNamedRanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, r1c1value, Type.Missing);
            }
        }

        public static void AddUdfNameOnActiveWorksheet(string name, string functionName, List<string> parameters, string append = "") {
            AddUdfName(GetActiveWorksheet(), name, functionName, parameters, append);
        }

        /// <summary>
        /// Defines a name whose formula calls the function, so evaluating the name runs it; AddName
        /// adds the leading =. Example: F with parameters A1 and B1 and list separator ; gives
        /// =F(A1;B1).
        /// </summary>
        public static void AddUdfName(Worksheet worksheet, string name, string functionName, List<string> parameters, string append = "") {
            string value = BuildFunctionCall(functionName, parameters, append);
            AddName(worksheet, name, value);
        }

        /// <summary>
        /// append goes right after the closing parenthesis; for example, *2 gives F(A1)*2.
        /// </summary>
        private static string BuildFunctionCall(string functionName, IEnumerable<string> parameters, string append) {
            string text = BuildParameterList(parameters);
            StringBuilder stringBuilder = new StringBuilder(functionName + "(" + text + ")");
            if (append != string.Empty) {
                stringBuilder.Append(append);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Joins the parameters with the row separator, so each one becomes its own row of an array
        /// constant. Example: 1, 2, 3 with row separator ; gives ={1;2;3} once AddName adds the =.
        /// </summary>
        public static void AddArrayNameOnActiveWorksheet(string name, List<string> parameters) {
            string text = BuildArrayList(parameters);
            string value = "{" + text + "}";
            AddNameToActiveWorksheet(name, value);
        }

        /// <summary>
        /// The separator comes from Helpers.GetListSeparator, not a fixed comma.
        /// </summary>
        private static string BuildParameterList(IEnumerable<string> parameters) {
            return string.Join(Helpers.GetListSeparator(), parameters);
        }

        private static string BuildArrayList(IEnumerable<string> parameters) {
            return string.Join(Helpers.GetExcelRowSeparator(), parameters);
        }

        /// <summary>
        /// The value always gets a leading = when added.
        /// </summary>
        public static void AddNameIfMissing(Worksheet worksheet, string name, string value) {
            if (IsNameMissing(worksheet, name)) {
                AddName(worksheet, name, value, true);
            }
        }

        public static bool IsNameMissingOnActiveWorksheet(string name) {
            Worksheet activeWorksheet = GetActiveWorksheet();
            return activeWorksheet != null && IsNameMissing(activeWorksheet, name);
        }

        /// <summary>
        /// Any exception from Names.Item is taken to mean the name is missing, including the one a
        /// null worksheet causes.
        /// </summary>
        public static bool IsNameMissing(Worksheet worksheet, string name) {
            try {
                worksheet.Names.Item(name, Type.Missing, Type.Missing);
                return false;
            } catch (Exception) {
                return true;
            }
        }

        public static Microsoft.Office.Interop.Excel.Name GetNameFromActiveWorksheet(string namedRangeName) {
            return GetName(GetActiveWorksheet(), namedRangeName);
        }

        /// <summary>
        /// Returns null for a null worksheet, or when Names.Item throws, which it does for an
        /// unknown name.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.Name GetName(Worksheet worksheet, string namedRangeName) {
            if (worksheet == null) {
                return null;
            }
            try {
                return worksheet.Names.Item(namedRangeName, Type.Missing, Type.Missing);
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Deletes the name if it is found; every error is ignored.
        /// </summary>
        public static void DeleteNameFromActiveWorksheet(string namedRangeName) {
            try {
                Microsoft.Office.Interop.Excel.Name nameFromActiveWorksheet = GetNameFromActiveWorksheet(namedRangeName);
                if (nameFromActiveWorksheet != null) {
                    nameFromActiveWorksheet.Delete();
                }
            } catch {
            }
        }

        /// <summary>
        /// Matches the prefix anywhere in Name.Name through Contains, not only at the start; for
        /// sheet-level names, Name.Name includes the sheet prefix. Counting down from Names.Count
        /// keeps the unvisited 1-based indexes valid while items are deleted. Counting up would
        /// skip the item that slides into a deleted slot.
        /// </summary>
        public static void DeleteAllNamesStartingWith(string prefix) {
            Worksheet activeWorksheet = GetActiveWorksheet();
            if (activeWorksheet == null) {
                return;
            }
            for (int i = activeWorksheet.Names.Count; i > 0; i--) {
                Microsoft.Office.Interop.Excel.Name name = activeWorksheet.Names.Item(i, Type.Missing, Type.Missing);
                if (name.Name.Contains(prefix)) {
                    name.Delete();
                }
            }
        }

        /// <summary>
        /// Detects cell edit mode by trying to switch Interactive off, which Excel refuses with an
        /// exception while a cell is being edited. If the switch succeeds, Interactive is set back
        /// to true. If Excel is already non-interactive, the method returns false without testing.
        /// </summary>
        public static bool IsExcelInEditModeCheckViaInteractive() {
            Microsoft.Office.Interop.Excel._Application excelApp = AddinModule.CurrentInstance.ExcelApp;
            if (!excelApp.Interactive) {
                return false;
            }
            try {
                excelApp.Interactive = false;
            } catch (Exception) {
                return true;
            }
            excelApp.Interactive = true;
            return false;
        }

        /// <summary>
        /// Sending Escape leaves edit mode by cancelling the entry in progress, so any text typed
        /// into the cell is discarded.
        /// </summary>
        public static void IfNeededExitEditMode() {
            if (IsExcelInEditModeCheckViaMenu()) {
                AddinModule.CurrentInstance.ExcelApp.SendKeys("{ESCAPE}");
            }
        }

        /// <summary>
        /// Looks up a control on the Worksheet Menu Bar command bar with the given FindControl
        /// arguments, searching submenus too. Edit mode is read as that control being found but
        /// disabled; if the control is not found, the result is false.
        /// </summary>
        public static bool IsExcelInEditModeCheckViaMenu() {
            object missing = Type.Missing;
            Microsoft.Office.Core.CommandBarControl commandBarControl = AddinModule.CurrentInstance.ExcelApp.CommandBars["Worksheet Menu Bar"].FindControl(1, 18, missing, missing, true);
            return commandBarControl != null && !commandBarControl.Enabled;
        }

        public static Microsoft.Office.Interop.Excel.Name GetActiveWorksheetId() {
            return GetWorksheetID(GetActiveWorksheet());
        }

        /// <summary>
        /// Returns the ZebraID name that marks a worksheet, or null when the sheet or the name is
        /// absent.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.Name GetWorksheetID(Worksheet worksheet) {
            return GetName(worksheet, "ZebraID");
        }

        /// <summary>
        /// Writes a fresh GUID string on each call. useEqual is false, so the text is passed to
        /// Names.Add without a leading =.
        /// </summary>
        public static void UpdateWorksheetID(Worksheet ws) {
            Guid guid = Guid.NewGuid();
            AddName(ws, "ZebraID", guid.ToString(), false);
        }

        /// <summary>
        /// Walks forward past hidden sheets and selects the first visible one. At the last sheet
        /// nothing is selected; the walk does not wrap around to the first.
        /// </summary>
        public static void NavigateToNextWorksheet() {
            Worksheet activeWorksheet = GetActiveWorksheet();
            if (activeWorksheet != null) {
                Worksheet worksheet = activeWorksheet.Next as Worksheet;
                // Visible is compared with xlSheetVisible, so both xlSheetHidden and
                // xlSheetVeryHidden sheets are skipped.
                while (worksheet != null && worksheet.Visible != XlSheetVisibility.xlSheetVisible) {
                    worksheet = worksheet.Next;
                }
                if (worksheet != null && worksheet.Visible == XlSheetVisibility.xlSheetVisible) {
                    worksheet.Select(Type.Missing);
                }
            }
        }

        /// <summary>
        /// Makes the same walk backwards through Previous; at the first sheet nothing is selected.
        /// </summary>
        public static void NavigateToPreviousWorksheet() {
            Worksheet activeWorksheet = GetActiveWorksheet();
            if (activeWorksheet != null) {
                Worksheet worksheet = activeWorksheet.Previous as Worksheet;
                while (worksheet != null && worksheet.Visible != XlSheetVisibility.xlSheetVisible) {
                    worksheet = worksheet.Previous;
                }
                if (worksheet != null && worksheet.Visible == XlSheetVisibility.xlSheetVisible) {
                    worksheet.Select(Type.Missing);
                }
            }
        }

        /// <summary>
        /// Takes the taken names from the active workbook, in the upper-case, apostrophe-free form
        /// that GetAllWorksheetNamesFromWorkbook produces.
        /// </summary>
        public static string GetUniqueWorksheetName() {
            return GetUniqueWorksheetName(WorkbookHelpers.GetAllWorksheetNamesFromWorkbook(WorkbookHelpers.GetActiveWorkbook()));
        }

        /// <summary>
        /// Asks Helpers.GenerateStrings for candidates built from the letters A to Z, with num
        /// starting at 1 and growing by one after each batch, and returns the first candidate not
        /// in names. The check is case-sensitive, so names must be upper case, as
        /// GetAllWorksheetNamesFromWorkbook makes them. The loop ends only by returning.
        /// </summary>
        public static string GetUniqueWorksheetName(List<string> names) {
            char[] alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
            int num = 1;
            while (true) {
                foreach (string result in Helpers.GenerateStrings(alphabet, num)) {
                    if (!names.Contains(result)) {
                        return result;
                    }
                }
                num++;
            }
        }
    }
}
