using System;
using System.Globalization;
using System.IO;
using AddinExpress.MSO;
using MimeRo;
using MimeRo.VisualizationLogic;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    /// <summary>
    /// Does the host's part for the add-in: a stand-in Excel with a workbook read from a CSV file, the two modules
    /// created and connected as the Add-in Express runtime does, the workbook and sheet events, then typed commands.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Held as object: a field of the module's type would stop the whole program from loading where the module can't.
        /// </summary>
        private static object addin;

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: ExcelHost.exe book.csv");
                return 1;
            }

            var excel = new Excel.Application();
            Excel.Workbook workbook = LoadWorkbook(excel, args[0]);
            Console.WriteLine("Workbook " + workbook.Name + " holds " + args[0] + ".");

            Run("Creating the UDFs module", () => CreateUdfs(excel));
            bool loaded = Run("Creating AddinModule", () => CreateAddin(excel));

            Run("Raising WorkbookOpen, WorkbookActivate and SheetActivate", () =>
            {
                excel.OnWorkbookOpen(workbook);
                excel.OnWorkbookActivate(workbook);
                excel.OnSheetActivate(workbook.ActiveSheet);
            });

            Console.WriteLine("Commands: a ribbon control's name, a keyboard shortcut's keys, insert <ChartTask> <ChartShape> <ChartOrientation>, quit.");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                if (!loaded)
                {
                    Console.WriteLine("The add-in is not loaded.");
                    continue;
                }
                if (words[0] == "insert" && words.Length == 4)
                {
                    Run("insert", () => Insert(workbook, words[1], words[2], words[3]));
                }
                else
                {
                    Run(words[0], () => PressOrClick(line.Trim(), words[0]));
                }
            }
            if (loaded)
            {
                Run("Unloading AddinModule (AddinBeginShutdown, AddinFinalize)", () => ((ADXModuleBase)addin).Disconnect());
            }
            return 0;
        }

        /// <summary>
        /// The first sheet gets the CSV's cells from A1: numbers as numbers, the rest as text.
        /// </summary>
        private static Excel.Workbook LoadWorkbook(Excel.Application excel, string csvPath)
        {
            Excel.Workbook workbook = excel.Workbooks.Add();
            var sheet = (Excel.Worksheet)workbook.Sheets[1];
            string[] lines = File.ReadAllLines(csvPath);
            for (int row = 0; row < lines.Length; row++)
            {
                string[] cells = lines[row].Split(',');
                for (int column = 0; column < cells.Length; column++)
                {
                    string text = cells[column].Trim();
                    if (text.Length == 0) continue;
                    double number;
                    sheet.Cells[row + 1, column + 1].Value2 = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (object)number : text;
                }
            }
            workbook.SaveAs(Path.ChangeExtension(Path.GetFullPath(csvPath), ".xlsx"));
            return workbook;
        }

        private static void CreateUdfs(Excel.Application excel)
        {
            var udfs = new UDFs();
            udfs.Connect(excel);
        }

        private static void CreateAddin(Excel.Application excel)
        {
            var module = new AddinModule();
            addin = module;
            module.Connect(excel);
        }

        /// <summary>
        /// A line equal to a keyboard shortcut's text presses that shortcut, as the keys would in Excel;
        /// otherwise its first word clicks the ribbon control of that name.
        /// </summary>
        private static void PressOrClick(string keys, string control)
        {
            if (((AddinModule)addin).SendShortcut(keys))
            {
                Console.WriteLine("Pressed.");
                return;
            }
            Click(control);
        }

        private static void Click(string control)
        {
            Console.WriteLine(((AddinModule)addin).ClickRibbonControl(control) ? "Clicked." : "The control is disabled or hidden.");
        }

        /// <summary>
        /// Selects the sheet's used cells, as a user would before inserting a chart, and inserts it.
        /// </summary>
        private static void Insert(Excel.Workbook workbook, string task, string shape, string orientation)
        {
            var sheet = (Excel.Worksheet)workbook.ActiveSheet;
            sheet.UsedRange.Select();
            ((AddinModule)addin).InsertChart((ChartTask)Enum.Parse(typeof(ChartTask), task), (ChartShape)Enum.Parse(typeof(ChartShape), shape),
                (ChartOrientation)Enum.Parse(typeof(ChartOrientation), orientation), false);
            Console.WriteLine("Charts on the sheet: " + sheet.ChartObjects().Count + ".");
        }

        /// <summary>
        /// Runs one step and prints what happened, or the exception it met.
        /// </summary>
        private static bool Run(string step, Action action)
        {
            try
            {
                action();
                Console.WriteLine(step + ": done.");
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(step + ": " + ex.GetType().Name + ": " + ex.Message);
                return false;
            }
        }
    }
}
