/*
 * Picks the visualization data handler for a chart task: part-to-whole and butterfly get their own
 * handlers, structure and contribution choose between the segments and variance handlers by chart
 * option, the variance-family tasks share the variance handler, and any other task gets the base
 * handler. Every branch passes the same four arguments, so the choice of class is the only thing
 * that varies.
 */
using MimeRo.VisualizationLogic;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;

namespace MimeRo.DataParsing.VisualizationData
{
    public class VisualizationDataFactory
    {
        public static ChartDataHandlers.VisualizationData Create(ChartTask chartTask, ChartOptions chartOptions, int columnsPerChart,
            VisualizationDataOrganizer.CategoriesLocation orientation, bool dateCategories)
        {
            switch (chartTask)
            {
                case ChartTask.PartToWhole:
                    return new VisualizationDataPartWhole(columnsPerChart, orientation, dateCategories, chartOptions);

                case ChartTask.Structure:
                    // Structure uses segments only for the Single option; every other option gets
                    // the variance handler.
                    if (chartOptions == ChartOptions.Single)
                    {
                        return new VisualizationDataSegments(columnsPerChart, orientation, dateCategories, chartOptions);
                    }
                    else
                    {
                        return new VisualizationDataVariance(columnsPerChart, orientation, dateCategories, chartOptions);
                    }

                case ChartTask.Contribution:
                    // Contribution is the reverse: only ContributionDeviation gets the variance
                    // handler, all other options get segments.
                    if (chartOptions == ChartOptions.ContributionDeviation)
                    {
                        return new VisualizationDataVariance(columnsPerChart, orientation, dateCategories, chartOptions);
                    }
                    else
                    {
                        return new VisualizationDataSegments(columnsPerChart, orientation, dateCategories, chartOptions);
                    }

                case ChartTask.Variance:
                case ChartTask.CreateTimelineChart:
                case ChartTask.VarianceACT:
                case ChartTask.PlusMinusDot:
                case ChartTask.VarianceArea:
                case ChartTask.PlusMinus:
                    return new VisualizationDataVariance(columnsPerChart, orientation, dateCategories, chartOptions);

                case ChartTask.Butterfly:
                    return new VisualizationDataButterfly(columnsPerChart, orientation, dateCategories, chartOptions);

                // Tasks without a case of their own fall back to the base handler.
                default:
                    return new ChartDataHandlers.VisualizationData(columnsPerChart, orientation, dateCategories, chartOptions);
            }
        }
    }
}
