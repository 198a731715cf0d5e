using MimeRo.VisualizationLogic;

namespace MimeRo.Forms.Help
{
    /// <summary>
    /// Picks the help topic that explains the data a chart needs.
    /// </summary>
    public static class HelpTopicsHelper
    {
        /// <summary>
        /// Structure charts are time series analysis when horizontal (categories along the bottom)
        /// and structure analysis otherwise. Tasks without a topic of their own get the topic
        /// on preparing data.
        /// </summary>
        public static HelpTopic GetHelpTopicForChart(ChartTask chartTask, ChartOrientation chartOrientation)
        {
            switch (chartTask)
            {
                case ChartTask.Structure:
                    return chartOrientation == ChartOrientation.Horizontal ? HelpTopic.TimeSeriesAnalysis : HelpTopic.StructureSeriesAnalysis;
                case ChartTask.Butterfly:
                    return HelpTopic.StructureSeriesAnalysis;
                case ChartTask.PartToWhole:
                    return HelpTopic.PartWholeAnalysis;
                case ChartTask.Contribution:
                    return HelpTopic.ContributionAnalysis;
                case ChartTask.Variance:
                case ChartTask.VarianceACT:
                case ChartTask.VarianceArea:
                case ChartTask.PlusMinus:
                case ChartTask.PlusMinusDot:
                    return HelpTopic.VarianceAnalysis;
                default:
                    return HelpTopic.PreparingData;
            }
        }
    }
}
