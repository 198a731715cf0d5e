/*
 * Tests the calculations behind the worksheet functions without going through the functions
 * themselves. Small object[,] ranges are built with Column or Row and wrapped in a DataHandler
 * from DataHandlerFactory. Results are flattened with Cells and compared cell by cell. Private
 * helpers of UDFs.XLLContainer are reached by reflection through Body. Empty cells are modelled as
 * null, Excel errors as xlErrorNA, and omitted worksheet arguments as Type.Missing.
 */
using System;
using System.Linq;
using System.Reflection;
using AddinExpress.MSO;
using MimeRo.DataParsing.UDFDataHandling;
using MimeRo.Helpers;
using MimeRo.VisualizationLogic;
using Xunit;

namespace MimeRo.Tests
{
    /// <summary>
    /// The computation under each family of worksheet functions. The functions themselves run
    /// through UDFWrapper.SafelyRunUdf, which reaches AddinModule (not loadable under Mono), so these
    /// tests call the data handlers, UDFHelpers and the private helpers the function bodies call.
    /// </summary>
    public class UdfComputationTests
    {
        /// <summary>
        /// A single boxed error value is reused; the assertions compare it with Equals, not by
        /// reference.
        /// </summary>
        private static readonly object NA = ADXExcelError.xlErrorNA;

        /// <summary>
        /// Builds an n-by-1 range, the shape of a single worksheet column.
        /// </summary>
        private static object[,] Column(params object[] values)
        {
            var array = new object[values.Length, 1];
            for (int i = 0; i < values.Length; i++)
            {
                array[i, 0] = values[i];
            }
            return array;
        }

        /// <summary>
        /// Builds a 1-by-n range, the shape of a single worksheet row.
        /// </summary>
        private static object[,] Row(params object[] values)
        {
            var array = new object[1, values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                array[0, i] = values[i];
            }
            return array;
        }

        private static object[] Cells(object[,] array)
        {
            // A two-dimensional array enumerates in row-major order, so a column reads top to
            // bottom and a row left to right.
            return array.Cast<object>().ToArray();
        }

        /// <summary>
        /// Calls a private helper of UDFs.XLLContainer, picked by name and argument count.
        /// </summary>
        private static T Body<T>(string name, params object[] arguments)
        {
            // Single throws if no method, or more than one, has this name and argument count, so
            // adding a same-arity overload breaks the lookup.
            MethodInfo method = typeof(UDFs.XLLContainer).GetMethods(BindingFlags.NonPublic | BindingFlags.Static)
                .Single(m => m.Name == name && m.GetParameters().Length == arguments.Length);
            // Arguments are boxed as written, so an int literal reaches the method as int. An
            // exception thrown inside the helper arrives wrapped in TargetInvocationException.
            return (T)method.Invoke(null, arguments);
        }

        [Fact]
        public void VarianceActSplitsTheCurrentSegmentIntoPositiveAndNegativeBars()
        {
            var baseValues = Column(100.0, 100.0, 100.0, 100.0);
            var act = Column(120.0, 80.0, null, null);
            var fc = Column(null, null, 90.0, 130.0);
            DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(act);
            // Segment number 2 selects the second scenario, here the forecast column.
            dh.SetSegments(2, -1, -1, act, fc, null, baseValues);

            // Assert.Same checks reference identity: the handler keeps the caller's array rather
            // than a copy of it.
            Assert.Same(fc, dh.currentSegment);
            // Rows outside the forecast segment (0 and 1) get the integer 0.
            Assert.Equal(new object[] { 0, 0, 0.0, 30.0 }, Cells(dh.GetAbsoluteDifferenceBetween(dh.currentSegment, baseValues)));
            // With the operands swapped, row 2 gives 100 - 90 = 10, and row 3's 100 - 130 comes
            // out as 0.0, so negative differences are floored at zero.
            Assert.Equal(new object[] { 0, 0, 10.0, 0.0 }, Cells(dh.GetAbsoluteDifferenceBetween(baseValues, dh.currentSegment)));
        }

        [Theory]
        [InlineData(LabelDensity.Full, new object[] { null, 5.0, -3.0, 8.0, 2.0 })]
        [InlineData(LabelDensity.None, new object[] { null, null, null, null, null })]
        [InlineData(LabelDensity.FirstLast, new object[] { null, 5.0, null, null, 2.0 })]
        [InlineData(LabelDensity.MinMax, new object[] { null, null, -3.0, 8.0, null })]
        [InlineData(LabelDensity.FirstLastAndMinMax, new object[] { null, 5.0, -3.0, 8.0, 2.0 })]
        [InlineData(LabelDensity.Last, new object[] { null, null, null, null, 2.0 })]
        public void PlusMinusLabelsKeepWhatTheDensityAsksFor(LabelDensity density, object[] expected)
        {
            // The PlusMinus labels call passes no missing value: cleared labels become null, like
            // the rows without data.
            var labels = Column(null, 5.0, -3.0, 8.0, 2.0);
            // MinIndex gives 2 (the -3) and MaxIndex gives 3 (the 8). FirstLast keeps rows 1 and 4
            // because the null in row 0 is not a first value.
            var dh = DataHandlerFactory.CreateDataHandlerFromValues(labels);

            Assert.Equal(expected, Cells(UDFHelpers.LabelsDensity(labels, density, dh.MinIndex(labels), dh.MaxIndex(labels))));
        }

