/*
 * Maps a sort-metric name to its Sorter. Matching is exact and case-sensitive, so "max" or a null
 * name falls through to the default.
 */
using Microsoft.Office.Interop.Excel;

namespace MimeRo.Helpers.Sorters
{
    class SorterFactory
    {
        public static Sorter CreateSorter(string sortMetric)
        {
            switch (sortMetric)
            {
                case "Max":
                    return new MaxSorter();
                case "Min":
                    return new MinSorter();
                case "Average":
                    return new AverageSorter();
                case "First":
                    return new FirstSorter();
                case "Last":
                    return new LastSorter();
                case "Trend":
                    return new TrendSorter();
                // Unknown metric names get the same Max behaviour as "Max".
                default:
                    return new MaxSorter();
            }
        }
    }
}
