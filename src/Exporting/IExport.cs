namespace MimeRo.Exporting
{
    /// <summary>
    /// Common entry point for exporters; each implementation casts the shape argument itself.
    /// </summary>
    public interface IExport
    {
        /// <summary>
        /// Exports shape
        /// </summary>
        /// <param name="shape"> cast to something else! </param>
        void Export(object shape);
    }
}
