/*
 * Holds a fixed set of three gray shades, with RGB values of 166, 242 and 217 on every channel, in
 * that index order.
 */
using System.Drawing;

namespace MimeRo.Standards.Colors
{
    public class QualitativeColor
    {
        public readonly Color[] qualitativeColorScale;

        public QualitativeColor()
        {
            qualitativeColorScale = new Color[3];

            qualitativeColorScale[0] = Color.FromArgb(166, 166, 166);
            qualitativeColorScale[1] = Color.FromArgb(242, 242, 242);
            qualitativeColorScale[2] = Color.FromArgb(217, 217, 217);
        }
    }
}
