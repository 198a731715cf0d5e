using System;
using MimeRo.Logging;

namespace MimeRo.Helpers
{
    /// <summary>
    /// Logging facade: every part of the add-in writes through here, and the logger set at startup decides what is kept.
    /// </summary>
    public static class LogHelper
    {
        private static ILogger logger;

        /// <summary>
        /// Sets the logger that receives the lines; until then nothing is written.
        /// </summary>
        public static void SetLogger(ILogger newLogger)
        {
            logger = newLogger;
        }

        /// <summary>
        /// Hands the message to the logger when it wants lines of this output.
        /// </summary>
        public static void Write(DebugLogger.LogOutput output, string message)
        {
            if (logger == null || !logger.ShouldWrite(output)) return;
            logger.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}", DateTime.Now, output, message));
        }
    }
}
