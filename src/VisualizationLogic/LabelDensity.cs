/*
 * Which data labels to show: all, none, or only extremes, ends, or the last.
 */
namespace MimeRo.VisualizationLogic
{
    public enum LabelDensity
    {
        Full,
        None,
        MinMax,
        FirstLast,
        FirstLastAndMinMax,
        Last
    }
}
