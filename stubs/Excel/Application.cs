// Stands in for Excel's object model (Microsoft.Office.Interop.Excel): the application, its events, windows, add-ins,
// dialogs and worksheet functions; and for the Office core library's command bars and COM add-ins (Microsoft.Office.Core).
// In memory only: no user interface; a formula is calculated when it is read (see Formula).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void WorkbookEventHandler(Workbook Wb);
    public delegate void WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void SheetEventHandler(object Sh);
    public delegate void SheetSelectionChangeEventHandler(object Sh, Range Target);
    public delegate void AfterCalculateEventHandler();

    /// <summary>
    /// The Excel application: its workbooks, the active workbook, sheet and selection, its settings, and the events it
    /// raises (while EnableEvents is true) when workbooks and sheets are opened, activated, closed or deleted.
    /// </summary>
    public class _Application
    {
        private bool interactive = true;

        public _Application()
        {
            Workbooks = new Workbooks(this);
        }

        public event WorkbookEventHandler WorkbookOpen;
        public event WorkbookEventHandler WorkbookActivate;
        public event WorkbookEventHandler WorkbookDeactivate;
        public event WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event SheetEventHandler SheetActivate;
        public event SheetEventHandler SheetDeactivate;
        public event SheetEventHandler SheetBeforeDelete;
        public event SheetSelectionChangeEventHandler SheetSelectionChange;
        public event AfterCalculateEventHandler AfterCalculate;

        /// <summary>Workbooks kept by Save/SaveAs/SaveCopyAs, by full path.</summary>
        internal readonly Dictionary<string, Workbook> Files = new Dictionary<string, Workbook>(StringComparer.OrdinalIgnoreCase);

        /// <summary>What Range.Copy put on the clipboard.</summary>
        internal object Clipboard;

        /// <summary>
        /// What ExportAsFixedFormat exported, by full path: the workbook, sheet, chart or range, and the pages From and To
        /// (missing for all). There is no renderer: no file is written.
        /// </summary>
        internal readonly Dictionary<string, object[]> FixedFormatFiles = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase);

        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook { get; internal set; }
        public dynamic ActiveSheet => ActiveWorkbook?.ActiveSheet;
        public dynamic ActiveChart => ActiveWorkbook?.ActiveChart;
        public Window ActiveWindow => ActiveWorkbook?.Window;
        public Sheets Sheets => ActiveWorkbook?.Sheets;
        public dynamic Selection { get; internal set; }

        public string Version { get; set; } = "16.0";
        public int Hwnd { get; set; }
        public dynamic ActiveProtectedViewWindow { get; set; }
        public string Path { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
        public string UserName { get; set; } = Environment.UserName;
        public bool EnableEvents { get; set; } = true;
        public bool ScreenUpdating { get; set; } = true;
        public bool DisplayFullScreen { get; set; }
        public bool DisplayStatusBar { get; set; } = true;
        public dynamic StatusBar { get; set; } = false;
        private XlCalculation calculation = XlCalculation.xlCalculationAutomatic;

        /// <summary>Switching back to automatic calculation recalculates, which raises AfterCalculate.</summary>
        public XlCalculation Calculation
        {
            get => calculation;
            set
            {
                bool resumed = value == XlCalculation.xlCalculationAutomatic && calculation != value;
                calculation = value;
                if (resumed) OnAfterCalculate();
            }
        }
        public bool UseSystemSeparators { get; set; } = true;
        public string DecimalSeparator { get; set; } = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        public string ThousandsSeparator { get; set; } = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
        public bool ChartDataPointTrack { get; set; } = true;

        /// <summary>
        /// True while a cell is being edited (F2 starts it, Escape ends it): the built-in command New (control 18) is
        /// disabled then, and Interactive cannot be turned off.
        /// </summary>
        private bool EditingCell => !CommandBars.FindControl(Id: 18).Enabled;

        public bool Interactive
        {
            get { return interactive; }
            set
            {
                if (!value && EditingCell) throw new InvalidOperationException("Interactive cannot be changed while a cell is being edited.");
                interactive = value;
            }
        }

        public AddIns AddIns { get; } = new AddIns();
        public COMAddIns COMAddIns { get; } = new COMAddIns();
        public CommandBars CommandBars { get; } = new CommandBars();
        public Dialogs Dialogs { get; } = new Dialogs();
        public WorksheetFunction WorksheetFunction { get; } = new WorksheetFunction();

        /// <summary>There is no window: of the keys sent, F2 starts editing the active cell and Escape ends it.</summary>
        public void SendKeys(object Keys, object Wait = null)
        {
            string keys = Convert.ToString(Keys, CultureInfo.InvariantCulture);
            if (keys == "{F2}" || keys == "{ESCAPE}") CommandBars.FindControl(Id: 18).Enabled = keys == "{ESCAPE}";
        }

        /// <summary>
        /// International[Missing]: the 1-based array of the settings, indexed by <see cref="XlApplicationInternational"/>.
        /// </summary>
        public InternationalIndexer International => new InternationalIndexer(this);

        internal Array InternationalSettings()
        {
            var settings = Array.CreateInstance(typeof(object), new[] { 16 }, new[] { 1 });
            string list = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            settings.SetValue(list, (int)XlApplicationInternational.xlListSeparator);
            settings.SetValue("{", (int)XlApplicationInternational.xlLeftBrace);
            settings.SetValue("}", (int)XlApplicationInternational.xlRightBrace);
            settings.SetValue(list == ";" ? "\\" : ",", (int)XlApplicationInternational.xlColumnSeparator);
            settings.SetValue(";", (int)XlApplicationInternational.xlRowSeparator);
            return settings;
        }

        /// <summary>Evaluates a name, reference, constant or formula on the active sheet (see <see cref="_Worksheet.Evaluate(object)"/>).</summary>
        public dynamic Evaluate(object Name) => ((Worksheet)ActiveSheet).Evaluate(Name);

        /// <summary>The cells two ranges of one sheet have in common, or null.</summary>
        public Range Intersect(Range Arg1, Range Arg2)
        {
            if (Arg1.Sheet != Arg2.Sheet) return null;
            var areas = new List<int[]>();
            foreach (int[] a in Arg1.AreaList)
                foreach (int[] b in Arg2.AreaList)
                {
                    int[] c = { Math.Max(a[0], b[0]), Math.Max(a[1], b[1]), Math.Min(a[2], b[2]), Math.Min(a[3], b[3]) };
                    if (c[0] <= c[2] && c[1] <= c[3]) areas.Add(c);
                }
            return areas.Count == 0 ? null : new Range(Arg1.Sheet, areas);
        }

        internal void ExportFixedFormat(object source, object filename, object from, object to) =>
            FixedFormatFiles[System.IO.Path.GetFullPath((string)filename)] = new[] { source, from, to };

        internal void OnWorkbookOpen(Workbook wb) { if (EnableEvents) WorkbookOpen?.Invoke(wb); }
        internal void OnWorkbookActivate(Workbook wb) { if (EnableEvents) WorkbookActivate?.Invoke(wb); }
        internal void OnWorkbookDeactivate(Workbook wb) { if (EnableEvents) WorkbookDeactivate?.Invoke(wb); }
        internal void OnWorkbookBeforeClose(Workbook wb, ref bool cancel) { if (EnableEvents) WorkbookBeforeClose?.Invoke(wb, ref cancel); }
        internal void OnSheetActivate(object sheet) { if (EnableEvents) SheetActivate?.Invoke(sheet); }
        internal void OnSheetDeactivate(object sheet) { if (EnableEvents) SheetDeactivate?.Invoke(sheet); }
        internal void OnAfterCalculate() { if (EnableEvents) AfterCalculate?.Invoke(); }

        /// <summary>A new selection raises SheetSelectionChange and the command bars' update.</summary>
        internal void OnSheetSelectionChange(object sheet, Range target)
        {
            if (EnableEvents) SheetSelectionChange?.Invoke(sheet, target);
            CommandBars.OnUpdateRaise();
        }
    }

    /// <summary>
    /// The Excel application (the co-class of <see cref="_Application"/>).
    /// </summary>
    public class Application : _Application
    {
    }

    /// <summary>
    /// Stands in for the indexed property International[…].
    /// </summary>
    public class InternationalIndexer
    {
        private readonly _Application application;

        internal InternationalIndexer(_Application application)
        {
            this.application = application;
        }

        public dynamic this[object Index] => application.InternationalSettings();
    }

    /// <summary>
    /// A workbook's window: zoom, split and scroll position, the size of its grid area in points, and its pane.
    /// </summary>
    public class Window
    {
        internal Window(Workbook book)
        {
            Book = book;
            Panes = new Panes(this);
        }

        internal Workbook Book { get; }
        public dynamic Zoom { get; set; } = 100.0;
        public int SplitRow { get; set; }
        public int SplitColumn { get; set; }
        public int ScrollRow { get; set; } = 1;
        public int ScrollColumn { get; set; } = 1;
        internal double UsableWidth { get; set; } = 960;
        internal double UsableHeight { get; set; } = 600;
        public Panes Panes { get; }
    }

    /// <summary>
    /// The panes of a window, 1-based (splitting a window into several panes is not modelled: there is one).
    /// </summary>
    public class Panes
    {
        private readonly List<Pane> items;

        internal Panes(Window window)
        {
            items = new List<Pane> { new Pane(window) };
        }

        public int Count => items.Count;

        public Pane this[int index] => items[index - 1];
    }

    /// <summary>
    /// One pane of a window.
    /// </summary>
    public class Pane
    {
        private readonly Window window;

        internal Pane(Window window)
        {
            this.window = window;
        }

        /// <summary>The cells of the active sheet that fit the window from its scroll position, at 48x15 points a cell and the zoom.</summary>
        public Range VisibleRange
        {
            get
            {
                if (!(window.Book.ActiveSheet is Worksheet sheet)) return null;
                double zoom = Convert.ToDouble(window.Zoom) / 100.0;
                int rows = Math.Max(1, (int)(window.UsableHeight / (15.0 * zoom)));
                int columns = Math.Max(1, (int)(window.UsableWidth / (48.0 * zoom)));
                return new Range(sheet, window.ScrollRow, window.ScrollColumn, window.ScrollRow + rows - 1, window.ScrollColumn + columns - 1);
            }
        }
    }

    /// <summary>
    /// The Excel add-ins (xll/xlam files) known to the application: add, enumerate. A loaded XLL is listed under its add-in
    /// name, and while installed its registered functions are worksheet functions.
    /// </summary>
    public class AddIns : IEnumerable
    {
        private readonly List<AddIn> items = new List<AddIn>();

        public AddIn Add(string Filename, object CopyFile = null)
        {
            var addIn = new AddIn { Title = System.IO.Path.GetFileNameWithoutExtension(Filename) };
            items.Add(addIn);
            return addIn;
        }

        internal void Load(AddinExpress.MSO.ADXXLLModule xll) => items.Add(new AddIn { Title = xll.AddinName, Installed = true, Xll = xll });

        /// <summary>The installed XLL that registers a worksheet function of this name, or null.</summary>
        internal AddinExpress.MSO.ADXXLLModule Registering(string function) =>
            items.Where(a => a.Installed && a.Xll != null && a.Xll.Registers(function)).Select(a => a.Xll).FirstOrDefault();

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>
    /// One Excel add-in file and whether it is installed.
    /// </summary>
    public class AddIn
    {
        internal AddinExpress.MSO.ADXXLLModule Xll;
        public string Title { get; set; }
        public bool Installed { get; set; }
    }

    /// <summary>
    /// The built-in dialogs, by <see cref="XlBuiltInDialog"/>.
    /// </summary>
    public class Dialogs
    {
        private readonly Dictionary<XlBuiltInDialog, Dialog> items = new Dictionary<XlBuiltInDialog, Dialog>();

        public Dialog this[XlBuiltInDialog index]
        {
            get
            {
                if (!items.TryGetValue(index, out Dialog dialog)) items[index] = dialog = new Dialog();
                return dialog;
            }
        }
    }

    /// <summary>
    /// A built-in dialog. There is no screen: Show reports that nothing was chosen.
    /// </summary>
    public class Dialog
    {
        public bool Show(params object[] Arguments) => false;
    }

    /// <summary>
    /// The worksheet functions the add-in calls, computed over numbers, arrays and ranges.
    /// </summary>
    public class WorksheetFunction
    {
        private static IEnumerable<double> Numbers(object argument)
        {
            if (argument is Range range) argument = range.Value2;
            if (argument is IEnumerable items && !(argument is string))
                return items.Cast<object>().SelectMany(Numbers);
            return argument is double || argument is int || argument is float || argument is long || argument is decimal
                ? new[] { Convert.ToDouble(argument) }
                : Enumerable.Empty<double>();
        }

        /// <summary>The largest number among the arguments (0 when there is none).</summary>
        public double Max(params object[] Arguments)
        {
            var numbers = Arguments.SelectMany(Numbers).ToList();
            return numbers.Count == 0 ? 0 : numbers.Max();
        }

        /// <summary>Least-squares line through the known y's (x = 1, 2, 3, … unless given): a 1-based {slope, intercept}.</summary>
        public object LinEst(object Arg1, object Arg2 = null, object Arg3 = null, object Arg4 = null)
        {
            double[] y = Numbers(Arg1).ToArray();
            double[] x = Arg2 == null || Arg2 == Type.Missing ? Enumerable.Range(1, y.Length).Select(i => (double)i).ToArray() : Numbers(Arg2).ToArray();
            double mx = x.Average(), my = y.Average();
            double slope = x.Zip(y, (a, b) => (a - mx) * (b - my)).Sum() / x.Sum(a => (a - mx) * (a - mx));
            var result = Array.CreateInstance(typeof(object), new[] { 2 }, new[] { 1 });
            result.SetValue(slope, 1);
            result.SetValue(my - slope * mx, 2);
            return result;
        }
    }
}

