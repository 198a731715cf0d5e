/*
 * Scope choices for PDF export: whole workbook, active sheet, or current selection.
 */
namespace MimeRo.Forms.Export
{
    public enum PdfExportOption
    {
        Workbook,
        ActiveSheet,
        Selection
    }
}
