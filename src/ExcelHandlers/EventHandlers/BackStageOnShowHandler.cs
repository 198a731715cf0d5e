/*
 * Handles the backstage view being shown; the body is empty, so nothing happens.
 */
namespace MimeRo.ExcelHandlers.EventHandlers
{
    internal class BackStageOnShowHandler
    {
        public static void Handle()
        {
        }
    }
}
