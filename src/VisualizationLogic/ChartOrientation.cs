/*
 * Chart direction: horizontal, vertical, or vertical pointing downward.
 */
namespace MimeRo.VisualizationLogic
{
    public enum ChartOrientation
    {
        Horizontal,
        Vertical,
        VerticalDown
    }
}
