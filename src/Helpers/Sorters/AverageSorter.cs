/*
 * Scores rows start through end inclusive by averaging their column-1 cells, skipping null and
 * string cells; for example, cells 2, "x", 4 give 3.
 */
namespace MimeRo.Helpers.Sorters
{
    class AverageSorter : Sorter
    {
        public override double GetValue(dynamic values, int start, int end)
        {
            double sum = 0;
            int sorted = 0;

            for (int i = start; i <= end; i++)
            {
                dynamic value = values[i, 1];

                if (value != null && !(value is string))
                {
                    sorted++;
                    sum += (double) value;
                }
            }

            // Returns 0 instead of dividing by zero when no cell was counted.
            if (sorted == 0)
            {
                return 0;
            }

            return sum/sorted;
        }
    }
}
