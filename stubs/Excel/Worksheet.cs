// Stands in for Excel's object model (Microsoft.Office.Interop.Excel): worksheets, their cells, names, custom
// properties, page setup and pivot tables. In memory only; formulas are stored, not calculated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// A worksheet: a grid of cells that hold values or formulas, with its own names, shapes and custom properties.
    /// </summary>
    public class _Worksheet
    {
        private readonly Dictionary<(int, int), object> values = new Dictionary<(int, int), object>();
        private readonly Dictionary<(int, int), string> formulas = new Dictionary<(int, int), string>();
        private readonly Dictionary<string, object> formats = new Dictionary<string, object>();
        private string name;
        private Shapes shapes;

        internal Workbook Book;

        internal _Worksheet(Workbook book, string name)
        {
            Book = book;
            this.name = name;
            CodeName = name;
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

        public string CodeName { get; set; }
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
                var keys = values.Keys.Concat(formulas.Keys).ToList();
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

        /// <summary>There is no calculation engine: calculating only tells the listeners that it is done.</summary>
        public void Calculate() => Application.OnAfterCalculate();

        /// <summary>Deletes the sheet and the names scoped to it, after the application's before-delete event.</summary>
        public void Delete()
        {
            Application.OnSheetBeforeDelete(this);
            Book.RemoveSheet(this);
        }

        public dynamic Evaluate(object Name) => Evaluate(Convert.ToString(Name, CultureInfo.InvariantCulture));

        internal static string SheetName(object sheet) => sheet is _Worksheet ws ? ws.Name : (string)((dynamic)sheet).Name;

        internal object GetCell(int row, int column)
        {
            if (formulas.TryGetValue((row, column), out string formula))
            {
                object result = Evaluate(formula);
                return result is Range range ? range.Value2 : result;
            }
            return values.TryGetValue((row, column), out object value) ? value : null;
        }

        internal string GetFormula(int row, int column) => formulas.TryGetValue((row, column), out string f) ? f : null;

        /// <summary>Stores a cell: a string starting with '=' is a formula; numbers become double, as Excel keeps them.</summary>
        internal void SetCell(int row, int column, object value)
        {
            values.Remove((row, column));
            formulas.Remove((row, column));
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

        /// <summary>Resolves Range[Cell1, Cell2]: addresses (relative to <paramref name="relativeTo"/>), names, or two ranges spanned.</summary>
        internal Range GetRange(object cell1, object cell2, Range relativeTo)
        {
            Range first = cell1 as Range ?? Resolve(Convert.ToString(cell1, CultureInfo.InvariantCulture), relativeTo);
            if (cell2 == null || cell2 == Type.Missing) return first;
            Range second = cell2 as Range ?? Resolve(Convert.ToString(cell2, CultureInfo.InvariantCulture), relativeTo);
            int[] a = first.AreaList[0], b = second.AreaList[0];
            return new Range(first.Sheet, Math.Min(a[0], b[0]), Math.Min(a[1], b[1]), Math.Max(a[2], b[2]), Math.Max(a[3], b[3]));
        }

        private Range Resolve(string address, Range relativeTo)
        {
            Range range = TryResolve(address);
            if (range == null) throw new ArgumentException("'" + address + "' is not a reference or a defined name.");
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

        /// <summary>
        /// Evaluates a reference, a defined name or a constant (number, "text", TRUE/FALSE, {array}). Functions are not
        /// computed: there is no calculation engine, so anything else gives the #NAME? error value.
        /// </summary>
        internal dynamic Evaluate(string formula)
        {
            string text = formula.Trim();
            if (text.StartsWith("=")) text = text.Substring(1).Trim();
            object constant = Constant(text);
            if (constant != null) return constant;
            Range range = TryResolve(text);
            if (range != null) return range;
            Name defined = Book.FindName(text, Self);
            if (defined != null) return Evaluate(defined.RefersTo);
            return -2146826259;
        }

        private static object Constant(string text)
        {
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number)) return number;
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"') return text.Substring(1, text.Length - 2).Replace("\"\"", "\"");
            if (text.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) return true;
            if (text.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) return false;
            if (!(text.StartsWith("{") && text.EndsWith("}"))) return null;
            string[][] rows = text.Substring(1, text.Length - 2).Split(';').Select(r => r.Split(',')).ToArray();
            int columns = rows.Max(r => r.Length);
            var array = (object[,])Array.CreateInstance(typeof(object), new[] { rows.Length, columns }, new[] { 1, 1 });
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    array[r + 1, c + 1] = Constant(rows[r][c].Trim()) ?? rows[r][c].Trim();
            return array;
        }

        /// <summary>Makes the range the application's selection (activating its sheet first) and raises the selection event.</summary>
        internal void Select(Range range)
        {
            if (Book.ActiveSheet != this) Activate();
            Book.ActiveChart = null;
            Application.Selection = range;
            Application.OnSheetSelectionChange(this, range);
        }

        /// <summary>A copy of the cells, number formats and custom properties, for a copied workbook.</summary>
        internal void CopyCellsTo(_Worksheet target)
        {
            foreach (var v in values) target.values[v.Key] = v.Value;
            foreach (var f in formulas) target.formulas[f.Key] = f.Value;
            foreach (var f in formats.Where(f => f.Value is string)) target.formats[f.Key] = f.Value;
            foreach (CustomProperty p in CustomProperties) target.CustomProperties.Add(p.Name, p.Value);
            target.Visible = Visible;
            target.CodeName = CodeName;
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
