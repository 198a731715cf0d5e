using System;
using MimeRo.Logging;
using Excel = Microsoft.Office.Interop.Excel;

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

        /// <summary>
        /// One line describing a shape: its name, type and position in points.
        /// </summary>
        public static string GetShapeInfo(Excel.Shape shape)
        {
            if (shape == null) return "Shape: none";
            return string.Format("Shape: {0} ({1}) at {2},{3} size {4}x{5}", shape.Name, shape.AutoShapeType, shape.Left, shape.Top, shape.Width, shape.Height);
        }

        /// <summary>
        /// One line describing what may stop changes to the active workbook: protection, read-only and final state.
        /// </summary>
        public static string GetWorkbookPermissionInfo()
        {
            Excel.Workbook workbook = AddinModule.CurrentInstance?.ExcelApp?.ActiveWorkbook;
            if (workbook == null) return "Workbook: none active";
            return string.Format("Workbook: {0} ProtectStructure={1} ProtectWindows={2} ReadOnly={3} Final={4}",
                workbook.Name, workbook.ProtectStructure, workbook.ProtectWindows, workbook.ReadOnly, workbook.Final);
        }
    }
}
