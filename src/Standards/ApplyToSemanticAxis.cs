/*
 * Whether shape, color, both or neither are applied to the semantic axis.
 */
namespace MimeRo.Standards
{
    public enum ApplyToSemanticAxis
    {
        None,
        Shape,
        Color,
        ShapeAndColor
    }
}
