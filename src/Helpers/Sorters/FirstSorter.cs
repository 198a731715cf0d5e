/*
 * Scores a row range by the column-1 cell of its start row, giving 0 when that cell is null or a
 * string.
 */
namespace MimeRo.Helpers.Sorters
{
    class FirstSorter : Sorter
    {
        public override double GetValue(dynamic values, int start, int end)
        {
            dynamic value = values[start, 1];

            if (value == null || value is string)
            {
                return 0;
            }

            return (double) value;
        }
    }
}
