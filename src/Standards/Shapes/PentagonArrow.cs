using System.Drawing;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;

namespace MimeRo.Standards.Shapes
{
    /// <summary>
    /// Deviation shape for the PentagonArrow case in ShapeFactory.
    /// </summary>
    internal class PentagonArrow
    {
        /// <summary>
        /// Pentagon arrow on the active sheet, turned like FullBlock. Returns null when creation or
        /// styling fails, after trying to delete any half-made shape.
        /// </summary>
        public static Shape GetShape(int shapeOrientation, Color color, Scenario scenario)
        {
            Worksheet currentWorksheet = WorksheetHelpers.GetActiveWorksheet();
            Shape shape = null;

            try
            {
                shape = currentWorksheet.Shapes.AddShape(MsoAutoShapeType.msoShapePentagon, 10, 10, 80, 80);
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
