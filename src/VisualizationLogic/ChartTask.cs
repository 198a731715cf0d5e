/*
 * Analysis tasks a chart can serve, numbered 0 to 12 in declaration order, from Contribution to
 * CreateTimelineChart.
 */
namespace MimeRo.VisualizationLogic
{
    public enum ChartTask
    {
        Contribution,
        Correlation,
        Distribution,
        Portfolio,
        Structure,
        Variance,
        VarianceACT,
        PlusMinusDot,
        VarianceArea,
        PartToWhole,
        PlusMinus,
        Butterfly,
        CreateTimelineChart
    }
}