        [Theory]
        [InlineData(true, 20.0)]
        [InlineData(false, 25.0)]
        public void PlusMinusDeviationsAreAbsoluteOrRelativeToTheBase(bool absolute, double expected)
        {
            // Absolute mode gives 100 - 80 = 20; relative mode gives (100 - 80) / 80 * 100 = 25.
            // Row 1 has no comparison value and yields 0.0.
            var comparison = Column(100.0, null);
            var baseValues = Column(80.0, 50.0);
            var dh = DataHandlerFactory.CreateDataHandlerFromValues(comparison, absolute);

            Assert.Equal(expected, dh.GetDifference(comparison, baseValues, 0));
            Assert.Equal(0.0, dh.GetDifference(comparison, baseValues, 1));
        }

        [Fact]
        public void PlusMinusDotYValuesSitMidwayBetweenCategoriesOnTheLog2Axis()
        {
            var values = Column(1.0, 2.0, 3.0);
            // For three inputs the y values are 2^0.5, 2^1.5 and 2^2.5 (about 1.414, 2.828,
            // 5.657), so on a base-2 log axis each one falls halfway between two categories.
            var yValues = Cells(UDFHelpers.CalculateLogaritmicYValues(values)).Cast<double>().ToArray();

            Assert.Equal(3, yValues.Length);
            for (int i = 0; i < yValues.Length; i++)
            {
                Assert.Equal(i + 0.5, Math.Log(yValues[i], 2), 12);
            }
        }

        [Fact]
        public void VarianceAreaHighlightsOnlyMatchingCategoriesInsideTheSegment()
        {
            var categories = Column("Jan", "Feb", "Mar", "Feb");
            var act = Column(10.0, 20.0, null, null);
            var fc = Column(null, null, 30.0, 40.0);
            var dh = DataHandlerFactory.CreateDataHandlerFromValues(act);
            // Segment 1 is the actual column, which covers rows 0 and 1.
            dh.SetSegments(1, -1, -1, act, fc, null, Column(15.0, 15.0, 15.0, 15.0));

            var february = dh.GetHighlightIndexes("Feb", categories).ToList();
            Assert.Equal(new[] { 1, 3 }, february);
            // "Feb" matches rows 1 and 3, but only row 1 lies inside the actual segment.
            Assert.Equal(new[] { true, false }, february.Select(dh.IsHighlightInCurrentSegment));
            // Both "-1" and a category that is not in the list give null, not an empty sequence.
            Assert.Null(dh.GetHighlightIndexes("-1", categories));
            Assert.Null(dh.GetHighlightIndexes("May", categories));
            Assert.False(dh.IsHighlightInCurrentSegment(-1));
        }

        [Fact]
        public void PartToWholeSumsPresentColumnsAndCountsNonNumbersAsZero()
        {
            var value1 = Column(10.0, -4.0, NA);
            var value2 = Column(5.0, "6", null);
            var missing = Column(Type.Missing, Type.Missing, Type.Missing);
            var afterMissing = Column(100.0, 100.0, 100.0);
            // Collection stops at the first Type.Missing column, so afterMissing is left out even
            // though it holds data.
            var present = UDFHelpers.GetPresentColumns(value1, value2, missing, afterMissing, missing, missing, missing, missing);

            Assert.Equal(new[] { value1, value2 }, present);
            // Row 0 sums 10 + 5 = 15; row 2 holds only an error and a blank and sums to 0.0.
            Assert.Equal(new object[] { 15.0, 6.0, 0.0 }, Cells(Body<object[,]>("CreatePartToWholeSum", value1, present)));
            Assert.Equal(15.0, Body<object>("CreatePartToWholeMax", value1, present));
            Assert.Equal(-4.0, Body<object>("CreatePartToWholeMin", value1, present));
            // The zeros are the integer 0, not 0.0, and there is one per row of value1.
            Assert.Equal(new object[] { 0, 0, 0 }, Cells(Body<object[,]>("CreatePartToWholeZeros", value1)));
        }

