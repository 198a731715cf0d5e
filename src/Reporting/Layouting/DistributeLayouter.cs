/*
 * Spaces the given shapes evenly by the given type, relative to one another.
 */
using Microsoft.Office.Core;

namespace MimeRo.Reporting.Layouting
{
    internal class DistributeLayouter : Layouter
    {
        protected override void LayoutShapes(dynamic layoutType, dynamic shapeRange)
        {
            // With one or two shapes nothing happens.
            if (shapeRange.Count > 2)
            {
                shapeRange.Distribute(layoutType, MsoTriState.msoFalse);
            }
        }
    }
}
