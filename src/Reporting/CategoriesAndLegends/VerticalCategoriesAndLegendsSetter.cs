/*
 * Shows category labels only on vertical charts in the first column and hides them on the others.
 * Both calls get the same axis width, which Initialize takes from the first chart whose category
 * axis is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRo.VisualizationLogic;

namespace MimeRo.Reporting.CategoriesAndLegends
{
    internal class VerticalCategoriesAndLegendsSetter : CategoriesAndLegendsSetter
    {
        /// <summary>
        /// Keeps its previous value, 0 at first, when Initialize finds no chart with a shown
        /// category axis or that chart's axis object is null.
        /// </summary>
        private double axisWidth;

        public VerticalCategoriesAndLegendsSetter(int lastColumn, int lastRow) : base(lastColumn, lastRow)
        {
        }

        public override void Initialize(List<Chart> visualizations)
        {
            if (visualizations.Any(chart => chart.HasCategoriesAxisShown()))
            {
                // Any above guarantees a match, so First cannot throw here for lack of one.
                var chart = visualizations.First(chart1 => chart1.HasCategoriesAxisShown());
                var categoryAxis = chart.GetCategoryAxis();

                if (categoryAxis != null)
                {
                    axisWidth = categoryAxis.Width;
                }
            }
        }

        public override void SetCategoriesAndLegends(Chart chart, int column, int row)
        {
            if (chart == null)
            {
                throw new ArgumentNullException("chart");
            }

            if (ShouldVerticalChartHaveCategories(column, chart))
            {
                chart.ShowCategories(axisWidth);
            }
            else
            {
                chart.HideCategories(axisWidth);
            }
        }

        /// <summary>
        /// A first-column chart without categories still goes to HideCategories.
        /// </summary>
        private static bool ShouldVerticalChartHaveCategories(int column, Chart visualization)
        {
            return column == FIRST_COLUMN && visualization.HasCategories;
        }
    }
}
