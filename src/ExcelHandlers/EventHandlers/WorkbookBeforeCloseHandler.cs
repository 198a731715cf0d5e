/*
 * Releases and clears LastActiveWorkbook and sets BeforeClose; WorkbookDeactivateHandler consumes
 * the flag if the close proceeds, and CommandbarsOnUpdateHandler consumes it otherwise.
 */
using MimeRo.Helpers;

namespace MimeRo.ExcelHandlers.EventHandlers
{
    internal class WorkbookBeforeCloseHandler
    {
        public static void Handle()
        {
            Helpers.Helpers.ReleaseComObject(AddinModule.CurrentInstance.LastActiveWorkbook);
            AddinModule.CurrentInstance.LastActiveWorkbook = null;
            AddinModule.CurrentInstance.BeforeClose = true;
        }
    }
}
