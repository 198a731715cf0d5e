/*
 * Holds routines shared by the workbook and sheet handlers. Some remove the add-in's hidden
 * defined names, others load styles, charts, reports and ratios into AddinModule.CurrentInstance
 * and rebuild the style combo, and others unhook chart events or decide whether the add-in runs
 * for a workbook. Name cleanup scans the workbook's names, deletes hidden workbook-level ones that
 * match, and renames same-named sheet-level names out of the way around each deletion. Settings
 * loading starts with styles, which also sets defaultStyle and refreshes the combo, and then
 * reloads charts and reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Excel;
using MimeRo.Exporting;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.Migration;
using MimeRo.Reporting;
using MimeRo.SharePoint;
using MimeRo.Standards;
using Style = MimeRo.Standards.Style;

namespace MimeRo.ExcelHandlers.EventHandlers
{
    internal class EventHandlerHelpers
    {
        /// <summary>
        /// Nothing happens when there is no active workbook. Calculation and screen updating are
        /// turned off only when something will be deleted, and any exception is logged rather than
        /// passed on. The finally block restores Excel state and releases the workbook.
        /// </summary>
        public static void DeleteWorkbookNamesFromTheDeletedWorksheet()
        {
            var excelState = new ExcelState();
            Workbook wb = null;
            try
            {
                wb = WorkbookHelpers.GetActiveWorkbook();
                if (wb == null)
                {
                    return;
                }

                if (ShouldDeleteAnyWorkbookNames(wb))
                {
                    excelState.DisableCalulationsAndScreenUpdating();
                    DeleteWorkbookNamesFromTheWorkbook(wb);
                }
            }
            catch (Exception e)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions,
                    "Problem when deleting workbook names: " + Helpers.Helpers.FormatExceptionMessage(e));
            }
            finally
            {
                excelState.RestoreCalculationsAndScreenUpdating();
                Helpers.Helpers.ReleaseComObject(wb);
            }
        }

        private static bool ShouldDeleteAnyWorkbookNames(Workbook wb)
        {
            // Excel's Names collection is 1-based, so indices run from Count down to 1; the scan
            // stops at the first match.
            for (int i = wb.Names.Count; i > 0; --i)
            {
                if (ShouldDeleteTheWorkbookName(wb.Names.Item(i)))
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Splits the names into workbook-level candidates and sheet-level names that match
        /// IsZebraName, each keyed by its full Name. A name whose Parent cannot be read is skipped,
        /// and Dictionary.Add throws on a duplicate key.
        /// </summary>
        public static void DeleteWorkbookNamesFromTheWorkbook(Workbook wb)
        {
            var namesCount = wb.Names.Count;

            var workbookNamesToDelete = new Dictionary<string, Name>();
            var worksheetNames = new Dictionary<string, Name>();

            for (int i = namesCount; i > 0; i--)
            {
                Name name = wb.Names.Item(i);

                bool isWorkbookName = false;
                try
                {
                    isWorkbookName = name.Parent is Workbook;
                }
                catch
                {
                    continue;
                }

                if (isWorkbookName)
                {
                    if (ShouldDeleteTheWorkbookName(name))
                        workbookNamesToDelete.Add(name.Name, name);
                }
                else if (IsZebraName(name))
                    worksheetNames.Add(name.Name, name);
            }

            // For each workbook-level name, sheet-level names with the same local name are renamed
            // for the duration of the delete and then given their name back. Example: deleting
            // RE4_x while Sheet1!RE4_x and Sheet2!RE4_x exist gives those two the names
            // RE4_x__ZBI_Temp_0 and RE4_x__ZBI_Temp_1, deletes the workbook name, then sets both
            // back to RE4_x.
            foreach (var nameToDelete in workbookNamesToDelete)
            {
                var nameToDeleteName = nameToDelete.Key;
                var worksheetsWithTheSameName = GetWorksheetNamesWithTheSameName(nameToDeleteName, worksheetNames);

                for (int i = 0; i < worksheetsWithTheSameName.Count; i++)
                {
                    worksheetsWithTheSameName[i].Name = nameToDeleteName + "__ZBI_Temp_" + i;
                }

                LogHelper.Write(DebugLogger.LogOutput.CurrentDevelopment,
                    "Deleting workbook name: " + nameToDeleteName);
                nameToDelete.Value.Delete();

                for (int i = 0; i < worksheetsWithTheSameName.Count; i++)
                {
                    worksheetsWithTheSameName[i].Name = nameToDeleteName;
                }
            }

            // COM references are released only after all deletes and renames are done, since both
            // loops above still use them.
            foreach (var item in workbookNamesToDelete.Values)
            {
                Helpers.Helpers.ReleaseComObject(item);
            }

            foreach (var item in worksheetNames.Values)
            {
                Helpers.Helpers.ReleaseComObject(item);
            }
        }

        /// <summary>
        /// Compares the text after the first '!', so a key of Sheet1!RE4_x matches RE4_x; a key
        /// without '!' never matches.
        /// </summary>
        private static List<Name> GetWorksheetNamesWithTheSameName(string workbookName,
            Dictionary<string, Name> worksheetNames)
        {
            var result = new List<Name>();
            foreach (var worksheetName in worksheetNames)
            {
                var indexOfExclamationMark = worksheetName.Key.IndexOf('!');
                if (indexOfExclamationMark != -1)
                {
                    if (worksheetName.Key.Substring(indexOfExclamationMark + 1) == workbookName)
                    {
                        result.Add(worksheetName.Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Calls Helpers.Helpers.IsZebraName, not the IsZebraName in this class, and counts any
        /// exception while reading the name as not deletable.
        /// </summary>
        private static bool ShouldDeleteTheWorkbookName(Name name)
        {
            try
            {
                return !name.Visible && name.Parent is Workbook && Helpers.Helpers.IsZebraName(name);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True for a hidden name containing VI or RE in any case, followed by digits and an
        /// underscore anywhere in it (for example Sheet1!vi12_Data). Also true for any name,
        /// visible or not, containing ZebraID with that exact casing.
        /// </summary>
        public static bool IsZebraName(Name name)
        {
            var regex = new Regex("(VI|RE)\\d+_", RegexOptions.IgnoreCase);
            return (!name.Visible && regex.IsMatch(name.Name)) || name.Name.Contains("ZebraID");
        }

        /// <summary>
        /// lastSelectedReport is reset to -1 before the reports reload, so no id from the previous
        /// set is carried over; MissingStyles starts empty on every call.
        /// </summary>
        public static void LoadSettings()
        {
            LoadStyles();

            AddinModule.CurrentInstance.MissingStyles = new List<string>();
            AddinModule.CurrentInstance.scenarioAliases = StyleHelpers.LoadScenarioAliases();
            AddinModule.CurrentInstance.visualizations = ChartHelpers.LoadCharts(true, true);
            AddinModule.CurrentInstance.lastSelectedReport = -1;
            AddinModule.CurrentInstance.reports = ReportHelpers.LoadReports(true);
            AddinModule.CurrentInstance.ratios = ReportHelpers.LoadRatios();
        }

        public static void LoadStyles()
        {
            // defaultStyle is replaced only when a style named LastStyle exists, and otherwise
            // keeps any earlier value. Only a null value falls back to Styles[0], which throws on
            // an empty list, and LastStyle is then updated to match.
            AddinModule.CurrentInstance.Styles = StyleHelpers.LoadStyleFile();

            string styleNameToLoad = AddinModule.CurrentInstance.userSettings.LastStyle;

            foreach (var style in AddinModule.CurrentInstance.Styles)
            {
                if (style.Name == styleNameToLoad)
                {
                    AddinModule.CurrentInstance.defaultStyle = style;
                    break;
                }
            }

            if (AddinModule.CurrentInstance.defaultStyle == null)
            {
                AddinModule.CurrentInstance.defaultStyle = AddinModule.CurrentInstance.Styles[0];
                AddinModule.CurrentInstance.userSettings.LastStyle =
                    AddinModule.CurrentInstance.defaultStyle.Name;
            }

            // Styles are saved and the combo rebuilt on every call, whether or not the default
            // changed.
            StyleHelpers.SaveStyles();
            LoadStyleCombo();
        }

        public static void LoadStyleCombo()
        {
            // Items are rebuilt in Styles order; when defaultStyle is null or not among them, the
            // first item is selected.
            AddinModule.CurrentInstance.DefaultStyleCombo.Items.Clear();

            int index = 0;
            int indexOfTheDefaultStyle = 0;
            foreach (Style style in AddinModule.CurrentInstance.Styles)
            {
                AddinModule.CurrentInstance.DefaultStyleCombo.Items.Add(new
                    AddinExpress.MSO.ADXRibbonItem
                    {
                        Caption = style.Name,
                        Id = style.Name
                    });

                if (AddinModule.CurrentInstance.defaultStyle != null &&
                    style.Name == AddinModule.CurrentInstance.defaultStyle.Name)
                {
                    indexOfTheDefaultStyle = index;
                }

                index++;
            }

            AddinModule.CurrentInstance.DefaultStyleCombo.SelectedItemIndex = indexOfTheDefaultStyle;
        }

        public static void StopTutorialIfNeeded()
        {
        }

        /// <summary>
        /// Charts whose chart field is null are skipped.
        /// </summary>
        public static void UnhookChartEvents()
        {
            foreach (VisualizationLogic.Chart chart in AddinModule.CurrentInstance.visualizations.Values)
            {
                if (chart.chart != null)
                {
                    chart.UnhookEvents();
                }
            }
        }

        /// <summary>
        /// Newer documents and static exports get DisableZebra, and any other workbook gets
        /// DisableEvents followed by EnableZebra. The fullscreen toolbar is closed in both cases.
        /// </summary>
        public static void CheckForNewerVersionSharePointStaticFileAndFullscreen(Workbook workbook)
        {
            var migrations = new Migrations();
            AddinModule.CurrentInstance.IsNewerDocument = migrations.CheckIfNewerDocument(workbook);
            AddinModule.CurrentInstance.IsSharePointDocument = SharePointImporter.IsSharePointDocument();
            AddinModule.CurrentInstance.IsStaticExportDocument = StaticExcelExporter.IsStaticExportDocument(workbook);
            if (AddinModule.CurrentInstance.IsNewerDocument ||
                AddinModule.CurrentInstance.IsStaticExportDocument)
            {
                AddinModule.CurrentInstance.DisableZebra();
            }
            else
            {
                AddinModule.CurrentInstance.DisableEvents();
                AddinModule.CurrentInstance.EnableZebra();
            }

            CloseFullscreenModeIfNeeded();
        }

        /// <summary>
        /// The == true comparison treats a null toolbar the same as a hidden one.
        /// </summary>
        public static void CloseFullscreenModeIfNeeded()
        {
            if (AddinModule.CurrentInstance.fullScreenToolbar?.IsVisible == true)
            {
                AddinModule.CurrentInstance.fullScreenToolbar.CloseToolbar();
            }
        }
    }
}
