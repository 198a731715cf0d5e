/*
 * Builds, reads back and rewrites Excel number format strings for chart labels and worksheet
 * functions. GetFormat assembles a format from three list indices (decimal places, scale, symbol),
 * and GetDecimalPlacesFromFormat, GetScaleFromFormat and GetSymbolFromFormat turn a format built
 * that way back into the same indices. SetConditionalFormat measures data label sizes and the
 * visible value range on a chart, then passes the resulting threshold to CalculateFormat, which
 * emits a two-section conditional format. The class keeps no state of its own; separator
 * characters come from Excel's settings each time they are needed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Axis = Microsoft.Office.Interop.Excel.Axis;
using ComboBox = System.Windows.Forms.ComboBox;

namespace MimeRo.Helpers
{
    public class FormatHelpers
    {
        /// <summary>
        /// Counts every '0' and takes one off for the single integer digit that GetFormat always
        /// writes, so "#,##0.00" gives 2 and "0" gives 0.
        /// </summary>
        public static int GetDecimalPlacesFromFormat(string format)
        {
            return format.Count(c => c == '0') - 1;
        }

        /// <summary>
        /// Inverse of the scale switch in GetFormat: "#,##0.0,," with absolute true has three
        /// commas, one of which is the grouping comma of "#,##0", so it gives 2. An absolute
        /// percentage format maps to 4, the index that appends "%".
        /// </summary>
        public static int GetScaleFromFormat(string format, bool absolute)
        {
            if (absolute && PercentageFormat(format))
            {
                return 4;
            }
            return format.Count(c => c == ',') - (absolute ? 1 : 0);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true for a bare % sign that is not the
        /// quoted literal "%", or for a scaling % followed by the quoted literal, as GetFormat
        /// writes for scale 4 with symbol 1.
        /// </summary>
        private static bool PercentageFormat(string format)
        {
            return format.Contains("%") && !format.Contains("\"%\"")
                   || format.Contains("%\"%\"");
        }

        /// <summary>
        /// Both paths localise the separators; only the path taken when Helpers.IsExcel2010 returns
        /// true also turns non-breaking spaces into plain spaces.
        /// </summary>
        public static string ConvertToLocalFormatForChart(string format)
        {
            if(Helpers.IsExcel2010())
            {
                return ConvertToLocalFormat(format, true);
            }
            return ConvertToLocalFormat(format, false);
        }

        public static string ConvertToLocalFormatForUDF(string format)
        {
            return ConvertToLocalFormat(format, true);
        }

        /// <summary>
        /// The decimal point is parked as '|' first so that, when the thousands separator is itself
        /// '.', the next step cannot turn it into the decimal separator: with '.' for thousands and
        /// ',' for decimals, "#,##0.00" becomes "#,##0|00", then "#.##0|00", then "#.##0,00".
        /// </summary>
        private static string ConvertToLocalFormat(string format, bool replaceNBSP = true)
        {
            if (replaceNBSP)
            {
                return format
                    .Replace(".", "|")
                    .Replace(",", Helpers.GetThousandsSeparator())
                    .Replace("|", Helpers.GetDecimalSeparator())
                    .Replace('\u00A0', ' ');
            }

            return format
                .Replace(".", "|")
                .Replace(",", Helpers.GetThousandsSeparator())
                .Replace("|", Helpers.GetDecimalSeparator());
        }

        public static string GetFormat(ComboBox scale, TextBlock decimalPlaces, ComboBox symbol, bool absolute)
        {
            // Int32.Parse throws on text that is not a whole number, and an unselected combo box
            // gives index -1, which matches no case below and leaves that part out.
            int decimals = Int32.Parse(decimalPlaces.Text);
            int scalePos = scale.SelectedIndex;
            int symbolPos = symbol.SelectedIndex;

            return GetFormat(decimals, scalePos, symbolPos, absolute);
        }

        /// <summary>
        /// Each index appends a fixed piece, so decimals 2, scale 2 and symbol 7 with absolute true
        /// give "#,##0.00,,\"USD\"". Values outside a switch's cases add nothing.
        /// </summary>
        static string GetFormat(int decimalPlaces, int scale, int symbol, bool absolute)
        {
            string format = absolute ? "#,##0" : "0";
            switch (decimalPlaces)
            {
                case 0:
                    break;
                case 1:
                    format += ".0";
                    break;
                case 2:
                    format += ".00";
                    break;
                case 3:
                    format += ".000";
                    break;
                case 4:
                    format += ".0000";
                    break;
            }

            // Each trailing comma divides the displayed value by a thousand; index 4 multiplies by
            // a hundred and shows a percent sign instead.
            switch (scale)
            {
                case 0:
                    break;
                case 1:
                    format += ",";
                    break;
                case 2:
                    format += ",,";
                    break;
                case 3:
                    format += ",,,";
                    break;
                case 4:
                    format += "%";
                    break;
            }

            switch (symbol)
            {
                case 0:
                    break;
                case 1:
                    format += "\"%\"";
                    break;
                case 2:
                    format += "\"pp\"";
                    break;
                case 3:
                    format += "€";
                    break;
                // Only the dollar and pound signs go in front of the number;
                // ShouldPrependTheSymbol and GetSymbol rely on this placement.
                case 4:
                    format = "$" + format;
                    break;
                case 5:
                    format = "£" + format;
                    break;
                case 6:
                    format += "\"EUR\"";
                    break;
                case 7:
                    format += "\"USD\"";
                    break;
                case 8:
                    format += "\"GBP\"";
                    break;
                case 9:
                    format += "\"CHF\"";
                    break;
            }

            return format;
        }

        /// <summary>
        /// Maps the text after the last digit or scale comma back to the symbol index used by
        /// GetFormat. A bare "%" from scale 4 matches no case and gives 0, while "%\"%\"" counts as
        /// symbol 1.
        /// </summary>
        public static int GetSymbolFromFormat(string format)
        {
            switch (GetSymbol(format))
            {
                case "":
                    return 0;
                case "\"%\"":
                case "%\"%\"":
                    return 1;
                case "\"pp\"":
                    return 2;
                case "€":
                    return 3;
                case "$":
                    return 4;
                case "£":
                    return 5;
                case "\"EUR\"":
                    return 6;
                case "\"USD\"":
                    return 7;
                case "\"GBP\"":
                    return 8;
                case "\"CHF\"":
                    return 9;
            }
            return 0;
        }

        /// <summary>
        /// Prefixed symbols are found anywhere in the string. Any other symbol is what follows the
        /// later of the last ',' and the last '0': for "0.00,,\"USD\"" that is "\"USD\"", and for
        /// "0," it is empty.
        /// </summary>
        public static string GetSymbol(string format)
        {
            if (format.Contains("$"))
            {
                return "$";
            }

            if (format.Contains("£"))
            {
                return "£";
            }

            int index = Math.Max(format.LastIndexOf(','), format.LastIndexOf('0')) + 1;
            if (format.Length <= index)
            {
                return String.Empty;
            }
            return format.Substring(index);
        }

        /// <summary>
        /// Label size in points divided by chart points per data unit gives the value whose bar is
        /// as long as its label, and CalculateFormat turns that value into the threshold for the
        /// conditional format.
        /// </summary>
        public static string SetConditionalFormat(Series series, Chart chart, VisualizationLogic.ChartOrientation orientation, string AbsoluteFormat, string prefix)
        {
            double labelSize = GetLabelSize(series, orientation);
            double multiplier = CalculateValueOf1InExcelPoints(chart, orientation, prefix);
            return CalculateFormat(labelSize / multiplier, AbsoluteFormat);
        }

        /// <summary>
        /// In vertical orientation a fixed 8 points is used. Otherwise the size is the average
        /// label width, widened by 20% when the first label wraps and narrowed by 10 points when it
        /// does not; a result of 0, including a series without labels, falls back to 24.
        /// </summary>
        private static double GetLabelSize(Series series, VisualizationLogic.ChartOrientation orientation)
        {
            if (orientation == VisualizationLogic.ChartOrientation.Vertical)
            {
                return 8;
            }
            double labelWidth = 0;
            if(series.HasDataLabels)
            {
                dynamic dataLabels = series.DataLabels(Type.Missing);
                labelWidth = GetAverageDataLabelWidth(dataLabels);
                if (DataLabelsWrapped(dataLabels.Item[1]))
                {
                    labelWidth *= 1.2;
                }
                else
                {
                    labelWidth -= 10;
                }
            }
            return labelWidth == 0 ? 24 : labelWidth;
        }

        /// <summary>
        /// Sums the Width of each label in the COM collection and divides by its count property.
        /// </summary>
        private static double GetAverageDataLabelWidth(dynamic dl)
        {
            double width = 0;
            foreach (var v in dl)
            {
                width += v.Width;
            }
            return width / dl.count;
        }

        /// <summary>
        /// The variable named width holds the font size; a 10-point font expects a height of 15, so
        /// a label 15 high counts as one line and one 30 high counts as wrapped.
        /// </summary>
        private static bool DataLabelsWrapped(dynamic label)
        {
            double width = label.Font.Size;
            double calculatedHeight = label.Height;
            //0.2 Is arbitrary multiplier to make calculation more error proof
            //3 is margin
            //0.4 is 2 times arbitrary 0.2 from number above
            if (Math.Abs(width * 1.2 + 3 - calculatedHeight) < calculatedHeight * 0.4) return false;
            return true;
        }

        private static double CalculateValueOf1InExcelPoints(Chart chart, VisualizationLogic.ChartOrientation orientation, string prefix)
        {
            double minimum = WorksheetHelpers.GetValueFromNamedRange(prefix, "VisibleMin");
            double maximum = WorksheetHelpers.GetValueFromNamedRange(prefix, "VisibleMax");

            if(minimum == maximum)
            {
                maximum = minimum + 1;
            }

            Axis categoryAxis = (Axis)chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
            // Example: a plot area 400 points wide with a 40-point category axis leaves 360
            // points, and a visible range from 0 to 120 gives 3 points per unit.
            double reservedSize = orientation == VisualizationLogic.ChartOrientation.Vertical ?
                chart.PlotArea.Width - categoryAxis.Width : chart.PlotArea.Height - categoryAxis.Height;
            // This gives the number of chart points per data unit along the value axis. When both
            // named ranges read the same value, maximum is set one above it so the divisor is not zero.
            return reservedSize / (maximum - minimum);
        }

        /// <summary>
        /// Example above the 1 branch: with a label of 24 points and 3 points per unit the argument
        /// is 8, mult is 8, the loop leaves counter1 at 0, and the threshold is 16. An argument of
        /// 37 gives mult 3 and counter1 1, so the threshold is 60, its leading digit doubled.
        /// </summary>
        private static string CalculateFormat(double minimum, string AbsoluteFormat)
        {
            string result;
            if (minimum < 0)
            {
                minimum = Math.Abs(minimum);
            }
            
            // Mult is the leading digit of the threshold, worked out after the sign change, so it
            // is between 1 and 9. Example: 0.37 gives Floor(Log10) = -1, so 0.37 / 0.1 = 3.7 and
            // mult = 3.
            int mult = (int)(minimum / Math.Pow(10, (int)Math.Floor(Math.Log10(minimum)))); //makes number in form x * 10^n where x is mult; x > 0, x < 10

            if (minimum >= 1)
            {
                int counter1 = -1;
                while (minimum > 1)
                {
                    minimum /= 10;
                    counter1 += 1;
                }

                double v1 = Math.Pow(10, counter1) * mult * 2;
                result = "[>=" + (int)v1 + "]" + AbsoluteFormat + ";[<=-"+ (int)v1 +"]-" + AbsoluteFormat;
            }
            else
            {
                // For 0.37 one multiplication reaches 3.7, leaving counter2 at -1, so the
                // threshold is 0.1 * 3 * 2 = 0.6.
                int counter2 = 0;
                while (minimum < 1)
                {
                    minimum *= 10;
                    counter2 -= 1;
                }

                double v2 = Math.Pow(10, counter2) * mult * 2;
                // The en-US culture makes the threshold print with '.' as the decimal point
                // whatever the current culture is; the other branch needs no culture because it
                // prints an int.
                CultureInfo c = new CultureInfo("en-US");
                result = "[>=" + v2.ToString(c) + "]" + AbsoluteFormat + ";[<=-" + v2.ToString(c) + "]-" + AbsoluteFormat;
            }

            return result;
        }

        /// <summary>
        /// decimal keeps base-ten digits exactly, so 1.25 reaches a whole number after two steps
        /// (12.5, then 125) and gives 2. Values needing more than four places stop at 4.
        /// </summary>
        public static int GetDecimalPlacesFromValue(decimal value)
        {
            int decimals = 0;
            while (value - Math.Round(value) != 0)
            {
                value *= 10;
                decimals++;
                if (decimals > 4)
                {
                    return 4;
                }
            }
            return decimals;
        }

        /// <summary>
        /// Every occurrence of each symbol is removed, including the scaling "%", but the double
        /// quotes around text symbols stay, so "0.0\"EUR\"" becomes "0.0\"\"".
        /// </summary>
        internal static string RemoveSymbols(string format)
        {
            List<string> symbols = new List<string> { "%", "pp", "EUR", "GBP", "USD", "CHF", "$", "£", "€"};
            foreach (var symbol in symbols)
            {
                format = format.Replace(symbol, string.Empty);
            }
            return format;
        }

        /// <summary>
        /// A format with no symbol gets the quoted percent literal added. The double quotes in the
        /// result of ChartHelpers.GetUdfLabelFormat are then replaced by '|', so the whole format
        /// can sit inside one outer pair of quotes without ending it early.
        /// </summary>
        internal static string GetDiffereceHighlightRelativeFormat(string relativeFormat)
        {
            string relativeFormatCopy = GetSymbol(relativeFormat) == string.Empty ? relativeFormat + "\"%\"" : relativeFormat;
            return "\"" + ChartHelpers.GetUdfLabelFormat(relativeFormatCopy).Replace("\"", "|") + "\"";
        }

        /// <summary>
        /// Follows Excel's UseSystemSeparators switch: the current culture's separators when it is
        /// on, otherwise Excel's own decimal and thousands separators.
        /// </summary>
        internal static NumberFormatInfo GetNumberFormatInfo()
        {
            if (AddinModule.CurrentInstance.ExcelApp.UseSystemSeparators)
            {
                return CultureInfo.CurrentCulture.NumberFormat;
            }
            return new NumberFormatInfo()
            {
                NumberDecimalSeparator = AddinModule.CurrentInstance.ExcelApp.DecimalSeparator,
                NumberGroupSeparator = AddinModule.CurrentInstance.ExcelApp.ThousandsSeparator
            };
        }

        /// <summary>
        /// Scale commas written after the decimal digits are moved before the decimal point in each
        /// ';' section. Example: "#,##0.0,,\"EUR\"" rebuilds as "#,##0" + ",," + ".0" + "\"EUR\"",
        /// giving "#,##0,,.0\"EUR\"".
        /// </summary>
        internal static string ReverseDecimalScaleIfNeeded(string format, bool displayZeroValueAsEmpty = true)
        {
            string result = String.Empty;

            if(displayZeroValueAsEmpty)
            {
                // A format with four sections whose last one is empty loses its final ';', so
                // "0;-0;0;" becomes "0;-0;0". A format still ending in ';' then gets "''" as its
                // last section, so "0;-0;" becomes "0;-0;''".
                if (format != null && (format.Count(c => c == ';') == 3 && format.EndsWith(";")))
                {
                    format = format.Remove(format.Length - 1);
                }
                if (format != null && format.EndsWith(";"))
                {
                    format += "''";
                }
            }

            // Formats without a decimal point are returned as they are after the trailing-section
            // handling above.
            if (format == null || !format.Contains(".")) return format;
            //if some part of the format contains "." and ",", but the "," is located after the ".", we swap them
            foreach (var currentFormat in format.Split(';'))
            {
                string f;

                // Percentage sections are copied unchanged, because GetScaleFromFormat would
                // report scale 4 for them rather than a comma count.
                if (PercentageFormat(currentFormat))
                {
                    f = currentFormat;
                }
                else if (currentFormat.LastIndexOf(',') > currentFormat.LastIndexOf('.'))
                {
                    string realDecimals = "." + new string('0', GetDecimalPlacesFromFormat(currentFormat));
                    string realScale = new string(',', GetScaleFromFormat(currentFormat, currentFormat.Contains("#,##0")));
                    string symbol = GetSymbol(currentFormat);
                    // A dollar or pound sign is already at the front of the text before the first
                    // '.', so appending it again would duplicate it.
                    if(ShouldPrependTheSymbol(symbol))
                    {
                        f = currentFormat.Split('.')[0] + realScale + realDecimals;
                    }
                    else
                    {
                        f = currentFormat.Split('.')[0] + realScale + realDecimals + symbol;
                    }                  
                }
                else
                {
                    f = currentFormat;
                }

                result += f + ";";
            }
            // Every section was followed by ';' in the loop, so the final one is dropped.
            return result.Remove(result.Length - 1);
        }

        /// <summary>
        /// Matches the two symbols that GetFormat writes in front of the number.
        /// </summary>
        private static bool ShouldPrependTheSymbol(string symbol)
        {
            return symbol == "$" || symbol == "£";
        }
    }
}
