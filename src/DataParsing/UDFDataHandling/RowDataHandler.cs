/*
 * Reads vertical ranges: data run down column 0 of an N-by-1 array, so Count is the row count and
 * each index i reads cell [i, 0], with the base class deciding what counts as empty or #N/A.
 */
using AddinExpress.MSO;

namespace MimeRo.DataParsing.UDFDataHandling
{
    public class RowDataHandler : DataHandler
    {

        public RowDataHandler(object[,] values)
        {
            Count = values.GetLength(0);
        }

        public override double GetValueOrZero(object[,] values, int index)
        {
            var value = values[index, 0];
            return GetValueOrZero(value);
        }

        protected override object GetValueOrNA(object[,] values, int index)
        {
            return GetValueOrNA(values[index, 0]);
        }

        public override object GetValueAt(object[,] values, int index)
        {
            return GetValueOrNull(values[index, 0]);
        }


        /// <summary>
        /// Reverse of the column case: copies row 0 of a 1-by-Count array into a Count-by-1 array.
        /// </summary>
        public override object[,] TransposeArray(object[,] values)
        {
            var newValues = new object[Count, 1];
            for (var i = 0; i < Count; i++)
            {
                newValues[i, 0] = values[0, i];
            }
            return newValues;
        }
    }
}
