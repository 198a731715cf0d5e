/*
 * Segments numbered from 1, so Second is 2, Fourth is 4 and Base is 5.
 */
namespace MimeRo.VisualizationLogic
{
    public enum Segment
    {
        First = 1,
        Second,
        Third,
        Fourth,
        Base
    }
}
