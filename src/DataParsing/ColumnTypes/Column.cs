/*
 * Base for parsed worksheet columns, holding the header text, optionally the header cell, and the
 * value range; headers are stored trimmed and upper-cased.
 */
using Microsoft.Office.Interop.Excel;

namespace MimeRo.DataParsing.ColumnTypes
{
    public class Column
    {
        public string header;
        public readonly Range headerRange;
        public Range columnRange;

        protected Column()
        {
        }

        protected Column(Range header, Range columnRange)
        {
            // A null range or an empty header cell yields an empty header.
            this.header = (header != null && header.Value2 != null ? header.Value2.ToString() : string.Empty).ToUpper().Trim();
            this.headerRange = header;
            this.columnRange = columnRange;
        }

        protected Column(string header, Range columnRange)
        {
            this.header = header.ToUpper().Trim();
            this.columnRange = columnRange;
        }
    }
}
