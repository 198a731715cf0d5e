/*
 * Where a legend attaches: nowhere, at the first point, or at the last.
 */
namespace MimeRo.VisualizationLogic
{
    public enum LegendType
    {
        None,
        FirstPoint,
        LastPoint
    }
}
