/*
 * Four marker shapes for drawing deviations: pentagon arrow, full block, half block, triangle.
 */
namespace MimeRo.Standards
{
    public enum DeviationShapes
    {
        PentagonArrow,
        FullBlock,
        HalfBlock,
        Triangle
    }
}
