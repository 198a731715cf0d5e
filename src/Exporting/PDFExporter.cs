/*
 * Exports the Excel content the user picks to a PDF file. Export first gets the scope and an
 * optional page range from an options dialog, then a target path from a save dialog, and stops
 * quietly if either is cancelled or no workbook is active. It then turns the chosen scope into a
 * workbook, worksheet, chart or range and passes it to ExportAsPdf, which makes the late-bound
 * ExportAsFixedFormat call. Failures are logged rather than shown, and the success notice appears
 * only after the export step finishes without throwing.
 */
using System;
using Microsoft.Office.Interop.Excel;
using MimeRo.Forms;
using MimeRo.Helpers;
using System.Windows;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using MimeRo.Forms.Export;
using Localizations = MimeRo.Localizations;
using DialogResult = System.Windows.Forms.DialogResult;
using Logging = MimeRo.Logging;
using MessageBox = MimeRo.Forms.MessageBox;

namespace MimeRo.Exporting
{
    [SuppressMessage("Microsoft.Naming", "CA1649:FileNameMustMatchTypeName",
        Justification = "The filename should remain the same for backwards compatibility.")]
    internal class PDFExporter : IExport
    {
        public void Export(dynamic shape)
        {
            PDFExportOptions options = new PDFExportOptions(shape);
            bool? result = options.ShowDialog();
            // The dialog result is nullable, so a null result counts as cancelling, just like
            // false.
            if (!(result == true))
            {
                return;
            }

            PdfExportOption selectedExportOption = options.SelectedExportOption;
            Workbook activeWorkbook = WorkbookHelpers.GetActiveWorkbook();
            if (activeWorkbook == null)
            {
                return;
            }

            // The suggested name replaces the workbook's extension with .pdf, so Book1.xlsx
            // becomes Book1.pdf, and the dialog opens in the workbook's own folder.
            SaveFileDialog savePdfFileDialog = new SaveFileDialog
            {
                DefaultExt = ".pdf",
                Filter = "PDF files |*.pdf",
                FileName = Path.ChangeExtension(activeWorkbook.Name, ".pdf"),
                InitialDirectory = activeWorkbook.Path
            };
            DialogResult dialogResult = savePdfFileDialog.ShowDialog();
            string fileName = savePdfFileDialog.FileName;
            // An empty file name is handled the same way as cancelling the dialog.
            if (dialogResult != DialogResult.OK || String.IsNullOrEmpty(fileName))
            {
                return;
            }

            try
            {
                switch (selectedExportOption)
                {
                    case PdfExportOption.Workbook:
                        ExportAsPdf(activeWorkbook, fileName, options.IsPageRangeSelected, options.RangeFrom, options.RangeTo);
                        break;
                    case PdfExportOption.ActiveSheet:
                        ExportAsPdf(WorksheetHelpers.GetActiveWorksheet(), fileName, options.IsPageRangeSelected, options.RangeFrom, options.RangeTo);
                        break;
                    case PdfExportOption.Selection:
                        Chart chart = shape as Chart;
                        Range range = shape as Range;
                        GroupObject groupObject = shape as GroupObject;
                        // Charts and ranges can be exported directly, so they are passed through
                        // unchanged.
                        if (chart != null || range != null)
                        {
                            ExportAsPdf(shape, fileName, options.IsPageRangeSelected, options.RangeFrom, options.RangeTo);
                        }
                        else if (groupObject != null)
                        {
                            Worksheet worksheet = WorksheetHelpers.GetActiveWorksheet();
                            if (worksheet != null)
                            {
                                // A group object is exported as the block of cells it covers, from
                                // its top-left cell to its bottom-right cell on the active sheet.
                                ExportAsPdf(worksheet.Range[groupObject.TopLeftCell, groupObject.BottomRightCell], fileName, options.IsPageRangeSelected, options.RangeFrom, options.RangeTo);
                            }
                        }
                        else
                        {
                            new MessageBox(Localizations.PdfExportOptions.PdfExportNotSupportedMessage).ShowDialog();
                            // Returning here skips the success notice.
                            return;
                        }

                        break;
                    default:
                        // Any other option exports whatever Excel currently has selected.
                        ExportAsPdf(AddinModule.CurrentInstance.ExcelApp.Selection, fileName, options.IsPageRangeSelected, options.RangeFrom, options.RangeTo);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, and returning skips the success notice.
                LogHelper.Write(Logging.DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
                return;
            }

            new ExportSuccessful(Localizations.Notifications.ExportPDF,
                                 Localizations.Notifications.ExportSuccessful,
                                 fileName).ShowDialog();
        }

        private static void ExportAsPdf(dynamic shape, string fileName, bool isPageRangeSelected, int? pageFrom, int? pageTo)
        {
            // A null target exports nothing and raises no error.
            if (shape == null)
            {
                return;
            }

            // A page range is used only when it is selected and both bounds are set; otherwise the
            // whole content is exported.
            if (isPageRangeSelected && pageFrom != null && pageTo != null)
            {
                // With From 2 and To 4, only pages 2 through 4 are written; print areas are
                // respected and the file is not opened afterwards.
                shape.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, Filename: fileName, OpenAfterPublish: false, IncludeDocProperties: true, IgnorePrintAreas: false, From: pageFrom.Value, To: pageTo.Value);
            }
            else
            {
                shape.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, Filename: fileName, OpenAfterPublish: false, IncludeDocProperties: true, IgnorePrintAreas: false);
            }
        }
    }
}
