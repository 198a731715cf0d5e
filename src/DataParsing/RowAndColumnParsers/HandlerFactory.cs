/*
 * Maps a chart task and orientation to the handler that decides how rows and columns are read, so
 * callers get a GeneralHandler whose overrides match the task. Every branch passes the same five
 * values, reordered to the constructors' task, orientation, options, columns, rows signature.
 */
using MimeRo.DataParsing.RowAndColumnParsers.ChartHandlers;
using MimeRo.VisualizationLogic;

namespace MimeRo.DataParsing.RowAndColumnParsers
{
    public class HandlerFactory
    {
        /// <summary>
        /// Structure and Contribution are the only tasks where orientation changes the handler
        /// type, and a vertical chart gets StructureHandler for both.
        /// </summary>
        public static GeneralHandler Create(ChartTask chartTask, ChartOrientation orientation, int numberOfColumns, int numberOfRows, ChartOptions chartOptions)
        {
            switch (chartTask)
            {
                case ChartTask.PartToWhole:
                    return new PartWholeHandler(chartTask, orientation, chartOptions, numberOfColumns, numberOfRows);

                case ChartTask.Structure:
                    if (orientation == ChartOrientation.Vertical)
                    {
                        return new StructureHandler(chartTask, orientation, chartOptions, numberOfColumns, numberOfRows);
                    }
                    return new GeneralHandler(chartTask, orientation, chartOptions, numberOfColumns, numberOfRows);

                case ChartTask.VarianceACT:
                case ChartTask.PlusMinusDot:
                case ChartTask.VarianceArea:
                case ChartTask.PlusMinus:
                    return new VarianceHandler(chartTask, orientation, chartOptions, numberOfColumns, numberOfRows);

                case ChartTask.Contribution:
                    if (orientation == ChartOrientation.Vertical)
                    {
                        return new StructureHandler(chartTask, orientation, chartOptions, numberOfColumns, numberOfRows);
                    }
                    // Horizontal Contribution is read like the variance tasks rather than falling
                    // through to GeneralHandler.
                    return new VarianceHandler(chartTask, orientation, chartOptions, numberOfColumns, numberOfRows);

                // Any task not listed above gets the base handler's defaults.
                default:
                    return new GeneralHandler(chartTask, orientation, chartOptions, numberOfColumns, numberOfRows);
            }
        }
    }
}
