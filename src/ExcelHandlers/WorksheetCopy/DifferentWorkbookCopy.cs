/*
 * Detects when a worksheet has been copied from the workbook that was active last into the
 * now-active one, and repairs the copies. Worksheets in the two workbooks are matched by the value
 * of their "ZebraID" name. The last-active workbook's sheet becomes the origin and the active
 * workbook's sheet becomes the destination. For each pair, outlier-label names on the origin are
 * set to "=1" while the shared chart and property update runs, then put back. The workbook
 * reference comes from AddinModule.CurrentInstance.LastActiveWorkbook, so it only reflects
 * whatever the add-in last recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MimeRo.Forms;
using MimeRo.Helpers;
using MimeRo.Localizations;
using Excel = Microsoft.Office.Interop.Excel;

namespace MimeRo.ExcelHandlers.WorksheetCopy
{
    class DifferentWorkbookCopy : WorksheetCopier
    {
        /// <summary>
        /// Returns true only when both IDs exist and their values are equal. That means the sheet
        /// now active carries the same ID as the sheet that was active in the previously active
        /// workbook.
        /// </summary>
        public bool WasWorksheetCopied()
        {
            var activeWorksheetId = WorksheetHelpers.GetActiveWorksheetId();
            var worksheetIdFromDeactivatedWorkbook = GetWorksheetIDFromDeactivatedWorkbook();
            return
                activeWorksheetId != null &&
                worksheetIdFromDeactivatedWorkbook != null &&
                activeWorksheetId.Value == worksheetIdFromDeactivatedWorkbook.Value;
        }

        /// <summary>
        /// Any exception while reaching the last-active workbook or its sheet is swallowed and
        /// reported as null. WasWorksheetCopied then simply answers false.
        /// </summary>
        private Excel.Name GetWorksheetIDFromDeactivatedWorkbook()
        {
            try
            {
                dynamic activeSheet = AddinModule.CurrentInstance.LastActiveWorkbook?.ActiveSheet;
                return activeSheet == null ? null : WorksheetHelpers.GetWorksheetID(activeSheet);
            }
            catch (Exception) { }
            return null;
        }

        protected override IEnumerable<OriginDestination> GetOriginsAndDestinations()
        {
            var result = new List<OriginDestination>();

            // Maps each ZebraID value to a worksheet of the active workbook. Dictionary.Add throws
            // if two of its worksheets share the same ID value.
            var allZebraIdWorksheets = new Dictionary<string, Excel.Worksheet>();
            var deactiveatedWorkbook = AddinModule.CurrentInstance.LastActiveWorkbook;
            if (deactiveatedWorkbook == null)
                return result;

            foreach (var workbookWorksheetRaw in WorkbookHelpers.GetActiveWorkbook().Sheets)
                if (workbookWorksheetRaw is Excel.Worksheet)
                {
                    var workbookWorksheet = (Excel.Worksheet)workbookWorksheetRaw;
                    var zebraIdName = WorksheetHelpers.GetName(workbookWorksheet, "ZebraID");
                    if (zebraIdName != null)
                        allZebraIdWorksheets.Add(zebraIdName.Value, workbookWorksheet);
                }

            // Pairs are built in the sheet order of the last-active workbook, and only for IDs
            // also present in the active workbook.
            foreach (var deactiveatedSheetRaw in deactiveatedWorkbook.Sheets)
                if (deactiveatedSheetRaw is Excel.Worksheet)
                {
                    var deactiveatedSheet = (Excel.Worksheet)deactiveatedSheetRaw;
                    var zebraIdName = WorksheetHelpers.GetName(deactiveatedSheet, "ZebraID");
                    if (zebraIdName != null && allZebraIdWorksheets.ContainsKey(zebraIdName.Value))
                    {
                        var destination = allZebraIdWorksheets[zebraIdName.Value];
                        var originAndDestination = GetOriginAndDestinationWorksheets(deactiveatedSheet, destination);
                        if (originAndDestination != null)
                            result.Add(originAndDestination.Value);
                    }
                }

            // A destination named like its origin plus a numbered suffix aborts the whole
            // operation. For example, origin "Sales" and destination "Sales (2)" match. The user
            // is notified and an empty list is returned, so no pair is updated. The pattern is
            // anchored only at the start.
            foreach (var originAndDestination in result)
            {
                var sufixRegex = new Regex("^" + Regex.Escape(originAndDestination.Origin.Name) + " \\(\\d+\\)");
                if (sufixRegex.IsMatch(originAndDestination.Destination.Name))
                {
                    new MessageBox(Notifications.SameWorksheetNameInDestinationWorksheet, null).ShowDialog();
                    return new List<OriginDestination>();
                }
            }
            return result;
        }

        protected override void UpdateTheCopiedWorksheet(OriginDestination originAndDestination)
        {
            // Saves the original RefersTo of every selected outlier-label name, keyed by name, so
            // it can be restored after the update.
            var namesAndTheirOriginalValues = new Dictionary<string, string>();
            foreach (Excel.Name name in originAndDestination.Origin.Names.Cast<Excel.Name>().Where(ShouldUpdateName))
                if (name.Name.Contains("OutlierLabel") && !name.Name.Contains("Value"))
                {
                    namesAndTheirOriginalValues.Add(name.Name, name.RefersTo);
                    name.RefersTo = "=1";
                }
            UpdateChartsAndPropertes(originAndDestination.Origin, originAndDestination.Destination,
                CopyType.CopyInADifferentWorkbook);
            // Restores the saved formulas. The indexer throws if a selected name was not present
            // in the first pass.
            foreach (Excel.Name name in originAndDestination.Origin.Names.Cast<Excel.Name>().Where(ShouldUpdateName))
                if (name.Name.Contains("OutlierLabel") && !name.Name.Contains("Value"))
                    name.RefersTo = namesAndTheirOriginalValues[name.Name];
        }
    }
}
