/*
 * Exports whatever the user currently has selected in Excel through the given export provider,
 * preferring the active chart, then a selected shape group, then a cell range, and showing a
 * message when none applies. Calculation and screen updating are switched off first and restored
 * in the finally block, so they come back even when an export throws. Exceptions are logged rather
 * than rethrown, and the chart reference is released at the end.
 */
using System;
using System.Windows;
using Microsoft.Office.Interop.Excel;
using MimeRo.ExcelHandlers;
using MimeRo.Forms;
using MimeRo.Helpers;
using MimeRo.Localizations;
using MimeRo.Logging;

namespace MimeRo.Exporting
{
    class Exporter
    {
        public static void Export(IExport exportProvider)
        {
            ExcelState excelState = new ExcelState();
            Chart chart = null;

            try
            {
                excelState.DisableCalulationsAndScreenUpdating();
                
                chart = AddinModule.CurrentInstance.ExcelApp.ActiveChart;
                // The "as" casts give null when the selection is some other kind of object, so at
                // most one of the branches below can run.
                Range range = AddinModule.CurrentInstance.ExcelApp.Selection as Range;
                GroupObject groupObject = AddinModule.CurrentInstance.ExcelApp.Selection as GroupObject;
                
                // A chart is checked first, so it wins even if a range or group is also reported
                // as selected.
                if (chart != null)
                {
                    exportProvider.Export(chart);
                }
                else if (groupObject != null)
                {
                    exportProvider.Export(groupObject);
                }
                else if (range != null)
                {
                    exportProvider.Export(range);
                }
                else
                {
                    new MimeRo.Forms.MessageBox(Notifications.SelectVisualizationOrReportToExport)
                        .ShowDialog();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions,
                    Helpers.Helpers.FormatExceptionMessage(ex));
            }
            finally
            {
                excelState.RestoreCalculationsAndScreenUpdating();
                Helpers.Helpers.ReleaseComObject(chart);
            }
        }
    }
}
