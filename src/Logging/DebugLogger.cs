using System;
using System.Collections.Generic;
using System.Linq;
using MimeRo;

namespace MimeRo.Logging
{
    /// <summary>
    /// Wrapper around the old DebugLogger using the new ILogger Interface
    /// </summary>
    public class DebugLogger: ILogger
    {
        public enum LogOutput
        {
            UDFS,
            VarianceACTUDFS,
            VarianceAreaUDFS,
            ContributionUDFS,
            TimeAndStructureUDFS,
            CommonUDFS,
            PlusMinusUDFS,
            PartWholeUDFS,
            Events,
            Exceptions,
            Other,
            Single,
            RunningTimes,
            CurrentDevelopment,
            ButterflyUdfs,
            Licensing,
            RibbonAction,
            ChartSettingAction,
            ReportSettingAction,
            InsertionException
        }

        // here is configurable what debug messages should we write
        private static readonly List<LogOutput> CurrentLogOutputs = new List<LogOutput>
        {
            LogOutput.Events, 
            LogOutput.Exceptions, 
            LogOutput.RunningTimes,
            LogOutput.CurrentDevelopment,
            LogOutput.Licensing,
            LogOutput.RibbonAction,
            LogOutput.ChartSettingAction,
            LogOutput.ReportSettingAction,
            LogOutput.InsertionException
        };

        /// <summary>
        /// This writer has no output, so ShouldWrite decides nothing visible for this logger.
        /// </summary>
        public void WriteLine(string message)
        {
            // NOP, kept for backwards compatibility, but since this is obsolete, we should actually never call it
        }
        
        /// <summary>
        /// Returns whether messages of the given output should be written, according to the configured outputs.
        /// </summary>
        public bool ShouldWrite(LogOutput output)
        {
            // A level is written when it is listed explicitly, or when UDFS is listed and its name
            // contains "UDFS".
            return CurrentLogOutputs.Contains(output) || DisplayAllUDFS(output);
        }

        /// <summary>
        /// udfs can be enumerated explixitly
        /// if UDFS is among the configured outputs, all udfs outputs are displayed
        /// this solution is very primitive and also relies on all udfs having "UDFS" in their name - but since there would be no test for that, it looks only like a conventions
        /// </summary>
        private static bool DisplayAllUDFS(LogOutput output)
        {
            // This matches on the enum name, so a UDF level whose name lacks "UDFS" is only
            // written when it is listed explicitly.
            return CurrentLogOutputs.Contains(LogOutput.UDFS) && output.ToString().Contains("UDFS") ; //output is udfs if you called it TasdUDFS or _whateverUDFS_
        }
    }
}
