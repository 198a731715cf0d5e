/*
 * Keeps point legends only on edge charts: the first point legend in the first column and the last
 * one in the last column, each only if the chart has it.
 */
using System.Collections.Generic;
using MimeRo.VisualizationLogic;

namespace MimeRo.Reporting.CategoriesAndLegends
{
    internal class HorizontalCategoriesAndLegendsSetter : CategoriesAndLegendsSetter
    {
        public HorizontalCategoriesAndLegendsSetter(int lastColumn, int lastRow) : base(lastColumn, lastRow)
        {
        }

        public override void Initialize(List<Chart> visualizations)
        {
        }

        public override void SetCategoriesAndLegends(Chart chart, int column, int row)
        {
            // Outside the first and last columns both flags are false, so both legends are removed
            // and nothing is added.
            var shouldRenderFirstPointLegend = column == FIRST_COLUMN && chart.HasFirstPointLegend;
            var shouldRenderLastPointLegend = column == LAST_COLUMN && chart.HasLastPointLegend;

            if (!shouldRenderFirstPointLegend)
            {
                chart.RemoveFirstPointLegend();
            }
            if (!shouldRenderLastPointLegend)
            {
                chart.RemoveLastPointLegend();
            }

            // If LAST_COLUMN is 0, both flags can be true; then nothing is removed, and because of
            // the return only the first point legend is added.
            if (shouldRenderFirstPointLegend)
            {
                chart.AddFirstPointLegend();
                return;
            }
            if (shouldRenderLastPointLegend)
            {
                chart.AddLastPointLegend();
            }
        }
    }
}
