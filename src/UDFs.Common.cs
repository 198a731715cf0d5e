/*
 * Exposes the Excel worksheet functions for this add-in module, most of which compute chart
 * geometry from cell ranges: segment delimiter x positions, axis extents, label offsets,
 * difference-bracket coordinates and variance series. Each public function runs its body through
 * UDFWrapper.SafelyRunUdf and builds a DataHandler from one of its input ranges, whose Count sets
 * the number of category rows. Public functions return either a single number or a one-column
 * array. Private helpers share the extreme-value searches and the label-length arithmetic. In
 * debug mode, a sorted per-function call counter is created in the module's initialize handler,
 * incremented by IncreaseCallCount, and logged then cleared by WriteCallCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Excel;
using MimeRo.DataParsing.UDFDataHandling;
using MimeRo.Helpers;
using MimeRo.Logging;

namespace MimeRo
{
    public partial class UDFs : ADXXLLModule
    {
        /// <summary>
        /// Creates the component container on first request and returns the same instance on every
        /// later call.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer()
        {
            return (this.components == null) ? (this.components = new System.ComponentModel.Container()) : this.components;
        }

        /// <summary>
        /// COM registration hook: regasm calls it for this type and it hands registration to the
        /// base XLL module.
        /// </summary>
        [System.Runtime.InteropServices.ComRegisterFunction()]
        public static void RegisterXLL(Type t)
        {
            ADXXLLModule.RegisterXLLInternal(t);
        }
        /// <summary>
        /// COM unregistration counterpart of RegisterXLL, also passed straight to the base module.
        /// </summary>
        [System.Runtime.InteropServices.ComUnregisterFunction()]
        public static void UnregisterXLL(Type t)
        {
            ADXXLLModule.UnregisterXLLInternal(t);
        }

        public UDFs()
        {
            // Visual styles are enabled before InitializeComponent so that any Windows Forms UI
            // the module shows uses them.
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeComponent();
        }

        /// <summary>
        /// Returns null when the current base module instance is not a UDFs, because the cast uses
        /// "as".
        /// </summary>
        public static UDFs CurrentInstance
        {
            get
            {
                return ADXXLLModule.CurrentInstance as UDFs;
            }
        }

        /// <summary>
        /// Null when the host application is not an Excel application object.
        /// </summary>
        public Microsoft.Office.Interop.Excel._Application ExcelApp
        {
            get
            {
                return HostApplication as Microsoft.Office.Interop.Excel._Application;
            }
        }

        /// <summary>
        /// Logs every error the base module raises, through the exceptions log output, as the error
        /// object's ToString text.
        /// </summary>
        private void UDFs_OnError(ADXErrorEventArgs e)
        {
            LogHelper.Write(DebugLogger.LogOutput.Exceptions, e.ADXError.ToString());
        }

        /// <summary>
        /// The call-count dictionary is created only in debug mode. WriteCallCount and
        /// IncreaseCallCount return early outside that mode, so they never touch it unless it
        /// exists.
        /// </summary>
        private void UDFs_OnInitialize(object sender, EventArgs e)
        {
            if (DEBUG_UDFS)
            {
                callCount = new SortedList<string, int>();
            }
        }

        /// <summary>
        /// Logs one line per function name, in sorted key order, then replaces the list so that the
        /// next report starts counting from zero.
        /// </summary>
        public static void WriteCallCount()
        {
            if (!DEBUG_UDFS)
            {
                return;
            }

            foreach (string fn in callCount.Keys)
            {
                callCount.TryGetValue(fn, out int counter);
                LogHelper.Write(DebugLogger.LogOutput.CurrentDevelopment, "Function: " + fn + " was called " + counter + " times.");
            }
            callCount = new SortedList<string, int>();
        }

        /// <summary>
        /// The first call for a name adds it with a count of 1, and later calls add one each. The
        /// lastUdfCall timestamp is updated only in debug mode, because it comes after the early
        /// return.
        /// </summary>
        private static void IncreaseCallCount(string functionName)
        {
            if (!DEBUG_UDFS)
            {
                return;
            }

            if (callCount.TryGetValue(functionName, out int current))
            {
                callCount[functionName] = current + 1;
            }
            else
            {
                callCount.Add(functionName, 1);
            }
            AddinModule.CurrentInstance.lastUdfCall = DateTime.Now;
        }

        public static partial class XLLContainer
        {
            /// <summary>
            /// Null when the current module instance is not a UDFs.
            /// </summary>
            private static UDFs Module
            {
                get
                {
                    return ADXXLLModule.CurrentInstance as UDFs;
                }
            }

            /// <summary>
            /// Comparison passed as the ExtremesCondition to the extreme searches for maximums.
            /// Equal values do not replace the current extreme.
            /// </summary>
            private static bool IsGreater(double value, double currentMax)
            {
                return value > currentMax;
            }

            /// <summary>
            /// Comparison passed as the ExtremesCondition for minimums. It is strict, like
            /// IsGreater.
            /// </summary>
            private static bool IsLess(double value, double currentMin)
            {
                return value < currentMin;
            }

            /// <summary>
            /// Returns the x position of the end of the first segment, offset by half a column, or
            /// #N/A when that end is 0 or equals the row count. For example, a segment end of 5
            /// with 12 rows gives 5.5.
            /// </summary>
            public static object[,] DelimiterXValues(object[,] values)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {

                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    int categoryDelimiter = dataHandler.GetSegmentEnd(1, values);

                    object[,] retArray = new object[1, 1];

                    if (categoryDelimiter != dataHandler.Count && categoryDelimiter != 0)
                    {
                        retArray[0, 0] = categoryDelimiter + 0.5;
                    }
                    else
                    {
                        retArray[0, 0] = ADXExcelError.xlErrorNA;
                    }
                    return retArray;
                }, true);
            }
            /// <summary>
            /// Like DelimiterXValues, but the segment is chosen by segmentNumber across up to four
            /// ranges through SetSegments, and the result is read from currentSegmentEnd.
            /// </summary>
            public static object[,] DelimiterXValuesSegments(object[,] segment1, object[,] segment2, object[,] segment3, object[,] segment4, int segmentNumber)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                    dataHandler.SetSegments(segmentNumber, segment1, segment2, segment3, segment4);

                    object[,] retArray = new object[1, 1];

                    if (dataHandler.currentSegmentEnd != dataHandler.Count && dataHandler.currentSegmentEnd != 0)
                    {
                        retArray[0, 0] = dataHandler.currentSegmentEnd + 0.5;
                    }
                    else
                    {
                        retArray[0, 0] = ADXExcelError.xlErrorNA;
                    }
                    return retArray;
                }, true);
            }

            /// <summary>
            /// Returns a two-row column holding the scenario end plus 0.5 in both rows, so that a
            /// vertical line can be drawn there. It returns two zeros when the scenario is empty
            /// (start not below end) or runs to the last row.
            /// </summary>
            public static object[,] DelimiterFromClassXValues(object[,] categoriesClass1, object[] aliases)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(categoriesClass1);
                    UDFHelpers.GetStartAndEndOfScenario(dataHandler, categoriesClass1, out int start, out int end, aliases);
                    object[,] retVals = new object[2, 1];
                    if (start < end && end != dataHandler.Count)
                    {
                        //offset by half a column, because the labels under all series are centered on the given x value
                        retVals[0, 0] = end + .5;
                        retVals[1, 0] = end + .5;
                    }
                    else
                    {
                        retVals[0, 0] = 0;
                        retVals[1, 0] = 0;
                    }
                    return retVals;
                }, true);
            }

            /// <summary>
            /// Returns the scenario start and end, each offset by half a column, as a two-row
            /// column. For example, start 3 and end 8 give 3.5 and 8.5. If start is not below end,
            /// it returns two zeros.
            /// </summary>
            public static object[,] SemanticAxisXValues(object[,] categoriesClass1, object[] aliases)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(categoriesClass1);
                    UDFHelpers.GetStartAndEndOfScenario(dataHandler, categoriesClass1, out int start, out int end, aliases);
                    object[,] retVals = new object[2, 1];
                    if (start < end)
                    {
                        //offset by half a column, because the semantic axis of each series is centered on the given x value
                        retVals[0, 0] = (start) + .5;
                        retVals[1, 0] = (end) + .5; 
                    }
                    else
                    {
                        retVals[0, 0] = 0;
                        retVals[1, 0] = 0;
                    }
                    return retVals;
                }, true);
            }

            /// <summary>
            /// Returns the same constant two-row column regardless of the input range.
            /// </summary>
            public static object[,] SemanticAxis(object[,] categoriesClass1)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    return new object[,] { { -0.0001 }, { -0.0001 } };
                }, true);
            }

            /// <summary>
            /// Copies the first Count category values into a new one-column array.
            /// </summary>
            public static object[,] Categories(object[,] categories)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(categories);
                    object[,] retArray = new object[dataHandler.Count, 1];
                    for (int i = 0; i < dataHandler.Count; ++i)
                    {
                        retArray[i, 0] = dataHandler.GetValueAt(categories, i);
                    }
                    return retArray;
                }, true);
            }

            /// <summary>
            /// Builds one label per row by joining the row's cleaned class text with its category.
            /// With row true, class "A" and category "Q1" give "A Q1". Otherwise they give "Q1", a
            /// newline, then "A". If the class is empty or null, the category is kept unchanged.
            /// </summary>
            public static object[,] MultilevelCategories(object[,] categories, object[,] categoriesClass1, bool row)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(categories);
                    object[,] retArray = new object[dataHandler.Count, 1];
                    for (int i = 0; i < dataHandler.Count; ++i)
                    {
                        // The class value is read at the same row index as the category, so both
                        // ranges are expected to line up row for row.
                        object value = dataHandler.GetValueAt(categoriesClass1, i);

                        string classString = RemoveXAndMinusFromCategoriesClass(value);

                        //add category class only when not empty string
                        if (string.IsNullOrEmpty(classString))
                        {
                            retArray[i, 0] = dataHandler.GetValueAt(categories, i);
                        }
                        else if (row)
                        {
                            retArray[i, 0] = classString + " " + dataHandler.GetValueAt(categories, i);
                        }
                        else
                        {
                            retArray[i, 0] = dataHandler.GetValueAt(categories, i) + "\n" + classString;
                        }
                    }
                    return retArray;
                }, true);
            }

            /// <summary>
            /// Trims the value and removes marker characters listed in prefixes when the string
            /// starts with one of them. For example, "x-North" loses "x-" and becomes "North". A
            /// null value returns null, which the caller treats as empty.
            /// </summary>
            private static string RemoveXAndMinusFromCategoriesClass(object value)
            {
                if (value == null)
                    return null;

                // Order matters: two-character markers are tested before their single-character
                // parts. After "x-" is removed from "x-North", the later "x" and "-" checks no
                // longer match.
                string[] prefixes = { "-x", "-X", "x-", "X-", "x", "X", "-", "=" };

                string classString = value.ToString().Trim();

                foreach (string prefix in prefixes)
                {
                    if (classString.StartsWith(prefix))
                    {
                        classString = classString.Replace(prefix, string.Empty);
                    }
                }

                return classString;
            }


            /// <summary>
            /// Returns the series maximum, but never below 0. A series whose values are all
            /// negative therefore gives 0. When UDFHelpers reports that static values should be
            /// returned, the result is 1 and the range is not read.
            /// </summary>
            public static object MaxFromSeries(object[,] values)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    if (UDFHelpers.ShouldReturnStaticValues())
                        return 1;

                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    double dataMax = dataHandler.Max(values);
                    return Math.Max(dataMax, 0);
                }, true);
            }

            /// <summary>
            /// The break amount is subtracted only when hasPositiveBreak is true. If the first cell
            /// does not parse, the break is 0. For example, max 500 with break 300 gives 200, and
            /// max 250 with break 300 is clamped to 0.
            /// </summary>
            public static object MaxFromSeriesWithBreak(object[,] values, object[,] positiveBreakObject, bool hasPositiveBreak)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    double.TryParse(positiveBreakObject[0, 0].ToString(), out double positiveBreak);

                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    double dataMax = dataHandler.Max(values);
                    return Math.Max(dataMax - (hasPositiveBreak ? positiveBreak : 0), 0);
                }, true);
            }

            /// <summary>
            /// Returns the series minimum capped at 0, so a series with only positive values gives
            /// 0.
            /// </summary>
            public static object MinFromSeries(object[,] values)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    double dataMin = dataHandler.Min(values);
                    return Math.Min(dataMin, 0);
                }, true);
            }

            /// <summary>
            /// Adds the label offset only when the data maximum is positive. For example, 120 with
            /// offset 15 gives 135. Unreadable cells count as 0.
            /// </summary>
            public static object VisibleMax(object[] dataMax, object[] labelOffset)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    double value = UDFHelpers.GetDoubleValueOrDefault(dataMax[0], 0.0);
                    double offset = UDFHelpers.GetDoubleValueOrDefault(labelOffset[0], 0.0);
                    if (value > 0)
                    {
                        return value + offset;
                    }

                    return 0; //in case the there are no positive values in the dataset, visible max should ne zero

                }, true);
            }

            /// <summary>
            /// Mirrors VisibleMax for the negative side. For example, -40 with offset 10 gives -50.
            /// Any non-negative minimum gives 0.
            /// </summary>
            public static object VisibleMin(object[] dataMin, object[] labelOffset)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    double value = UDFHelpers.GetDoubleValueOrDefault(dataMin[0], 0.0);
                    double offset = UDFHelpers.GetDoubleValueOrDefault(labelOffset[0], 0.0);
                    if (value < 0)
                    {
                        return value - offset;
                    }

                    return 0; //in case the there are no negative values in the dataset, visible min should ne zero
                }, true);
            }

            /// <summary>
            /// Largest value across all present scenario and outlier ranges. It is never below 0,
            /// because the search starts from 0.
            /// </summary>
            public static object MaxFromScenarios(object[,] py, object[,] act, object[,] fc, object[,] tgt, object[,] pyOutliers, object[,] pyInvOutliers, object[,] actOutliers, object[,] actInvOutliers, object[,] fcOutliers, object[,] fcInvOutliers, object[,] tgtOutliers, object[,] tgtInvOutliers)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    return GetExtreme(IsGreater, py, act, fc, tgt, pyOutliers, pyInvOutliers, actOutliers, actInvOutliers, fcOutliers,
                        fcInvOutliers, tgtOutliers, tgtInvOutliers);
                }, true);
            }

            /// <summary>
            /// Smallest value across the same twelve ranges. It is never above 0, for the same
            /// reason.
            /// </summary>
            public static object MinFromScenarios(object[,] py, object[,] act, object[,] fc, object[,] tgt, object[,] pyOutliers, object[,] pyInvOutliers, object[,] actOutliers, object[,] actInvOutliers, object[,] fcOutliers, object[,] fcInvOutliers, object[,] tgtOutliers, object[,] tgtInvOutliers)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    return GetExtreme(IsLess, py, act, fc, tgt, pyOutliers, pyInvOutliers, actOutliers, actInvOutliers, fcOutliers,
                        fcInvOutliers, tgtOutliers, tgtInvOutliers);
                }, true);
            }

            /// <summary>
            /// Drops ranges that UDFHelpers does not report as present, then scans row by row up to
            /// the Count of the first present range, reading each range with GetValueOrZero. Blank
            /// cells therefore count as 0. If no range is present, the result is 0.
            /// </summary>
            private static object GetExtreme(ExtremesCondition condition, object[,] py, object[,] act, object[,] fc, object[,] tgt, object[,] pyOutliers,
                object[,] pyInvOutliers, object[,] actOutliers, object[,] actInvOutliers, object[,] fcOutliers, 
                object[,] fcInvOutliers, object[,] tgtOutliers, object[,] tgtInvOutliers)
            {
                double extreme = 0;
                List<object[,]> allValues = new List<object[,]>() { py, act, fc, tgt, pyOutliers, pyInvOutliers, 
                    actOutliers, actInvOutliers, fcOutliers, fcInvOutliers, tgtOutliers, tgtInvOutliers };

                List<object[,]> exist = allValues.Where(val => UDFHelpers.IsColumnPresent(val)).ToList();

                if (exist.Count != 0)
                {
                    // The row count comes only from the first present range, so rows beyond its
                    // length in other ranges are never examined.
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(exist[0]);
                    for (int i = 0; i < dataHandler.Count; i++)
                    {
                        foreach (object[,] value in exist)
                        {
                            double current = dataHandler.GetValueOrZero(value, i);
                            if (condition(current, extreme))
                            {
                                extreme = current;
                            }
                        }
                    }
                }

                return extreme;
            }

            /// <summary>
            /// Largest positive-side variance between a comparison scenario and the base values,
            /// capped by maxLimit through the shared GetExtreme.
            /// </summary>
            public static object MaxInv(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2,
                object[,] comparisonValues3, bool absolute, double maxLimit)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    return GetExtreme(ValueIsPositive, IsGreater, baseValues, comparisonValues1, comparisonValues2, comparisonValues3,
                        absolute, maxLimit);
                }, true);
            }

            /// <summary>
            /// Negative-side counterpart of MaxInv, using minLimit as the cap.
            /// </summary>
            public static object MinInv(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2,
                object[,] comparisonValues3, bool absolute, double minLimit)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    return GetExtreme(ValueIsNegative, IsLess, baseValues, comparisonValues1, comparisonValues2, comparisonValues3,
                        absolute, minLimit);
                }, true);
            }

            /// <summary>
            /// Scans each row's value, or its difference from the base, and keeps only values that
            /// pass the condition. A passing value outside the limit range returns the limit at
            /// once and stops the scan. Otherwise the best value found wins, starting from 0.
            /// </summary>
            private static object GetExtreme(Condition condition, ExtremesCondition extremesCondition, object[,] baseValues, object[,] comparisonValues1,
                object[,] comparisonValues2, object[,] comparisonValues3, bool absolute, double limit)
            {
                DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1, absolute);
                // Rows missing in comparisonValues1 are filled from the other scenarios, so that
                // the difference against the base is not computed from an empty cell.
                object[,] comparisonValues = dataHandler.CombineNaScenarios(comparisonValues1, comparisonValues2, comparisonValues3, baseValues); //6254 - when we calculate difference of values 3 and 2 on all dashboards, and if value 2 is empty the difference was off - these replaces missing values with values from a scenario that is present - probably not the most elegant solution, but it works

                int columns = dataHandler.NumberOfDataColumns;
                // When the base and the combined values have different column counts, the combined
                // column is turned into a single row of Count entries, so that GetDifference reads
                // both in the same shape.
                if (baseValues.GetLength(1) != comparisonValues.GetLength(1))
                {
                    //indices are not ascending, reverse the vector
                    comparisonValues = Reverse(comparisonValues, dataHandler.Count);
                }
                double extreme = 0;
                for (int i = 0; i < dataHandler.Count; ++i)
                {
                    double value;
                    // With a single data column there is nothing to subtract, so the raw
                    // comparison value is used. The uncombined comparisonValues1 is read here.
                    if (columns == 1)
                    {
                        value = dataHandler.GetValueOrZero(comparisonValues1, i);
                    }
                    else
                    {
                        value = dataHandler.GetDifference(comparisonValues, baseValues, i);
                    }

                    if (condition(value))
                    {
                        if (ValueInRange(value, limit))
                        {
                            if (extremesCondition(value, extreme))
                            {
                                extreme = value;
                            }
                        }
                        else
                        {
                            return limit;
                        }
                    }
                }
                return extreme;
            }

            /// <summary>
            /// Converts the room a data label needs into chart value units, so that the axis can be
            /// extended by that amount. It returns 0 when either limit does not parse, when the
            /// side being measured is 0, or when the total range is 0, which also prevents a
            /// division by zero later.
            /// </summary>
            public static object LabelOffset(object[] minValue, object[] maxValue, double spaceInPoints, double fontSize, string format, bool maximumOffset, bool verticalChart, double factor)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    //MinLimit and MaxLimit values are taken from XLL calculation
                    bool success = double.TryParse(minValue[0].ToString(), out double min);
                    if (!success)
                    {
                        return 0;
                    }
                    success = double.TryParse(maxValue[0].ToString(), out double max);
                    if (!success)
                    {
                        return 0;
                    }

                    // The limits are clamped so that the range always spans 0. For example, min 20
                    // and max 80 become 0 and 80, giving a range of 80.
                    max = Math.Max(0, max);
                    min = Math.Min(0, min);
                    double rangeOfValues = max - min;

                    if ((max == 0 && maximumOffset) || (min == 0 && !maximumOffset) || (rangeOfValues == 0))
                    {
                        return 0;
                    }

                    if (verticalChart)
                        return ReturnVerticalLabelOffset(spaceInPoints, fontSize, min, max, maximumOffset, factor, rangeOfValues, format);
                    else
                        return ReturnHorizontalLabelOffset(spaceInPoints, fontSize, min, max, factor, rangeOfValues);

                }, true);
            }

            /// <summary>
            /// Subtracts the pixel width of the labels from the available space, then converts one
            /// label's width into value units. For example, with 200 points, a horizontal font size
            /// of 5, a label length of 4 and one zero side, 180 points remain. A range of 100 gives
            /// 1.8 per unit and an offset of about 11.1.
            /// </summary>
            private static object ReturnVerticalLabelOffset(double spaceInPoints, double fontSize, double min, double max, bool maximumOffset, double factor, double rangeOfValues, string format)
            {
                // Number formats arrive with "|" in place of double quotes, and they are restored
                // before the format is measured.
                format = format.Replace("|", "\"");

                double spaceNeeded = spaceInPoints;
                double totalLabelLength = GetTotalLabelLength(min, max, format, maximumOffset);
                double horizontalFontSize = UDFHelpers.GetHorizontalFontSize(fontSize);
                // The factor is added to the label length in characters, so it widens the label
                // before the space is subtracted.
                totalLabelLength += factor;
                if (min == 0 || max == 0)
                {
                    //because one of the values is 0, there is no need for label at the top
                    spaceNeeded = Math.Max(0, spaceInPoints - (horizontalFontSize * totalLabelLength));
                }
                else
                {
                    //labels above and below, therefore twice the length of the label
                    spaceNeeded = Math.Max(0, spaceInPoints - (horizontalFontSize * totalLabelLength * 2));
                }
                double pxInValue = spaceNeeded / rangeOfValues;
                // If the labels take all the space, spaceNeeded is 0. Returning 0 here avoids
                // dividing by zero in the final ratio.
                if (pxInValue == 0)
                {
                    return 0;
                }
                return (horizontalFontSize / pxInValue) * totalLabelLength;
            }

            /// <summary>
            /// Scales the available space by (space + 70) / 300 before the conversion. For example,
            /// 230 points stay 230, while 80 points shrink to 40. The offset is then the font size
            /// in value units times (1 + factor).
            /// </summary>
            private static object ReturnHorizontalLabelOffset(double spaceInPoints, double fontSize, double min, double max, double factor, double rangeOfValues)
            {
                spaceInPoints /= 300d / (spaceInPoints + 70d);
                double pxInValue = spaceInPoints / rangeOfValues;
                if (pxInValue == 0)
                {
                    return 0;
                }
                // For example, with 230 points, a range of 100, font size 9 and factor 0.5, the
                // result is 9 / 2.3 × 1.5, about 5.87.
                double multiplier = 1 + factor;
                return (fontSize / pxInValue) * multiplier;
            }

            /// <summary>
            /// Measures the maximum's label when the offset is for the top, otherwise the minimum's
            /// label.
            /// </summary>
            private static double GetTotalLabelLength(double min, double max, string format, bool maximumOffset)
            {
                return GetTotalLabelLength(maximumOffset ? max : min, format);
            }

            /// <summary>
            /// Counts the characters of the scaled integer part without its sign, then adds room
            /// for a percent sign, a currency or unit symbol, and the decimals plus half a
            /// character for the separator. For example, 1234 with scale 1 and one decimal place
            /// gives 4 + 1 + 0.5 = 5.5.
            /// </summary>
            private static double GetTotalLabelLength(double value, string format)
            {
                int scale = UDFHelpers.GetScaleFromFormat(format);
                int decimalPlaces = UDFHelpers.GetDecimalPlacesFromFormat(format);

                // Casting to int truncates before the integer division by scale. For example,
                // 1234567.8 with a scale of 1000 becomes 1234, which has four digits.
                int length = ((int)value / scale)
                    .ToString(System.Globalization.CultureInfo.InvariantCulture)
                    .Replace("-", string.Empty).Replace("+", string.Empty).Length;
                if (UDFHelpers.PercentageFormat(format))
                {
                    length += 2; //additional 2px for percentage sign
                }

                length += GetSymbolLength(format);

                if (decimalPlaces > 0)
                {
                    return length + decimalPlaces + 0.5;
                }

                return length;
            }

            /// <summary>
            /// Checks run in order and the first match wins. A format holding both "%" and "EUR"
            /// therefore counts as 1 character.
            /// </summary>
            private static int GetSymbolLength(string format)
            {
                if (format.Contains("$") || format.Contains("€") || format.Contains("£") || format.Contains("%"))
                {
                    return 1;
                }

                if (format.Contains("EUR") || format.Contains("USD") || format.Contains("GBP") || format.Contains("CHF"))
                {
                    return 3;
                }

                if (format.Contains("pp"))
                {
                    return 2;
                }

                return 0;

            }

            /// <summary>
            /// Returns an array shaped by GetArray with the given constant written into the first
            /// column of every one of the Count rows. This draws a flat line across the chart.
            /// </summary>
            public static object[,] FixedValueSeries(object[,] value1, double value)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(value1);
                    object[,] retArray = dataHandler.GetArray();
                    for (int i = 0; i < dataHandler.Count; ++i)
                    {
                        retArray[i, 0] = value;
                    }

                    return retArray;
                }, true);
            }

            /// <summary>
            /// Copies the first Count entries of the first column into a single row of the same
            /// length.
            /// </summary>
            private static object[,] Reverse(object[,] values, int count)
            {
                object[,] reversed = new object[1, count];
                for (int i = 0; i < count; ++i)
                {
                    reversed[0, i] = values[i, 0];
                }
                return reversed;
            }

            private static bool NotANumber(object value)
            {
                return value == null || value.ToString() == "xlErrorNA";
            }

            /// <summary>
            /// Returns the negated absolute value of the first cell, so both 5 and -5 give -5. A
            /// null cell, an unparsable cell or any exception while reading gives 0.
            /// </summary>
            public static object MinLimit(object[,] minValue)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    try
                    {
                        object value = minValue[0, 0];
                        if (value != null)
                        {
                            bool success = double.TryParse(value.ToString(), out double result);
                            if (success)
                                return Math.Abs(result) * (-1);
                        }
                    }
                    catch (Exception) { }
                    return 0;
                }, true);
            }

            /// <summary>
            /// Returns the eight x coordinates of a difference bracket. The first and last points
            /// sit at the two compared columns, shifted left by half the column width. The six
            /// middle points sit past the data, at Count + 1, or at Count + 3 when shouldOffset is
            /// set. For example, 12 rows with offset give 15, and firstIndex 2 with width 0.6 gives
            /// 2.7.
            /// </summary>
            public static object[,] DifferenceX(object[,] values, int firstIndex, int secondIndex, double columnWidth, int differenceCount, bool shouldOffset)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    int index = dataHandler.Count + (shouldOffset ? 3 : 1);
                    return new object[,] { { firstIndex + 1 - (columnWidth / 2) }, { index }, { index }, { index }, { index }, { index }, { index }, { secondIndex + 1 - (columnWidth / 2) } };
                }, false);
            }


            /// <summary>
            /// Returns the eight y coordinates matching DifferenceX. Exactly one of the two middle
            /// branch points is #N/A, chosen by which value is higher. For example, first 10 and
            /// second 4 give 10, 10, 10, 4, 10, #N/A, 4, 4.
            /// </summary>
            public static object[,] DifferenceY(object firstObj, object secondObj)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    double first = UDFHelpers.GetValueOrZero(firstObj);
                    double second = UDFHelpers.GetValueOrZero(secondObj);
                    bool firstPart = first > second;
                    return new object[,] { { first }, { first }, { first }, { firstPart ? (object)second : ADXExcelError.xlErrorNA },
                                                { first }, { firstPart ? (object)ADXExcelError.xlErrorNA : second }, { second }, { second } };

                }, false);
            }

            /// <summary>
            /// Delegates to the data handler, which finds the highlight row for the given category
            /// and occurrence.
            /// </summary>
            public static object DifferenceCalculatedIndex(object[,] values, object[,] categories, string category, int categoryOccurence)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    return dataHandler.GetDifferenceHighlightIndex(categories, values, category, categoryOccurence);
                }, true);
            }

            /// <summary>
            /// Delegates to the data handler, using the difference type and the previously
            /// calculated index.
            /// </summary>
            public static object DifferenceCalculatedDynamicIndex(object[,] values, int differenceTypeInt, int differenceCalculatedIndex1)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    return dataHandler.GetDifferenceHighlightIndex(values, differenceTypeInt, differenceCalculatedIndex1);
                }, true);
            }

            /// <summary>
            /// Picks which range to search. Segment 4 always uses its own range. With arrows,
            /// segment 3 does the same, and so does segment 2 when segment 3 is absent. All other
            /// cases are resolved across the segments.
            /// </summary>
            public static object DifferenceCalculatedDynamicIndexSegments(object[,] segment1, object[,] segment2, object[,] segment3, object[,] segment4, int segmentNumber, int differenceTypeInt, bool arrows, int differenceCalculatedIndex1)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    if (segmentNumber == 4)
                    {
                        return ReturnIndexFromBaseValues(segment4, differenceTypeInt, differenceCalculatedIndex1);
                    }
                    else if (arrows && segmentNumber == 3)
                    {
                        return ReturnIndexFromBaseValues(segment3, differenceTypeInt, differenceCalculatedIndex1);
                    }
                    else if (arrows && segmentNumber == 2 && !UDFHelpers.IsColumnPresent(segment3))
                    {
                        return ReturnIndexFromBaseValues(segment2, differenceTypeInt, differenceCalculatedIndex1);
                    }
                    else
                    {
                        return ReturnIndexFromSegments(segment1, segment2, segment3, segment4, segmentNumber, differenceTypeInt, differenceCalculatedIndex1);
                    }
                }, true);
            }

            /// <summary>
            /// Builds a handler from the one range given and asks it for the highlight index within
            /// that range alone.
            /// </summary>
            private static object ReturnIndexFromBaseValues(object[,] segment4, int differenceTypeInt, int differenceCalculatedIndex1)
            {
                DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(segment4);
                return dataHandler.GetDifferenceHighlightIndex(segment4, differenceTypeInt, differenceCalculatedIndex1);
            }

            /// <summary>
            /// Moves back to earlier segments while the current one is empty (start not below end),
            /// stopping at segment 1. It then copies only that segment's rows into an array filled
            /// with #N/A, so that the highlight search sees values only inside the segment.
            /// </summary>
            private static object ReturnIndexFromSegments(object[,] segment1, object[,] segment2, object[,] segment3, object[,] segment4, int segmentNumber, int differenceTypeInt, int differenceCalculatedIndex1)
            {
                DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                dataHandler.SetSegments(segmentNumber, -1, -1, segment1, segment2, segment3, segment4);
                while (dataHandler.currentSegmentStart >= dataHandler.currentSegmentEnd && segmentNumber > 1)
                {
                    segmentNumber--;
                    dataHandler.SetSegments(segmentNumber, -1, -1, segment1, segment2, segment3, segment4);
                }
                object[,] valuesToCheck = dataHandler.GetArray(ADXExcelError.xlErrorNA);
                for (int i = dataHandler.currentSegmentStart; i < dataHandler.currentSegmentEnd; i++)
                {
                    valuesToCheck[i, 0] = dataHandler.GetValueAt(dataHandler.currentSegment, i);
                }
                return dataHandler.GetDifferenceHighlightIndex(valuesToCheck, differenceTypeInt, differenceCalculatedIndex1);
            }

            /// <summary>
            /// Places the midpoint of the two values in a column that is otherwise null, at row
            /// Count + 2 with offset or row Count without it. For example, 80 and 100 put 90 there.
            /// </summary>
            public static object[,] DifferenceLabelY(object[,] values, object firstObj, object secondObj, bool shouldOffset)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    object[,] retArray = new object[dataHandler.Count + (shouldOffset ? 3 : 1), 1];
                    double first = UDFHelpers.GetValueOrZero(firstObj);
                    double second = UDFHelpers.GetValueOrZero(secondObj);
                    retArray[dataHandler.Count + (shouldOffset ? 2 : 0), 0] = first + (second - first) / 2.0;
                    return retArray;
                }, true);
            }

            /// <summary>
            /// reverseCalculation swaps which value is the start of the difference, so 80 and 100
            /// report +20 one way and -20 the other.
            /// </summary>
            public static object[,] DifferenceLabel(object[,] values, object firstObj, object secondObj, bool absolute, string format, bool reverseCalculation, bool shouldOffset)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    double first = UDFHelpers.GetValueOrZero(firstObj);
                    double second = UDFHelpers.GetValueOrZero(secondObj);

                    if (reverseCalculation)
                    {
                        return CalculateDifferenceLabels(values, second, first, absolute, format, shouldOffset);
                    }
                    else
                    {
                        return CalculateDifferenceLabels(values, first, second, absolute, format, shouldOffset);
                    }
                }, true);


            }

            /// <summary>
            /// An absolute difference is last minus first. A relative one is the percentage change
            /// against the magnitude of first. For example, 80 to 100 gives 25, and -80 to -60 also
            /// gives 25. A first value of 0 gives 0 instead of dividing by zero.
            /// </summary>
            private static object[,] CalculateDifferenceLabels(object[,] values, object firstObj, object lastObj, bool absolute, string format, bool shouldOffset)
            {
                DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(values);
                object[,] retArray = new object[dataHandler.Count + (shouldOffset ? 3 : 1), 1];
                double difference;
                double first = UDFHelpers.GetValueOrZero(firstObj);
                double last = UDFHelpers.GetValueOrZero(lastObj);
                if (absolute)
                {
                    difference = last - first;
                }
                else
                {
                    if (first == 0)
                    {
                        difference = 0;
                    }
                    else
                    {
                        difference = ((last - first) / Math.Abs(first)) * 100;
                    }
                }
                format = format.Replace("|", "\"");
                format = FormatHelpers.ReverseDecimalScaleIfNeeded(format, false);
                // The add-in's number format info is used when the module and its setting are
                // available. Otherwise the current culture's format is used, so the separators
                // follow the workbook setting.
                global::System.Globalization.NumberFormatInfo info = AddinModule.CurrentInstance?.CurrentNumberFormatInfo ??
                                                            global::System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
                // The text goes in the same row that DifferenceLabelY fills, so the label and its
                // y position line up.
                int index = dataHandler.Count + (shouldOffset ? 2 : 0);
                retArray[index, 0] = difference.ToString(format, info);
                return retArray;
            }

            /// <summary>
            /// Returns the x extent of the category axis, from half a column before the first row
            /// to half a column after the last. For example, 12 rows give 0.5 and 12.5.
            /// </summary>
            public static object[,] Axis(object[,] values)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    return new object[,] { { 0.5 }, { dataHandler.Count + .5 } };
                }, true);
            }

            /// <summary>
            /// Returns the current segment's variance values, with the rows of each listed
            /// highlight category set to 0. Only highlight rows that fall inside the current
            /// segment are changed.
            /// </summary>
            public static object[,] VarianceACTVSeries(object[,] categories, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, object[] highlights)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);  //take values of comparison value 1 because it is shorter than the base value and will be faster
                    DataHandler dataHandlerCategories = DataHandlerFactory.CreateDataHandlerFromValues(categories);

                    dataHandler.SetSegments(segmentNumber, segmentStart, segmentEnd, comparisonValues1, comparisonValues2, comparisonValues3, baseValues);
                    object[,] values = dataHandler.GetCurrentSegmentValues();

                    foreach (object highlight in highlights)
                    {
                        // Highlight rows are looked up in the categories range, but they index
                        // into the segment values. Both ranges are therefore expected to share row
                        // positions.
                        IEnumerable<int> indexes = dataHandlerCategories.GetHighlightIndexes(highlight.ToString(), categories);
                        if (indexes != null)
                        {
                            foreach (int index in indexes)
                            {
                                if (dataHandler.IsHighlightInCurrentSegment(index))
                                {
                                    values[index, 0] = 0;
                                }
                            }
                        }
                    }
                    return values;
                }, true);
            }

            /// <summary>
            /// Returns the total height spanned by the positive maximum and the magnitude of the
            /// minimum. For example, 80 and -30 give 110. Unreadable cells count as 0.
            /// </summary>
            public static object VarianceACTHSeriesMax(object[,] max, object[,] min)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    double absoluteMax = UDFHelpers.GetDoubleValueOrDefault(max[0, 0], 0);
                    double absoluteMin = UDFHelpers.GetDoubleValueOrDefault(min[0, 0], 0);
                    return absoluteMax + Math.Abs(absoluteMin);
                }, true);
            }

        }
    }
}
