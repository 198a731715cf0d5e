/*
 * Difference label format: absolute, relative, both, or none; Absolute is 0.
 */
namespace MimeRo.VisualizationLogic
{
    public enum ShowDifferenceLabel
    {
        Absolute,
        Relative,
        Both,
        None
    }
}
