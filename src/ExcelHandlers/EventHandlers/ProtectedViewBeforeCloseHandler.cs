namespace MimeRo.ExcelHandlers.EventHandlers
{
    internal class ProtectedViewBeforeCloseHandler
    {
        /// <summary>
        /// Sets a flag that the add-in checks later, once the user returns from protected view.
        /// </summary>
        public static void Handle()
        {
            ////this means that we should avoid the validation when we come back from protected view
            AddinModule.CurrentInstance.ProtectedViewDisabled = true;
        }
    }
}
