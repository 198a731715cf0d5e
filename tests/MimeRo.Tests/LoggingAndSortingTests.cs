using System;
using System.Collections.Generic;
using MimeRo.Helpers;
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
        [InlineData(DebugLogger.LogOutput.ButterflyUdfs, false)]
        public void DebugLoggerWritesListedOutputsOnly(DebugLogger.LogOutput output, bool expected)
        {
            Assert.Equal(expected, new DebugLogger().ShouldWrite(output));
        }
    }
}
