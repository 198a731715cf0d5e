/*
 * When the add-in finalizes, disposes the license object held by the current instance.
 */
namespace MimeRo.ExcelHandlers.EventHandlers
{
    internal class AddinFinalizeHandler
    {
        public static void Handle()
        {
            AddinModule.CurrentInstance.license.Dispose();
        }
    }
}
