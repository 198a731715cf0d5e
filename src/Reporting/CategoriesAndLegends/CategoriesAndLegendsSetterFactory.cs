/*
 * Picks the setter for a chart orientation and passes it the grid's last column and row:
 * horizontal charts get the point-legend setter, and vertical charts get the category-axis setter.
 */
using System;
using MimeRo.VisualizationLogic;

namespace MimeRo.Reporting.CategoriesAndLegends
{
    public class CategoriesAndLegendsSetterFactory
    {
        public static CategoriesAndLegendsSetter CreateSetter(ChartOrientation chartOrientation, int lastColumn, int lastRow)
        {
            switch (chartOrientation)
            {
                case ChartOrientation.Horizontal:
                    return new HorizontalCategoriesAndLegendsSetter(lastColumn, lastRow);
                case ChartOrientation.Vertical:
                    return new VerticalCategoriesAndLegendsSetter(lastColumn, lastRow);
                default:
                    // Any other orientation value fails here instead of producing a setter.
                    throw new ArgumentOutOfRangeException("chartOrientation");
            }
        }
    }
}
