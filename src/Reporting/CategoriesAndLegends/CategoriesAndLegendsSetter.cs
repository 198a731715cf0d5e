/*
 * Base for setters that adjust a chart's category labels or point legends from its column and row
 * in a report grid, after Initialize has seen the whole chart list.
 */
using System.Collections.Generic;
using MimeRo.VisualizationLogic;

namespace MimeRo.Reporting.CategoriesAndLegends
{
    public abstract class CategoriesAndLegendsSetter
    {
        protected const int FIRST_COLUMN = 0;
        protected const int FIRST_ROW = 0;
        /// <summary>
        /// These bounds are static, so each new setter's constructor overwrites them for every
        /// existing instance too.
        /// </summary>
        protected static int LAST_COLUMN;
        private static int LAST_ROW;

        public abstract void Initialize(List<Chart> visualizations);

        protected CategoriesAndLegendsSetter(int lastColumn, int lastRow)
        {
            LAST_COLUMN = lastColumn;
            LAST_ROW = lastRow;
        }

        public abstract void SetCategoriesAndLegends(Chart chart, int column, int row);
    }
}
