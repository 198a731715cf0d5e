/*
 * Scores rows start through end, inclusive, by the smallest value in column 1, ignoring nulls and
 * strings; when nothing numeric is present, the result stays double.MaxValue.
 */
namespace MimeRo.Helpers.Sorters
{
    class MinSorter : Sorter
    {
        public override double GetValue(dynamic values, int start, int end)
        {
            double max = double.MaxValue;
            for (int i = start; i <= end; i++)
            {
                dynamic value = values[i, 1];
                if (value != null && (!(value is string)))
                {
                    double d = (double)value;
                    if (d < max)
                    {
                        max = d;
                    }
                }
            }

            return max;
        }
    }
}
