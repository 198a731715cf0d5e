using System.Linq;
using MimeRo.Helpers;
using MimeRo.Managers;
using Excel = Microsoft.Office.Interop.Excel;
using MimeRo.Resources;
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
                // Only worksheets and chart sheets are passed on for the code-name lookup; any
                // other sheet type is skipped.
                if (sheet == null || (!(sheet is Excel.Worksheet) && !(sheet is Excel.Chart)))
                {
                    continue;
                }

                dynamic defaultsSheet = WorksheetHelpers.GetWorksheetByCodeName(sheet, DefaultsSheetManager.RENRENIX_SharePoint);
                if (defaultsSheet != null)
                {
                    // A single match anywhere in the workbook is enough, so the scan stops at the
                    // first sheet found.
                    return true;
                }
            }

            return false;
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
