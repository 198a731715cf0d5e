/*
 * Holds one row of cells in a one-by-N array that the base class reads by column index.
 */
namespace MimeRo.DataParsing.Data
{
    public class RowData : Data,  IDdata
    {
        public RowData(int numberOfColumns) : base(numberOfColumns)
        {
            data = new object[1, numberOfColumns];
        }

        public override object this[int index]
        {
            get { return data[0, index]; }
            set { data[0, index] = value; }
        }
    }
}
