/*
 * Finds worksheets that were duplicated inside the active workbook, and updates each copy against
 * the sheet it was copied from. Worksheets are grouped by ID value. A repeated ID within the same
 * workbook is taken as evidence of a copy. Unlike the cross-workbook case, no names are altered
 * before the shared chart and property update runs.
 */
using System.Collections.Generic;
using MimeRo.Helpers;
using MimeRo.Logging;
using Excel = Microsoft.Office.Interop.Excel;

namespace MimeRo.ExcelHandlers.WorksheetCopy
{
    class SameWorkbookCopy : WorksheetCopier
    {
        /// <summary>
        /// Scans worksheets in Sheets order and stops at the first repeated ID value. It logs the
        /// event and returns true. With no active workbook, or with all IDs unique, it returns
        /// false.
        /// </summary>
        public bool WasWorksheetCopied()
        {
            var processedIds = new HashSet<string>();

            var workbook = WorkbookHelpers.GetActiveWorkbook();
            if (workbook == null)
                return false;

            foreach(var sheetRaw in workbook.Sheets)
                if (sheetRaw is Excel.Worksheet)
                {
                    var idName = WorksheetHelpers.GetWorksheetID(sheetRaw as Excel.Worksheet);
                    if (idName != null)
                    {
                        if (processedIds.Contains(idName.Value))
                        {
                            LogHelper.Write(DebugLogger.LogOutput.Events, "Worksheet copied");
                            return true;
                        }

                        processedIds.Add(idName.Value);
                    }
                }
            return false;
        }

        protected override IEnumerable<OriginDestination> GetOriginsAndDestinations()
        {
            var result = new List<OriginDestination>();

            var allZebraIdWorksheets = new Dictionary<string, Excel.Worksheet>();
            var workbook = WorkbookHelpers.GetActiveWorkbook();
            if (workbook == null)
                return result;

            // The first worksheet seen with a given ZebraID is the origin, and every later one
            // with that ID is a destination. For example, sheets A(x), B(y), C(x), D(x) yield the
            // pairs (A,C) and (A,D). Pairs for which GetOriginAndDestinationWorksheets returns
            // null are skipped.
            foreach (var sheetRaw in workbook.Sheets)
                if (sheetRaw is Excel.Worksheet)
                {
                    var sheet = (Excel.Worksheet)sheetRaw;
                    var zebraIdName = WorksheetHelpers.GetName(sheet, "ZebraID");
                    if (zebraIdName != null)
                        if (allZebraIdWorksheets.ContainsKey(zebraIdName.Value))
                        {
                            var origin = allZebraIdWorksheets[zebraIdName.Value];
                            var originAndDestination = GetOriginAndDestinationWorksheets(origin, sheet);
                            if (originAndDestination != null)
                                result.Add(originAndDestination.Value);
                        }
                        else
                            allZebraIdWorksheets.Add(zebraIdName.Value, sheet);
                }
            return result;
        }

        protected override void UpdateTheCopiedWorksheet(OriginDestination originAndDestination)
        {
            UpdateChartsAndPropertes(originAndDestination.Origin, originAndDestination.Destination, CopyType.CopyInTheSameWorkbook);
        }
    }
}
