using System;
using Microsoft.Office.Interop.Excel;

namespace MimeRo.Helpers
{
    /// <summary>
    /// Extension forms of Helpers methods, so callers can write value.ReleaseComObject(). Each
    /// hands on to the Helpers method of the same name.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Exception message and stack trace in one string.
        /// </summary>
        public static string FormatExceptionMessage(this Exception e)
        {
            return Helpers.FormatExceptionMessage(e);
        }

        /// <summary>
        /// The int the value holds or spells, or null.
        /// </summary>
        public static int? GetIntFromObject(this object objectValue)
        {
            return Helpers.GetIntFromObject(objectValue);
        }

        /// <summary>
        /// Releases one reference of a COM object; null and managed objects are skipped.
        /// </summary>
        public static void ReleaseComObject(this object obj)
        {
            Helpers.ReleaseComObject(obj);
        }

        /// <summary>
        /// True for chart and report names and the worksheet's ZebraID name.
        /// </summary>
        public static bool IsZebraName(this Name name)
        {
            return Helpers.IsZebraName(name);
        }
    }
}