        [Fact]
        public void TimeAndStructureDelimiterFollowsTheLastActualValue()
        {
            var act = Column(10.0, 20.0, NA, null);
            var fc = Column(null, null, 30.0, NA);
            var dh = DataHandlerFactory.CreateDataHandlerFromValues(act);

            // With values in rows 0 and 1 and an error in row 2, the result is 2.
            Assert.Equal(2, dh.FindLastNonNullValue(act));
            Assert.Equal(2, dh.GetSegmentEnd(1, act));
            Assert.Equal(4, dh.GetSegmentEnd(2, act));
            // Two actual rows place the delimiter at 2.5.
            Assert.Equal(new object[] { 2.5 }, Cells(Body<object[,]>("CreateTimeAndStructureDelimiterXValues", act)));
            Assert.Equal(new object[] { 10.0, -20.0 }, Cells(Body<object[,]>("CreateTimeAndStructureDelimiterValues", Column(250.0), Column(50.0))));
            // Each row takes the actual value when there is one, otherwise the forecast. Row 2
            // falls through its NA to 30, and row 3 has NA in the forecast and a blank in the
            // actual, giving null.
            Assert.Equal(new object[] { 10.0, 20.0, 30.0, null }, Cells(dh.CombineNaScenarios(act, fc)));
        }

