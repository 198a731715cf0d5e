/*
 * Whether positive, negative, or neither direction of a KPI counts as good.
 */
namespace MimeRo.VisualizationLogic
{
    public enum KpiMeaning
    {
        PositiveIsGood,
        NegativeIsGood,
        Neutral
    }
}
