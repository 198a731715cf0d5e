using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using MimeRo.Helpers;

namespace MimeRo.Logging
{
    /// <summary>
    /// Logger writing messages into a debug log file, using the ILogger Interface
    /// </summary>
    class FileLogger : ILogger
    {
        // here is configurable what debug messages should we write
        private static readonly List<DebugLogger.LogOutput> CurrentLogOutputs = new List<DebugLogger.LogOutput>
        {
            DebugLogger.LogOutput.Events, 
            DebugLogger.LogOutput.Exceptions, 
            DebugLogger.LogOutput.Other, 
            DebugLogger.LogOutput.Single,
            DebugLogger.LogOutput.Licensing,
            DebugLogger.LogOutput.RibbonAction,
            DebugLogger.LogOutput.ChartSettingAction,
            DebugLogger.LogOutput.ReportSettingAction,
            DebugLogger.LogOutput.InsertionException
        };

        /// <summary>
        /// These are outputs that are always written - regardless of user settings
        /// </summary>
        private static readonly List<DebugLogger.LogOutput> AlwaysLoggedOutputs = new List<DebugLogger.LogOutput>
        {
            DebugLogger.LogOutput.Exceptions
        };

        private const string logFilename = "Debug.log";
        /// <summary>
        /// Size limit in bytes, about 5 MB; it is checked only when a logger is created, so the
        /// file can grow past it during one session.
        /// </summary>
        private const int MAX_FILESIZE = 5000000;

        private readonly string logFile;

        /// <summary>
        /// Returns full file path to the debug log file.
        /// </summary>
        /// <returns></returns>
        public static string GetLogFileFullName() 
        {
            //we changed the logic to always write into file, that always worked within MSO16 installation.
            return Path.Combine(FilesystemHelpers.GetLocalAppDataFolderForAddin(), logFilename);
        }

       
        public FileLogger()
        {
            // Errors here are swallowed so that logging can never stop the add-in from starting.
            try
            {
                logFile = Path.Combine(FilesystemHelpers.GetLocalAppDataFolderForAddin(), logFilename);
                // A file over the limit is deleted whole rather than trimmed, so earlier entries
                // are lost.
                if (File.Exists(logFile))
                {
                    var fi = new FileInfo(logFile);
                    if (fi.Length > MAX_FILESIZE)
                    {
                        File.Delete(logFile);
                    }
                }
            }
            catch (Exception)
            {
                // don't really know what to do here ... ignore for now
            }
        }


        // used to be WriteUsageToLog
        public void WriteLine(string message) 
        {
            try
            {
                // Each line is appended with its own open and close, so nothing stays buffered;
                // write failures are dropped silently.
                File.AppendAllText(logFile, message + Environment.NewLine);
            }
            catch (Exception)
            {
                // don't really know what to do here ... ignore for now
            }
        }


        /// <summary>
        /// Always returns true for the always logged outputs. Otherwise, if the DebugLogging setting is not set to true, returns false.
        /// If it is set to true, returns true/false depending whether the LogOutput value is in the current list of desired debug output values.
        /// These output values are specified in this class.
        /// </summary>
        public bool ShouldWrite(DebugLogger.LogOutput output) 
        {
            // Exceptions are logged even when debug logging is off or before the user settings are
            // loaded.
            if (AlwaysLoggedOutputs.Contains(output)) return true;

            // The settings can be null early in startup; other levels are skipped until they
            // exist.
            if (AddinModule.CurrentInstance.userSettings == null) return false;
            return AddinModule.CurrentInstance.userSettings.DebugLogging && CurrentLogOutputs.Contains(output);
        }
    }
}
