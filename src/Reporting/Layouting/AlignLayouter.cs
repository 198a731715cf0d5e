/*
 * Aligns the given shapes by the given type, relative to one another since RelativeTo is msoFalse.
 */
using Microsoft.Office.Core;

namespace MimeRo.Reporting.Layouting
{
    internal class AlignLayouter : Layouter
    {
        protected override void LayoutShapes(dynamic layoutType, dynamic shapeRange)
        {
            shapeRange.Align(layoutType, MsoTriState.msoFalse);
        }
    }
}
