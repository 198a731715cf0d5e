namespace MimeRo.Managers
{
    /// <summary>
    /// Names of the sheets the add-in adds to a workbook.
    /// </summary>
    internal static class DefaultsSheetManager
    {
        /// <summary>
        /// Marks a published workbook: SharePointPublisher writes a name of this text on each
        /// report sheet it publishes, and SharePointImporter looks for it.
        /// </summary>
        internal const string RENRENIX_SharePoint = "ZBI_SharePoint";
    }
}
