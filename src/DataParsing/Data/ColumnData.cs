/*
 * Holds one value per row in a single-column object grid, which the indexer reads and writes by
 * row number.
 */
namespace MimeRo.DataParsing.Data
{
    class ColumnData : Data, IDdata
    {
        public ColumnData(int numberOfRows) : base(numberOfRows) {
            data = new object[numberOfRows, 1];
        }

        public override object this[int index]
        {
            get => data[index, 0];
            set => data[index, 0] = value;
        }

    }
}
