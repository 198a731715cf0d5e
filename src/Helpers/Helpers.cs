/*
 * Static helpers for an Excel add-in, each reading the live application through
 * AddinModule.CurrentInstance every time it is called: window zoom and split panes, moving the
 * selection off pivot tables, separator and international settings, worksheet name conventions,
 * version checks, number parsing of cell values, and screen pixel colours through Win32. Nothing
 * is cached, so results follow whichever window, selection and workbook is active at the moment of
 * the call. GetActivePane depends on the pane-layout checks, and GetListSeparator and
 * CheckIfSeparatorsAreTheSame build on the separator getters. A few helpers change Excel state as
 * a side effect, notably the selection and chart or application chart settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Excel;
using MimeRo.ExceptionHandling;
using MimeRo.Forms;
using MimeRo.Licensing;
using MimeRo.Localizations;
using MimeRo.Logging;

namespace MimeRo.Helpers
{
    internal partial class Helpers
    {
        // https://answers.microsoft.com/en-us/windows/forum/windows_other-other/color-depth-greyscale-colors-indistinguishable/034b70cf-69fe-492e-b4ec-35a848d916ab
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetDesktopWindow();

        /// <summary>
        /// Returns a device context for the whole window including its non-client area; every one
        /// obtained must be handed back through ReleaseDC, as GetColorAt does.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetWindowDC(IntPtr window);

        /// <summary>
        /// Returns a COLORREF laid out as 0x00BBGGRR, which GetColorAt splits into red, green and
        /// blue bytes.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern uint GetPixel(IntPtr dc, int x, int y);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int ReleaseDC(IntPtr window, IntPtr dc);

        /// <summary>
        /// Divides the active window's percentage zoom by 100 and swaps a fixed set of preset
        /// factors for tuned ratios; any other factor is returned unchanged. For example a Zoom of
        /// 175 becomes 1.75 and returns 1.765, while 120 becomes 1.2, matches nothing and returns
        /// 1.2. The comparisons are exact, so only quotients equal to the listed literals are
        /// remapped.
        /// </summary>
        public static double GetZoomRatio()
        {
            dynamic zoom = AddinModule.CurrentInstance.ExcelApp.ActiveWindow.Zoom / 100.0;
            if (zoom == 2) {
                return 2;
            }
            else if (zoom == 1.75) {
                return 1.765;
            }
            else if (zoom == 1.5) {
                return 1.529;
            }
            else if (zoom == 1.25) {
                return 1.235;
            }
            else if (zoom == 1.1) {
                return 1.095;
            }
            else if (zoom == 1)
            {
                return 1;
            }
            else if (zoom == 0.9)
            {
                return 0.905;
            }
            else if (zoom == 0.85)
            {
                return 0.845;
            }
            else if (zoom == 0.8)
            {
                return 0.8;
            }
            else if (zoom == 0.75)
            {
                return 0.75;
            }
            else if (zoom == 0.7) {
                return 0.703;
            }
            else if (zoom == 0.65)
            {
                return 0.645;
            }
            else if (zoom == 0.6)
            {
                return 0.588;
            }
            else if (zoom == 0.55)
            {
                return 0.546;
            }
            else if (zoom == 0.5)
            {
                return 0.5;
            }
            else if (zoom == 0.4)
            {
                return 0.406;
            }
            else if (zoom == 0.3)
            {
                return 0.2975;
            }
            else
            {
                return zoom;
            }
        }

        /// <summary>
        /// Multiple panes.
        /// Two panes due to SplitColumn or SplitRow cannot be combined with multiple panes.
        /// </summary>
        /// <returns>true multiple panes are open, false otherwise.</returns>
        public static bool MultiplePanes()
        {
            // MS Excel interop always has 2 panes as a minimum.
            return AddinModule.CurrentInstance.ExcelApp.ActiveWindow.Panes.Count > 2;
        }

        /// <summary>
        /// Has two horizontal panes.
        /// </summary>
        /// <returns>true if two panes, false otherwise</returns>
        public static bool TwoHorizontalPanes()
        {
            var activeWindow = AddinModule.CurrentInstance.ExcelApp.ActiveWindow;
            // A non-zero SplitColumn means the split line is vertical, so the two panes sit left
            // and right; GetActivePane therefore compares only Left for this case.
            return activeWindow.Panes.Count == 2 && activeWindow.SplitColumn != 0;
        }

        /// <summary>
        /// Has two vertical panes.
        /// </summary>
        /// <returns>true if two panes, false otherwise</returns>
        public static bool TwoVerticalPanes()
        {
            var activeWindow = AddinModule.CurrentInstance.ExcelApp.ActiveWindow;
            // A non-zero SplitRow means the two panes sit above and below each other;
            // GetActivePane compares only Top here.
            return activeWindow.Panes.Count == 2 && activeWindow.SplitRow != 0;
        }

        /// <summary>
        /// Finds the first pivot table on the active worksheet whose range overlaps the current
        /// selection. Returns null when the selection is not a Range (for example a chart or
        /// shape), when there is no active worksheet, when nothing overlaps, or when any interop
        /// call throws.
        /// </summary>
        private static PivotTable GetPivotTable()
        {
            try
            {
                if (!(AddinModule.CurrentInstance.ExcelApp.Selection is Range range))
                    return null;

                Worksheet worksheet = WorksheetHelpers.GetActiveWorksheet();
                if (worksheet == null)
                    return null;

                foreach (var pivotTableDynamic in worksheet.PivotTables())
                {
                    PivotTable pivotTable = pivotTableDynamic;
                    // TableRange2 spans the whole pivot table including its page field area, so a
                    // selection on a filter cell also counts as inside.
                    if (AddinModule.CurrentInstance.ExcelApp.Intersect(range, pivotTable.TableRange2) != null)
                        return pivotTable;
                }
                return null;
            }
            catch (Exception)
            {

                return null;
            }
            
        }

        /// <summary>
        /// Moves the selection until it no longer touches a pivot table.
        /// </summary>
        public static void JumpOutsideOfPivotTableIfNeeded()
        {
            PivotTable pivotTable;
            // The loop re-tests after each jump: if a probe lands inside another pivot table the
            // jump repeats from that table, and it ends only when the last probed cell lies
            // outside all of them.
            while ((pivotTable = GetPivotTable()) != null)
            {
                // This jumps 100 columns past the right edge of the data body, on the row of its
                // top-left cell, then probes the eight neighbours and the cell itself.
                Range cell = pivotTable.DataBodyRange.Offset[0, pivotTable.DataBodyRange.Columns.Count + 100].Cells.Item[1, 1];
                cell.Select();
                bool found = false;
                for (int rowOffset = -1; rowOffset <= 1; rowOffset++)
                {
                    for (int colOffset = -1; colOffset <= 1; colOffset++)
                    {
                        // Each probe really moves the selection, because GetPivotTable tests the
                        // current selection rather than a passed range; on a hit both loops stop
                        // with the selection left on that cell.
                        cell.Offset[rowOffset, colOffset].Select();
                        if (GetPivotTable() != null)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found)
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the COM type name of a late-bound object through its IDispatch type information.
        /// </summary>
        public static string getType(dynamic obj)
        {
            // https://stackoverflow.com/a/560275/3428237
            IDispatch idisp = obj as IDispatch;
            ITypeInfo ti = null;
            // Type info index 0 with locale 0 asks for the description of the object's own type.
            idisp.GetTypeInfo(0, 0, out ti);
            string name = null; string doc = null; int h; string file = null;
            // A member id of -1 requests documentation for the type itself rather than one of its
            // members, so name receives the type's name; doc, h and file are read but not used.
            ti.GetDocumentation(-1, out name, out doc, out h, out file);
            return name;
        }

        public static void SetLanguage(string language)
        {
            AddinModule.CurrentInstance.userSettings.Language = language;
        }

        public static string GetThousandsSeparator()
        {
            // When Excel follows the system separators the current .NET culture supplies the
            // value; otherwise Excel's own override setting is returned.
            if (AddinModule.CurrentInstance.ExcelApp.UseSystemSeparators)
            {
                return CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            }

            return AddinModule.CurrentInstance.ExcelApp.ThousandsSeparator;
        }

        public static string GetDecimalSeparator()
        {
            // Same choice as GetThousandsSeparator: culture value when system separators are used,
            // Excel's override otherwise.
            if (AddinModule.CurrentInstance.ExcelApp.UseSystemSeparators)
            {
                return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            }
            return AddinModule.CurrentInstance.ExcelApp.DecimalSeparator;
        }

        public static string GetListSeparator()
        {
            string listSeparator = GetExcelInternationaSettingsProperty(XlApplicationInternational.xlListSeparator);

            // Falls back to a semicolon when Excel reports no list separator or one that clashes
            // with the decimal separator; for example list "," with decimal "," yields ";".
            if (string.IsNullOrWhiteSpace(listSeparator) || listSeparator == GetDecimalSeparator())
            {
                return ";";
            }

            return listSeparator;
        }

        public static bool ZebraInactive()
        {
            // The conditions short-circuit in order, so the license is checked first and the later
            // properties are read only while the earlier ones are false.
            return !LicenseHandler.IsValidLicense(AddinModule.CurrentInstance.license)
                   || IsWorkbookProtected() 
                   || AddinModule.CurrentInstance.IsNewerDocument 
                   || AddinModule.CurrentInstance.IsStaticExportDocument;
        }

        /// <summary>
        /// True while the active document is open in Protected View, where it cannot be edited.
        /// </summary>
        internal static bool IsWorkbookProtected()
        {
            return AddinModule.CurrentInstance.ExcelApp.ActiveProtectedViewWindow != null;
        }

        public static Range GetVisibleRange(dynamic selection)
        {
            // if there are multiple split panels, we need the active one
            dynamic pane = Helpers.GetActivePane(selection);

            // The visible range is determined by the left top cell.
            return pane.VisibleRange;
        }

        /// <summary>
        /// Gets the currently active Pane (splitter screen)
        /// </summary>
        /// <returns>the active pane object for available resolution</returns>
        private static Pane GetActivePane(dynamic selection)
        {
            //1 If there are two panes, the active can be determined by division, either horizontal or vertical.
            //  The only exception - SplitColumns and SplitRows cannot be combined with multiple panes.
            //2 _For three or more panes, the rule to check the intersection of cells
            //of the lower right pane with the selected cell in ascending order.

            Window activeWindow = AddinModule.CurrentInstance.ExcelApp.ActiveWindow;
            Pane pane1 = activeWindow.Panes[1]; // NOT 0 based

            // Four panes are numbered top-left, top-right, bottom-left, bottom-right, so pane 2's
            // left edge marks the vertical split and pane 3's top edge the horizontal one.
            if (MultiplePanes())
            {
                Pane pane2 = activeWindow.Panes[2];
                Pane pane3 = activeWindow.Panes[3];

                // The comparisons use >=, so a selection starting exactly on a split edge is
                // assigned to the right or lower pane.
                if (selection.Left >= pane2.VisibleRange.Left)
                {
                    // intersection with the upper right or lower right screen
                    if (selection.Top >= pane3.VisibleRange.Top)
                    {
                        return activeWindow.Panes[4]; //  NOT 0 based
                    }
                    else
                    {
                        return pane2;
                    }
                }
                else
                {
                    // intersection with the Top left or bottom left screens
                    if (selection.Top >= pane3.VisibleRange.Top)
                    {
                        return pane3;
                    }
                    else
                    {
                        return pane1;
                    }
                }
            }
            if (TwoHorizontalPanes())
            {
                Pane pane2 = activeWindow.Panes[2];

                if (selection.Left >= pane2.VisibleRange.Left)
                {
                    // intersection with the right screen
                    return pane2;
                }
                else
                {
                    return pane1;
                }
            }
            if (TwoVerticalPanes())
            {
                Pane pane2 = activeWindow.Panes[2];

                if (selection.Top >= pane2.VisibleRange.Top)
                {
                    // intersection with the lower screen
                    return pane2;
                }
                else
                {
                    return pane1;
                }
            }

            // A window without a split, or any layout not matched above, falls back to the first
            // pane.
            return pane1;
        }

        // when a user selects 1 cell in the worksheet,
        // we calculate the worksheet, so that many calculations are created.
        // when the user selects a already filled worksheet, we do not need to calculate as much
        public static Range ExpandSelectionWhenOnlyOneCellSelected()
        {
            dynamic selection = AddinModule.CurrentInstance.ExcelApp.Selection;
            if (!(selection is Range))
                throw new InsertionException(Notifications.RangeIsNotSelected);
            // CountLarge is used because Count can overflow on very large selections. A single
            // cell widens to its CurrentRegion, the block bounded by empty rows and columns; any
            // larger selection is returned unchanged.
            return selection.CountLarge == 1 ? selection.CurrentRegion : selection;
        }

        public static string GetVersion()
        {
            var fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            return fileVersion.Remove(fileVersion.Length - 2);
        }

        public static void CheckIfSeparatorsAreTheSame()
        {
            // Only the first clash found is reported. Because GetListSeparator already returns ";"
            // whenever the list separator equals the decimal separator, the second branch fires
            // only when the decimal separator is ";" itself.
            if (GetDecimalSeparator() == GetThousandsSeparator())
            {
                new TwoLineMessageBox(Notifications.DecimalThousandsSeparator, Notifications.SeparatorsAreTheSame2).ShowDialog();
            }
            else if (GetDecimalSeparator() == GetListSeparator())
            {
                new TwoLineMessageBox(Notifications.DecimalListSeparator, Notifications.SeparatorsAreTheSame2).ShowDialog();
            }
        }

        public static void SetGuidToWorksheet(Worksheet ws)
        {
            // The ID is created only once per sheet: an existing ZebraID name is left untouched,
            // so its GUID stays stable across calls.
            if (WorksheetHelpers.GetName(ws, "ZebraID") == null)
            {
                Guid g = Guid.NewGuid();
                WorksheetHelpers.AddNameToActiveWorksheet("ZebraID", g.ToString(), false);
            }
        }

        public static bool IsZebraName(Microsoft.Office.Interop.Excel.Name name)
        {
            // Contains rather than equality, so a sheet-scoped name such as "Sheet1!ZebraID" also
            // matches.
            return IsZebraVisualizationOrReportName(name) || name.Name.Contains("ZebraID");
        }

        public static bool IsZebraVisualizationOrReportName(Microsoft.Office.Interop.Excel.Name name)
        {
            // Anchored and case-insensitive: "VI12_Sales" and "re3_x" match, but
            // "Sheet1!VI12_Sales" does not, since the prefix must start the name.
            var customRegex = new Regex("^(VI|RE)\\d+_", RegexOptions.IgnoreCase);
            return customRegex.IsMatch(name.Name);
        }

        public static bool IsZebraVisualizationOrReportName(Microsoft.Office.Interop.Excel.Name name, string worksheetName)
        {
            string localWorksheetName = worksheetName;
            // Sheet names containing spaces appear quoted in name references, so the sheet name is
            // wrapped in quotes when the Excel name is quoted; for "My Sheet", "'My Sheet'!VI12_x"
            // then matches the pattern "^('My Sheet'!)(VI|RE)\d+_".
            if (name.Name.StartsWith("'") && !localWorksheetName.StartsWith("'")) localWorksheetName = "'"+worksheetName+"'";
            var customRegex = new Regex($"^({Regex.Escape(localWorksheetName ?? string.Empty)}!)(VI|RE)\\d+_", RegexOptions.IgnoreCase);
            return customRegex.IsMatch(name.Name);
        }

        /// <summary>
        /// takes ids
        /// names are: VI123_ or RE32_ 
        /// </summary>
        /// <param name="name">name object</param>
        /// <returns>id</returns>
        public static int GetChartIdFromName(Microsoft.Office.Interop.Excel.Name name)
        {
            // Unanchored and case-sensitive, unlike the check above: "Sheet1!VI42_chart" yields
            // "VI42_".
            string id = Regex.Match(name.Name, "VI\\d+_").Value;

            if (string.IsNullOrEmpty(id)) return -1;

            // "VI42_" loses its underscore to "VI42", and Substring(2) skips the two-letter prefix
            // to leave "42", parsed as 42.
            return int.Parse(id.Replace("_", String.Empty).Substring(2));
        }

        public static int GetReportIdFromName(Microsoft.Office.Interop.Excel.Name name)
        {
            // Same extraction as GetChartIdFromName with the RE prefix; "RE7_sales" returns 7 and
            // a name without the prefix returns -1.
            string id = Regex.Match(name.Name, "RE\\d+_").Value;

            if (string.IsNullOrEmpty(id)) return -1;

            return int.Parse(id.Replace("_", String.Empty).Substring(2));
        }

        internal static bool IsExcel2010()
        {
            return AddinModule.CurrentInstance.ExcelVersion == 14;
        }

        public static bool IsExcel2013()
        {
            return AddinModule.CurrentInstance.ExcelVersion == 15;
        }

        public static bool IsExcel2016()
        {
            return AddinModule.CurrentInstance.ExcelVersion == 16;
        }

        public static FileVersionInfo GetExcelVersionInfo()
        {
            // Looks for the executable in the folder Excel reports as its install path; null when
            // the file is not there.
            string excelEXEpath = Path.Combine(AddinModule.CurrentInstance.ExcelApp.Path, "EXCEL.EXE");
            if (!File.Exists(excelEXEpath))
                return null;

            return FileVersionInfo.GetVersionInfo(excelEXEpath);
        }

        internal static void CheckIfExcel2010SP2Installed()
        {
            if (IsExcel2010())
            {
                int? excelPatch = GetExcelVersionInfo()?.ProductBuildPart;
                // A lifted comparison with null is false, so no message appears when the version
                // info could not be read.
                if (excelPatch < 7015)
                {
                    new TwoLineMessageBox(Notifications.Excel2010SP2Missing, Notifications.Excel2010SP2Missing2).ShowDialog();
                }
            }
        }

        /// <summary>
        /// Format exception message.
        /// Add exception message and stack trace.
        /// </summary>
        /// <param name="e">exception</param>
        /// <returns>exception message and stack trace in one string</returns>
        public static string FormatExceptionMessage(Exception e)
        {
            return $"{e.Message}\n{e.StackTrace}";
        }

        public static bool IsSingleValue(Microsoft.Office.Interop.Excel.Name name, dynamic result)
        {
            bool resIsNumeric = false;
            try
            {
                resIsNumeric = IsNumeric(result);
            }
            catch (Exception)
            {
            }
            // && binds tighter than ||, so any value wrapped in double quotes counts, as do the
            // two #NA forms; a numeric result counts too, and an exception inside IsNumeric leaves
            // it non-numeric.
            return name.Value == "=#NA" ||
                   name.Value == "=\"#NA\"" ||
                   name.Value.StartsWith("=\"") && name.Value.EndsWith("\"") ||
                   resIsNumeric;
        }

        /// <summary>
        /// checks if value is numeric
        /// </summary>
        /// <param name="value">value</param>
        /// <returns>bool true if value is numeric</returns>
        public static bool IsNumeric(dynamic value)
        {
            // DateTime is excluded first so that dates are not treated as numbers; Boolean, in
            // contrast, is listed as numeric below.
            if (value == null || value is DateTime)
                return false;

            if (value is Int16 || value is Int32 || value is Int64 || value is Decimal ||
                value is Single || value is Double || value is Boolean)
                return true;
            try
            {
                // Any other value is parsed with the current culture; a parse failure throws and
                // lands in the empty catch, giving false, so "abc" returns false.
                if (value is string)
                    double.Parse(value);
                else
                    double.Parse(value.ToString());
                return true;
            }
            catch
            {
            }

            return false;
        }


        // inspired by - https://stackoverflow.com/a/16174951/3428237
        public static string GetUniqueString(int length)
        {
            // A GUID has 16 bytes, which encode to 24 Base64 characters including "==" padding;
            // after removing "=", "+" and "/" at most 22 remain, so a larger length makes
            // Substring throw.
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Replace("=", string.Empty)
                .Replace("+", string.Empty)
                .Replace("/", string.Empty)
                .Substring(0, length);
        }

        // https://stackoverflow.com/a/3365521/3428237
        public static IEnumerable<string> GenerateStrings(IEnumerable<char> characters, int length)
        {
            // The base case yields one empty string, so length 0 or below returns [""] rather than
            // nothing.
            if (length <= 0)
            {
                yield return "";
                yield break;
            }
            foreach (var ch in characters)
            {
                // Each character is prefixed to every string one shorter, giving
                // characters.Count() raised to length results; "ab" with length 2 yields "aa",
                // "ab", "ba", "bb". Repeated input characters produce repeated strings.
                foreach (var s in GenerateStrings(characters, length-1))
                {
                    yield return ch + s;
                }
            }
        }

        public static void ReleaseComObject(object obj)
        {
            // Non-COM objects and null are ignored, so callers may pass any object.
            if (obj != null && Marshal.IsComObject(obj))
            {
                Marshal.ReleaseComObject(obj);
                obj = null;
            }
        }

        /// <summary>
        /// https://stackoverflow.com/a/22749126/3428237
        /// Get the type of a com object using an existing type in a 
        /// given assembly.
        /// 
        /// It matches a type based on its internal unique guid value, so it
        /// doesn't matter where the library came from. But it does require
        /// that you have at least some of the assembly installed locally
        /// </summary>
        private static Type GetExcelTypeForComObject(object excelComObject)
        {
            // Matches a COM object to an interop interface by asking it, through QueryInterface,
            // for each interface GUID in the Excel interop assembly.
            IntPtr unknownPtr = Marshal.GetIUnknownForObject(excelComObject);
            // this line gets the assembly from Excel
            Assembly excelAssembly = typeof(Range).Assembly;
            // this line just fetches every registered
            // type in the library.
            Type[] types = excelAssembly.GetTypes();
            foreach (Type currentType in types)
            {
                var guid = currentType.GUID;
                
                // Classes and interfaces without a GUID are skipped, because only interface GUIDs
                // can be queried.
                if (!(currentType.IsInterface && guid != Guid.Empty)) continue;
                IntPtr hr = IntPtr.Zero;
                Marshal.QueryInterface(unknownPtr, ref guid, out hr);
                if (hr != IntPtr.Zero)
                {
                    // The first interface that answers wins, so the order GetTypes returns decides
                    // which type is reported when an object supports several.
                    return currentType; // just return the first matching type
                }
            }

            return null;
        }

        public static int GetExcelNotificationHeight()
        {
            // Any version other than 16 or 14, including 15, falls through to 58.
            if (IsExcel2016())
            {
                return 75;
            }
            else if (IsExcel2010())
            {
                return 63;
            }
            else
            {
                // excel 2013 and 2007
                return 58;
            }
        }

        /// <summary>
        /// Safely toggles PlotVisibleOnly.
        /// On Excel 2013 and 2016 ChartDataPointTrack is switched off meanwhile and restored afterwards.
        /// </summary>
        /// <param name="chart">chart to toggle</param>
        internal static void SafelyTogglePlotVisibleOnly(Chart chart)
        {
            // Toggles PlotVisibleOnly on and off so the chart is redrawn, and always leaves it
            // false afterwards. Any exception is logged and not rethrown.
            dynamic application = null;
            bool wereChartDataPointsTracked = false;
            bool applicationNeededPropertyToSet = false;
            try
            {
                application = AddinModule.CurrentInstance.ExcelApp;
                if (IsExcel2013() || IsExcel2016())
                {
                    wereChartDataPointsTracked = application.ChartDataPointTrack;
                    // The flag records that the original value was read and changed; if reading
                    // ChartDataPointTrack throws, the flag stays false and finally does not write
                    // a value it never saved.
                    applicationNeededPropertyToSet = true;
                    application.ChartDataPointTrack = false;
                }

                chart.PlotVisibleOnly = true;
                chart.PlotVisibleOnly = false;
            }
            catch (Exception e)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(e));
            }
            finally
            {
                if (IsExcel2013() || IsExcel2016())
                {
                    if (applicationNeededPropertyToSet)
                    {
                        application.ChartDataPointTrack = wereChartDataPointsTracked;
                    }
                }
            }
        }

        public static string GetExcelInternationaSettingsProperty(XlApplicationInternational property)
        {
            // With Type.Missing, International returns all settings as one array instead of a
            // single value.
            var internationalSettingsObject = AddinModule.CurrentInstance.ExcelApp.International[System.Type.Missing];
            if (!(internationalSettingsObject is Array internationalLocalSetting))
            {
                return null;
            }

            var settingValues = internationalLocalSetting.Cast<object>().ToArray();
            if ((int) property > settingValues.Length)
            {
                return null;
            }

            // The array is indexed from 1 by the enum value, so a setting with value n sits at
            // index n - 1; values past the end return null.
            return settingValues[(int) property - 1].ToString();
        }

        public static string GetExcelRowSeparator()
        {
            // Falls back to a semicolon when the international settings are unavailable.
            return GetExcelInternationaSettingsProperty(XlApplicationInternational.xlRowSeparator) ?? ";";
        }

        internal static double? GetNumberFromUserInput(string doubleAsString)
        {
            // https://stackoverflow.com/a/18742414/3428237
            NumberFormatInfo provider = FormatHelpers.GetNumberFormatInfo();
            
			// NumberStyles.Number accepts surrounding whitespace, a leading or trailing sign, and
			// the provider's group and decimal separators but no exponent; with group "." and
			// decimal ",", "1.234,5" parses to 1234.5.
			if (Double.TryParse(doubleAsString, NumberStyles.Number, provider, out var number))
            {
                return number;
            }

            return null;
        }

        public static double? GetDoubleFromObject(object objectValue)
        {
            // null value handling
            if (objectValue == null)
            {
                return null;
            }

            // Only Double and int take the direct path; other numeric types such as float or
            // decimal go through ToString and culture-dependent parsing.
            if (objectValue is Double || objectValue is int )
            {
                return Convert.ToDouble(objectValue);
            }

            double doubleValue;
            var objectAsString = objectValue.ToString();
            if (Double.TryParse(objectAsString, out doubleValue))
            {
                return doubleValue;
            }

            if (CouldBeANumberWithApostrophe(objectAsString))
            {
                // A single leading quote marks text entered as a number, so "'12" is stripped to
                // "12" and returns 12.
                objectAsString = objectAsString.Replace("'", String.Empty).Replace("\"", String.Empty);
                if (Double.TryParse(objectAsString, out doubleValue))
                {
                    return doubleValue;
                }
            }
            
            return null;
        }

        public static int? GetIntFromObject(object objectValue)
        {
            // null value handling
            if (objectValue == null)
            {
                return null;
            }

            if (objectValue is int)
            {
                return objectValue as int?;
            }

            int intValue;
            var objectAsString = objectValue.ToString();
            // Integer parsing rejects decimals, so "12.0" or a double 12.0 gives null.
            if (int.TryParse(objectAsString, out intValue))
            {
                return intValue;
            }

            if (CouldBeANumberWithApostrophe(objectAsString))
            {
                objectAsString = objectAsString.Replace("'", String.Empty).Replace("\"", String.Empty);
                if (int.TryParse(objectAsString, out intValue))
                {
                    return intValue;
                }
            }

            return null;
        }

        private static bool CouldBeANumberWithApostrophe(string value)
        {
            // True only when the value starts with a quote and that quote character appears
            // nowhere else: "'42" passes, while "\"42\"" fails because it has two double quotes.
            return value.StartsWith("'") && value.Count(x => x == '\'') == 1 || 
                   value.StartsWith("\"") && value.Count(x => x == '\"') == 1;
        }

        public static Color GetColorAt(int x, int y)
        {
            // https://answers.microsoft.com/en-us/windows/forum/windows_other-other/color-depth-greyscale-colors-indistinguishable/034b70cf-69fe-492e-b4ec-35a848d916ab
            var desktopPtr = GetDesktopWindow();
            var dc = GetWindowDC(desktopPtr);
            // A point outside the screen makes GetPixel return 0xFFFFFFFF, which the masks below
            // turn into white.
            int a = (int)GetPixel(dc, x, y);
            ReleaseDC(desktopPtr, dc);
            // COLORREF keeps red in the lowest byte, then green, then blue; alpha is fixed at
            // fully opaque.
            return Color.FromArgb(255, (a >> 0) & 0xff, (a >> 8) & 0xff, (a >> 16) & 0xff);
        }

        /// <summary>
        /// IDispatch declared as an IUnknown-based interface with IDispatch's GUID, so the methods
        /// map to vtable slots right after IUnknown; their order must match IDispatch exactly or
        /// calls reach the wrong slot.
        /// </summary>
        [ComImport]
        [Guid("00020400-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IDispatch
        {
            [PreserveSig]
            int GetTypeInfoCount(out int Count);

            /// <summary>
            /// PreserveSig returns the raw HRESULT instead of throwing, so getType's call does not
            /// fail on a non-zero result.
            /// </summary>
            [PreserveSig]
            int GetTypeInfo([MarshalAs(UnmanagedType.U4)] int iTInfo, [MarshalAs(UnmanagedType.U4)] int lcid, out ITypeInfo typeInfo);

            [PreserveSig]
            int GetIDsOfNames(ref Guid riid, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] rgsNames, int cNames, int lcid, [MarshalAs(UnmanagedType.LPArray)] int[] rgDispId);

            [PreserveSig]
            int Invoke(int dispIdMember, ref Guid riid, uint lcid, ushort wFlags, ref System.Runtime.InteropServices.ComTypes.DISPPARAMS pDispParams, out object pVarResult, ref System.Runtime.InteropServices.ComTypes.EXCEPINFO pExcepInfo, IntPtr[] pArgErr);
        }

    }
}
