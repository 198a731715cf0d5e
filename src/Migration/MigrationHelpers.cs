/*
 * Static helpers shared by the migrations. They filter loaded charts by a predicate, split a
 * worksheet function call into its name and arguments, and read a KPI meaning from stored
 * properties, falling back to an older boolean key.
 */
using ExcelInterop = Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MimeRo.VisualizationLogic;
using MimeRo.Helpers;

namespace MimeRo.Migration
{
    public static class MigrationHelpers
    {
        /// <summary>
        /// Keeps the keys of the charts that match the condition, but maps each key to the Excel
        /// chart object held in that chart's chart field.
        /// </summary>
        internal static Dictionary<int, ExcelInterop.Chart> GetExcelChartsForCondition(Dictionary<int, Chart> charts, Func<Chart, bool> condition)
        {
            return charts.Where(chart => condition(chart.Value)).ToDictionary(chart => chart.Key, chart => chart.Value.chart);
        }

        /// <summary>
        /// Applies the same filter but keeps the wrapper objects themselves.
        /// </summary>
        internal static Dictionary<int, Chart> GetZebraChartsForCondition(Dictionary<int, Chart> charts, Func<Chart, bool> condition)
        {
            return charts.Where(chart => condition(chart.Value)).ToDictionary(chart => chart.Key, chart => chart.Value);
        }

        /// <summary>
        /// Takes the text after the first '(' and drops the final character. A quoted argument
        /// keeps its quotes and any commas inside it, so =F("a,b", x, y) gives "a,b" with its
        /// quotes, then x, then y. If a comma comes before any quote, the whole argument text is
        /// split on commas with spaces removed.
        /// </summary>
        public static List<string> GetUdfParamaters(string udfCall)
        {
            List<string> result = new List<string>();
            // cut start and end of string, so only query parameters are remaining
            string udfQuery;

            udfQuery = udfCall.Substring(udfCall.IndexOf('(') + 1);
            udfQuery = udfQuery.Substring(0, udfQuery.Length - 1);

            StringBuilder sb = new StringBuilder();
            bool startedMeasureColumn = false;
            for (int i = 0; i < udfQuery.Length; i++)
            {
                char ch = udfQuery[i];

                if (ch == '"' && !startedMeasureColumn)
                {
                    startedMeasureColumn = true;
                    sb.Append(ch);
                }
                else if (ch == '"' && startedMeasureColumn)
                {
                    sb.Append(ch);
                    //query has finished, due to first " to have the second one. add to list and add other parameters
                    result.Add(sb.ToString());

                    int idxCommaAfterQuote = udfQuery.IndexOf(',', i + 1);
                    string parametersAfterMeasureColumn = udfQuery.Substring(idxCommaAfterQuote + 1);

                    result.AddRange(parametersAfterMeasureColumn.Replace(" ", string.Empty).Split(new[] { ',' }).ToList());
                    return result;
                }
                else if (ch == ',' && !startedMeasureColumn)
                {
                    return udfQuery.Replace(" ", string.Empty).Split(new[] { ',' }).ToList();
                }
                else
                    sb.Append(ch);
            }
            //no second " has been found
            result.Add(sb.ToString());

            // With neither a closing quote nor an earlier comma, the single argument is returned
            // with its spaces intact.
            return result;

        }

        /// <summary>
        /// Removes every '=' and then keeps the text before the first '(', so =SUM(A1) yields SUM.
        /// </summary>
        public static string GetUdfFunctionName(string udfCall)
        {
            string udfPrefix = udfCall.Replace("=", string.Empty);
            udfPrefix = udfPrefix.Substring(0, udfPrefix.IndexOf('('));
            return udfPrefix;
        }


        /// <summary>
        /// Prefers the KpiMeaning property, parsed by name with Enum.Parse, which throws on an
        /// unknown name. Otherwise a MoreIsBetter value of "True" gives PositiveIsGood and any
        /// other stored value gives NegativeIsGood. With neither key present, the result is
        /// PositiveIsGood.
        /// </summary>
        public static KpiMeaning MigrateKpiMeaning(Dictionary<string, string> properties)
        {
            string kpiMeaningString;
            properties.TryGetValue("KpiMeaning", out kpiMeaningString);
            if (kpiMeaningString != null)
            {
                return (KpiMeaning)Enum.Parse(typeof(KpiMeaning), kpiMeaningString);
            }
            else
            {
                string oldMeaning; // migrate from legacy versions, which stored a boolean
                properties.TryGetValue("MoreIsBetter", out oldMeaning);
                if (oldMeaning != null)
                {
                    return oldMeaning == "True" ? KpiMeaning.PositiveIsGood : KpiMeaning.NegativeIsGood;
                }
                else
                {
                    return KpiMeaning.PositiveIsGood;
                }
            }
        }
    }
}
