/*
 * Builds the concrete Chart subclass for a chart task by switching on the task value, consulting
 * orientation only for VarianceACT, and passing every argument straight through to that class's
 * constructor. The factory keeps no state and does no validation, so null data, style or selection
 * reach the chosen chart unchanged.
 */
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.Standards;

namespace MimeRo.VisualizationLogic
{
    class ChartFactory
    {
        /// <summary>
        /// Creates a chart object of the correct type given all needed information.
        /// </summary>
        /// <param name="chartTask">Enum, defining purpose of chart.</param>
        /// <param name="chartShape">Enum, defining shape of chart.</param>
        /// <param name="chartOrientation">Enum, defining orientation of chart.</param>
        /// <param name="absolute">Boolean (true/false).</param>
        /// <param name="data">Data for the chart.</param>
        /// <param name="chartOptions">Various options for the chart.</param>
        /// <param name="style">Style for the chart.</param>
        /// <param name="fullSelection">The selected worksheet range.</param>
        public static Chart CreateChart(ChartTask chartTask, ChartShape chartShape, ChartOrientation chartOrientation, bool absolute, VisualizationData data, ChartOptions chartOptions, Style style, Microsoft.Office.Interop.Excel.Range fullSelection)
        {
            // Every branch returns at once, so no case falls through; all constructors take task,
            // shape, orientation, options, absolute, data, style, selection in that order, with
            // options ahead of absolute, unlike this method's own parameter order.
            switch (chartTask)
            {
                case ChartTask.Contribution:
                    return new ContributionChart(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection);
                // Correlation, Portfolio and Distribution all build a PortfolioChart, and the task
                // value itself is still passed in unchanged.
                case ChartTask.Correlation:
                    return new PortfolioChart(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection);
                case ChartTask.Portfolio:
                    return new PortfolioChart(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection);
                case ChartTask.Distribution:
                    return new PortfolioChart(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection);
                case ChartTask.Structure:
                    return new TimeAndStructureChart(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection);
                case ChartTask.PartToWhole:
                    return new PartToWholeChart(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection);
                // Plain Variance always gets the vertical ACT class, whatever orientation was
                // requested.
                case ChartTask.Variance:
                    return new VarianceACTVerticalChart(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection);
                case ChartTask.VarianceACT:
                    // Only this task looks at orientation: Horizontal selects the horizontal
                    // class, and any other value, Vertical included, falls to the vertical one.
                    if (chartOrientation == ChartOrientation.Horizontal)
                    {
                        return new VarianceACTHorizontalChart(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection);

                    }
                    else
                    {
                        return new VarianceACTVerticalChart(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection);
                    }
                case ChartTask.PlusMinusDot:
                    return new PlusMinusDotChart(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection);
                case ChartTask.PlusMinus:
                    return new PlusMinusChart(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection);
                case ChartTask.VarianceArea:
                    return new VarianceAreaChart(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection);
                case ChartTask.Butterfly:
                    return new ButterflyChart(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection);
                // Any task not matched above gets the horizontal ACT class without an orientation
                // check, so an unlisted enum value never throws here.
                default:
                    return new VarianceACTHorizontalChart(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection);
            }
        }
    }
}
