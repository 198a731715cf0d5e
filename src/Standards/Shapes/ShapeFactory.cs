/*
 * Chooses which deviation shape builder to call for the given shape type and returns the styled
 * shape. A type without a case leaves the result null.
 */
using System;
using System.Drawing;
using MimeRo.Helpers;

namespace MimeRo.Standards.Shapes
{
    class ShapeFactory
    {
        public static Microsoft.Office.Interop.Excel.Shape GetShape(DeviationShapes shapeType, int shapeOrientation, Color color, Scenario scenario)
        {
            Microsoft.Office.Interop.Excel.Shape shape = null;

            // Each builder already catches its own errors. This outer catch also deletes the shape
            // and returns null if something outside them throws.
            try
            {
                switch (shapeType)
                {
                    case DeviationShapes.PentagonArrow:
                        shape = PentagonArrow.GetShape(shapeOrientation, color, scenario);
                        break;

                    case DeviationShapes.FullBlock:
                        shape = FullBlock.GetShape(shapeOrientation, color, scenario);
                        break;

                    case DeviationShapes.HalfBlock:
                        shape = HalfBlock.GetShape(shapeOrientation, color, scenario);
                        break;

                    case DeviationShapes.Triangle:
                        // The triangle builder takes no orientation, so shapeOrientation is
                        // ignored for this type.
                        shape = Triangle.GetShape(color, scenario);
                        break;
                }
            }
            catch (Exception)
            {
                StyleHelpers.TryToDeleteShape(shape);
                return null;
            }

            return shape;
        }

    }
}
