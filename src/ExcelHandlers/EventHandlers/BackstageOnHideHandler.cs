/*
 * Handles the backstage view being hidden; the body is empty, so nothing happens.
 */
namespace MimeRo.ExcelHandlers.EventHandlers
{
    internal class BackstageOnHideHandler
    {
        public static void Handle()
        {
        }
    }
}
