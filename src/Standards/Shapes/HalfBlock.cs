using System.Drawing;

using Microsoft.Office.Core;

using Microsoft.Office.Interop.Excel;

using MimeRo.Helpers;

namespace MimeRo.Standards.Shapes
{
    /// <summary>
    /// Deviation shape for the HalfBlock case in ShapeFactory.
    /// </summary>
    internal class HalfBlock
    {
        /// <summary>
        /// Block half as high as FullBlock's square, turned like FullBlock. Returns null when
        /// creation or styling fails, after trying to delete any half-made shape.
        /// </summary>
        public static Shape GetShape(int shapeOrientation, Color color, Scenario scenario)
        {
            Worksheet currentWorksheet = WorksheetHelpers.GetActiveWorksheet();
            Shape shape = null;

            try
            {
                shape = currentWorksheet.Shapes.AddShape(MsoAutoShapeType.msoShapeRectangle, 10, 10, 80, 40);
                // Orientation 1 means no turn; each further step adds 90 degrees.
                shape.Rotation = (shapeOrientation - 1) * 90;

                scenario.StyleApplicator.ApplyToShape(shape, color, scenario.border);
            }
            catch (System.Exception)
            {
                StyleHelpers.TryToDeleteShape(shape);
                return null;
            }

            return shape;
        }
    }
}
