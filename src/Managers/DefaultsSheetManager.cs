namespace MimeRo.Managers
{
    /// <summary>
    /// Code names of the add-in's own sheets in a workbook.
    /// </summary>
    internal static class DefaultsSheetManager
    {
        /// <summary>
        /// Code name of the sheet that marks a published workbook: SharePointImporter looks for a
        /// worksheet with this code name.
        /// </summary>
        internal const string RENRENIX_SharePoint = "ZBI_SharePoint";
    }
}
