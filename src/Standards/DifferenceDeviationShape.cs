/*
 * Line or arrow styles for drawing a difference; Line is the default value 0.
 */
namespace MimeRo.Standards
{
    public enum DifferenceDeviationShape
    {
        Line,
        ArrowOpen,
        ArrowTriangle
    }
}
