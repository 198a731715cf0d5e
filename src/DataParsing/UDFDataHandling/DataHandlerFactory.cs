/*
 * Picks the handler from the array's shape: wider than tall gives ColumnDataHandler, otherwise
 * RowDataHandler, so a 1×12 range has Count 12 along its columns and a square or 1×1 range is read
 * by rows.
 */
namespace MimeRo.DataParsing.UDFDataHandling
{
    public static class DataHandlerFactory
    {

        public static DataHandler CreateDataHandlerFromValues(object[,] values)
        {
            var length = values.GetLength(0);
            return values.GetLength(1) > length ? new ColumnDataHandler(values) : new RowDataHandler(values);
        }

        public static DataHandler CreateDataHandlerFromValues(object[,] values, bool absolute)
        {
            var dataHandler = CreateDataHandlerFromValues(values);
            dataHandler.SetDifferenceCalculation(absolute);
            return dataHandler;
        }
    }
}
