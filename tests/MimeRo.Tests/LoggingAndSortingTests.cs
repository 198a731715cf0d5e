/*
 * Tests the debug file logger and the sorters that reduce a column of cells to one number. The
 * logging test runs inside the temporary add-in folder from SettingsAndLicenceTests. The sorter
 * theory gives the same mixed column to each metric, plus an unknown name.
 */
using System;
using System.IO;
using MimeRo.Helpers;
using MimeRo.Helpers.Sorters;
using MimeRo.Logging;
using Xunit;

namespace MimeRo.Tests
{
    public class LoggingAndSortingTests
    {
        // LogHelper.Write asks FileLogger.ShouldWrite first, which names AddinModule and so cannot run under Mono: the
        // logger the add-in sets is driven here from the point LogHelper hands it a line.
        [Fact]
        public void DebugLogIsAppendedUnderTheAddinFolderAndStartedAfreshOnlyWhenOverFiveMegabytes()
        {
            SettingsAndLicenceTests.InTemporaryAddinFolder(() =>
            {
                string log = Path.Combine(FilesystemHelpers.GetLocalAppDataFolderForAddin(), "Debug.log");
                Directory.CreateDirectory(Path.GetDirectoryName(log));
                // 5,000,001 characters is one past five million, so the first write finds the file
                // too big and starts it anew, and the second write appends to it.
                File.WriteAllText(log, new string('x', 5000001));

                new FileLogger().WriteLine("boom");
                new FileLogger().WriteLine("again");

                Assert.Equal("boom" + Environment.NewLine + "again" + Environment.NewLine, File.ReadAllText(log));
            });
        }

        private static object[,] Column(params object[] cells)
        {
            // Both dimensions start at 1, like the arrays Excel returns for range values, so rows
            // run from 1 to cells.Length.
            var values = (object[,])Array.CreateInstance(typeof(object), new[] { cells.Length, 1 }, new[] { 1, 1 });
            for (int i = 0; i < cells.Length; i++) values[i + 1, 1] = cells[i];
            return values;
        }

        [Theory]
        [InlineData("Max", 9.0)]
        [InlineData("Min", 1.0)]
        [InlineData("Average", 5.0)]
        [InlineData("First", 0.0)]
        [InlineData("Last", 5.0)]
        [InlineData("Unknown", 9.0)]
        public void SortersRankABlockSkippingTextAndBlanks(string metric, double expected)
        {
            // The numbers are 1, 9 and 5, with text in row 1 and a blank in row 3. Average gives
            // 15 / 3 = 5, so text and blanks are not counted. The unknown metric gives the
            // maximum, and First gives 0 when row 1 holds text.
            var values = Column("label", 1.0, null, 9.0, 5.0);
            Assert.Equal(expected, SorterFactory.CreateSorter(metric).GetValue(values, 1, 5));
        }
    }
}
