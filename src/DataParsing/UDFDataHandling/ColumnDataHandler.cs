/*
 * Reads horizontal ranges: data run along row 0 of a 1-by-N array, so Count is the column count
 * and each index i reads cell [0, i], with the base class deciding what counts as empty or #N/A.
 */
using AddinExpress.MSO;

namespace MimeRo.DataParsing.UDFDataHandling
{
    public class ColumnDataHandler : DataHandler
    {

        public ColumnDataHandler(object[,] values)
        {
            Count = values.GetLength(1);
        }

        public override double GetValueOrZero(object[,] values, int index)
        {
            var value = values[0, index];
            return GetValueOrZero(value);
        }

        protected override object GetValueOrNA(object[,] values, int index)
        {
            return GetValueOrNA(values[0, index]);
        }

        public override object GetValueAt(object[,] values, int index)
        {
            return GetValueOrNull(values[0, index]);
        }


        /// <summary>
        /// Turns a Count-by-1 array, such as one built by GetArray, back into the 1-by-Count shape
        /// of the input range.
        /// </summary>
        public override object[,] TransposeArray(object[,] values)
        {
            var newValues = new object[1, Count];
            for (var i = 0; i < Count; i++)
            {
                newValues[0, i] = values[i, 0];
            }
            return newValues;
        }
    }
}
