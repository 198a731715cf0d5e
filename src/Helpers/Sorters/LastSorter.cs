/*
 * Scores a row range by the column-1 cell of its end row, giving 0 when that cell is null or a
 * string.
 */
namespace MimeRo.Helpers.Sorters
{
    class LastSorter : Sorter
    {
        public override double GetValue(dynamic values, int start, int end)
        {
            dynamic value = values[end, 1];

            if (value == null || value is string)
            {
                return 0;
            }

            return (double)value;
        }
    }
}
