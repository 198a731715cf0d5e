/*
 * Keeps the base layout detection but never leaves it undecided and never prefers categories in
 * rows.
 */
using MimeRo.DataParsing.RowAndColumnParsers.ChartHandlers;
using MimeRo.VisualizationLogic;

namespace MimeRo.DataParsing.RowAndColumnParsers
{
    public class StructureHandler : GeneralHandler
    {
        public StructureHandler(ChartTask chartTask, ChartOrientation orientation, ChartOptions chartOptions, int numberOfColumns, int numberOfRows)
            : base(chartTask, orientation, chartOptions, numberOfColumns, numberOfRows)
        {
        }

        /// <summary>
        /// Only a NotSet result from the base is replaced; a base choice of Rows is returned as it
        /// is.
        /// </summary>
        public override VisualizationData.VisualizationDataOrganizer.CategoriesLocation SetDefaultOrientation(Data.Data[] columns, Data.Data[] rows)
        {
            VisualizationData.VisualizationDataOrganizer.CategoriesLocation orientation = base.SetDefaultOrientation(columns, rows);
            if (orientation == VisualizationData.VisualizationDataOrganizer.CategoriesLocation.NotSet)
            {
                return VisualizationData.VisualizationDataOrganizer.CategoriesLocation.Columns;
            }
            return orientation;
        }

        /// <summary>
        /// Returns false for every orientation; HandlerFactory creates this class only for vertical
        /// Structure and Contribution charts.
        /// </summary>
        public override bool PreferCategoriesInRows()
        {
            return false;
        }
    }
}
