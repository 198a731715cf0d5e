/*
 * Tests that run small worksheets through the chart pipeline. A selection is written to a new
 * sheet and read by SourceDataReader into a zero-based object table. RowsAndColumnsHandler sorts
 * that table into categories, text rows and series, and SeriesColumnFactory turns it into
 * SeriesColumn objects. Later tests check steps further on: saved properties read back by
 * VisualizationData, ColumnData parsing, label and fill styling, axis setup, the portfolio series
 * constructor and custom sheet properties. Each test makes its own Application and workbook
 * through NewSheet, so tests share only the read-only alias list and the two sample tables.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using MimeRo.DataParsing;
using MimeRo.DataParsing.ColumnTypes;
using MimeRo.DataParsing.RowAndColumnParsers;
using MimeRo.DataParsing.VisualizationData;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.ExceptionHandling;
using MimeRo.Helpers;
using MimeRo.Localizations;
using MimeRo.Standards;
using MimeRo.VisualizationLogic;
using MimeRo.VisualizationLogic.SeriesConstructors;
using Xunit;
using CategoriesLocation = MimeRo.DataParsing.VisualizationData.VisualizationDataOrganizer.CategoriesLocation;
using ChartScenario = MimeRo.Constants.ChartConstant.Scenario;
using Style = MimeRo.Standards.Style;

namespace MimeRo.Tests
{
    /// <summary>
    /// The chart engine below AddinModule: reading a selection, sorting it into categories and
    /// series, and the series a constructor writes onto a stand-in chart.
    /// </summary>
    public class ChartEngineTests
    {
        /// <summary>The scenario aliases as StyleHelpers.LoadScenarioAliases builds them.</summary>
        private static readonly List<string> Aliases = new List<string>
        {
            "PY", "LY", "VJ", "AC", "ACT", "ACTUAL", "IST", "BU", "BUD", "TGT", "PLAN", "PL", "BP", "BUDGET", "FC", "LE", "RE", "X", "-"
        };

        /// <summary>Categories down column A, scenario headers across row 1.</summary>
        private static readonly object[][] ColumnsTable =
        {
            new object[] { null, "AC", "PY" },
            new object[] { "Jan", 10.0, 8.0 },
            new object[] { "Feb", 12.0, 9.0 },
            new object[] { "Mar", 11.0, 10.0 },
        };

        /// <summary>The same data turned: categories across row 1, scenarios down column A.</summary>
        private static readonly object[][] RowsTable =
        {
            new object[] { null, "Jan", "Feb", "Mar" },
            new object[] { "AC", 10.0, 12.0, 11.0 },
            new object[] { "PY", 8.0, 9.0, 10.0 },
        };

        /// <summary>
        /// Starts a new Excel Application on each call and adds a workbook to it, so no two tests
        /// ever write to the same sheet.
        /// </summary>
        private static Worksheet NewSheet()
        {
            var application = new Application();
            return (Worksheet)application.Workbooks.Add().ActiveSheet;
        }

        /// <summary>Writes the rows from the top-left cell and returns the range they fill.</summary>
        private static Range Write(Worksheet sheet, object[][] rows, int top = 1, int left = 1)
        {
            // Excel cells are 1-based, so with the default top and left of 1, rows[0][0] lands in
            // A1 and rows[r][c] lands in row 1 + r, column 1 + c.
            for (int r = 0; r < rows.Length; r++)
            {
                for (int c = 0; c < rows[r].Length; c++)
                {
                    sheet.Cells[top + r, left + c].Value2 = rows[r][c];
                }
            }

            // The width comes from rows[0] only, so every row is expected to be as wide as the
            // first. For example, ColumnsTable written at 1,1 is 4 rows by 3 columns and gives
            // A1:C4.
            return sheet.Range[sheet.Cells[top, left], sheet.Cells[top + rows.Length - 1, left + rows[0].Length - 1]];
        }

        /// <summary>
        /// DetermineRowAndColumnProperties has to run before the tests read categoriesLocation,
        /// numberOfTextRows, numberOfSeries, IsSeries or IsCategoriesClass. The orientation is
        /// always horizontal and the options always None, so only the task changes between cases.
        /// </summary>
        private static RowsAndColumnsHandler Classify(object[,] data, ChartTask task = ChartTask.VarianceACT)
        {
            var handler = new RowsAndColumnsHandler(data, Aliases, task, ChartOrientation.Horizontal, ChartOptions.None);
            handler.DetermineRowAndColumnProperties();
            return handler;
        }

        /// <summary>
        /// Gives each scenario of the style its own alias list. SeriesColumnFactory maps a column
        /// header to a scenario through these lists, so a header such as "Budget" can only resolve
        /// to Target if "BUDGET" is in the target list.
        /// </summary>
        private static Style StyleWithAliases()
        {
            var style = new Style();
            style.actual.aliases = new List<string> { "AC", "ACT", "ACTUAL", "IST" };
            style.target.aliases = new List<string> { "BU", "BUD", "TGT", "PLAN", "PL", "BP", "BUDGET" };
            style.forecast.aliases = new List<string> { "FC", "LE", "RE" };
            style.previousYear.aliases = new List<string> { "PY", "LY", "VJ" };
            return style;
        }

        [Fact]
        public void SelectionIsReadIntoAZeroBasedTableWithTrimmedTextAndBlanksAsNull()
        {
            // The top-left cell holds only spaces and the first header is padded, so the test
            // covers both blank-to-null and trimming. Numbers are written as doubles and are
            // expected back unchanged.
            var sheet = NewSheet();
            Range selection = Write(sheet, new[]
            {
                new object[] { "  ", " AC ", "PY" },
                new object[] { "Jan", 10.0, 8.0 },
            });

            object[,] data = SourceDataReader.ReadIntoMemory(selection);

            Assert.Equal(new[] { 2, 3 }, new[] { data.GetLength(0), data.GetLength(1) });
            Assert.Null(data[0, 0]);
            Assert.Equal("AC", data[0, 1]);
            Assert.Equal("Jan", data[1, 0]);
            Assert.Equal(10.0, data[1, 1]);
        }

        [Fact]
        public void DateFormattedCellsAreReadAsDates()
        {
            var sheet = NewSheet();
            Range cell = sheet.Range["A1"];
            // The cell holds a plain number, and only its number format marks it as a date. The
            // assertion expects the reader to return a DateTime rather than a double.
            cell.Value2 = 45292.0;
            cell.NumberFormat = "dd/mm/yyyy";

            object[,] data = SourceDataReader.ReadIntoMemory(cell);

            Assert.Equal(new DateTime(2024, 1, 1), data[0, 0]);
        }

        [Fact]
        public void AreasOfEqualHeightAreJoinedSideBySideAndOfEqualWidthStacked()
        {
            var sheet = NewSheet();
            Write(sheet, ColumnsTable);

            // A1:A4 and C1:C4 are both 4 rows tall, so they are expected side by side as a 4 by 2
            // table whose second column is sheet column C. A1:C1 and A3:C4 are both 3 wide, so
            // they are expected stacked as 1 + 2 = 3 rows, which makes table row 1 sheet row 3
            // ("Feb").
            object[,] sideBySide = SourceDataReader.ReadIntoMemory(sheet.Range["A1:A4,C1:C4"]);
            object[,] stacked = SourceDataReader.ReadIntoMemory(sheet.Range["A1:C1,A3:C4"]);

            Assert.Equal(new[] { 4, 2 }, new[] { sideBySide.GetLength(0), sideBySide.GetLength(1) });
            Assert.Equal("PY", sideBySide[0, 1]);
            Assert.Equal(10.0, sideBySide[3, 1]);
            Assert.Equal(new[] { 3, 3 }, new[] { stacked.GetLength(0), stacked.GetLength(1) });
            Assert.Equal("Feb", stacked[1, 0]);
        }

        [Fact]
        public void AreasThatShareNeitherHeightNorWidthAreRefused()
        {
            var sheet = NewSheet();
            Write(sheet, ColumnsTable);

            // A1:B2 is 2 by 2 and D1:D3 is 3 by 1. They match in neither height nor width, so the
            // reader is expected to throw InsertionException rather than return a table.
            var error = Assert.Throws<InsertionException>(() => SourceDataReader.ReadIntoMemory(sheet.Range["A1:B2,D1:D3"]));

            Assert.Equal(Notifications.IncorrectRangeLengths, error.DialogMessage);
            // This also catches the case where the localized notification text is empty, which the
            // equality check above would let through.
            Assert.False(string.IsNullOrEmpty(error.DialogMessage));
        }

        // The task picks the handler: one case for each that a horizontal chart gets (variance, part-to-whole, general).
        [Theory]
        [InlineData(ChartTask.VarianceACT)]
        [InlineData(ChartTask.PartToWhole)]
        [InlineData(ChartTask.Portfolio)]
        public void CategoriesInAColumnMakeTheOtherColumnsSeriesUnderOneHeaderRow(ChartTask task)
        {
            var sheet = NewSheet();
            // Column A holds text and row 1 holds scenario headers, so the handler is expected to
            // find categories in a column, one text row and two series. IsSeries is 1-based, which
            // is why the indices come from Enumerable.Range(1, 3).
            var handler = Classify(SourceDataReader.ReadIntoMemory(Write(sheet, ColumnsTable)), task);

            Assert.Equal(CategoriesLocation.Columns, handler.categoriesLocation);
            Assert.Equal(1, handler.numberOfTextRows);
            Assert.Equal(2, handler.numberOfSeries);
            Assert.Equal(new[] { false, true, true }, Enumerable.Range(1, 3).Select(handler.IsSeries));
        }

        [Theory]
        [InlineData(ChartTask.VarianceACT)]
        [InlineData(ChartTask.PartToWhole)]
        [InlineData(ChartTask.Portfolio)]
        public void CategoriesInARowMakeTheOtherRowsSeries(ChartTask task)
        {
            var sheet = NewSheet();
            // The transposed table puts the categories along row 1. Rows 2 and 3 (AC, PY) are then
            // the series, and row 1 is still the single text row.
            var handler = Classify(SourceDataReader.ReadIntoMemory(Write(sheet, RowsTable)), task);

            Assert.Equal(CategoriesLocation.Rows, handler.categoriesLocation);
            Assert.Equal(1, handler.numberOfTextRows);
            Assert.Equal(new[] { false, true, true }, Enumerable.Range(1, 3).Select(handler.IsSeries));
        }

        [Fact]
        public void ASparseTextColumnBeforeTheCategoriesIsTheirClass()
        {
            // Column A names a region only on the first row of each group and leaves the rows
            // below it null. That sparse text column is expected to be the class of the categories
            // in column B, while C and D are the series.
            var handler = Classify(new object[,]
            {
                { null, null, "AC", "PY" },
                { "North", "Jan", 10.0, 8.0 },
                { null, "Feb", 12.0, 9.0 },
                { "South", "Jan", 11.0, 10.0 },
                { null, "Feb", 11.0, 10.0 },
            });

            Assert.Equal(new[] { true, false, false, false }, Enumerable.Range(1, 4).Select(handler.IsCategoriesClass));
            Assert.Equal(new[] { false, false, true, true }, Enumerable.Range(1, 4).Select(handler.IsSeries));
        }

        [Fact]
        public void NumbersWithoutTextAreAllSeriesWithoutHeaders()
        {
            // With no text anywhere there is no header row, and every column counts as a series,
            // the first one included.
            var handler = Classify(new object[,] { { 1.5, 10.0, 8.0 }, { 2.5, 12.0, 9.0 }, { 3.5, 11.0, 10.0 } });

            Assert.Equal(0, handler.numberOfTextRows);
            Assert.Equal(3, handler.numberOfSeries);
        }

        [Fact]
        public void SeriesColumnsTakeTheirScenarioFromTheHeaderAndTextColumnsAreNoSeries()
        {
            var sheet = NewSheet();
            // Written at B2, so sheet addresses differ from table indices. The headers mix cases
            // ("py", "Budget") to show that matching ignores case.
            Range selection = Write(sheet, new[]
            {
                new object[] { null, "AC", "py", "Budget", "FC" },
                new object[] { "Jan", 10.0, 8.0, 9.0, 11.0 },
                new object[] { "Feb", 12.0, 9.0, 9.0, 13.0 },
            }, 2, 2);
            // From B2, not A1: the series ranges are the sheet's own, not relative to the selection.
            object[,] data = SourceDataReader.ReadIntoMemory(selection);
            // The factory gets both the table and the selection it came from. The table is used to
            // read headers and values, and the selection is used to build ranges on the sheet.
            var factory = new SeriesColumnFactory(selection, CategoriesLocation.Columns, ChartTask.VarianceACT, ChartOptions.None, 1, StyleWithAliases(), Aliases, data);

            // GetSeriesColumn takes a 1-based column index, so indices 1 to 5 cover every column
            // of the table.
            SeriesColumn[] columns = Enumerable.Range(1, 5).Select(i => factory.GetSeriesColumn(i, 4)).ToArray();

            // Column 1 holds the categories, so no SeriesColumn is expected for it. The other
            // headers come back upper-cased ("py" becomes "PY", "Budget" becomes "BUDGET") and map
            // to their scenarios through the style's alias lists.
            Assert.Null(columns[0]);
            Assert.Equal(new[] { "AC", "PY", "BUDGET", "FC" }, columns.Skip(1).Select(c => c.header));
            Assert.Equal(new[] { "Actual", "PreviousYear", "Target", "Forecast" }, columns.Skip(1).Select(c => c.scenario.ToString()));
            // Table column 2 is sheet column D because the selection starts at B. Its values sit
            // in rows 3 to 4 below the header row 2, giving $D$3:$D$4.
            Assert.Equal("$D$3:$D$4", columns[2].columnRange.get_Address());
        }

        [Fact]
        public void TurnedDataGivesRowRangesAsSeries()
        {
            var sheet = NewSheet();
            Range selection = Write(sheet, RowsTable);
            var factory = new SeriesColumnFactory(selection, CategoriesLocation.Rows, ChartTask.VarianceACT, ChartOptions.None, 1, StyleWithAliases(), Aliases, SourceDataReader.ReadIntoMemory(selection));

            // With categories in a row, index 3 picks the third table row (the PY row, sheet row
            // 3). Its range runs over B to D and leaves out the label cell in A.
            SeriesColumn previousYear = factory.GetSeriesColumn(3, 2);

            Assert.Equal(ChartScenario.PreviousYear, previousYear.scenario);
            Assert.Equal("$B$3:$D$3", previousYear.columnRange.get_Address());
        }

        [Fact]
        public void SavedChartDataIsReadBackWithScenariosAndOrientation()
        {
            var sheet = NewSheet();
            Range selection = Write(sheet, ColumnsTable);
            var factory = new SeriesColumnFactory(selection, CategoriesLocation.Columns, ChartTask.VarianceACT, ChartOptions.None, 1, StyleWithAliases(), Aliases, SourceDataReader.ReadIntoMemory(selection));
            // The "B" and "C1" keys hold the serialized base and first comparison columns.
            // "DataOrientation" says Rows even though the factory was built for columns, so the
            // assertion shows that the orientation is read from this property. No key for a second
            // segment is given, so HasSecondSegment is expected to be false.
            var properties = new Dictionary<string, string>
            {
                { "B", factory.GetSeriesColumn(3, 2).ToString() },
                { "C1", factory.GetSeriesColumn(2, 2).ToString() },
                { "HasCategories", "True" },
                { "DataOrientation", "Rows" },
            };

            var data = new VisualizationData(properties);

            Assert.Equal(ChartScenario.PreviousYear, data.BaseColumn.scenario);
            Assert.Equal("AC", data.ComparisonColumn1.header);
            Assert.True(data.HasCategories && data.HasBase && !data.HasSecondSegment);
            Assert.Equal(CategoriesLocation.Rows, data.Orientation);
        }

        private static MimeRo.DataParsing.Data.ColumnData Column(params object[] values)
        {
            // Fills the column cell by cell, then runs Parse with the shared aliases.
            // AreCategories, GetFirstScenarioHeaderIndex and ContainsARangeOfInts are only asked
            // after Parse has run.
            var column = new MimeRo.DataParsing.Data.ColumnData(values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                column[i] = values[i];
            }

            column.Parse(Aliases);
            return column;
        }

        [Fact]
        public void CategoriesAreFoundByTheNamedFormOfAreCategories()
        {
            var months = Column("Jan", "Feb", "Mar");
            var years = Column(2021.0, 2022.0, 2023.0);

            // Month names and a run of consecutive years both count as categories on their own.
            // The same years are refused once a column of categories is passed as dataAbove.
            Assert.True(months.AreCategories(false, -1, previousDataIsEmpty: false, dataAbove: null));
            Assert.True(years.AreCategories(false, -1, previousDataIsEmpty: false, dataAbove: null));
            Assert.False(years.AreCategories(false, -1, previousDataIsEmpty: false, dataAbove: months));
        }

        [Fact]
        public void ScenarioHeadersInAnyCaseAndRunsOfYearsInEitherDirectionAreFound()
        {
            // "ac" is found despite its case, and its index of 1 shows the index is zero-based
            // ("Region" is 0). A descending run 2023, 2022, 2021 counts as a range, but the jump
            // from 2022 to 2020 breaks it.
            Assert.Equal(1, Column("Region", "ac", "py").GetFirstScenarioHeaderIndex());
            Assert.True(Column(2023.0, 2022.0, 2021.0).ContainsARangeOfInts);
            Assert.False(Column(2023.0, 2022.0, 2020.0).ContainsARangeOfInts);
        }

        [Fact]
        public void LabelsAndFillsWithoutLabelFontSettingsOrScenarioTakePlainDefaults()
        {
            var sheet = NewSheet();
            Write(sheet, new[] { new object[] { 1.0, 2.0 } });
            // A chart with one series over A1:B1 is enough to receive data labels and a fill. The
            // plain new Style sets no label font and no scenario.
            Microsoft.Office.Interop.Excel.Chart chart = sheet.ChartObjects().Add(0, 0, 300, 200).Chart;
            Series series = chart.SeriesCollection().NewSeries();
            series.Values = sheet.Range["A1:B1"];

            series.ApplyDataLabels(new Style());
            StyleApplicator.ApplyColorToSeries(series, Color.Red);

            // With no font settings in the style, the labels are expected in Calibri, not italic.
            // The fill is expected to be visible, and its RGB is compared with the ARGB integer of
            // Color.Red.
            dynamic font = series.DataLabels().Format.TextFrame2.TextRange.Font;
            Assert.Equal("Calibri", font.Name);
            Assert.Equal(MsoTriState.msoFalse, font.Italic);
            Assert.Equal(MsoTriState.msoTrue, series.Format.Fill.Visible);
            Assert.Equal(Color.Red.ToArgb(), series.Format.Fill.ForeColor.RGB);
        }

        [Fact]
        public void ALabelThresholdBelowZeroHidesLabelsByItsMagnitude()
        {
            // CalculateFormat is private and static, so it is looked up with these flags and
            // invoked with a null target.
            MethodInfo calculateFormat = typeof(FormatHelpers).GetMethod("CalculateFormat", BindingFlags.NonPublic | BindingFlags.Static);

            // The result has two conditional sections with the same bound, positive and negative.
            // Each section uses the base format "0", and the negative one has a minus sign in
            // front.
            Assert.Equal("[>=6]0;[<=-6]-0", calculateFormat.Invoke(null, new object[] { -3.7, "0" }));
        }

        [Fact]
        public void HidingAFirstPointLegendLeavesTheChartItsHeight()
        {
            const BindingFlags instance = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            // GetUninitializedObject builds the chart without running its constructor. The test
            // then sets chart directly, and sets chartShape and legendType on the base Chart class
            // through reflection, because they are not public.
            var partToWhole = (PartToWholeChart)FormatterServices.GetUninitializedObject(typeof(PartToWholeChart));
            partToWhole.chart = NewSheet().ChartObjects().Add(0, 0, 300, 200).Chart;
            typeof(MimeRo.VisualizationLogic.Chart).GetField("chartShape", instance).SetValue(partToWhole, ChartShape.Bar);
            typeof(MimeRo.VisualizationLogic.Chart).GetField("legendType", instance).SetValue(partToWhole, LegendType.FirstPoint);

            partToWhole.HideFirstPointLegend();

            // The chart object was created 200 points tall. The assertion checks that hiding a
            // first-point legend on a Bar chart leaves the chart area at that height.
            Assert.Equal(200, partToWhole.chart.ChartArea.Height);
        }

        [Fact]
        public void PortfolioConstructorAddsOneLabelledBubbleSeriesPerRowThenTheHiddenMaxAndMinHelpers()
        {
            var sheet = NewSheet();
            Write(sheet, new[]
            {
                new object[] { "North", 1.0, 2.0, 3.0 },
                new object[] { "South", 4.0, 5.0, 6.0 },
            });
            Microsoft.Office.Interop.Excel.Chart chart = sheet.ChartObjects().Add(0, 0, 300, 200).Chart;
            // "VI0_" is passed as the constructor's prefix, and the helper series below refer to
            // sheet names that start with the same text.
            var constructor = new PortfolioConstructor("VI0_", chart);

            // Each data series gets a name, three single-cell ranges from its row and a colour.
            // The later check on the South series shows that the third range (column C) becomes
            // its Values.
            constructor.AddSeries("North", sheet.Range["B1"], sheet.Range["C1"], sheet.Range["D1"], Color.Red);
            constructor.AddSeries("South", sheet.Range["B2"], sheet.Range["C2"], sheet.Range["D2"], Color.Red);
            constructor.AddMaxSeries("Max", "'Sheet1'!VI0_MAXX", "'Sheet1'!VI0_MAXY", "'Sheet1'!VI0_MAXSize");
            // The Min helper takes its X and Y from MIN names but is given the same size name as
            // the Max helper. The assertion on BubbleSizes expects exactly that name.
            constructor.AddMaxSeries("Min", "'Sheet1'!VI0_MINX", "'Sheet1'!VI0_MINY", "'Sheet1'!VI0_MAXSize");

            SeriesCollection seriesCollection = chart.SeriesCollection();
            // SeriesCollection.Item is 1-based, so the indices run from 1 to Count.
            List<Series> series = Enumerable.Range(1, seriesCollection.Count).Select(i => seriesCollection.Item(i)).ToList();
            Assert.Equal(new[] { "North", "South", "Max", "Min" }, series.Select(s => s.Name));
            Assert.Equal("$C$2", ((Range)series[1].Values).get_Address());
            Assert.Equal("'Sheet1'!VI0_MINX", series[3].XValues);
            Assert.Equal("'Sheet1'!VI0_MAXSize", series[3].BubbleSizes);
            // The data series are expected to be labelled by series name, centred, without their
            // value. The Max helper is expected to have no visible fill.
            dynamic labels = series[0].DataLabels();
            Assert.True(labels.ShowSeriesName);
            Assert.False(labels.ShowValue);
            Assert.Equal(Microsoft.Office.Interop.Excel.XlDataLabelPosition.xlLabelPositionCenter, labels.Position);
            Assert.Equal(MsoTriState.msoFalse, series[2].Format.Fill.Visible);
        }

        [Fact]
        public void APrimaryValueAxisIsLeftForScalingOnly()
        {
            var sheet = NewSheet();
            Microsoft.Office.Interop.Excel.Chart chart = sheet.ChartObjects().Add(0, 0, 300, 200).Chart;
            // Takes the primary value axis of a fresh chart. SetPrimaryValueAxis is then expected
            // to remove its tick marks, reverse the plot order on request and set both units to
            // 0.001.
            Axis axis = chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary);

            axis.SetPrimaryValueAxis(reversePlotOrder: true);

            Assert.Equal(XlTickMark.xlTickMarkNone, axis.MajorTickMark);
            Assert.True(axis.ReversePlotOrder);
            Assert.Equal(0.001, axis.MajorUnit);
            Assert.Equal(0.001, axis.MinorUnit);
        }

        [Fact]
        public void StoredChartPropertiesAreFoundByExactNameOnTheGivenSheet()
        {
            var sheet = NewSheet();
            // Two chart keys (VI3 and DA3) are mixed with a count property and DH3_1, whose name
            // also carries the chart number.
            sheet.CustomProperties.Add("VI3", "ChartTask:Portfolio");
            sheet.CustomProperties.Add("DA3", "HasTitle:False");
            sheet.CustomProperties.Add("VisualizationCount", "3");
            sheet.CustomProperties.Add("DH3_1", "Index:1");

            Dictionary<string, string> stored = CustomPropertiesHelpers.GetAllChartCustomPropertiesAndData(sheet);

            // Only VI3 and DA3 are expected in the collected set, so DH3_1 is not picked up by
            // prefix. The keys are sorted so the comparison does not depend on enumeration order.
            Assert.Equal(new[] { "DA3", "VI3" }, stored.Keys.OrderBy(k => k));
            // ParseChartProperties("3") reads VI3 and splits "ChartTask:Portfolio" at the colon
            // into key and value.
            Assert.Equal("Portfolio", CustomPropertiesHelpers.ParseChartProperties("3", sheet)["ChartTask"]);
            Assert.Equal("3", CustomPropertiesHelpers.GetCustomPropertyValue(sheet, "VisualizationCount"));
            // A property that does not exist is expected to give null rather than an exception.
            Assert.Null(CustomPropertiesHelpers.GetCustomPropertyValue(sheet, "VI4"));
        }
    }
}
