using Microsoft.Office.Interop.Excel;

namespace MimeRo.Helpers
{
    /// <summary>
    /// Cell access on ranges read from the worksheet.
    /// </summary>
    internal static class RangeHelpers
    {
        /// <summary>
        /// Excel hands cell errors back from Value2 as boxed ints; this is the code of #N/A.
        /// </summary>
        private const int ERROR_NA = -2146826246;

        /// <summary>
        /// The cell at the 1-based row and column of the range; the caller reads its Value2.
        /// </summary>
        public static Range GetCellValue(Range range, int row, int col)
        {
            return range.Cells[row, col] as Range;
        }

        /// <summary>
        /// True when the cell holds the #N/A error value.
        /// </summary>
        public static bool IsNa(Range cell)
        {
            object value = cell.Value2;
            return value is int errorCode && errorCode == ERROR_NA;
        }
    }
}