namespace Microsoft.Office.Core
{
    public delegate void CommandBarsUpdateEventHandler();

    /// <summary>
    /// Stands in for the Office command bars: named bars holding controls found by id; OnUpdate follows the selection. Of
    /// the built-in controls, the two the add-in uses are there: New (18) on the worksheet menu bar and Freeform (409).
    /// </summary>
    public class CommandBars
    {
        private readonly List<CommandBar> items = new List<CommandBar>();

        internal CommandBars()
        {
            this["Worksheet Menu Bar"].Controls.Add(new CommandBarControl { Id = 18 });
            this["Drawing"].Controls.Add(new CommandBarControl { Id = 409 });
        }

        public event CommandBarsUpdateEventHandler OnUpdate;

        /// <summary>A bar by name (an empty bar of that name is made when there is none yet).</summary>
        public CommandBar this[string name] => items.FirstOrDefault(b => b.Name == name) ?? Add(name);

        private CommandBar Add(string name)
        {
            var bar = new CommandBar { Name = name };
            items.Add(bar);
            return bar;
        }

        public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null)
        {
            return items.Select(b => b.FindControl(Type, Id, Tag, Visible)).FirstOrDefault(c => c != null);
        }

        internal void OnUpdateRaise() => OnUpdate?.Invoke();
    }

    /// <summary>
    /// One command bar and its controls.
    /// </summary>
    public class CommandBar
    {
        internal string Name;
        internal readonly List<CommandBarControl> Controls = new List<CommandBarControl>();

        public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null, object Recursive = null)
        {
            return Controls.FirstOrDefault(c => Id == null || Id == System.Type.Missing || c.Id == Convert.ToInt32(Id));
        }
    }

    /// <summary>
    /// A command bar control. Executing it does nothing here: the command belongs to Excel's user interface.
    /// </summary>
    public class CommandBarControl
    {
        internal int Id;
        public bool Enabled { get; set; } = true;

        public void Execute()
        {
        }
    }

    /// <summary>
    /// The COM add-ins registered with the application.
    /// </summary>
    public class COMAddIns : IEnumerable
    {
        internal readonly List<COMAddIn> Items = new List<COMAddIn>();

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    /// <summary>
    /// One COM add-in: its ProgID, description and whether it is connected.
    /// </summary>
    public class COMAddIn
    {
        public string ProgId { get; set; }
        public string Description { get; set; }
        public bool Connect { get; set; }
    }
}
