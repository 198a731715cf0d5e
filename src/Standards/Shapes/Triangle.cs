/*
 * Adds a small isosceles triangle to the active worksheet, turned to a fixed angle and styled with
 * the scenario's applicator.
 */
using System.Drawing;

using Microsoft.Office.Core;

using Microsoft.Office.Interop.Excel;

using MimeRo.Helpers;

namespace MimeRo.Standards.Shapes
{
    internal class Triangle
    {
        public static Shape GetShape(Color color, Scenario scenario)
        {
            Worksheet currentWorksheet = WorksheetHelpers.GetActiveWorksheet();
            Shape shape = null;

            try
            {
                // The 7-by-7 size makes this a small marker, much smaller than the 80-point
                // blocks.
                shape = currentWorksheet.Shapes.AddShape(MsoAutoShapeType.msoShapeIsoscelesTriangle, 10, 10, 7, 7);
                // rotate 90 degrees
                shape.Rotation = 90;

                scenario.StyleApplicator.ApplyToShape(shape, color, scenario.border);
            }
            catch (System.Exception)
            {
                // On any failure, a partly made shape is deleted if possible and null is returned,
                // the same as the block builders.
                StyleHelpers.TryToDeleteShape(shape);
                return null;
            }

            return shape;
        }
    }
}
