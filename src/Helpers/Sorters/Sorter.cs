/*
 * Contract for reducing rows start..end of values to one score.
 */
namespace MimeRo.Helpers.Sorters
{
    public abstract class Sorter
    {
        public abstract double GetValue(dynamic values, int start, int end);
    }
}
