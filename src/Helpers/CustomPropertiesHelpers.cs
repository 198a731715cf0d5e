/*
 * Stores and reads string properties on Excel worksheets through each sheet's CustomProperties
 * collection, using the active worksheet when none is passed. Charts (VI), chart data (DA),
 * reports (RE) and difference highlights (DH) are kept as properties named by a prefix plus an id,
 * each holding space-separated key:value pairs that the Parse methods turn into dictionaries. Two
 * counter properties hand out ids: GetVizualizationsCount and GetReportCount return the next id,
 * and the matching Increase method must then be called to record it as used. Every lookup scans
 * the collection and takes the first property whose name matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Excel;

namespace MimeRo.Helpers
{
    public static partial class CustomPropertiesHelpers
    {
        public static int GetVizualizationsCount()
		{
            return GetCount(WorksheetHelpers.GetActiveWorksheet(), "VisualizationCount");
        }

        public static int GetReportCount()
        {
            return GetCount(WorksheetHelpers.GetActiveWorksheet(), "ReportCount");
        }

        /// <summary>
        /// Falls back to the active worksheet and returns null when there is none or when the
        /// property is not found.
        /// </summary>
        public static string GetCustomPropertyValue(string propertyName, Worksheet worksheet = null)
		{
            if (worksheet == null)
            {
                worksheet = WorksheetHelpers.GetActiveWorksheet();
            }

            if (worksheet == null)
            {
                return null;
            }

            return GetCustomPropertyValue(worksheet, propertyName);
        }

        /// <summary>
        /// Returns the next free id of a counter property. The property holds the last id handed
        /// out, as IncresePropertyCount stores it, so the next one is that plus one; a missing
        /// property gives 0.
        /// </summary>
        private static int GetCount(Worksheet worksheet, string propertyName)
        {
            var value = GetCustomPropertyValue(propertyName, worksheet);
            // Parsing uses the invariant culture to match the way IncresePropertyCount writes the
            // number.
            return value == null ? 0 : int.Parse(value, CultureInfo.InvariantCulture) + 1;
        }

        /// <summary>
        /// Returns the value of the named property on the worksheet, or null when it has none.
        /// </summary>
        public static string GetCustomPropertyValue(Worksheet worksheet, string propertyName)
        {
            var property = GetCustomProperty(worksheet, propertyName);
            // A property whose Value is null reads the same as a missing one.
            return property?.Value?.ToString();
        }

        private static CustomProperty GetCustomProperty(Worksheet worksheet, string propertyName)
        {
            // Linear scan with exact, case-sensitive name comparison, so among duplicate names
            // only the first is found.
            foreach (CustomProperty customProperty in worksheet.CustomProperties)
            {
                if (customProperty.Name == propertyName)
                {
                    return customProperty;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns name and value of every property whose whole name matches the pattern, read from
        /// the given worksheet or, for null, the active one.
        /// </summary>
        private static Dictionary<string, string> GetAllProperties(Worksheet worksheet, string namePattern)
        {
            var properties = new Dictionary<string, string>();
            worksheet = worksheet ?? WorksheetHelpers.GetActiveWorksheet();

            foreach (CustomProperty customProperty in worksheet.CustomProperties)
            {
                // The pattern is wrapped in a group and anchored, so an alternation such as VI|DA
                // applies to the whole name. For example, VI12 matches (VI|DA)\d+, while VI12a and
                // DH3_1 do not.
                if (Regex.IsMatch(customProperty.Name, "^(" + namePattern + ")$"))
                {
                    // Uses the indexer rather than Add, so a repeated name keeps its last value
                    // instead of throwing.
                    properties[customProperty.Name] = customProperty.Value?.ToString();
                }
            }

            return properties;
        }

        internal static Dictionary<string, string> GetAllChartCustomPropertiesAndData(Worksheet worksheet = null)
        {
            return GetAllProperties(worksheet, "(VI|DA)\\d+");
        }

        internal static Dictionary<string, string> GetAllReportCustomProperties(Worksheet worksheet = null)
        {
            return GetAllProperties(worksheet, "RE\\d+");
        }

        public static void AddCustomProperty(string customPropertyName, string customPropertyValue)
        {
            var activeWorkSheet = WorksheetHelpers.GetActiveWorksheet();
            if (activeWorkSheet == null)
            {
                return;
            }

            // Nothing is written when no worksheet is active.
            activeWorkSheet.AddCustomProperty(customPropertyName, customPropertyValue);
        }

        public static void AddCustomProperty (this Worksheet activeWorkSheet, string customPropertyName, string customPropertyValue)
        {
            // An existing property with that name is deleted first, so the first-match lookup in
            // GetCustomProperty then finds the new value.
            if (GetCustomPropertyValue(activeWorkSheet, customPropertyName) != null)
            {
                DeleteCustomProperty(activeWorkSheet, customPropertyName);
            }

            activeWorkSheet.CustomProperties.Add(customPropertyName, customPropertyValue);
        }

        public static void DeleteCustomProperty(string customPropertyName)
        {
            var activeWorkSheet = WorksheetHelpers.GetActiveWorksheet();
            if (activeWorkSheet == null)
            {
                return;
            }

            activeWorkSheet.DeleteCustomProperty(customPropertyName);
        }

        private static void DeleteCustomProperty(this Worksheet activeWorkSheet, string customPropertyName)
        {
            var property = GetCustomProperty(activeWorkSheet, customPropertyName);
            // Deleting a name that is not present does nothing.
            property?.Delete();
        }

        internal static void IncreaseVisualizationsCount()
        {
            IncresePropertyCount(WorksheetHelpers.GetActiveWorksheet(), "VisualizationCount");
        }

        internal static void IncreaseReportsCount()
        {
            IncresePropertyCount(WorksheetHelpers.GetActiveWorksheet(), "ReportCount");
        }

        private static void IncresePropertyCount(this Worksheet activeWorkSheet, string property)
        {
            // A missing counter is stored as 0, which GetCount then reports as 1, the next free
            // id.
            var count = 0;
            foreach (CustomProperty customProperty in activeWorkSheet.CustomProperties)
            {
                if (customProperty.Name != property)
                    continue;

                // The stored value is the last id used, so adding one gives the id just handed out
                // by GetCount. For example, a stored 2 becomes 3.
                count = int.Parse(customProperty.Value) + 1;
                break;
            }
            // Called with two arguments, this resolves to the overload that writes to the active
            // worksheet rather than to activeWorkSheet.
            AddCustomProperty(property, count.ToString(CultureInfo.InvariantCulture));
        }

        public static Dictionary<string, string> ParseChartProperties(string id, Worksheet chartWorksheet = null)
        {
            var properties = GetCustomPropertyValue("VI" + id, chartWorksheet);

            return ParseProperties(properties);
        }

        public static Dictionary<string, string> ParseChartData(int id, Worksheet worksheet = null)
        {
            var properties = GetCustomPropertyValue("DA" + id, worksheet);

            return ParseProperties(properties);
        }

        public static Dictionary<string, string> ParseReportData(string id)
        {
            var properties = GetCustomPropertyValue("RE" + id);
           
            return ParseProperties(properties);
        }

		public static Dictionary<string, string> ParseDifferenceHighlightProperties(int chartId, int differenceId)
		{
			// For example, chart 3 and difference 1 read the property DH3_1 from the active
			// worksheet.
			var properties = GetCustomPropertyValue(string.Format("DH{0}_{1}", chartId, differenceId));

			return ParseProperties(properties);
		}

		public static Dictionary<string, string> ParseProperties(string properties)
        {
            // Keeps a missing property (null) distinct from one with no pairs, which yields an
            // empty dictionary.
            if (properties == null)
            {
                return null;
            }

            return CreateDictionaryFromProperties(properties);
        }

        public static Dictionary<string, string> CreateDictionaryFromProperties(string properties)
        {
            var result = new Dictionary<string, string>();

            // Tokens are split on single spaces, so values cannot contain spaces, and empty tokens
            // are skipped because they have no colon.
            var all = properties.Split(' ');
            foreach (var property in all)
            {
                try
                {
                    if (property.Contains(":"))
                    {
                        // The key is the text before the first colon and the value is the text up
                        // to the second. For example, "color:red a:b:c" gives color→red and a→b. A
                        // repeated key makes Add throw, and the catch keeps the first value.
                        result.Add(property.Split(':')[0], property.Split(':')[1]);
                    }
                }
                catch (Exception)
                {
                }
            }

            return result;
        }
    }
}
