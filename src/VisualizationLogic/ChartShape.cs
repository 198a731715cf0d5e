/*
 * Basic chart forms a visualization can be drawn with, from Area to Bar.
 */
namespace MimeRo.VisualizationLogic
{
    public enum ChartShape
    {
        Area,
        Bubble,
        Column,
        Dot,
        Line,
        Pie,
        Row,
        Bar
    }
}
