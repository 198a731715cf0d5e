/*
 * Wraps a single read-only double passed to report grouping methods.
 */
namespace MimeRo.Reporting
{
    public class Ratio
    {
        public readonly double ratio;

        public Ratio(double ratio)
        {
            this.ratio = ratio;
        }
    }
}
