using System.Linq;
using MimeRo.Helpers;
using MimeRo.Managers;
using Excel = Microsoft.Office.Interop.Excel;
using MimeRo.Logging;

namespace MimeRo.SharePoint
{
    internal class SharePointImporter
    {
        public static bool IsSharePointDocument()
        {
            Excel.Workbook workbook = WorkbookHelpers.GetActiveWorkbook();

            // With no active workbook, the answer is false instead of an error.
            if (workbook == null)
            {
                return false;
            }

            // Excel sheet collections are 1-based, so the loop runs from 1 through Count
            // inclusive.
            for (int i = 1; i <= workbook.Sheets.Count; i++)
            {
                dynamic sheet = workbook.Sheets[i];
                // Only worksheets carry the publisher's mark; any other sheet type is skipped.
                if (sheet == null || !(sheet is Excel.Worksheet))
                {
                    continue;
                }

                dynamic mark = WorksheetHelpers.GetName(sheet, DefaultsSheetManager.RENRENIX_SharePoint);
                if (mark != null)
                {
                    // A single match anywhere in the workbook is enough, so the scan stops at the
                    // first sheet found.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Undoes what publishing did to the add-in's names on every published worksheet of the
        /// active workbook, so its charts run on the add-in's functions again.
        /// </summary>
        public static void ImportWorkbook()
        {
            Excel.Workbook workbook = WorkbookHelpers.GetActiveWorkbook();
            if (workbook == null)
            {
                return;
            }

            foreach (Excel.Worksheet worksheet in workbook.Worksheets)
            {
                // The publisher marks each published worksheet.
                if (WorksheetHelpers.GetName(worksheet, "ZBI_SharePoint") != null)
                {
                    ImportWorksheet(worksheet);
                }
            }
        }

        /// <summary>
        /// Every add-in name that the publisher pointed at the export sheet gets back the formula
        /// kept in its comment: the shortened parts are expanded, the scenario names point at their
        /// wrapped variants again, and the temporary sheet name, kept on the worksheet, becomes
        /// the worksheet's own name again.
        /// </summary>
        private static void ImportWorksheet(Excel.Worksheet worksheet)
        {
            Excel.Name publishedName = WorksheetHelpers.GetName(worksheet, "ZBI_SharePoint_WorksheetName");
            string publishedPrefix = publishedName == null ? null : publishedName.Value.Substring(1) + "!";

            foreach (Excel.Name name in worksheet.Names)
            {
                if (!IsRalteTraName(name) || string.IsNullOrEmpty(name.Comment))
                {
                    continue;
                }

                string value = ExpandNameValueString(name.Comment)
                    .Replace("_PreviousYearNW", "_PreviousYear")
                    .Replace("_ActualNW", "_Actual")
                    .Replace("_TargetNW", "_Target")
                    .Replace("_ForecastNW", "_Forecast");
                if (publishedPrefix != null)
                {
                    value = value.Replace(publishedPrefix, "'" + WorksheetHelpers.GetWorksheetName(worksheet) + "'!");
                }

                name.RefersToLocal = value;
            }
        }

        private static string ExpandNameValueString(string value)
        {
            // This is a plain substring replace, so "A_Diff_B" becomes "A_DifferenceB" and every
            // occurrence is changed.
            value = value.Replace("_Diff_", "_Difference");
            value = value.Replace("_CmpCol_", "_ComparisonColumn");

            return value;
        }

        private static bool IsRalteTraName(Excel.Name name)
        {
            // The check is case-sensitive, and "!VI" or "!RE" may appear anywhere in the name.
            return (name.Name.Contains("!VI") || name.Name.Contains("!RE"));
        }
    }
}
