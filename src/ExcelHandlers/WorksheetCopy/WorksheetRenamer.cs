/*
 * Handles naming around a template worksheet copied into another workbook. Rename gives the
 * template a name unused in either workbook, and RestoreName later gives a worksheet the
 * template's original name, or the first free numbered variant of it. Apostrophes are removed from
 * the original name when it is stored in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;

namespace MimeRo.ExcelHandlers.WorksheetCopy
{
    public class WorksheetRenamer
    {
        private readonly Worksheet templateWorksheet;
        private readonly string templateWorksheetName;
        private readonly Workbook destinationWorkbook;
        private readonly Workbook templateWorkbook;

        public WorksheetRenamer(Worksheet templateWorksheet, Workbook templateWorkbook, Workbook destinationWorkbook)
        {
            this.templateWorkbook = templateWorkbook;
            this.destinationWorkbook = destinationWorkbook;
            this.templateWorksheet = templateWorksheet;
            templateWorksheetName = templateWorksheet.Name.Replace("'", string.Empty);
        }

        public void Rename()
        {
            // The loop only checks whether the destination contains at least one Worksheet, as
            // opposed to other sheet kinds. If it does, the template is renamed once and the loop
            // breaks.
            for (int i = 1; i <= destinationWorkbook.Sheets.Count; i++)
            {
                if (destinationWorkbook.Sheets[i] is Worksheet)
                {
                    // The names of both workbooks are combined so the new name clashes in neither
                    // of them.
                    List<string> existingNames = WorkbookHelpers.GetAllWorksheetNamesFromWorkbook(templateWorkbook);
                    existingNames.AddRange(WorkbookHelpers.GetAllWorksheetNamesFromWorkbook(destinationWorkbook));

                    templateWorksheet.Name = WorksheetHelpers.GetUniqueWorksheetName(existingNames);
                    break;
                }
            }
        }

        public void RestoreName(Worksheet ws)
        {
            // The existing names are read once, before any candidates are tried.
            List<string> existingNames = WorkbookHelpers.GetAllWorksheetNamesFromWorkbook(destinationWorkbook);

            if (!SameNameAlreadyExists(existingNames, templateWorksheetName))
            {
                ws.Name = templateWorksheetName;
            }
            else
            {
                // Numbering starts at 1. If "Sales" and "Sales 1" already exist, the loop settles
                // on "Sales 2".
                int nameCount = 1;
                string uniqueName;
                while (true)
                {
                    uniqueName = string.Format("{0} {1}", templateWorksheetName, nameCount);
                    if (SameNameAlreadyExists(existingNames, uniqueName))
                    {
                        nameCount++;
                    }
                    else
                    {
                        break;
                    }
                }

                ws.Name = uniqueName;
            }
        }

        private static bool SameNameAlreadyExists(List<string> existingNames, string candidateName)
        {
            // Names are compared case-insensitively under the current culture, so "sales" counts
            // as a clash with "Sales".
            return existingNames.Any(name => string.Compare(name, candidateName, System.StringComparison.CurrentCultureIgnoreCase) == 0);
        }
    }
}
