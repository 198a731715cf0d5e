/*
 * Integer rectangles: a box holds position plus size, and a position holds only the top-left
 * corner.
 */
namespace MimeRo.Forms
{
    public struct BoundingBox
    {
        public int Left;
        public int Top;
        public int Width;
        public int Height;
    }

    public struct Position
    {
        public int Left;
        public int Top;
    }
}
