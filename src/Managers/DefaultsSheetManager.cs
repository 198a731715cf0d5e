namespace MimeRo.Managers
{
    /// <summary>
    /// Names by which the add-in marks its own sheets in a workbook.
    /// </summary>
    internal static class DefaultsSheetManager
    {
        /// <summary>
        /// Sheet-level name that SharePointPublisher gives each published worksheet:
        /// SharePointImporter looks for a worksheet with this name.
        /// </summary>
        internal const string RENRENIX_SharePoint = "ZBI_SharePoint";
    }
}
