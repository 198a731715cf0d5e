/*
 * Column subtype for category data; both constructors only pass the header (cell range or text)
 * and the value range through to Column.
 */
namespace MimeRo.DataParsing.ColumnTypes
{
    public class CategoriesColumn : Column
    {
        public CategoriesColumn(Microsoft.Office.Interop.Excel.Range header, Microsoft.Office.Interop.Excel.Range columnRange) : base(header, columnRange)
        {
        }

        public CategoriesColumn(string header, Microsoft.Office.Interop.Excel.Range columnRange) : base(header, columnRange)
        {
        }

    }
}
