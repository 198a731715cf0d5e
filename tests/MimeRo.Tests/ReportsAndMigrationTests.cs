/*
 * Tests for small-multiples layout, naming and name repair on copied sheets, version migrations,
 * formula rewriting for SharePoint import and publish, and recognising a static export. Many of
 * the rules tested here are private or protected. Report objects are built with
 * GetUninitializedObject and their fields set by reflection, and the protected static helpers of
 * WorksheetCopier are exposed through the nested Copier subclass. Each test makes its own
 * Application and workbooks through NewWorkbook, so nothing carries over between tests.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using MimeRo.ExcelHandlers.WorksheetCopy;
using MimeRo.Exporting;
using MimeRo.Migration;
using MimeRo.Reporting;
using MimeRo.SharePoint;
using MimeRo.VisualizationLogic;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace MimeRo.Tests
{
    /// <summary>
    /// Reports, migrations, sheet copies, SharePoint import and static export, on the stand-in Excel. Only code below
    /// AddinModule runs here; the private rules are reached by reflection where their public callers start from the
    /// active sheet (AddinModule).
    /// </summary>
    public class ReportsAndMigrationTests
    {
        /// <summary>
        /// Covers both instance and static non-public members, so the same flags reach fields such
        /// as ratio and static methods such as ImportWorksheet.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>Opens the private rules of the sheet-copy base class.</summary>
        private class Copier : WorksheetCopier
        {
            /// <summary>
            /// These empty overrides only fill the abstract members so that Copier can be created.
            /// The tests use nothing but the wrappers below.
            /// </summary>
            protected override void UpdateTheCopiedWorksheet(OriginDestination originAndDestination) { }
            protected override IEnumerable<OriginDestination> GetOriginsAndDestinations() => new OriginDestination[0];
            /// <summary>
            /// Quoted and ToUpdate are static because the base helpers they wrap are called without
            /// an instance. Replaced needs a Copier.
            /// </summary>
            public static string Quoted(Excel.Worksheet worksheet) => GetDestinationWorksheetName(worksheet);
            public string Replaced(string fullName, string reference, string destination) => ReplaceSheetName(fullName, reference, destination);
            public static bool ToUpdate(Excel.Name name) => ShouldUpdateName(name);
        }

        /// <summary>
        /// Renames the workbook's first sheet and then adds each further sheet after the current
        /// last one, so the sheet order follows sheetNames. At least one name is required, because
        /// sheetNames[0] is read without a check.
        /// </summary>
        private static Excel.Workbook NewWorkbook(Excel.Application app, params string[] sheetNames)
        {
            Excel.Workbook workbook = app.Workbooks.Add();
            Excel.Worksheet first = workbook.Sheets[1];
            first.Name = sheetNames[0];
            for (int i = 1; i < sheetNames.Length; i++)
            {
                Excel.Worksheet sheet = workbook.Sheets.Add(After: workbook.Sheets[workbook.Sheets.Count]);
                sheet.Name = sheetNames[i];
            }
            return workbook;
        }

        // ---- Small multiples: columns and layout ----

        [Fact]
        public void SmallMultiplesTakeTheColumnCountWhoseRowsToColumnsComeNearestTheRatio()
        {
            // Only ratio and numberOfVisualizations are set, because DetermineNumberOfColumns
            // reads just these two. The constructor is skipped.
            var report = (SmallMultiples)FormatterServices.GetUninitializedObject(typeof(SmallMultiples));
            typeof(SmallMultiples).GetField("ratio", Private).SetValue(report, new Ratio(0.75));
            typeof(Report).GetField("numberOfVisualizations", Private).SetValue(report, 8);

            typeof(SmallMultiples).GetMethod("DetermineNumberOfColumns", Private).Invoke(report, null);

            // 8 charts: 4 columns (2/4) and 3 columns (3/3) lie 0.25 from 0.75, nearer than any other count; the larger, tried first, stays.
            Assert.Equal(4, report.NumberOfColumns);
        }

        [Fact]
        public void SmallMultiplesAreLaidOutInRowsOfTheColumnCount()
        {
            Excel.Workbook workbook = NewWorkbook(new Excel.Application(), "Report");
            Excel.Worksheet sheet = workbook.Sheets[1];
            var report = (SmallMultiples)FormatterServices.GetUninitializedObject(typeof(SmallMultiples));
            // The group shape at (20, 30) sets where the first chart is placed.
            report.group = sheet.Shapes.AddShape(Microsoft.Office.Core.MsoAutoShapeType.msoShapeRectangle, 20, 30, 400, 300);
            var objects = new List<Excel.ChartObject>();
            var charts = new List<Chart>();
            // Three charts of 100x80, 120x60 and 100x70 points, so neither the widths nor the
            // heights are all the same.
            foreach (double[] size in new[] { new[] { 100.0, 80 }, new[] { 120.0, 60 }, new[] { 100.0, 70 } })
            {
                Excel.ChartObject chartObject = ((Excel.ChartObjects)sheet.ChartObjects()).Add(0, 0, size[0], size[1]);
                var chart = (Chart)FormatterServices.GetUninitializedObject(typeof(PlusMinusChart));   // a horizontal chart without legend
                chart.chart = chartObject.Chart;
                objects.Add(chartObject);
                charts.Add(chart);
            }
            // Layout reads visualizations and numberOfColumns, so these fields are all the report
            // needs besides group.
            typeof(Report).GetField("visualizations", Private).SetValue(report, charts);
            typeof(SmallMultiples).GetField("numberOfColumns", Private).SetValue(report, 2);

            report.Layout();
            // In two columns, the second chart sits at 20 + 100 + 10 = 130. The first row is
            // max(80, 60) = 80 tall, so the third chart drops to 30 + 80 + 10 = 120. In three
            // columns, the third chart moves to 130 + 120 + 10 = 260 on the first row.
            var inTwoColumns = objects.ConvertAll(o => (o.Left, o.Top));
            report.ChangeNumberOfColumns(3);
            var inThreeColumns = objects.ConvertAll(o => (o.Left, o.Top));

            // 10 points between charts; a row is as tall as its tallest chart.
            Assert.Equal(new List<(double, double)> { (20, 30), (130, 30), (20, 120) }, inTwoColumns);
            Assert.Equal(new List<(double, double)> { (20, 30), (130, 30), (260, 30) }, inThreeColumns);
        }

        // ---- Copied sheets: names and references ----

        [Theory]
        [InlineData("Sales", "'Sales'")]
        [InlineData("Bob's", "'Bob''s'")]
        public void CopiedSheetIsNamedInQuotesWithInnerQuotesDoubled(string sheetName, string expected)
        {
            Excel.Workbook workbook = NewWorkbook(new Excel.Application(), sheetName);

            // Every sheet name is wrapped in single quotes, and an apostrophe inside it is
            // doubled, so "Bob's" becomes 'Bob''s'.
            Assert.Equal(expected, Copier.Quoted(workbook.Sheets[1]));
        }

        [Theory]
        [InlineData("=SERIES(Old!VI3_Name", "!VI3_", "'New'!VI3_Name")]
        [InlineData("Old!RE2_Max", "!VI3_", "Old!RE2_Max")]
        public void SeriesReferenceToTheChartsNamesMovesToTheDestinationSheet(string part, string reference, string expected)
        {
            // When the part contains the reference "!VI3_", the expected result is the destination
            // sheet followed by the reference and the rest of the name. A part without the
            // reference ("!RE2_") is expected back unchanged.
            Assert.Equal(expected, new Copier().Replaced(part, reference, "'New'"));
        }

        [Fact]
        public void OnlyHiddenChartNamesWithABrokenReferenceAreRepaired()
        {
            Excel.Workbook workbook = NewWorkbook(new Excel.Application(), "Copy");
            Excel.Worksheet sheet = workbook.Sheets[1];
            // Only this name is hidden, starts with the chart prefix and points at a sheet that
            // does not exist. The other three each miss one of these: the second points at an
            // existing sheet, the third is an ID name and the fourth is visible.
            Excel.Name broken = sheet.Names.Add("VI1_BaseColumn", "=Gone!$B$2:$B$4", false);
            Excel.Name intact = sheet.Names.Add("VI1_ComparisonColumn1", "=Copy!$C$2:$C$4", false);
            Excel.Name id = sheet.Names.Add("ZebraID", "=Gone!$A$1", false);
            Excel.Name visible = sheet.Names.Add("VI1_Title", "=Gone!$A$1", true);

            Assert.True(Copier.ToUpdate(broken));
            Assert.False(Copier.ToUpdate(intact));
            Assert.False(Copier.ToUpdate(id));
            Assert.False(Copier.ToUpdate(visible));
        }

        [Fact]
        public void TemplateSheetTakesTheFirstLetterNameFreeInBothWorkbooks()
        {
            var app = new Excel.Application();
            Excel.Workbook template = NewWorkbook(app, "Sales", "A");
            Excel.Workbook destination = NewWorkbook(app, "b");
            Excel.Worksheet sheet = template.Sheets[1];

            // Template sheets "Sales" and "A" and destination sheet "b" rule out A and B, the
            // latter even though it differs in case. "C" is then the first letter free in both
            // workbooks.
            new WorksheetRenamer(sheet, template, destination).Rename();

            Assert.Equal("C", sheet.Name);
        }

        [Fact]
        public void RestoredSheetNameGetsTheFirstFreeNumberWhenTaken()
        {
            var app = new Excel.Application();
            Excel.Workbook template = NewWorkbook(app, "Sales");
            Excel.Workbook destination = NewWorkbook(app, "SALES", "Sales 1", "Copy");
            Excel.Workbook other = NewWorkbook(app, "Copy");
            Excel.Worksheet copy = destination.Sheets["Copy"];
            Excel.Worksheet otherCopy = other.Sheets[1];

            // In the destination, "SALES" blocks "Sales" regardless of case and "Sales 1" is
            // taken, so the copy becomes "Sales 2". In the other workbook "Sales" is free and is
            // restored as is.
            new WorksheetRenamer(template.Sheets[1], template, destination).RestoreName(copy);
            new WorksheetRenamer(template.Sheets[1], template, other).RestoreName(otherCopy);

            Assert.Equal("Sales 2", copy.Name);     // "SALES" counts as taken too
            Assert.Equal("Sales", otherCopy.Name);
        }

        // ---- Migrations ----

        [Theory]
        [InlineData("2.2.5", true)]
        [InlineData("2.3.0", false)]
        [InlineData(null, false)]      // a sheet with no recorded version is left alone
        public void WorkbookNeedsMigrationWhenASheetIsOlderThanTheLastStep(string sheetVersion, bool expected)
        {
            Excel.Workbook workbook = NewWorkbook(new Excel.Application(), "Plain", "Charts");
            // Only the second sheet gets a Version property, so the check has to look past a first
            // sheet that has none.
            if (sheetVersion != null)
            {
                ((Excel.Worksheet)workbook.Sheets[2]).CustomProperties.Add("Version", sheetVersion);
            }

            // From these cases, a sheet at 2.2.5 needs migrating and one at 2.3.0 does not.
            Assert.Equal(expected, new Migrations().MigrationNeeded(workbook));
        }

        [Fact]
        public void AMissingVersionCountsAsOneBeforeEveryStep()
        {
            // A Version built from null is expected to count as older than the 2.0.0 step, so that
            // step applies.
            Assert.True(new MigrationTo_2_0_0().ShouldApply(new MimeRo.Migration.Version(null)));
        }

        [Theory]
        [InlineData("2.4.0", true)]
        [InlineData("3.0.0", true)]
        [InlineData("2.3.9", false)]   // the patch number does not count
        public void WorkbookFromANewerReleaseIsRecognised(string sheetVersion, bool expected)
        {
            Excel.Workbook workbook = NewWorkbook(new Excel.Application(), "Charts");
            ((Excel.Worksheet)workbook.Sheets[1]).CustomProperties.Add("Version", sheetVersion);

            // A sheet counts as newer when its major or minor number is above that of 2.3. 2.3.9
            // is not newer, so the patch number is ignored.
            Assert.Equal(expected, new Migrations().CheckIfNewerDocument(workbook));
        }

        [Fact]
        public void OlderUdfNameIsSplitIntoFunctionAndParameters()
        {
            // The escaped quotes make the first argument the quoted format text, and there is a
            // space before the last argument.
            const string oldSum = "=PartToWholeSum(\"#,##0\",Sheet1!VI1_Series1, 2)";

            Assert.Equal("PartToWholeSum", MigrationHelpers.GetUdfFunctionName(oldSum));
            // The arguments are split at commas and trimmed. The quoted format keeps its quotes,
            // and "2" loses its leading space.
            Assert.Equal(new List<string> { "\"#,##0\"", "Sheet1!VI1_Series1", "2" }, MigrationHelpers.GetUdfParamaters(oldSum));
            Assert.Equal(new List<string> { "VI1_Max", "0" }, MigrationHelpers.GetUdfParamaters("=MaxFromSeries(VI1_Max, 0)"));
        }

        [Theory]
        [InlineData(null, "True", KpiMeaning.PositiveIsGood)]
        [InlineData(null, "False", KpiMeaning.NegativeIsGood)]
        [InlineData("Neutral", "True", KpiMeaning.Neutral)]
        [InlineData(null, null, KpiMeaning.PositiveIsGood)]
        public void LegacyMoreIsBetterBecomesTheKpiMeaning(string kpiMeaning, string moreIsBetter, KpiMeaning expected)
        {
            var properties = new Dictionary<string, string>();
            // Keys are added only for non-null cases, so the cases also cover missing keys. An
            // explicit KpiMeaning wins over MoreIsBetter, and with neither key the result is
            // PositiveIsGood.
            if (kpiMeaning != null) properties["KpiMeaning"] = kpiMeaning;
            if (moreIsBetter != null) properties["MoreIsBetter"] = moreIsBetter;

            Assert.Equal(expected, MigrationHelpers.MigrateKpiMeaning(properties));
        }

        // ---- SharePoint import ----

        [Fact]
        public void ImportGivesPublishedNamesTheirFormulaBack()
        {
            Excel.Workbook workbook = NewWorkbook(new Excel.Application(), "Sales", "Sales_C");
            Excel.Worksheet sheet = workbook.Sheets[1];
            // These two names mark the sheet as published and record "A" as the short sheet name
            // used in the stored formulas.
            sheet.Names.Add("ZBI_SharePoint_WorksheetName", "=A", false);
            sheet.Names.Add("ZBI_SharePoint", "=\"True\"", false);
            Excel.Name published = sheet.Names.Add("VI1_Labels", "=Sales_C!$B$2:$B$5", false);
            // The real formula is kept in the name's comment. It uses the short sheet name A and
            // short series names.
            published.Comment = "=DifferenceY(A!VI1_CmpCol_1,A!VI1_ActualNW,A!VI1_Diff_Label)";
            Excel.Name unwrapped = sheet.Names.Add("VI1_ActualNW", "=Sales_C!$A$2:$A$5", false);

            typeof(SharePointImporter).GetMethod("ImportWorksheet", Private).Invoke(null, new object[] { sheet });

            // On import, the formula from the comment replaces the reference. A becomes 'Sales',
            // and the short names are expanded: CmpCol_1 to ComparisonColumn1, ActualNW to Actual
            // and Diff_Label to DifferenceLabel.
            Assert.Equal("=DifferenceY('Sales'!VI1_ComparisonColumn1,'Sales'!VI1_Actual,'Sales'!VI1_DifferenceLabel)",
                (string)published.RefersTo);
            // A name without a comment keeps its reference unchanged.
            Assert.Equal("=Sales_C!$A$2:$A$5", (string)unwrapped.RefersTo);
        }

        [Fact]
        public void PublishedFormulasTakeTheListSeparatorOutsideTheirStrings()
        {
            // ReplaceSeparatorIfNeeded is private and static, so it is invoked with a null target.
            MethodInfo replace = typeof(SharePointPublisher).GetMethod("ReplaceSeparatorIfNeeded", Private);

            // The commas between arguments are expected to become the given ";", while the quoted
            // strings come through unchanged.
            Assert.Equal("=F(\"a\";5;\"b\")", replace.Invoke(null, new object[] { "=F(\"a\",5,\"b\")", ";" }));
        }

        // ---- Static export ----

        [Fact]
        public void StaticExportIsRecognisedByItsSheetMarker()
        {
            var app = new Excel.Application();
            Excel.Workbook exported = NewWorkbook(app, "Charts", "Data");
            ((Excel.Worksheet)exported.Sheets[2]).Names.Add("ZBI_StaticExport", "=\"True\"", false);

            Assert.True(StaticExcelExporter.IsStaticExportDocument(exported));
            Assert.False(StaticExcelExporter.IsStaticExportDocument(NewWorkbook(app, "Charts")));
            // A null workbook is expected to return false rather than throw.
            Assert.False(StaticExcelExporter.IsStaticExportDocument(null));
        }
    }
}
