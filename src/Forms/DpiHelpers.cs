using System;
using System.Drawing;

namespace MimeRo.Forms
{
    /// <summary>
    /// Converts Excel's point measures to screen pixels.
    /// </summary>
    public static class DpiHelpers
    {
        /// <summary>
        /// A point is 1/72 inch, so at 96 DPI 72 points become 96 pixels. The screen DPI is read
        /// from the desktop.
        /// </summary>
        public static Position PointsToScreenPixels(int x, int y)
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return new Position
                {
                    Left = (int)(x * graphics.DpiX / 72),
                    Top = (int)(y * graphics.DpiY / 72)
                };
            }
        }
    }
}
