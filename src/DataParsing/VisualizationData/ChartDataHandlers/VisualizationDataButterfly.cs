/*
 * Fills a butterfly chart's data from two adjacent series columns: the first becomes the
 * comparison column, and its series class range, when present, becomes the chart title, while the
 * second becomes the base column.
 */
namespace MimeRo.DataParsing.VisualizationData.ChartDataHandlers
{
    using System.Collections.Generic;

    using MimeRo.DataParsing.ColumnTypes;
    using MimeRo.VisualizationLogic;

    internal class VisualizationDataButterfly : VisualizationData
    {
        public VisualizationDataButterfly(int columnsPerChart, VisualizationDataOrganizer.CategoriesLocation orientation, bool dateCategories, ChartOptions chartOptions)
            : base(columnsPerChart, orientation, dateCategories, chartOptions)
        {
        }
        public VisualizationDataButterfly(Dictionary<string, string> properties) : base(properties) { }

        protected override int SetSeries(int nextSeries, List<SeriesColumn> seriesColumns)
        {
            // Columns are assigned only when two remain from nextSeries; the returned index still
            // advances by two either way.
            if (seriesColumns.Count >= nextSeries + 2)
            {
                ComparisonColumn1 = seriesColumns[nextSeries];
                if (ComparisonColumn1.HasSeriesClass)
                {
                    HasTitle = true;
                    title = ComparisonColumn1.seriesClassRange;
                }
                BaseColumn = seriesColumns[nextSeries + 1];
            }

            return nextSeries + 2;
        }
    }
}
