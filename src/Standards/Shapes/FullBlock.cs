/*
 * Adds an 80-by-80 rectangle to the active worksheet, turns it and styles it with the scenario's
 * applicator.
 */
using System.Drawing;

using Microsoft.Office.Core;

using Microsoft.Office.Interop.Excel;

using MimeRo.Helpers;

namespace MimeRo.Standards.Shapes
{
    internal class FullBlock
    {
        public static Shape GetShape(int shapeOrientation, Color color, Scenario scenario)
        {
            Worksheet currentWorksheet = WorksheetHelpers.GetActiveWorksheet();
            Shape shape = null;

            try
            {
                shape = currentWorksheet.Shapes.AddShape(MsoAutoShapeType.msoShapeRectangle, 10, 10, 80, 80);
                // Orientation 1 means no turn, and each step adds 90 degrees, so orientation 3
                // gives 180.
                shape.Rotation = (shapeOrientation - 1) * 90;

                scenario.StyleApplicator.ApplyToShape(shape, color, scenario.border);
            }
            catch (System.Exception)
            {
                // On any failure, a partly made shape is deleted if possible and null is returned.
                StyleHelpers.TryToDeleteShape(shape);
                return null;
            }

            return shape;
        }
    }
}