        [Fact]
        public void ContributionCumulatesValuesRestartingAtFixedRows()
        {
            // "x" and " X " fix a row, "-" reverses it, "2" builds on the total two rows above.
            var values = Column(100.0, 20.0, -30.0, 50.0, 10.0, 5.0);
            var fix = Column("x", null, "-", " X ", null, "2");
            var dh = DataHandlerFactory.CreateDataHandlerFromValues(values);

            // Trace: row 0 is fixed at 100. Row 1 adds to reach 120. The "-" in row 2 reverses -30
            // to give 150. Row 3 is fixed again at 50. Row 4 reaches 60. The "2" in row 5 starts
            // from row 3's 50 and gives 55.
            Assert.Equal(new object[] { 100.0, 120.0, 150.0, 50.0, 60.0, 55.0 }, Cells(Body<object[,]>("GetCumulativeValues", dh, null, fix, values)));
            // " X " counts as fixed, so the marker is trimmed and compared ignoring case; "-" and
            // "2" are not fixed marks.
            Assert.Equal(new[] { true, false, false, true, false, false }, Enumerable.Range(0, 6).Select(i => dh.FixedRow(fix, i)));
            // Only the "2" row has an offset; all other rows report 0.
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 2 }, Enumerable.Range(0, 6).Select(i => dh.GetContributionOffsetIndex(fix, i)));
        }

        [Fact]
        public void AFixedNegativeBarShowsOnlyThePartBeyondTheNegativeBreak()
        {
            var dh = DataHandlerFactory.CreateDataHandlerFromValues(Column(-50.0));
            object[,] positiveBreak = { { 0.0 } }, negativeBreak = { { -30.0 } };

            // A fixed value of -50 extends 20 past the -30 negative break; -10 never reaches the
            // break and shows 0.0.
            Assert.Equal(20.0, Body<object>("GetValue", dh, Column("x"), 0, false, -50.0, positiveBreak, negativeBreak));
            Assert.Equal(0.0, Body<object>("GetValue", dh, Column("x"), 0, false, -10.0, positiveBreak, negativeBreak));
        }

        [Fact]
        public void ContributionDeviationsAgainstABaseColumnUseTheDifference()
        {
            var baseColumn = Column(100.0, 100.0, 100.0);
            var comparison = Column(100.0, 130.0, 90.0);
            var dh = DataHandlerFactory.CreateDataHandlerFromValues(comparison);

            Assert.False(UDFHelpers.IsOneColumnContribution(baseColumn));
            // A numeric base column is not a one-column contribution; a column starting with the
            // text "#NA" is.
            Assert.True(UDFHelpers.IsOneColumnContribution(Column("#NA", null, null)));
            // The base differences are 0, 30 and -10, and they accumulate: 0, 0 + 30 = 30, 30 - 10
            // = 20.
            Assert.Equal(new object[] { 0.0, 30.0, 20.0 }, Cells(Body<object[,]>("GetCumulativeValues", dh, baseColumn, Column(null, null, null), comparison)));
        }

        [Fact]
        public void CommonMinMaxAndCategoriesSkipBlanksAndErrors()
        {
            var values = Column(5.0, NA, -7.0, null, 12.0, "3");
            var dh = DataHandlerFactory.CreateDataHandlerFromValues(values);

            // The text "3" takes no part in Max and Min, but GetIndexOfLastValue below does count
            // it.
            Assert.Equal(12.0, dh.Max(values));
            Assert.Equal(-7.0, dh.Min(values));
            Assert.Equal(4, dh.MaxIndex(values));
            Assert.Equal(2, dh.MinIndex(values));
            Assert.Equal(4, UDFHelpers.GetIndexOfMaxValue(values));
            Assert.Equal(2, UDFHelpers.GetIndexOfMinValue(values));
            Assert.Equal(5, UDFHelpers.GetIndexOfLastValue(values));
            // GetValueAt turns the error into null but returns text unchanged.
            Assert.Equal(new object[] { 5.0, null, -7.0, null, 12.0, "3" }, Enumerable.Range(0, dh.Count).Select(i => dh.GetValueAt(values, i)));

            var classes = Column("PY", " ", "ACT", "", "act", "FC");
            // "ACT" is looked up among classes that include blanks and a lowercase "act"; the
            // result is start 2 and end 5.
            UDFHelpers.GetStartAndEndOfScenario(DataHandlerFactory.CreateDataHandlerFromValues(classes), classes, out int start, out int end, new object[] { "ACT" });
            Assert.Equal(2, start);
            Assert.Equal(5, end);
        }

        [Fact]
        public void ARowRangeIsReadAlongItsColumns()
        {
            var row = Row(3.0, NA, " ", 9.0);
            var dh = DataHandlerFactory.CreateDataHandlerFromValues(row);

            // A 1-by-4 row produces a ColumnDataHandler, while the 1-by-1 range below produces a
            // RowDataHandler.
            Assert.IsType<ColumnDataHandler>(dh);
            Assert.Equal(4, dh.Count);
            // Errors and whitespace-only text are both read as null.
            Assert.Equal(new object[] { 3.0, null, null, 9.0 }, Enumerable.Range(0, dh.Count).Select(i => dh.GetValueAt(row, i)));
            Assert.Equal(new object[] { 3.0, NA, " ", 9.0 }, Cells(dh.TransposeArray(Column(3.0, NA, " ", 9.0))));
            Assert.IsType<RowDataHandler>(DataHandlerFactory.CreateDataHandlerFromValues(Row(1.0)));
        }

        [Theory]
        [InlineData(null, null, 0.0, 0.0)]
        [InlineData(ADXExcelError.xlErrorNA, null, 0.0, 0.0)]
        [InlineData("  ", null, 0.0, 0.0)]
        [InlineData("12", "12", 12.0, 0.0)]
        [InlineData("text", "text", 0.0, 0.0)]
        [InlineData(7.0, 7.0, 7.0, 7.0)]
        public void HandlersReadNaBlanksTextAndNumbers(object cell, object value, double valueOrZero, double doubleOrDefault)
        {
            // Errors and whitespace read as null. The text "12" is returned as text by GetValueAt
            // but parsed to 12 by GetValueOrZero. GetDoubleValueOrDefault turns any non-double,
            // including "12", into 0.
            var values = Column(cell);
            var dh = DataHandlerFactory.CreateDataHandlerFromValues(values);

            Assert.Equal(value, dh.GetValueAt(values, 0));
            Assert.Equal(valueOrZero, dh.GetValueOrZero(values, 0));
            Assert.Equal(doubleOrDefault, UDFHelpers.GetDoubleValueOrDefault(cell));
        }

        [Fact]
        public void SegmentsCountOnlyPresentColumns()
        {
            var act = Column(1.0, 2.0, null, null);
            var fc = Column(null, null, 3.0, 4.0);
            var dh = DataHandlerFactory.CreateDataHandlerFromValues(act);

            // The absent second scenario is dropped, so segment 2 is the forecast.
            dh.SetSegments(2, act, null, fc, baseValues: null);
            // The reference check confirms the forecast array itself became the current segment.
            Assert.Same(fc, dh.currentSegment);
            Assert.Equal(2, dh.currentSegmentStart);
            Assert.Equal(4, dh.currentSegmentEnd);
            Assert.Equal(new object[] { 0.0, 0.0, 3.0, 4.0 }, Cells(dh.GetCurrentSegmentValues()));

            // Explicit bounds of 1 and 3 replace the range derived from the segment's values.
            dh.SetSegments(1, 1, 3, act, null, fc, null);
            Assert.Equal(1, dh.currentSegmentStart);
            Assert.Equal(3, dh.currentSegmentEnd);

            // Only two columns are present, so segment 3 is out of range and throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => dh.SetSegments(3, act, null, fc));
            Assert.False(UDFHelpers.IsColumnPresent(Column(Type.Missing)));
            // A cell holding null still marks the column as present; only Type.Missing marks it
            // absent.
            Assert.True(UDFHelpers.IsColumnPresent(Column(new object[] { null })));
            Assert.False(DataHandler.IsColumnPresent(null));
        }
    }
}
