// Stands in for Excel's object model (Microsoft.Office.Interop.Excel): workbooks, their sheets and defined names.
// In memory only: saving keeps a copy under the file name, so that opening that name later finds it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// The open workbooks of the application: add a new one, open a saved one.
    /// </summary>
    public class Workbooks
    {
        private readonly _Application application;
        internal readonly List<Workbook> Items = new List<Workbook>();

        internal Workbooks(_Application application)
        {
            this.application = application;
        }

        /// <summary>A new workbook with one empty sheet; it becomes the active workbook.</summary>
        public Workbook Add(object Template = null)
        {
            int number = 1;
            while (Items.Any(w => w.Name == "Book" + number)) number++;
            var workbook = new Workbook(application, "Book" + number);
            workbook.Sheets.Add();
            Items.Add(workbook);
            workbook.Activate();
            return workbook;
        }

        /// <summary>
        /// Opens a workbook saved earlier under this name (a copy of it), raises WorkbookOpen and activates it. A workbook
        /// already open under that name is returned as it is.
        /// </summary>
        public Workbook Open(string Filename)
        {
            string path = Path.GetFullPath(Filename);
            Workbook open = Items.FirstOrDefault(w => string.Equals(w.FullName, path, StringComparison.OrdinalIgnoreCase));
            if (open != null) return open;
            if (!application.Files.TryGetValue(path, out Workbook saved)) throw new FileNotFoundException("No workbook was saved under this name.", Filename);
            Workbook workbook = saved.CopyAs(path);
            Items.Add(workbook);
            application.OnWorkbookOpen(workbook);
            workbook.Activate();
            return workbook;
        }
    }

    /// <summary>
    /// A workbook: its sheets (worksheets and chart sheets), its defined names and its file state.
    /// </summary>
    public class _Workbook
    {
        internal readonly List<object> SheetList = new List<object>();
        internal readonly List<Name> NameList = new List<Name>();
        private object activeSheet;
        private object activeChart;

        internal _Workbook(_Application application, string name)
        {
            Application = application;
            Name = name;
            FullName = name;
            Path = string.Empty;
            Window = new Window(Self);
        }

        private Workbook Self => (Workbook)this;

        internal _Application Application { get; }
        public string Name { get; private set; }
        internal string FullName { get; private set; }
        public string Path { get; private set; }
        public bool Saved { get; set; } = true;
        public bool ReadOnly { get; internal set; }
        public bool Final { get; set; }
        public bool ProtectStructure { get; set; }
        public bool ProtectWindows { get; set; }
        public bool Excel8CompatibilityMode { get; private set; }
        public XlDisplayDrawingObjects DisplayDrawingObjects { get; set; } = XlDisplayDrawingObjects.xlDisplayShapes;
        public bool ChartDataPointTrack { get; set; } = true;
        internal Window Window { get; }

        public Sheets Sheets => new Sheets(Self, false);
        public Sheets Worksheets => new Sheets(Self, true);
        public Names Names => new Names(Self, null);

        public dynamic ActiveSheet => activeSheet;

        /// <summary>The chart sheet that is active, or the embedded chart activated last since a cell was selected.</summary>
        public dynamic ActiveChart
        {
            get { return activeChart ?? (activeSheet is Worksheet ? null : activeSheet); }
            internal set { activeChart = value; }
        }

        /// <summary>Makes this the application's active workbook; the deactivate and activate events fire.</summary>
        internal void Activate()
        {
            Workbook previous = Application.ActiveWorkbook;
            if (previous == this) return;
            if (previous != null) Application.OnWorkbookDeactivate(previous);
            Application.ActiveWorkbook = Self;
            Application.Selection = activeSheet is Worksheet ws ? ws.Range["A1"] : activeSheet;
            Application.OnWorkbookActivate(Self);
        }

        internal void ActivateSheet(object sheet)
        {
            if (activeSheet == sheet) return;
            object previous = activeSheet;
            if (previous != null) Application.OnSheetDeactivate(previous);
            activeSheet = sheet;
            activeChart = null;
            Application.Selection = sheet is Worksheet ws ? ws.Range["A1"] : sheet;
            Application.OnSheetActivate(sheet);
        }

        internal void ActivateSheetSilently(object sheet) => activeSheet = sheet;

        /// <summary>Finds a defined name: "Sheet!Name" on that sheet, else the name scoped to <paramref name="context"/>, else the workbook's.</summary>
        internal Name FindName(string text, Worksheet context)
        {
            string sheetName = A1.SplitSheet(text, out string shortName);
            Func<Name, bool> sameName = n => string.Equals(n.ShortName, shortName, StringComparison.OrdinalIgnoreCase);
            if (sheetName != null)
                return NameList.FirstOrDefault(n => sameName(n) && n.Scope != null && string.Equals(n.Scope.Name, sheetName, StringComparison.OrdinalIgnoreCase));
            return NameList.FirstOrDefault(n => sameName(n) && n.Scope == context) ?? NameList.FirstOrDefault(n => sameName(n) && n.Scope == null);
        }

        /// <summary>A WorkbookBeforeClose listener may cancel; otherwise the workbook is closed without saving.</summary>
        public void Close(object SaveChanges = null)
        {
            bool cancel = false;
            Application.OnWorkbookBeforeClose(Self, ref cancel);
            if (cancel) return;
            bool wasActive = Application.ActiveWorkbook == this;
            if (wasActive) Application.OnWorkbookDeactivate(Self);
            Application.Workbooks.Items.Remove(Self);
            if (!wasActive) return;
            Application.ActiveWorkbook = null;
            Application.Selection = null;
            Application.Workbooks.Items.LastOrDefault()?.Activate();
        }

        /// <summary>Keeps a copy of the workbook in memory under its file name.</summary>
        public void Save()
        {
            if (Path.Length == 0) FullName = System.IO.Path.GetFullPath(Name);
            Application.Files[FullName] = CopyAs(FullName);
            Saved = true;
        }

        public void SaveAs(object Filename = null, object FileFormat = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange)
        {
            if (Filename is string path) SetFile(System.IO.Path.GetFullPath(path));
            if (FileFormat != null && FileFormat != Type.Missing)
                Excel8CompatibilityMode = (XlFileFormat)Convert.ToInt32(FileFormat) == XlFileFormat.xlExcel8;
            Save();
        }

        /// <summary>Keeps a copy under the given name; this workbook keeps its own name.</summary>
        public void SaveCopyAs(object Filename)
        {
            string path = System.IO.Path.GetFullPath((string)Filename);
            Application.Files[path] = CopyAs(path);
        }

        /// <summary>There is no renderer: the application keeps what was exported, to which file and which pages.</summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename = null, object Quality = null, object IncludeDocProperties = null,
            object IgnorePrintAreas = null, object From = null, object To = null, object OpenAfterPublish = null) =>
            Application.ExportFixedFormat(this, Filename, From, To);

        private void SetFile(string path)
        {
            FullName = path;
            Name = System.IO.Path.GetFileName(path);
            Path = System.IO.Path.GetDirectoryName(path);
        }

        /// <summary>A copy under another file name: worksheets with their cells, custom properties, shapes and charts, and the defined names.</summary>
        internal Workbook CopyAs(string path)
        {
            var copy = new Workbook(Application, Name);
            copy.SetFile(path);
            copy.Excel8CompatibilityMode = Excel8CompatibilityMode;
            copy.Final = Final;
            var copies = new Dictionary<object, object> { [this] = copy };
            foreach (Worksheet sheet in SheetList.OfType<Worksheet>())
            {
                var sheetCopy = new Worksheet(copy, sheet.Name);
                copies[sheet] = sheetCopy;
                sheet.CopyCellsTo(sheetCopy, copies);
                copy.SheetList.Add(sheetCopy);
            }
            foreach (Name name in NameList)
            {
                Worksheet scope = name.Scope == null ? null : copy.SheetList.OfType<Worksheet>().FirstOrDefault(s => s.Name == name.Scope.Name);
                copy.NameList.Add(new Name(copy, scope, name.ShortName) { RefersTo = name.RefersTo, Visible = name.Visible, Comment = name.Comment });
            }
            copy.activeSheet = copy.SheetList.FirstOrDefault(s => Worksheet.SheetName(s) == (activeSheet == null ? null : Worksheet.SheetName(activeSheet)))
                ?? copy.SheetList.FirstOrDefault();
            return copy;
        }

        /// <summary>
        /// A copy of a stand-in object and all it holds (a sheet's shapes, their charts and formats), for a copied workbook.
        /// What <paramref name="copies"/> holds already (a sheet and its copy) is not copied again; another workbook or sheet
        /// and the application are shared; event handlers are not copied.
        /// </summary>
        internal static object Copy(object value, Dictionary<object, object> copies)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Delegate) return null;
            if (copies.TryGetValue(value, out object copy)) return copy;
            Type type = value.GetType();
            bool standIn = type.Namespace == typeof(Shape).Namespace || type.Namespace == typeof(Microsoft.Office.Core.MsoTriState).Namespace;
            if (value is _Application || value is _Workbook || value is _Worksheet || !(standIn || value is IList || value is IDictionary)) return value;
            if (value is Array array) return copies[value] = array.Clone();
            copies[value] = copy = standIn ? FormatterServices.GetUninitializedObject(type) : Activator.CreateInstance(type);
            if (value is IList list) foreach (object item in list) ((IList)copy).Add(Copy(item, copies));
            else if (value is IDictionary dictionary) foreach (DictionaryEntry entry in dictionary) ((IDictionary)copy).Add(entry.Key, Copy(entry.Value, copies));
            else
                for (Type t = type; t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(copy, Copy(field.GetValue(value), copies));
            return copy;
        }
    }

    /// <summary>
    /// A workbook (the co-class of <see cref="_Workbook"/>).
    /// </summary>
    public class Workbook : _Workbook
    {
        internal Workbook(_Application application, string name) : base(application, name)
        {
        }
    }

    /// <summary>
    /// The sheets of a workbook (Worksheets: only its worksheets), 1-based, found by index or name. A sheet may be a chart sheet.
    /// </summary>
    public class Sheets : IEnumerable
    {
        private readonly Workbook book;
        private readonly bool worksheetsOnly;

        internal Sheets(Workbook book, bool worksheetsOnly)
        {
            this.book = book;
            this.worksheetsOnly = worksheetsOnly;
        }

        private List<object> List => worksheetsOnly ? book.SheetList.Where(s => s is Worksheet).ToList() : book.SheetList;

        public int Count => List.Count;

        public dynamic this[object index]
        {
            get
            {
                if (index is string name)
                    return List.First(s => string.Equals(Worksheet.SheetName(s), name, StringComparison.OrdinalIgnoreCase));
                return List[Convert.ToInt32(index) - 1];
            }
        }

        internal int IndexOf(object sheet) => List.IndexOf(sheet) + 1;

        /// <summary>Adds a new worksheet (before the active sheet unless Before/After says otherwise); it becomes active.</summary>
        public dynamic Add(object Before = null, object After = null)
        {
            int number = book.SheetList.Count + 1;
            while (book.SheetList.Any(s => string.Equals(Worksheet.SheetName(s), "Sheet" + number, StringComparison.OrdinalIgnoreCase))) number++;
            var sheet = new Worksheet(book, "Sheet" + number);
            Insert(sheet, Before, After);
            if (book.Application.ActiveWorkbook == book) book.ActivateSheet(sheet);
            else book.ActivateSheetSilently(sheet);
            return sheet;
        }

        /// <summary>Puts a sheet (a worksheet or a chart sheet) before <paramref name="before"/>, after <paramref name="after"/>, or before the active sheet.</summary>
        internal void Insert(object sheet, object before, object after)
        {
            object anchor = before != null && before != System.Type.Missing ? before : (after != null && after != System.Type.Missing ? after : (object)book.ActiveSheet);
            int index = anchor == null ? book.SheetList.Count : book.SheetList.IndexOf(anchor);
            if (anchor == after && after != null && after != System.Type.Missing) index++;
            book.SheetList.Insert(Math.Max(0, Math.Min(index, book.SheetList.Count)), sheet);
        }

        public IEnumerator GetEnumerator() => List.ToList().GetEnumerator();
    }

    /// <summary>
    /// Defined names. A workbook's Names holds every name, a worksheet's only those scoped to it. Item throws when the
    /// name is missing.
    /// </summary>
    public class Names : IEnumerable
    {
        private readonly Workbook book;
        private readonly Worksheet scope;

        internal Names(Workbook book, Worksheet scope)
        {
            this.book = book;
            this.scope = scope;
        }

        private List<Name> List => book.NameList.Where(n => scope == null || n.Scope == scope)
            .OrderBy(n => n.Name, StringComparer.OrdinalIgnoreCase).ToList();

        public int Count => List.Count;

        public Name Item(object Index = null, object IndexLocal = null, object RefersTo = null)
        {
            if (!(Index is string text)) return List[Convert.ToInt32(Index) - 1];
            string sheetName = A1.SplitSheet(text, out string shortName);
            Name name = List.FirstOrDefault(n => string.Equals(n.ShortName, shortName, StringComparison.OrdinalIgnoreCase)
                && (sheetName == null ? scope != null || n.Scope == null : n.Scope != null && string.Equals(n.Scope.Name, sheetName, StringComparison.OrdinalIgnoreCase)));
            if (name == null) throw new ArgumentException("The name '" + text + "' is not defined here.");
            return name;
        }

        /// <summary>
        /// Adds a name (or gives an existing one of that scope a new reference). RefersTo is a formula ("=…"), text, a number
        /// or a range; RefersToR1C1 is read in R1C1 notation. "Sheet!Name" is scoped to that sheet.
        /// </summary>
        public Name Add(object Name = null, object RefersTo = null, object Visible = null, object MacroType = null, object ShortcutKey = null,
            object Category = null, object NameLocal = null, object RefersToLocal = null, object CategoryLocal = null,
            object RefersToR1C1 = null, object RefersToR1C1Local = null)
        {
            string text = (string)Name;
            Worksheet target = scope;
            string sheetName = A1.SplitSheet(text, out string shortName);
            if (sheetName != null) target = book.SheetList.OfType<Worksheet>().First(s => string.Equals(s.Name, sheetName, StringComparison.OrdinalIgnoreCase));
            Name name = book.NameList.FirstOrDefault(n => n.Scope == target && string.Equals(n.ShortName, shortName, StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                name = new Name(book, target, shortName);
                book.NameList.Add(name);
            }
            if (Given(RefersTo)) name.RefersTo = RefersTo;
            else if (Given(RefersToR1C1)) name.RefersTo = A1.FromR1C1((string)RefersToR1C1);
            if (Given(Visible)) name.Visible = Convert.ToBoolean(Visible);
            return name;
        }

        private static bool Given(object argument) => argument != null && argument != Type.Missing;

        public IEnumerator GetEnumerator() => List.GetEnumerator();
    }

    /// <summary>
    /// The one member a defined name has under its own type's name (C# allows it only when inherited): a sheet-scoped name
    /// reads "Sheet!Short".
    /// </summary>
    public abstract class NameBase
    {
        internal Worksheet Scope;
        internal string ShortName;

        public string Name
        {
            get { return Scope == null ? ShortName : A1.SheetPrefix(Scope.Name) + "!" + ShortName; }
            set { ShortName = A1.SplitSheet(value, out string shortName) == null ? value : shortName; }
        }
    }

    /// <summary>
    /// A defined name: its refers-to formula (always with the leading '='), visibility and scope (Parent is the workbook or
    /// the worksheet).
    /// </summary>
    public class Name : NameBase
    {
        private readonly Workbook book;
        private string refersTo = "=0";

        internal Name(Workbook book, Worksheet scope, string shortName)
        {
            this.book = book;
            Scope = scope;
            ShortName = shortName;
        }

        public dynamic Parent => (object)Scope ?? book;
        public bool Visible { get; set; } = true;
        public string Comment { get; set; } = string.Empty;

        /// <summary>
        /// A formula is kept as it is; text becomes a text constant, a number a numeric one, a range its absolute reference, an
        /// array an array constant and an ErrorWrapper its error literal.
        /// </summary>
        public dynamic RefersTo
        {
            get { return refersTo; }
            set
            {
                object v = value;
                if (v is string s) refersTo = s.StartsWith("=") ? s : "=\"" + s.Replace("\"", "\"\"") + "\"";
                else if (v is Range r) refersTo = "=" + A1.SheetPrefix(r.Sheet.Name) + "!" + r.get_Address();
                else if (v is Array a) refersTo = "=" + Formula.ArrayConstant(a);
                else refersTo = "=" + Formula.Literal(v);
            }
        }

        public dynamic RefersToLocal
        {
            get { return RefersTo; }
            set { RefersTo = value; }
        }

        public string Value
        {
            get { return RefersTo; }
            set { RefersTo = value; }
        }

        /// <summary>The range the name refers to; throws when it refers to no range.</summary>
        public Range RefersToRange
        {
            get
            {
                Worksheet context = Scope ?? book.ActiveSheet as Worksheet ?? book.SheetList.OfType<Worksheet>().First();
                return context.TryResolve(refersTo) ?? throw new InvalidOperationException("The name '" + Name + "' refers to no range.");
            }
        }

        public void Delete() => book.NameList.Remove(this);
    }
}
