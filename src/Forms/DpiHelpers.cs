namespace MimeRo.Forms
{
    /// <summary>
    /// Converts Excel's point measures to screen pixels.
    /// </summary>
    public static class DpiHelpers
    {
        /// <summary>
        /// A point is 1/72 inch, so at 96 DPI 72 points become 96 pixels. The DPI is the one the
        /// add-in read at startup.
        /// </summary>
        public static Position PointsToScreenPixels(int x, int y)
        {
            AddinModule current = AddinModule.CurrentInstance;
            return new Position
            {
                Left = x * current.dpiX / 72,
                Top = y * current.dpiY / 72
            };
        }
    }
}
