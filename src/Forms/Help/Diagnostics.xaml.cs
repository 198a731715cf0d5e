/*
 * Builds a plain-text diagnostic report while the window is constructed, shows it in a text box,
 * and lets the user copy it to the clipboard or save it to a file; both actions close the window.
 * The constructor picks one of two reports. The workbook report walks the active workbook's
 * defined names, worksheets and embedded charts through Excel interop. The environment report
 * covers version, license, regional and Excel separator settings, DPI, screens, add-ins and loader
 * logs, and is followed by the debug log file when that has content. Both builders catch
 * exceptions, so a failure part way through still yields the text gathered up to that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Input;
using MimeRo.Localizations;
using MimeRo.Helpers;
using Microsoft.Office.Interop.Excel;
using MimeRo.Licensing;

using Window = System.Windows.Window;
using Environment = System.Environment;

namespace MimeRo.Forms.Help
{
    public partial class Diagnostics : Window
    {
        /// <summary>
        /// The text box is the only store of the report, and the save and copy handlers read it
        /// back through this property, so they export whatever the box holds when the button is
        /// clicked.
        /// </summary>
        public string DiagnosticData
        {
            get { return textDiagnostics.Text; }
            private set { textDiagnostics.Text = value; }
        }

        public Diagnostics(Window owner = null, bool isWorkbookDiagnostics = false)
        {
            InitializeComponent();
            // Passing null keeps the Owner already in place. Owner must be set before
            // GetDiagnosticData runs, because that method reads Owner to measure WPF DPI.
            Owner = owner ?? Owner;

            if (isWorkbookDiagnostics)
            {
                DiagnosticData = GetWorkbookDiagnosticData();
                // Prepends the prefix to whatever title the markup defined, so the user can tell
                // the two report kinds apart.
                textTitle.Text = "WORKBOOK " + textTitle.Text;
            }
            else
            {
                DiagnosticData = GetDiagnosticData();

                var debugLoggerData = GetDebugLoggerData();

                // GetDebugLoggerData returns an empty string when the log file is missing or can't
                // be read, so the separator heading only appears when there is log text to follow
                // it.
                if (!string.IsNullOrEmpty(debugLoggerData))
                {
                    DiagnosticData += Environment.NewLine + Environment.NewLine + "------ DEBUG.LOG CONTENT ------" + Environment.NewLine + Environment.NewLine + debugLoggerData;
                }
            }
        }

        private void CloseWindow_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Reports problem names, workbook-scoped names that pass IsZebraName, and then every
        /// worksheet with its charts and the findings of CheckChartFormulas. An exception is
        /// written into the report and also logged, so the partial text still shows where the walk
        /// stopped.
        /// </summary>
        private string GetWorkbookDiagnosticData()
        {
            // The StringBuilder starts with the banner, and the AppendLine call after it ends that
            // first line.
            var debugString = new StringBuilder(" ---- RALTETRA VIEWER WORKBOOK DIAGNOSTICS ---- ");
            debugString.AppendLine();
            try
            {
                var workbook = WorkbookHelpers.GetActiveWorkbook();
                // With no active workbook, the report is just the banner and this error line.
                if (workbook == null)
                {
                    debugString.AppendLine("Error getting data: ActiveWorkbook is null");
                    return debugString.ToString();
                }

                debugString.AppendLine("Workbook Name: " + workbook.Name);

                // The flag makes each section heading appear once, and only when at least one name
                // matches. It is reset before the second pass so that pass gets its own heading.
                var hasError = false;
                foreach (Name name in workbook.Names)
                {
                    if (NameHasError(name))
                    {
                        if (!hasError)
                        {
                            debugString.AppendLine();
                            debugString.AppendLine("[Names with #REF or #NAME errors]:");
                            hasError = true;
                        }
                        
                        // Each matching name is written as its name and its value, separated by a
                        // tab.
                        debugString.AppendLine(string.Format("{0}\t{1}", name.Name, name.Value));
                    }
                }

                hasError = false;
                foreach (Name name in workbook.Names)
                {
                    if (name.IsZebraName() && IsAWorkbookScopeName(name))
                    {
                        if (!hasError)
                        {
                            debugString.AppendLine();
                            debugString.AppendLine("[Zebra Names defined on workbook scope]:");
                            hasError = true;
                        }

                        debugString.AppendLine(string.Format("{0}\t{1}", name.Name, name.Value));
                    }
                }

                debugString.AppendLine();
                // The count includes every sheet, but the loop below only reports items that cast
                // to Worksheet. Other sheet types fail the as-cast and are skipped.
                debugString.AppendLine(string.Format("WORKSHEETS: {0}", workbook.Sheets?.Count));
                foreach (object sheet in workbook.Sheets)
                {
                    var worksheet = sheet as Worksheet;
                    if (worksheet == null)
                    {
                        continue;
                    }
                    debugString.AppendLine();
                    debugString.AppendLine();
                    debugString.AppendLine("WORKSHEET: " + worksheet.Name);
                    // Passing Type.Missing as the index returns the whole collection of embedded
                    // chart objects rather than a single item.
                    var charts = ((ChartObjects)worksheet.ChartObjects(Type.Missing));
                    debugString.AppendLine("CHARTS:" + charts?.Count);
                    // COM collections are 1-based, so the loop runs from 1 to Count inclusive.
                    for (var i = 1; i <= charts.Count; i++)
                    {
                        debugString.AppendLine();
                        var chartItem = charts.Item(i);
                        ChartObject chartObject = chartItem as ChartObject;
                        Chart chart = chartObject.Chart;
                        var zebraId = ChartHelpers.GetChartId(chart);
                        debugString.AppendLine(string.Format("CHART NAME: {0}\tCHART TITLE: {1}\t ZEBRA CHART ID: {2}",
                            chartObject.Name, chart.HasTitle ? chart.ChartTitle.Text : "/", zebraId));
                        // An id of -1 skips the property dump, but the formula check below still
                        // runs for that chart.
                        if (zebraId != -1)
                        {
                            try
                            {
                                // The id is formatted with the invariant culture so it carries no
                                // culture-specific characters. Each property pair becomes "Key:
                                // Value", and the pairs are joined with ", ".
                                var prettyString = CustomPropertiesHelpers.ParseChartProperties(zebraId.ToString(System.Globalization.CultureInfo.InvariantCulture), worksheet).Select(kvp => kvp.Key + ": " + kvp.Value);
                                debugString.AppendLine("ZEBRA CHART ParseChartProperties: " + string.Join(", ", prettyString));
                            }
                            catch (Exception ex)
                            {
                                // This inner catch keeps one chart's parse failure inside the
                                // report, so the loop goes on to the formula check and the
                                // remaining charts.
                                debugString.AppendLine(ex.Message + Environment.NewLine + ex.StackTrace);
                            }
                        }

                        // The boolean result is not used here; any findings are written straight
                        // into debugString.
                        CheckChartFormulas(chart, debugString, worksheet.Name);

                        // The interop objects taken in this iteration are passed to
                        // ReleaseComObject before the next chart. The collection itself is
                        // released after its loop.
                        Helpers.Helpers.ReleaseComObject(chart);
                        Helpers.Helpers.ReleaseComObject(chartItem);
                        Helpers.Helpers.ReleaseComObject(chartObject);
                    }
                    Helpers.Helpers.ReleaseComObject(charts);
                }

                debugString.AppendLine();
            }
            catch (Exception ex)
            {
                debugString.AppendLine(ex.Message + Environment.NewLine + ex.StackTrace);
                LogHelper.Write(MimeRo.Logging.DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }

            return debugString.ToString();
        }

        /// <summary>
        /// Worksheet-scoped names carry a "Sheet!" prefix in their Name. For example, "Sheet1!Data"
        /// returns false and "Data" returns true.
        /// </summary>
        private bool IsAWorkbookScopeName(Name name)
        {
            return !name.Name.Contains("!");
        }

        private bool NameHasError(Name name)
        {
            // Plain substring test on the refers-to value, so "=#REF!$A$1" and "=#NAME?" both
            // count as errors.
            return name.Value.Contains("#REF") || name.Value.Contains("#NAME");
        }

        /// <summary>
        /// Splits each series formula on commas and reports any part that references a sheet other
        /// than worksheetName. It returns false if reading any series formula threw. Trace with
        /// worksheetName "Data" and the formula
        /// "=SERIES(Data!$B$1,Other!$A$2:$A$5,Data!$B$2:$B$5,1)": "=SERIES(Data!$B$1" is stripped
        /// to "Data!$B$1" and matches. "Other!$A$2:$A$5" is reported. "1)" has no "!" and is
        /// ignored.
        /// </summary>
        bool CheckChartFormulas(Chart chart, StringBuilder sb, string worksheetName)
        {
            string parameterStart = $"{worksheetName}!";
            // The quoted form covers sheet names that appear in quotes, such as 'My Data'!.
            string parameterStart2 = $"'{worksheetName}'!";

            var parsedCorrectly = true;
            foreach (Series excelSeries in chart.SeriesCollection(Type.Missing))
            {
                try
                {
                    string formula = excelSeries.Formula;
                    foreach (string formulaPart in formula.Split(','))
                    {
                        if (FormulaPartPointingToADifferentWorksheet(formulaPart, parameterStart, parameterStart2))
                        {
                            sb.AppendLine(string.Format("CHART POINTING TO A DIFFERENT WORKSHEET: {0}\t{1}", formula,
                                formulaPart));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failing series is recorded by name and message, and the loop moves on to
                    // the next series.
                    sb.AppendLine(string.Format("SERIES FORMULA ERROR: {0}\t{1}", excelSeries.Name,
                        ex.Message));
                    parsedCorrectly = false;
                }
            }

            return parsedCorrectly;
        }

        /// <summary>
        /// Parts without "!" are never flagged; these include literals, the plot order and the
        /// closing parenthesis.
        /// </summary>
        static bool FormulaPartPointingToADifferentWorksheet(string formulaPart, string parameterStart, string parameterStart2)
        {
            if (!formulaPart.Contains("!"))
            {
                return false;
            }
            
            if (formulaPart.Contains("=SERIES("))
            {
                // The first part still carries the SERIES prefix, which is removed so its sheet
                // reference can be compared at the start of the string.
                formulaPart = formulaPart.Replace("=SERIES(", string.Empty);
            }

            return !formulaPart.StartsWith(parameterStart) && !formulaPart.StartsWith(parameterStart2);
        }

        /// <summary>
        /// Collects environment facts in a fixed order. Unlike the workbook report, an exception
        /// here is only logged, so the returned text simply stops at the failing step.
        /// </summary>
        private string GetDiagnosticData()
        {
            var debugString = new StringBuilder(" ---- RALTETRA VIEWER DIAGNOSTICS ---- ");
            debugString.AppendLine();

            try
            {
                var excelApp = AddinModule.CurrentInstance.ExcelApp;
                var addIn = AddinModule.CurrentInstance.calculationEngineChecker.GetCalculationEngineAddIn();
                debugString.AppendLine("RalteTra Dynamic Viewer version " + Helpers.Helpers.GetVersion());
                debugString.AppendLine("Build: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                // "Installed" prints True only when the add-in was found and reports itself
                // installed; a missing add-in prints False for both values.
                debugString.AppendLine("Calculation engine found: " + (addIn != null) + "\tInstalled: " + ((addIn != null && addIn.Installed) ? true : false));

                // A trial shows days remaining. A full license shows its expiry date in the "D"
                // long-date pattern of the current culture.
                if (LicenseHandler.IsTrialLicense())
                {
                    debugString.AppendLine("License type: " + CommonControls.Trial);
                    debugString.AppendLine("Expires in: " + LicenseHandler.GetTrialExpiration() + " days");
                }
                else
                {
                    debugString.AppendLine("License type: " + CommonControls.Full);
                    debugString.AppendLine("Expires: " + LicenseHandler.GetLicenseExpiration().ToString("D"));
                }

                debugString.AppendLine("MS Excel " + Helpers.Helpers.GetExcelVersionInfo()?.ProductVersion + (Environment.Is64BitProcess ? " (64-bit)" : " (32-bit)"));
                debugString.AppendLine("System info: " + Environment.OSVersion + (Environment.Is64BitOperatingSystem ? " (64-bit)" : " (32-bit)"));

                debugString.AppendLine();
                // The culture's separators are listed next to Excel's own settings, since Excel
                // uses its own DecimalSeparator and ThousandsSeparator when UseSystemSeparators is
                // false.
                var currentCulture = System.Globalization.CultureInfo.CurrentCulture;
                debugString.AppendLine("Regional settings: " + currentCulture.Name + " " + currentCulture.DisplayName);
                debugString.AppendLine("Decimal symbol: " + currentCulture.NumberFormat.NumberDecimalSeparator);
                debugString.AppendLine("Digit grouping symbol: " + currentCulture.NumberFormat.NumberGroupSeparator);
                debugString.AppendLine("List separator: " + currentCulture.TextInfo.ListSeparator);

                debugString.AppendLine("Excel UseSystemSeparators: " + excelApp.UseSystemSeparators.ToString());
                debugString.AppendLine("Excel DecimalSeparator: " + excelApp.DecimalSeparator);
                debugString.AppendLine("Excel ThousandsSeparator: " + excelApp.ThousandsSeparator);
                debugString.AppendLine("Excel xlRowSeparator: " + Helpers.Helpers.GetExcelInternationaSettingsProperty(XlApplicationInternational.xlRowSeparator));
                debugString.AppendLine("Excel xlColumnSeparator: " + Helpers.Helpers.GetExcelInternationaSettingsProperty(XlApplicationInternational.xlColumnSeparator));
                debugString.AppendLine("Excel xlListSeparator: " + Helpers.Helpers.GetExcelInternationaSettingsProperty(XlApplicationInternational.xlListSeparator));
                debugString.AppendLine("Excel xlLeftBrace: " + Helpers.Helpers.GetExcelInternationaSettingsProperty(XlApplicationInternational.xlLeftBrace));
                debugString.AppendLine("Excel xlRightBrace: " + Helpers.Helpers.GetExcelInternationaSettingsProperty(XlApplicationInternational.xlRightBrace));
                
                // ChartDataPointTrack is read through dynamic, so it is bound at run time and only
                // requested on these two versions.
                if (Helpers.Helpers.IsExcel2013() || Helpers.Helpers.IsExcel2016())
                {
                    debugString.AppendLine("Excel chart data point track: " + ((dynamic)excelApp).ChartDataPointTrack);
                    var workbook = WorkbookHelpers.GetActiveWorkbook();
                    if (workbook != null)
                    {
                        debugString.AppendLine("Workbook chart data point track: " + ((dynamic)workbook).ChartDataPointTrack);
                    }
                }

                debugString.AppendLine();
                debugString.AppendLine("AddinModule.CurrentInstance.dpiX: " + AddinModule.CurrentInstance.dpiX);
                debugString.AppendLine("AddinModule.CurrentInstance.dpiY: " + AddinModule.CurrentInstance.dpiY);

                // TransformToDevice holds the device scale, so 96 times M11 gives the effective
                // DPI; for example, M11 = 1.5 gives 144. Without an owner or presentation source,
                // both WPF lines are left out.
                var presentationSource = Owner != null ? PresentationSource.FromVisual(Owner) : null;
                double wpfDpiX = 0;
                double wpfDpiY = 0;
                if (presentationSource != null)
                {
                    wpfDpiX = 96 * presentationSource.CompositionTarget.TransformToDevice.M11;
                    wpfDpiY = 96 * presentationSource.CompositionTarget.TransformToDevice.M22;
                    debugString.AppendLine("WPF dpiX: " + wpfDpiX);
                    debugString.AppendLine("WPF dpiY: " + wpfDpiY);
                }

                debugString.AppendLine("PrimaryScreenHeight: " + SystemParameters.PrimaryScreenHeight);
                debugString.AppendLine("PrimaryScreenWidth: " + SystemParameters.PrimaryScreenWidth);
                debugString.AppendLine("VirtualScreenHeight: " + SystemParameters.VirtualScreenHeight);
                debugString.AppendLine("VirtualScreenWidth: " + SystemParameters.VirtualScreenWidth);
                debugString.AppendLine("AllScreens.Count: " + System.Windows.Forms.Screen.AllScreens.Count());

                debugString.AppendLine();
                debugString.AppendLine("All excel add-ins:");
                // Each collection is null-checked, so a null collection leaves its heading with no
                // entries under it.
                if (excelApp.AddIns != null)
                {
                    foreach (AddIn addin in excelApp.AddIns)
                    {
                        debugString.AppendLine(addin.Title + "\tInstalled: " + addin.Installed);
                    }
                }

                debugString.AppendLine();
                debugString.AppendLine("All COM add-ins:");
                if (excelApp.COMAddIns != null)
                {
                    foreach (Microsoft.Office.Core.COMAddIn addin in excelApp.COMAddIns)
                    {
                        debugString.AppendLine(addin.Description + "\tActive: " + addin.Connect + "\tProgId: " + addin.ProgId);
                    }
                }
                
                debugString.AppendLine();

                string path = System.IO.Path.GetTempPath();

                // Both loader log sections are written only when the temp subfolder exists. Each
                // heading is written even if its own log file is missing.
                if (System.IO.Directory.Exists(System.IO.Path.Combine(path, "RalteTra")))
                {
                    debugString.AppendLine(" ---- ADX LOADER INFO");
                    var adxLoaderInfo = Path.Combine(path, @"RalteTra", "adxloader.log");
                    if (File.Exists(adxLoaderInfo))
                    {
                        // FileShare.ReadWrite lets the log be read even while another handle has
                        // it open for writing.
                        using (var fs = new FileStream(adxLoaderInfo, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            using (StreamReader reader = new StreamReader(fs))
                            {
                                debugString.AppendLine(reader.ReadToEnd());
                            }
                        }
                    }

                    debugString.AppendLine(" ---- ADX REGISTRATOR INFO");
                    var adxRegistratorInfo = Path.Combine(path, @"RalteTra", "adxregistrator.log");
                    if (File.Exists(adxRegistratorInfo))
                    {
                        using (var fs = new FileStream(adxRegistratorInfo, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            using (StreamReader reader = new StreamReader(fs))
                            {
                                debugString.AppendLine(reader.ReadToEnd());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Write(MimeRo.Logging.DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }

            return debugString.ToString();
        }

        /// <summary>
        /// Returns the whole log file, or an empty string when the file is absent or reading it
        /// fails, which the constructor treats as "no log".
        /// </summary>
        private string GetDebugLoggerData()
        {
            try
            {
                var path = MimeRo.Logging.FileLogger.GetLogFileFullName();
                if (File.Exists(path))
                {
                    return File.ReadAllText(path);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Write(MimeRo.Logging.DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }

            return string.Empty;
        }

        private void SaveToFileBtn_Click(object sender, RoutedEventArgs e)
        {
            // The default name and the .txt filter come first in the dialog. The window closes
            // afterwards whether or not the user confirmed.
            var diagnostic = new System.Windows.Forms.SaveFileDialog
            {
                FileName = "RalteTra_diagnostics.txt",
                Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*"
            };

            if (diagnostic.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // WriteAllText replaces any existing file at the chosen path.
                File.WriteAllText(diagnostic.FileName, DiagnosticData);
            }

            Close();
        }

        private void CopyToClipboardBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copies the current text box content as-is and then closes the window.
            Clipboard.SetText(DiagnosticData);
            Close();
        }

        private void DragMove(object sender, MouseButtonEventArgs e)
        {
            // Window.DragMove requires the left button to be down, so other buttons are ignored
            // instead of starting a drag.
            if (e.ChangedButton == MouseButton.Left) DragMove();
        }
    }
}
