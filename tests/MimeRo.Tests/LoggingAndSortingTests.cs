using System;
using System.Collections.Generic;
using MimeRo.Helpers;
using MimeRo.Helpers.Sorters;
using MimeRo.Logging;
using Xunit;

namespace MimeRo.Tests
{
    public class LoggingAndSortingTests
    {
        private class RecordingLogger : ILogger
        {
            public readonly List<string> Lines = new List<string>();
            public void WriteLine(string message) => Lines.Add(message);
            public bool ShouldWrite(DebugLogger.LogOutput output) => output == DebugLogger.LogOutput.Exceptions;
        }

        [Fact]
        public void LogHelperHandsOnlyWantedOutputsToTheLogger()
        {
            var logger = new RecordingLogger();
            LogHelper.SetLogger(logger);
            try
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, "boom");
                LogHelper.Write(DebugLogger.LogOutput.Events, "quiet");
            }
            finally
            {
                LogHelper.SetLogger(null);
            }
            Assert.Single(logger.Lines);
            Assert.Contains("boom", logger.Lines[0]);
        }

        [Theory]
        [InlineData(DebugLogger.LogOutput.Events, true)]
        [InlineData(DebugLogger.LogOutput.VarianceACTUDFS, false)]
        public void DebugLoggerWritesListedOutputsOnly(DebugLogger.LogOutput output, bool expected)
        {
            Assert.Equal(expected, new DebugLogger().ShouldWrite(output));
        }

        private static object[,] Column(params object[] cells)
        {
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
            var values = Column("label", 1.0, null, 9.0, 5.0);
            Assert.Equal(expected, SorterFactory.CreateSorter(metric).GetValue(values, 1, 5));
        }
    }
}
