/*
 * Fixes the part-to-whole layout: categories follow chart direction, headers never win over
 * categories, and at most 8 columns are allowed.
 */
using MimeRo.DataParsing.RowAndColumnParsers.ChartHandlers;
using MimeRo.VisualizationLogic;

namespace MimeRo.DataParsing.RowAndColumnParsers
{
    public class PartWholeHandler : GeneralHandler
    {
        public PartWholeHandler(ChartTask chartTask, ChartOrientation orientation, ChartOptions chartOptions, int numberOfColumns, int numberOfRows)
            : base(chartTask, orientation, chartOptions, numberOfColumns, numberOfRows)
        {
        }

        /// <summary>
        /// Ignores the data passed in; the choice rests only on HorizontalChart.
        /// </summary>
        public override VisualizationData.VisualizationDataOrganizer.CategoriesLocation SetDefaultOrientation(Data.Data[] columns, Data.Data[] rows)
        {
            if (HorizontalChart)
            {
                return VisualizationData.VisualizationDataOrganizer.CategoriesLocation.Rows;
            }
            return VisualizationData.VisualizationDataOrganizer.CategoriesLocation.Columns;
        }

        /// <summary>
        /// Never prefers headers, whatever the base rule would say.
        /// </summary>
        protected override bool SetPreferHeadersOverCategories()
        {
            return false;
        }

        /// <summary>
        /// Reads Orientation directly rather than HorizontalChart, so any non-Vertical value puts
        /// categories in rows.
        /// </summary>
        public override bool PreferCategoriesInRows()
        {
            if (Orientation == ChartOrientation.Vertical)
            {
                return false;
            }
            return true;
        }

        public override int GetMaximumNumberOfColumns()
        {
            return 8;
        }
    }
}
