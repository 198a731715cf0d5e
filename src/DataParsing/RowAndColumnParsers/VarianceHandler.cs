/*
 * Adds variance-chart rules on top of the base handler: headers are preferred when either
 * dimension has exactly two entries, and an undecided layout becomes Columns for vertical charts.
 * Both rules go through ChartHelpers.IsVarianceChart first.
 */
using MimeRo.DataParsing.RowAndColumnParsers.ChartHandlers;
using MimeRo.Helpers;
using MimeRo.VisualizationLogic;

namespace MimeRo.DataParsing.RowAndColumnParsers
{
    public class VarianceHandler : GeneralHandler
    {
        public VarianceHandler(ChartTask chartTask, ChartOrientation orientation, ChartOptions chartOptions, int numberOfColumns, int numberOfRows)
            : base(chartTask, orientation, chartOptions, numberOfColumns, numberOfRows)
        {
        }

        /// <summary>
        /// The base preference wins first. Example: a variance chart with 2 columns and 6 rows
        /// returns true because of the column count.
        /// </summary>
        protected override bool SetPreferHeadersOverCategories()
        {
            if (base.SetPreferHeadersOverCategories())
            {
                return true;
            }
            if (ChartHelpers.IsVarianceChart(ChartTask, ChartOptions))
            {
                if (NumberOfColumns == 2 || NumberOfRows == 2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Example: a vertical variance chart with 2 rows keeps NotSet, while 5 rows gives Columns;
        /// a horizontal one always keeps the base result.
        /// </summary>
        public override VisualizationData.VisualizationDataOrganizer.CategoriesLocation SetDefaultOrientation(Data.Data[] columns, Data.Data[] rows)
        {
            VisualizationData.VisualizationDataOrganizer.CategoriesLocation orientation = base.SetDefaultOrientation(columns, rows);

            if (orientation == VisualizationData.VisualizationDataOrganizer.CategoriesLocation.NotSet)
            {
                if (ChartHelpers.IsVarianceChart(ChartTask, ChartOptions))
                {
                    if (!HorizontalChart)
                    {
                        if (NumberOfRows != 2)
                        {
                            return VisualizationData.VisualizationDataOrganizer.CategoriesLocation.Columns;
                        }
                    }
                }
            }

            return orientation;
        }
    }
}
