// Stands in for Excel's object model (Microsoft.Office.Interop.Excel): ranges, A1 addresses and cell formats.
// In memory only: cells hold what is written to them; a formula is calculated when its cell is read (see Formula).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// A1 addresses: parsing ("$A$1:B2", "Sheet1!A:A", "'My Sheet'!1:3", areas joined by commas) and writing.
    /// </summary>
    internal static class A1
    {
        internal const int MaxRows = 1048576;
        internal const int MaxColumns = 16384;
        private static readonly Regex refRx = new Regex(@"^\$?([A-Za-z]{1,3})?\$?([0-9]{1,7})?$");

        /// <summary>Splits "Sheet!ref" into its sheet name (unquoted, or null) and the reference.</summary>
        internal static string SplitSheet(string text, out string reference)
        {
            int bang = text.LastIndexOf('!');
            reference = bang < 0 ? text : text.Substring(bang + 1);
            if (bang < 0) return null;
            string sheet = text.Substring(0, bang);
            if (sheet.StartsWith("'") && sheet.EndsWith("'") && sheet.Length > 1)
                sheet = sheet.Substring(1, sheet.Length - 2).Replace("''", "'");
            return sheet;
        }

        /// <summary>Parses the areas of a reference without sheet; false when it is no A1 reference.</summary>
        internal static bool TryParseAreas(string reference, out List<int[]> areas)
        {
            areas = new List<int[]>();
            foreach (string part in reference.Split(','))
            {
                string[] ends = part.Trim().Split(':');
                if (ends.Length > 2 || !TryParseRef(ends[0], out int r1, out int c1, out bool wholeRow1, out bool wholeCol1)) return false;
                int r2 = r1, c2 = c1;
                bool wholeRow2 = wholeRow1, wholeCol2 = wholeCol1;
                if (ends.Length == 2 && !TryParseRef(ends[1], out r2, out c2, out wholeRow2, out wholeCol2)) return false;
                if (wholeRow1 != wholeRow2 || wholeCol1 != wholeCol2 || (ends.Length == 1 && (wholeRow1 || wholeCol1))) return false;
                if (wholeRow1) { c1 = 1; c2 = MaxColumns; }
                if (wholeCol1) { r1 = 1; r2 = MaxRows; }
                areas.Add(new[] { Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2) });
            }
            return areas.Count > 0;
        }

        private static bool TryParseRef(string text, out int row, out int column, out bool wholeRow, out bool wholeColumn)
        {
            row = column = 0;
            Match m = refRx.Match(text);
            wholeRow = m.Success && !m.Groups[1].Success && m.Groups[2].Success;
            wholeColumn = m.Success && m.Groups[1].Success && !m.Groups[2].Success;
            if (!m.Success || text.Length == 0 || text == "$") return false;
            if (m.Groups[1].Success) column = ColumnNumber(m.Groups[1].Value);
            if (m.Groups[2].Success) row = int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
            return row <= MaxRows && column <= MaxColumns && (wholeRow || wholeColumn || row > 0);
        }

        internal static int ColumnNumber(string letters)
        {
            int n = 0;
            foreach (char ch in letters.ToUpperInvariant()) n = n * 26 + (ch - 'A' + 1);
            return n;
        }

        internal static string ColumnLetters(int column)
        {
            string s = string.Empty;
            for (; column > 0; column = (column - 1) / 26) s = (char)('A' + (column - 1) % 26) + s;
            return s;
        }

        /// <summary>Writes one area as "$A$1:$B$2", "$A:$A" or "$1:$1".</summary>
        internal static string Format(int[] a)
        {
            if (a[0] == 1 && a[2] == MaxRows) return "$" + ColumnLetters(a[1]) + ":$" + ColumnLetters(a[3]);
            if (a[1] == 1 && a[3] == MaxColumns) return "$" + a[0] + ":$" + a[2];
            string first = "$" + ColumnLetters(a[1]) + "$" + a[0];
            return a[0] == a[2] && a[1] == a[3] ? first : first + ":$" + ColumnLetters(a[3]) + "$" + a[2];
        }

        /// <summary>The sheet name as a formula writes it, quoted when it holds more than letters, digits, '_' and '.'.</summary>
        internal static string SheetPrefix(string sheetName)
        {
            return Regex.IsMatch(sheetName, @"^[A-Za-z_][A-Za-z0-9_.]*$") ? sheetName : "'" + sheetName.Replace("'", "''") + "'";
        }

        /// <summary>Turns absolute R1C1 references ("R2C3:R4C3") in a formula into A1 ("$C$2:$C$4").</summary>
        internal static string FromR1C1(string formula)
        {
            return Regex.Replace(formula, @"\bR([0-9]+)C([0-9]+)\b",
                m => "$" + ColumnLetters(int.Parse(m.Groups[2].Value)) + "$" + m.Groups[1].Value);
        }
    }

    /// <summary>
    /// The one member a range has under its own type's name (C# allows it only when inherited): Range[Cell1, Cell2],
    /// relative to the range's top-left cell.
    /// </summary>
    public abstract class RangeBase
    {
        public RangeIndexer Range
        {
            get { Range self = (Range)this; return new RangeIndexer((a, b) => self.Sheet.GetRange(a, b, self)); }
        }
    }

    /// <summary>
    /// Stands in for an indexed property (Range[…], Offset[…], Resize[…], End[…], Item[…]): C# cannot declare those.
    /// </summary>
    public class RangeIndexer
    {
        private readonly Func<object, object, Range> get;

        internal RangeIndexer(Func<object, object, Range> get)
        {
            this.get = get;
        }

        public Range this[object first, object second = null]
        {
            get { return get(first, second); }
        }
    }

    /// <summary>How a range counts and indexes its cells: one by one, by row or by column.</summary>
    internal enum RangeUnit { Cells, Rows, Columns }

    /// <summary>
    /// A block of cells (or several areas) on a worksheet. Rows and Columns give the same cells counted and indexed by row or
    /// column. Value2 is a scalar for one cell and a 1-based object[,] for several; a string starting with '=' is a formula.
    /// </summary>
    public class Range : RangeBase
    {
        internal readonly Worksheet Sheet;
        internal readonly List<int[]> AreaList;
        internal readonly RangeUnit Kind;

        internal Range(Worksheet sheet, List<int[]> areas, RangeUnit kind = RangeUnit.Cells)
        {
            Sheet = sheet;
            AreaList = areas;
            Kind = kind;
        }

        internal Range(Worksheet sheet, int r1, int c1, int r2, int c2, RangeUnit kind = RangeUnit.Cells)
            : this(sheet, new List<int[]> { new[] { Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2) } }, kind)
        {
        }

        private int[] A => AreaList[0];
        private int RowCount => A[2] - A[0] + 1;
        private int ColumnCount => A[3] - A[1] + 1;

        public int Row => A[0];
        public int Column => A[1];

        public int Count
        {
            get
            {
                if (Kind == RangeUnit.Rows) return RowCount;
                if (Kind == RangeUnit.Columns) return ColumnCount;
                return AreaList.Sum(a => (a[2] - a[0] + 1) * (a[3] - a[1] + 1));
            }
        }

        /// <summary>Count as a 64-bit number, boxed as Excel's Variant is, so a whole sheet's cells fit.</summary>
        public object CountLarge => Kind == RangeUnit.Cells ? AreaList.Sum(a => (long)(a[2] - a[0] + 1) * (a[3] - a[1] + 1)) : Count;

        public Range Cells => new Range(Sheet, AreaList);
        public Range Rows => new Range(Sheet, AreaList, RangeUnit.Rows);
        public Range Columns => new Range(Sheet, AreaList, RangeUnit.Columns);
        public Areas Areas => new Areas(AreaList.Select(a => new Range(Sheet, new List<int[]> { a })).ToList());

        /// <summary>Cells[row, column] (relative to the top-left cell, may lie outside); one index counts rows, columns or cells.</summary>
        [IndexerName("_Default")]
        public dynamic this[object rowIndex, object columnIndex = null]
        {
            get { return ItemAt(rowIndex, columnIndex); }
        }

        public RangeIndexer Item => new RangeIndexer(ItemAt);

        private Range ItemAt(object rowIndex, object columnIndex)
        {
            int i = Convert.ToInt32(rowIndex);
            if (columnIndex != null && columnIndex != Type.Missing)
            {
                int j = columnIndex is string s ? A1.ColumnNumber(s) : Convert.ToInt32(columnIndex);
                return new Range(Sheet, A[0] + i - 1, A[1] + j - 1, A[0] + i - 1, A[1] + j - 1);
            }
            if (Kind == RangeUnit.Rows) return new Range(Sheet, A[0] + i - 1, A[1], A[0] + i - 1, A[3], RangeUnit.Rows);
            if (Kind == RangeUnit.Columns) return new Range(Sheet, A[0], A[1] + i - 1, A[2], A[1] + i - 1, RangeUnit.Columns);
            int r = (i - 1) / ColumnCount, c = (i - 1) % ColumnCount;
            return new Range(Sheet, A[0] + r, A[1] + c, A[0] + r, A[1] + c);
        }

        public RangeIndexer Offset => new RangeIndexer((r, c) =>
        {
            int dr = Arg(r, 0), dc = Arg(c, 0);
            return new Range(Sheet, AreaList.Select(a => new[] { a[0] + dr, a[1] + dc, a[2] + dr, a[3] + dc }).ToList(), Kind);
        });

        private static int Arg(object value, int missing)
        {
            return value == null || value == Type.Missing ? missing : Convert.ToInt32(value);
        }

        /// <summary>Every cell of every area, row by row.</summary>
        internal IEnumerable<int[]> AllCells()
        {
            foreach (int[] a in AreaList)
                for (int r = a[0]; r <= a[2]; r++)
                    for (int c = a[1]; c <= a[3]; c++)
                        yield return new[] { r, c };
        }

        public dynamic Value2
        {
            get
            {
                if (RowCount == 1 && ColumnCount == 1) return Sheet.GetCell(A[0], A[1]);
                var values = (object[,])Array.CreateInstance(typeof(object), new[] { RowCount, ColumnCount }, new[] { 1, 1 });
                for (int r = 1; r <= RowCount; r++)
                    for (int c = 1; c <= ColumnCount; c++)
                        values[r, c] = Sheet.GetCell(A[0] + r - 1, A[1] + c - 1);
                return values;
            }
            set
            {
                if (value is Array array && array.Rank == 2)
                {
                    int r0 = array.GetLowerBound(0), c0 = array.GetLowerBound(1);
                    for (int r = 0; r < RowCount && r < array.GetLength(0); r++)
                        for (int c = 0; c < ColumnCount && c < array.GetLength(1); c++)
                            Sheet.SetCell(A[0] + r, A[1] + c, array.GetValue(r0 + r, c0 + c));
                }
                else if (value is Array row && row.Rank == 1)
                {
                    for (int c = 0; c < ColumnCount && c < row.Length; c++)
                        Sheet.SetCell(A[0], A[1] + c, row.GetValue(row.GetLowerBound(0) + c));
                }
                else
                {
                    foreach (int[] cell in AllCells()) Sheet.SetCell(cell[0], cell[1], (object)value);
                }
            }
        }

        public dynamic Value
        {
            get { return Value2; }
            set { Value2 = value; }
        }

        /// <summary>The array formula over the range (set: entered over the first area, each cell showing its part of the result).</summary>
        public dynamic FormulaArray
        {
            get { return Sheet.GetArrayFormula(A[0], A[1]); }
            set { Sheet.SetArrayFormula(this, (string)value); }
        }

        /// <summary>Replaces text, ignoring case, in the range's formulas, text and array formulas.</summary>
        public dynamic Replace(object What, object Replacement)
        {
            Sheet.Replace(this, (string)What, (string)Replacement);
            return true;
        }

        /// <summary>The block around the first area up to the empty rows and columns (or the sheet's edges) that bound it.</summary>
        public Range CurrentRegion
        {
            get
            {
                int r1 = A[0], c1 = A[1], r2 = A[2], c2 = A[3];
                for (bool grown = true; grown;)
                {
                    grown = false;
                    if (r1 > 1 && AnyFilled(r1 - 1, c1 - 1, r1 - 1, c2 + 1)) { r1--; grown = true; }
                    if (r2 < A1.MaxRows && AnyFilled(r2 + 1, c1 - 1, r2 + 1, c2 + 1)) { r2++; grown = true; }
                    if (c1 > 1 && AnyFilled(r1 - 1, c1 - 1, r2 + 1, c1 - 1)) { c1--; grown = true; }
                    if (c2 < A1.MaxColumns && AnyFilled(r1 - 1, c2 + 1, r2 + 1, c2 + 1)) { c2++; grown = true; }
                }
                return new Range(Sheet, r1, c1, r2, c2);
            }
        }

        private bool AnyFilled(int r1, int c1, int r2, int c2)
        {
            for (int r = r1; r <= r2; r++)
                for (int c = c1; c <= c2; c++)
                    if (Sheet.IsFilled(r, c)) return true;
            return false;
        }

        public dynamic NumberFormat
        {
            get { return Sheet.Format(this, () => "General"); }
            set { Sheet.SetFormat(this, value); }
        }

        public Interior Interior => Sheet.Format(this, () => new Interior());
        public Borders Borders => Sheet.Format(this, () => new Borders());

        /// <summary>Column widths of 48 points and row heights of 15 points: the default grid.</summary>
        public double Left => (A[1] - 1) * 48.0;
        public double Top => (A[0] - 1) * 15.0;
        public double Width => ColumnCount * 48.0;
        public double Height => RowCount * 15.0;

        /// <summary>The absolute A1 address of every area, joined by commas.</summary>
        public string get_Address(XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1) => string.Join(",", AreaList.Select(A1.Format));

        /// <summary>Selects the range: it becomes the application's Selection and the sheet's selection event fires.</summary>
        public dynamic Select()
        {
            Sheet.Select(this);
            return true;
        }

        /// <summary>Copies values and formulas to the application's clipboard.</summary>
        public dynamic Copy(object Destination = null)
        {
            Sheet.Application.Clipboard = Snapshot();
            AppDomain.CurrentDomain.SetData("Office.Clipboard", this);
            return true;
        }

        public dynamic PasteSpecial(XlPasteType Paste = XlPasteType.xlPasteAll,
            XlPasteSpecialOperation Operation = XlPasteSpecialOperation.xlPasteSpecialOperationNone, object SkipBlanks = null, object Transpose = null)
        {
            if (Sheet.Application.Clipboard is object[,] copied) PasteInto(copied, Paste == XlPasteType.xlPasteValues);
            return true;
        }

        /// <summary>The formulas (or values) of the first area as a 0-based array.</summary>
        private object[,] Snapshot()
        {
            var copied = new object[RowCount, ColumnCount];
            for (int r = 0; r < RowCount; r++)
                for (int c = 0; c < ColumnCount; c++)
                    copied[r, c] = (object)Sheet.GetFormula(A[0] + r, A[1] + c) ?? Sheet.GetCell(A[0] + r, A[1] + c);
            return copied;
        }

        private void PasteInto(object[,] copied, bool valuesOnly)
        {
            for (int r = 0; r < copied.GetLength(0); r++)
                for (int c = 0; c < copied.GetLength(1); c++)
                {
                    object value = copied[r, c];
                    if (valuesOnly && value is string s && s.StartsWith("=")) value = Formula.Element(Formula.Evaluate(Sheet, s), 0, 0);
                    Sheet.SetCell(A[0] + r, A[1] + c, value);
                }
        }

        /// <summary>There is no renderer: the application keeps what was exported, to which file and which pages.</summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename = null, object Quality = null, object IncludeDocProperties = null,
            object IgnorePrintAreas = null, object From = null, object To = null, object OpenAfterPublish = null) =>
            Sheet.Application.ExportFixedFormat(this, Filename, From, To);

        public dynamic BorderAround(object LineStyle = null, XlBorderWeight Weight = XlBorderWeight.xlThin,
            XlColorIndex ColorIndex = XlColorIndex.xlColorIndexAutomatic, object Color = null)
        {
            Borders borders = Borders;
            foreach (XlBordersIndex edge in new[] { XlBordersIndex.xlEdgeLeft, XlBordersIndex.xlEdgeTop, XlBordersIndex.xlEdgeRight, XlBordersIndex.xlEdgeBottom })
            {
                Border border = borders[edge];
                if (LineStyle != null && LineStyle != Type.Missing) border.LineStyle = LineStyle;
                border.Weight = Weight;
                if (Color != null && Color != Type.Missing) border.Color = Color;
                else border.ColorIndex = ColorIndex;
            }
            return true;
        }
    }

    /// <summary>
    /// The areas of a range with several blocks (a selection made with Ctrl).
    /// </summary>
    public class Areas : IEnumerable
    {
        private readonly List<Range> items;

        internal Areas(List<Range> items)
        {
            this.items = items;
        }

        public int Count => items.Count;

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>
    /// The fill of a range of cells.
    /// </summary>
    public class Interior
    {
        public dynamic Color { get; set; } = 16777215;
        public dynamic ColorIndex { get; set; } = XlColorIndex.xlColorIndexNone;
        public dynamic Pattern { get; set; }
        public dynamic PatternColor { get; set; }
    }

    /// <summary>
    /// The font of a range of cells.
    /// </summary>
    public class Font
    {
        public dynamic Name { get; set; } = "Calibri";
        public dynamic Size { get; set; } = 11.0;
        public dynamic Bold { get; set; } = false;
        public dynamic Italic { get; set; } = false;
        public dynamic Color { get; set; } = 0;
        public dynamic ColorIndex { get; set; } = XlColorIndex.xlColorIndexAutomatic;
    }

    /// <summary>
    /// The borders of a range: setting the colour on the collection sets it on the four edges.
    /// </summary>
    public class Borders
    {
        private readonly Dictionary<XlBordersIndex, Border> edges = new Dictionary<XlBordersIndex, Border>();

        public Border this[XlBordersIndex index]
        {
            get
            {
                if (!edges.TryGetValue(index, out Border border)) edges[index] = border = new Border();
                return border;
            }
        }

        private IEnumerable<Border> Edges =>
            new[] { XlBordersIndex.xlEdgeLeft, XlBordersIndex.xlEdgeTop, XlBordersIndex.xlEdgeBottom, XlBordersIndex.xlEdgeRight }.Select(i => this[i]);

        public dynamic Color
        {
            get { return this[XlBordersIndex.xlEdgeLeft].Color; }
            set { foreach (Border b in Edges) b.Color = value; }
        }
    }

    /// <summary>
    /// One edge of a range.
    /// </summary>
    public class Border
    {
        public dynamic Color { get; set; } = 0;
        public dynamic ColorIndex { get; set; } = XlColorIndex.xlColorIndexAutomatic;
        public dynamic LineStyle { get; set; } = XlLineStyle.xlLineStyleNone;
        public dynamic Weight { get; set; } = XlBorderWeight.xlThin;
    }
}
