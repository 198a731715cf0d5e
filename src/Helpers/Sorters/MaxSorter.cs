/*
 * Scores rows start through end, inclusive, by the largest value in column 1, skipping nulls and
 * strings; with no numeric entries it returns double.MinValue.
 */
namespace MimeRo.Helpers.Sorters
{
    class MaxSorter : Sorter
    {
        public override double GetValue(dynamic values, int start, int end)
        {
            double max = double.MinValue;
            for (int i = start; i <= end; i++)
            {
                dynamic value = values[i, 1];

                if (value != null && (!(value is string)))
                {
                    if ((double)value > max)
                    {
                        max = (double)value;
                    }
                }
            }

            return max;
        }
    }
}
