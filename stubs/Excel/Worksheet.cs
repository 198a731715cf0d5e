// Stands in for Excel's object model (Microsoft.Office.Interop.Excel): worksheets, their cells, names, custom
// properties, page setup and pivot tables. In memory only; a formula is calculated when its cell is read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// A worksheet: a grid of cells that hold values or formulas, with its own names, shapes and custom properties.
    /// </summary>
    public class _Worksheet
    {
        private readonly Dictionary<(int, int), object> values = new Dictionary<(int, int), object>();
        private readonly Dictionary<(int, int), string> formulas = new Dictionary<(int, int), string>();
        private readonly List<KeyValuePair<int[], string>> arrays = new List<KeyValuePair<int[], string>>();
        private readonly Dictionary<string, object> formats = new Dictionary<string, object>();
        private string name;
        private Shapes shapes;

        internal Workbook Book;

        internal _Worksheet(Workbook book, string name)
        {
            Book = book;
            this.name = name;
        }

        private Worksheet Self => (Worksheet)this;

        internal _Application Application => Book.Application;
        public dynamic Parent => Book;

        public string Name
        {
            get { return name; }
            set
            {
                if (Book.Sheets.Cast<object>().Any(s => s != this && string.Equals(SheetName(s), value, StringComparison.OrdinalIgnoreCase)))
                    throw new ArgumentException("A sheet named '" + value + "' already exists.");
                name = value;
            }
        }

        public XlSheetVisibility Visible { get; set; } = XlSheetVisibility.xlSheetVisible;
        public bool ProtectContents { get; set; }
        public int Index => Book.Sheets.IndexOf(this);
        public dynamic Next => Index < Book.Sheets.Count ? Book.Sheets[Index + 1] : null;
        public dynamic Previous => Index > 1 ? Book.Sheets[Index - 1] : null;

        public Names Names => new Names(Book, Self);
        public CustomProperties CustomProperties { get; } = new CustomProperties();
        public PageSetup PageSetup { get; } = new PageSetup();
        public Shapes Shapes => shapes ?? (shapes = new Shapes(Self));
        internal PivotTables Pivots { get; } = new PivotTables();

        public Range Cells => new Range(Self, 1, 1, A1.MaxRows, A1.MaxColumns);

        /// <summary>Range["A1"], Range["A1:B2"], Range["Name"], Range[cell1, cell2].</summary>
        public RangeIndexer Range => new RangeIndexer((a, b) => GetRange(a, b, null));

        /// <summary>The smallest block holding every filled cell (A1 on an empty sheet).</summary>
        public Range UsedRange
        {
            get
            {
                var keys = values.Keys.Concat(formulas.Keys).Concat(arrays.SelectMany(a => new[] { (a.Key[0], a.Key[1]), (a.Key[2], a.Key[3]) })).ToList();
                if (keys.Count == 0) return new Range(Self, 1, 1, 1, 1);
                return new Range(Self, keys.Min(k => k.Item1), keys.Min(k => k.Item2), keys.Max(k => k.Item1), keys.Max(k => k.Item2));
            }
        }

        public dynamic ChartObjects(object Index = null) => Shapes.ChartObjects(Index ?? Type.Missing);

        public dynamic PivotTables() => Pivots;

        /// <summary>Makes this the active sheet of its workbook (and the workbook the active one).</summary>
        public void Activate()
        {
            Book.Activate();
            Book.ActivateSheet(this);
        }

        public void Select(object Replace = null) => Activate();

        /// <summary>There is no renderer: the application keeps what was exported, to which file and which pages.</summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename = null, object Quality = null, object IncludeDocProperties = null,
            object IgnorePrintAreas = null, object From = null, object To = null, object OpenAfterPublish = null) =>
            Application.ExportFixedFormat(this, Filename, From, To);

        /// <summary>A formula is calculated when its cell is read: calculating only tells the listeners that it is done.</summary>
        public void Calculate() => Application.OnAfterCalculate();

        /// <summary>
        /// Evaluates a reference, a defined name, a constant or a formula on this sheet (see <see cref="Formula"/>): a reference
        /// gives its Range.
        /// </summary>
        public dynamic Evaluate(object Name) => Formula.Evaluate(this, Convert.ToString(Name, CultureInfo.InvariantCulture));

        internal static string SheetName(object sheet) => sheet is _Worksheet ws ? ws.Name : (string)((dynamic)sheet).Name;

        /// <summary>A cell's value: a formula's result (its top-left value when it gives an array), or its part of an array formula's.</summary>
        internal object GetCell(int row, int column)
        {
            if (formulas.TryGetValue((row, column), out string formula)) return Formula.Element(Formula.Evaluate(this, formula), 0, 0);
            var array = arrays.FirstOrDefault(a => Inside(a.Key, row, column));
            if (array.Key != null) return Formula.Element(Formula.Evaluate(this, array.Value), row - array.Key[0], column - array.Key[1]);
            return values.TryGetValue((row, column), out object value) ? value : null;
        }

        internal string GetFormula(int row, int column) => formulas.TryGetValue((row, column), out string f) ? f : null;

        internal bool IsFilled(int row, int column) =>
            values.ContainsKey((row, column)) || formulas.ContainsKey((row, column)) || arrays.Any(a => Inside(a.Key, row, column));

        private static bool Inside(int[] area, int row, int column) => row >= area[0] && row <= area[2] && column >= area[1] && column <= area[3];

        /// <summary>The array formula that covers the cell, or null.</summary>
        internal string GetArrayFormula(int row, int column) => arrays.Where(a => Inside(a.Key, row, column)).Select(a => a.Value).FirstOrDefault();

        /// <summary>Enters an array formula over the range's first area; the cells there lose what they held.</summary>
        internal void SetArrayFormula(Range range, string formula)
        {
            int[] area = range.AreaList[0];
            for (int r = area[0]; r <= area[2]; r++)
                for (int c = area[1]; c <= area[3]; c++)
                    SetCell(r, c, null);
            arrays.Add(new KeyValuePair<int[], string>(area, formula));
        }

        /// <summary>Replaces text, ignoring case, in the formulas and text of the range's cells and in the array formulas over them.</summary>
        internal void Replace(Range range, string what, string replacement)
        {
            Func<string, string> swap = s => Regex.Replace(s, Regex.Escape(what), replacement.Replace("$", "$$"), RegexOptions.IgnoreCase);
            Func<int, int, bool> inRange = (r, c) => range.AreaList.Any(a => Inside(a, r, c));
            for (int i = 0; i < arrays.Count; i++)
            {
                int[] a = arrays[i].Key;
                if (range.AreaList.Any(b => a[0] <= b[2] && b[0] <= a[2] && a[1] <= b[3] && b[1] <= a[3]))
                    arrays[i] = new KeyValuePair<int[], string>(a, swap(arrays[i].Value));
            }
            foreach (var f in formulas.Where(f => inRange(f.Key.Item1, f.Key.Item2)).ToList()) SetCell(f.Key.Item1, f.Key.Item2, swap(f.Value));
            foreach (var v in values.Where(v => v.Value is string && inRange(v.Key.Item1, v.Key.Item2)).ToList()) SetCell(v.Key.Item1, v.Key.Item2, swap((string)v.Value));
        }

        /// <summary>Stores a cell: a string starting with '=' is a formula; numbers become double, as Excel keeps them.</summary>
        internal void SetCell(int row, int column, object value)
        {
            values.Remove((row, column));
            formulas.Remove((row, column));
            arrays.RemoveAll(a => Inside(a.Key, row, column));
            if (value is string s && s.Length > 1 && s[0] == '=') formulas[(row, column)] = s;
            else if (value is int || value is long || value is float || value is decimal || value is short) values[(row, column)] = Convert.ToDouble(value);
            else if (value is DateTime d) values[(row, column)] = d.ToOADate();
            else if (value != null && !(value is string e && e.Length == 0)) values[(row, column)] = value;
        }

        internal T Format<T>(Range range, Func<T> make)
        {
            string key = typeof(T).Name + range.get_Address();
            if (!formats.TryGetValue(key, out object format)) formats[key] = format = make();
            return (T)format;
        }

        internal void SetFormat(Range range, object value) => formats[typeof(string).Name + range.get_Address()] = Convert.ToString(value);

        /// <summary>Resolves Range[Cell1, Cell2]: addresses or ranges (both relative to <paramref name="relativeTo"/>), names, or two ranges spanned.</summary>
        internal Range GetRange(object cell1, object cell2, Range relativeTo)
        {
            Range first = Resolve(cell1, relativeTo);
            if (cell2 == null || cell2 == Type.Missing) return first;
            Range second = Resolve(cell2, relativeTo);
            int[] a = first.AreaList[0], b = second.AreaList[0];
            return new Range(first.Sheet, Math.Min(a[0], b[0]), Math.Min(a[1], b[1]), Math.Max(a[2], b[2]), Math.Max(a[3], b[3]));
        }

        private Range Resolve(object cell, Range relativeTo)
        {
            Range range = cell as Range ?? TryResolve(Convert.ToString(cell, CultureInfo.InvariantCulture));
            if (range == null) throw new ArgumentException("'" + cell + "' is not a reference or a defined name.");
            if (relativeTo == null || range.Sheet != this) return range;
            int dr = relativeTo.Row - 1, dc = relativeTo.Column - 1;
            return new Range(Self, range.AreaList.Select(x => new[] { x[0] + dr, x[1] + dc, x[2] + dr, x[3] + dc }).ToList());
        }

        /// <summary>An A1 reference (optionally "Sheet!") or a defined name visible from this sheet; null when it is neither.</summary>
        internal Range TryResolve(string text)
        {
            text = text.Trim().TrimStart('=');
            string sheetName = A1.SplitSheet(text, out string reference);
            _Worksheet sheet = sheetName == null ? this : Book.Sheets.Cast<object>().OfType<_Worksheet>()
                .FirstOrDefault(s => string.Equals(s.Name, sheetName, StringComparison.OrdinalIgnoreCase));
            if (sheet == null) return null;
            if (A1.TryParseAreas(reference, out List<int[]> areas)) return new Range((Worksheet)sheet, areas);
            Name defined = Book.FindName(text, Self);
            return defined == null ? null : sheet.TryResolve(defined.RefersTo);
        }

        /// <summary>Makes the range the application's selection (activating its sheet first) and raises the selection event.</summary>
        internal void Select(Range range)
        {
            if (Book.ActiveSheet != this) Activate();
            Book.ActiveChart = null;
            Application.Selection = range;
            Application.OnSheetSelectionChange(this, range);
        }

        /// <summary>A copy of the cells, number formats, custom properties, shapes and charts, for a copied workbook.</summary>
        internal void CopyCellsTo(_Worksheet target, Dictionary<object, object> copies)
        {
            foreach (var v in values) target.values[v.Key] = v.Value;
            foreach (var f in formulas) target.formulas[f.Key] = f.Value;
            target.arrays.AddRange(arrays);
            if (shapes != null) target.shapes = (Shapes)_Workbook.Copy(shapes, copies);
            foreach (var f in formats.Where(f => f.Value is string)) target.formats[f.Key] = f.Value;
            foreach (CustomProperty p in CustomProperties) target.CustomProperties.Add(p.Name, p.Value);
            target.Visible = Visible;
        }
    }

    /// <summary>
    /// A worksheet (the co-class of <see cref="_Worksheet"/>).
    /// </summary>
    public class Worksheet : _Worksheet
    {
        internal Worksheet(Workbook book, string name) : base(book, name)
        {
        }
    }

    /// <summary>
    /// Named values stored on a worksheet: add, find by 1-based index or name, enumerate, delete.
    /// </summary>
    public class CustomProperties : IEnumerable
    {
        private readonly List<CustomProperty> items = new List<CustomProperty>();

        public int Count => items.Count;

        public CustomProperty Add(string Name, object Value)
        {
            var property = new CustomProperty(this) { Name = Name, Value = Value };
            items.Add(property);
            return property;
        }

        internal void Remove(CustomProperty property) => items.Remove(property);

        public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();
    }

    /// <summary>
    /// One named value of a worksheet.
    /// </summary>
    public class CustomProperty
    {
        private readonly CustomProperties owner;

        internal CustomProperty(CustomProperties owner)
        {
            this.owner = owner;
        }

        public string Name { get; set; }
        public dynamic Value { get; set; }

        public void Delete() => owner.Remove(this);
    }

    /// <summary>
    /// The print settings of a worksheet.
    /// </summary>
    public class PageSetup
    {
        public string PrintArea { get; set; } = string.Empty;
    }

    /// <summary>
    /// The pivot tables of a worksheet (none: making one is not modelled).
    /// </summary>
    public class PivotTables : IEnumerable
    {
        private readonly List<PivotTable> items = new List<PivotTable>();

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>
    /// A pivot table: the ranges it covers.
    /// </summary>
    public class PivotTable
    {
        public Range TableRange2 { get; set; }
        public Range DataBodyRange { get; set; }
    }
}
