/*
 * Names three ways to copy or move an Excel worksheet, and pairs a source sheet with its
 * destination sheet.
 */
using Microsoft.Office.Interop.Excel;

namespace MimeRo.ExcelHandlers.WorksheetCopy
{
    enum CopyType
    {
        CopyInTheSameWorkbook,
        CopyInADifferentWorkbook,
        MoveInADifferentWorkbook
    }

    struct OriginDestination
    {
        public Worksheet Origin;
        public Worksheet Destination;
    }
}
