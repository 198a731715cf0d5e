/*
 * Before a regular worksheet is deleted, removes its sheet-level names that IsZebraName matches.
 * Calculation, screen updating and chart events stay off until the finally block restores them,
 * and failures are logged rather than passed on.
 */
using System;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.Logging;

namespace MimeRo.ExcelHandlers.EventHandlers
{
    internal class SheetBeforeDeleteHandler
    {
        public static void Handle()
        {
            if (Helpers.Helpers.ZebraInactive() || WorksheetHelpers.IsNotRegularWorksheet())
            {
                return;
            }

            var excelState = new ExcelState();
            try
            {
                AddinModule.CurrentInstance.triggerChartEvents = false;
                excelState.DisableCalulationsAndScreenUpdating();
                Worksheet ws = WorksheetHelpers.GetActiveWorksheet();
                // Counting down keeps the 1-based indices still to visit valid, because deleting
                // an item shifts the later ones down.
                for (int i = ws.Names.Count; i > 0; i--)
                {
                    Name name = ws.Names.Item(i);
                    if (EventHandlerHelpers.IsZebraName(name))
                    {
                        name.Delete();
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions,
                    "Deleting names failed" + Helpers.Helpers.FormatExceptionMessage(e));
            }
            finally
            {
                excelState.RestoreCalculationsAndScreenUpdating();
                AddinModule.CurrentInstance.triggerChartEvents = true;
            }
        }
    }
}
