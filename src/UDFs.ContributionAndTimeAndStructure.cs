/*
 * Worksheet functions that shape chart data in Excel, in two groups: contribution charts (labels,
 * axis, connector lines and axis breaks, built from comparison, base and cumulative columns) and
 * time-and-structure charts (a series split into up to four segments, with end points, highlights
 * and labels). Each public method runs its work inside UDFWrapper.SafelyRunUdf and builds a
 * DataHandler from its first usable column; that handler's Count sets how many rows are read and
 * returned. Most methods fill a one-column output array from dh.GetArray and use
 * ADXExcelError.xlErrorNA for cells that carry no point. Per-call inputs are all they use, apart
 * from the add-in's current number format, which the label formatter reads.
 */
using System;
using MimeRo.DataParsing.UDFDataHandling;
using MimeRo.Helpers;
using AddinExpress.MSO;
using MimeRo.VisualizationLogic;
using System.Collections.Generic;


namespace MimeRo
{
    public partial class UDFs : AddinExpress.MSO.ADXXLLModule
    {
        public static partial class XLLContainer
        {
            /// <summary>
            /// Returns a column that holds 0 on fixed rows whose contribution is negative and #N/A
            /// everywhere else. The contribution is the comparison value alone when baseColumn
            /// counts as a one-column contribution, or its absolute difference from the base
            /// otherwise. The segmentNumber argument is not read.
            /// </summary>
            public static object[,] ContributionLabelsFixNegative(object[,] comparisonColumn1, object[,] comparisonColumn2, object[,] comparisonColumn3, object[,] baseColumn, object[,] fix, int segmentNumber)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    // create handlers
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonColumn1);
                    // Up to three comparison scenarios are merged into one column by the handler;
                    // the merged column is what every row is read from.
                    var comparisonColumn = dh.CombineNaScenarios(comparisonColumn1, comparisonColumn2, comparisonColumn3);
                    var values = dh.GetArray();

                    // When the merged result is not as wide as the first scenario column, it is
                    // passed through Reverse with the row count so that it can be read row by row
                    // like the input.
                    if (comparisonColumn1.GetLength(1) != comparisonColumn.GetLength(1))
                    {
                        comparisonColumn = Reverse(comparisonColumn, dh.Count);                        
                    }                

                    for (int i = 0; i < dh.Count; i++)
                    {
                        double value;
                        // The base-column test is repeated on each row but does not depend on i,
                        // so every row takes the same branch.
                        if (UDFHelpers.IsOneColumnContribution(baseColumn))
                        {
                            value = dh.GetValueOrZero(comparisonColumn, i);                       
                        }
                        else
                        {
                            value = dh.GetAbsoluteDifference(comparisonColumn, baseColumn, i);
                        }
                        // Every row from 0 to Count-1 is overwritten here, so whatever GetArray
                        // first puts in the array never reaches the result.
                        values[i, 0] = GetContributionLabelsFixNegativeValue(fix, dh, i, value, values);
                    }

                    return values;
                }, true);
            }

            /// <summary>
            /// Segment variant of the fixed-negative marker: four segment columns are merged and
            /// each row's merged value is used directly, with no base column and no difference.
            /// </summary>
            public static object[,] ContributionLabelsFixNegativeSegments(object[,] segment1, object[,] segment2, object[,] segment3, object[,] segment4, object[,] fix)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    // create handlers
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                    var comparisonColumn = dh.CombineNaScenarios(segment1, segment2, segment3, segment4);                    

                    // The width test is the same as in the scenario variant, with the operands
                    // swapped; a mismatch triggers Reverse.
                    if (comparisonColumn.GetLength(1) != segment1.GetLength(1))
                    {
                        comparisonColumn = Reverse(comparisonColumn, dh.Count);                        
                    }

                    // output array                
                    var values = dh.GetArray();

                    for (int i = 0; i < dh.Count; i++)
                    {
                        // The value can be negative, which matters because only negative values on
                        // fixed rows produce a 0 below.
                        double value = dh.GetValueOrZero(comparisonColumn, i);

                        values[i, 0] = GetContributionLabelsFixNegativeValue(fix, dh, i, value, values);
                    }

                    return values;
                }, true);
            }

            /// <summary>
            /// Rule for one row: a fixed row with a value below zero gives 0, and anything else
            /// gives #N/A. For example, value -12 on a fixed row gives 0, while -12 on a non-fixed
            /// row or +5 on a fixed row gives #N/A. The array argument is not read.
            /// </summary>
            private static object GetContributionLabelsFixNegativeValue(object[,] fix, DataHandler dh, int i, double value, object[,] array)
            {
                if (dh.FixedRow(fix, i) && value < 0d)
                {
                    return 0;
                }

                return ADXExcelError.xlErrorNA;
            }

            /// <summary>
            /// Builds the text labels for a contribution chart from a base column and up to three
            /// merged comparison scenarios, either as absolute values or as percentages of the
            /// cumulative column.
            /// </summary>
            public static object[,] ContributionLabelsValues(object[,] baseColumn, object[,] comparisonColumn1, object[,] comparisonColumn2, object[,] comparisonColumn3, object[,] cumulative, object[,] fix, bool absolute, string absoluteFormat, string relativeFormat)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonColumn1);

                    var comparisonColumn = dh.CombineNaScenarios(comparisonColumn1, comparisonColumn2, comparisonColumn3);

                    if (comparisonColumn1.GetLength(1) != comparisonColumn.GetLength(1))
                    {
                        comparisonColumn = Reverse(comparisonColumn, dh.Count);
                    }

                    // The format strings go in by ref, so the pipe replacement and scale change
                    // below also apply to this method's own copies of the parameters.
                    return GetContributionLabelsValues(dh, cumulative, baseColumn, comparisonColumn, fix, absolute, ref absoluteFormat, ref relativeFormat);
                }, true);
            }

            /// <summary>
            /// Segment variant of the label builder: four segments are merged and the base column
            /// is passed as null to the shared formatter.
            /// </summary>
            public static object[,] ContributionLabelsValuesSegments(object[,] segment1, object[,] segment2, object[,] segment3, object[,] segment4, object[,] cumulative, object[,] fix, bool absolute, string absoluteFormat, string relativeFormat)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(segment1);

                    var comparisonColumn = dh.CombineNaScenarios(segment1, segment2, segment3, segment4);

                    if (comparisonColumn.GetLength(1) != segment1.GetLength(1))
                    {
                        comparisonColumn = Reverse(comparisonColumn, dh.Count);
                    }

                    dh.GetArray();

                    // With a null base column, the one-column test in GetContributionLabelsValues
                    // receives null; its outcome decides whether rows use plain values or base
                    // differences.
                    return GetContributionLabelsValues(dh, cumulative, null, comparisonColumn, fix, absolute, ref absoluteFormat, ref relativeFormat);
                }, true);
            }

            /// <summary>
            /// Computes one label per row. It takes a raw value (the comparison alone, or its
            /// difference from the base), optionally turns it into a percentage of a cumulative
            /// value, then formats it with one of two formats. The cumulative column must have at
            /// least Count rows, because it is indexed directly.
            /// </summary>
            private static object[,] GetContributionLabelsValues(DataHandler dh, object[,] cumulative, object[,] baseColumn, object[,] values, object[,] fix, bool absolute, ref string absoluteFormat, ref string relativeFormat)
            {
                // output array                
                var array = dh.GetArray();
                bool isOneColumnContribution = UDFHelpers.IsOneColumnContribution(baseColumn);

                // A pipe in the incoming format is turned into a double quote, so callers can
                // write | where the .NET format string needs a quoted literal; the same step is
                // applied to the relative format.
                absoluteFormat = absoluteFormat.Replace("|", "\"");
                // Each format is then passed through ReverseDecimalScaleIfNeeded with true before
                // any value is formatted.
                absoluteFormat = FormatHelpers.ReverseDecimalScaleIfNeeded(absoluteFormat, true);
                relativeFormat = relativeFormat.Replace("|", "\"");
                relativeFormat = FormatHelpers.ReverseDecimalScaleIfNeeded(relativeFormat, true);
                // Number formatting uses the add-in instance's number format when an instance and
                // format exist; otherwise it falls back to the current culture's format.
                var provider = AddinModule.CurrentInstance?.CurrentNumberFormatInfo ?? System.Globalization.CultureInfo.CurrentCulture.NumberFormat;

                for (int i = 0; i < dh.Count; i++)
                {
                    double value;
                    // One-column case: on non-fixed rows after the first, the percentage is taken
                    // against the previous row's cumulative value. For example, value 20 with
                    // cumulative[i-1] = 200 gives 20 / 200 * 100 = 10. Row 0 and fixed rows keep
                    // the raw value.
                    if (isOneColumnContribution)
                    {
                        value = dh.GetValueOrZero(values, i);
                        if (!absolute && i != 0 && dh.NotFixedRow(fix, i))
                        {
                            var beforeValue = UDFHelpers.GetValueOrZero(cumulative[i - 1, 0]);
                            // A zero previous cumulative leaves the value undivided and sets the
                            // cell to an empty string at this point.
                            if (beforeValue == 0)
                            {
                                array[i, 0] = string.Empty;                                
                            }
                            else
                            {
                                value = value / beforeValue * 100;
                            }
                        }
                    }
                    else
                    {                        
                        // Two-column case: the value is the absolute difference between comparison
                        // and base, and in relative mode it is divided by the same row's
                        // cumulative value. For example, a difference of 30 with cumulative 150
                        // gives 20.
                        value = dh.GetAbsoluteDifference(values, baseColumn, i);

                        if (!absolute)
                        {
                            var cumulativeValue = UDFHelpers.GetValueOrZero(cumulative[i, 0]);
                            if (cumulativeValue == 0)
                            {
                                array[i, 0] = string.Empty;                                
                            }
                            else
                            {
                                value = value / cumulativeValue * 100;
                            }
                        }
                    }
                    // Format choice: a non-fixed row in relative mode uses relativeFormat. A fixed
                    // row in the one-column case uses absoluteFormat with every "+" removed, so no
                    // literal plus sign shows. All other rows use absoluteFormat unchanged.
                    if (dh.NotFixedRow(fix, i) && !absolute)
                    {
                        array[i, 0] = value.ToString(relativeFormat, provider);
                    }
                    else if (dh.FixedRow(fix, i) & isOneColumnContribution)
                    {
                        array[i, 0] = value.ToString(absoluteFormat.Replace("+", string.Empty), provider);
                    }
                    else
                    {
                        array[i, 0] = value.ToString(absoluteFormat, provider);
                    }
                    
                }

                return array;
            }

            /// <summary>
            /// Returns a column of the same length as values in which every row holds the axis
            /// offset read from the first cell of axisOffset, giving a flat series at that height.
            /// </summary>
            public static object[,] ContributionAxisOffsetSeries(object[,] values, object[,] axisOffset)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    var array = dh.GetArray();
                    // Only the top-left cell of axisOffset is read; its conversion to double is
                    // left to GetDoubleValueOrDefault.
                    var offsetValue = UDFHelpers.GetDoubleValueOrDefault(axisOffset[0, 0]);
                    for (int i = 0; i < dh.Count; i++)
                    {
                        array[i, 0] = offsetValue;
                    }
                    return array;
                }, true);
            }

            /// <summary>
            /// Returns a constant column whose value scales the font size into chart units. One
            /// unit is (max + offset) / height, both clamped at zero, and the font size times that
            /// unit is multiplied by 0.07 when semantic is 0, or by 0.27 otherwise, and by the
            /// small-height correction. The two break arguments are parsed but take no part in the
            /// result.
            /// </summary>
            public static object[,] ContributionAxis(object[,] values, object[,] max, object[,] axisOffset, object[,] negativeBreakObject, object[,] positiveBreakObject, int height, int fontsize, int semantic)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var correction = GetSizeCorrection(height);

                    double.TryParse(positiveBreakObject[0, 0].ToString(), out var positiveBreak);
                    double.TryParse(negativeBreakObject[0, 0].ToString(), out var negativeBreak);

                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    var array = dh.GetArray();
                    // Negative max or offset values are clamped to 0, so they cannot shrink the
                    // unit below zero.
                    var positiveMax = Math.Max(0d, UDFHelpers.GetDoubleValueOrDefault(max[0, 0]));
                    var positiveOffset = Math.Max(0d, UDFHelpers.GetDoubleValueOrDefault(axisOffset[0, 0]));

                    // Worked example: max 1000, offset 0, height 200, fontsize 10 gives one = 5
                    // and fs = 50, then 50 * 0.07 * 1.0125 = 3.54375 when semantic is 0. A height
                    // of 0 makes this a double division by zero.
                    var one = Math.Max(0d, positiveMax + positiveOffset) / height;
                    var fs = fontsize * one;

                    if (semantic == 0)
                    {
                        fs *= 0.07 * correction;
                    }
                    else
                    {
                        fs *= 0.27 * correction;
                    }

                    for (int i = 0; i < dh.Count; i++)
                    {
                        array[i, 0] = fs;
                    }

                    return array;
                }, true);
            }

            /// <summary>
            /// Heights of 250 or more give 1. Smaller heights give 0.95 + 250 / height / 20, so the
            /// factor grows as the height shrinks: height 200 gives 0.95 + 0.0625 = 1.0125, and
            /// height 125 gives 1.05. Height 0 yields positive infinity, because the division is in
            /// double.
            /// </summary>
            private static double GetSizeCorrection(int height)
            {
                double correction = 1;
                if (height < 250)
                {
                    correction = 0.95 + 250d / height / 20.0;
                }

                return correction;
            }

            /// <summary>
            /// Returns the gap between the max value and the first cumulative value, never below
            /// zero. A negative first cumulative gives max minus the positive break; with a break,
            /// the break is added back to the gap; otherwise the gap is max minus cumulative.
            /// </summary>
            public static object ContributionFirstCumulative(object[,] cumulative, object[,] maxObject, object[,] positiveBreakObject, bool hasBreak)
            {
                return UDFWrapper.SafelyRunUdf<object>(() =>
                {
                    double.TryParse(positiveBreakObject[0, 0].ToString(), out var positiveBreak);

                    var cumulativeValue = UDFHelpers.GetDoubleValueOrDefault(cumulative[0, 0]);
                    var maxValue = UDFHelpers.GetDoubleValueOrDefault(maxObject[0, 0]);

                    // Example: max 500, positive break 100 and cumulative -40 give 500 - 100 =
                    // 400.
                    if (cumulativeValue < 0d)
                    {
                        return Math.Max(0d, maxValue - positiveBreak);
                    }

                    // Example: max 500, cumulative 300 and break 100 give 500 - (300 - 100) = 300,
                    // while the no-break path below gives 200.
                    if (hasBreak)
                    {
                        return Math.Max(0d, maxValue - (cumulativeValue - positiveBreak));
                    }

                    return Math.Max(0d, maxValue - cumulativeValue);
                }, true);
            }

            /// <summary>
            /// Returns one y value per gap between adjacent rows (Count - 1 rows), taken from the
            /// cumulative value of the left row. The offset is added, and then the positive break
            /// is subtracted for positive values, or the negative break's magnitude is added for
            /// zero and negative values. Results are clamped at zero.
            /// </summary>
            public static object[,] ContributionLinesValues(object[,] axisOffset, object[,] cumulative, object[,] negativeBreakObject, object[,] positiveBreakObject)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    double.TryParse(negativeBreakObject[0, 0].ToString(), out var negativeBreak);
                    double.TryParse(positiveBreakObject[0, 0].ToString(), out var positiveBreak);

                    var offset = UDFHelpers.GetDoubleValueOrDefault(axisOffset[0, 0]);

                    int count = DataHandlerFactory.CreateDataHandlerFromValues(cumulative).Count;
                    // With fewer than two rows there is no gap, so UDFWrapper.StaticArray is
                    // returned instead of a zero-length array.
                    if (count < 2)
                    {
                        return UDFWrapper.StaticArray;
                    }

                    // The result has one column, so result.Length equals count - 1 and the last
                    // cumulative row is never read.
                    var result = new object[count - 1, 1];

                    for (int i = 0; i < result.Length; i++)
                    {
                        var current = UDFHelpers.GetDoubleValueOrDefault(cumulative[i, 0]);
                        
                        // Example: current 120, offset 10 and positive break 50 give 80; current
                        // -40, offset 100 and negative break -30 give 90.
                        if (current > 0d)
                        {
                            result[i, 0] = Math.Max(0d, current + offset - positiveBreak);
                        }
                        else
                        {
                            result[i, 0] = Math.Max(0d, current + offset + Math.Abs(negativeBreak));
                        }
                    }
                    return result;
                }, true);
            }

            /// <summary>
            /// Returns x positions for the connector lines: Count - 1 rows with values 0.66, 1.66,
            /// 2.66 and so on, one per gap between adjacent categories, matching the row count of
            /// ContributionLinesValues.
            /// </summary>
            public static object[,] ContributionLinesXValues(object[,] values)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var count = DataHandlerFactory.CreateDataHandlerFromValues(values).Count;
                    var array = new object[count - 1, 1];

                    for (int i = 0; i < array.Length; i++)
                    {
                        array[i, 0] = i + 0.66;
                    }

                    return array;
                }, true);
            }

            /// <summary>
            /// Returns the y position of one row for a difference marker: the cumulative value at
            /// index plus the offset, minus both break values. An index outside the handler's range
            /// gives 0.
            /// </summary>
            public static object ContributionDifferenceY(int index, object[,] cumulative, object axisOffset, object[,] negativeBreakObject, object[,] positiveBreakObject)
            {
                return UDFWrapper.SafelyRunUdf<object>(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(cumulative);

                    double negativeBreak = 0d;
                    double positiveBreak = 0d;
                    // When the text cannot be parsed, TryParse sets the break to 0, so a missing
                    // break just drops out of the sum.
                    double.TryParse(negativeBreakObject[0, 0].ToString(), out negativeBreak);
                    double.TryParse(positiveBreakObject[0, 0].ToString(), out positiveBreak);

                    var offset = UDFHelpers.GetDoubleValueOrDefault(axisOffset);

                    if (UDFHelpers.IsIndexInRange(index, dh))
                    {
                        var dhValue = dh.GetValueAt(cumulative, index);
                        // Example: cumulative 200, offset 10, positive break 50 and negative break
                        // -20 give 200 + 10 - 50 + 20 = 180; the negative break is subtracted as
                        // stored, so a negative value raises the point.
                        return UDFHelpers.GetDoubleValueOrDefault(dhValue) + offset - positiveBreak - negativeBreak;
                    }

                    return 0;
                }, true);
            }

            /// <summary>
            /// Shifts two y values by the negative break before handing them to
            /// CalculateDifferenceLabels. Null or unparseable inputs count as 0.
            /// </summary>
            public static object[,] ContributionDifferenceLabel(object[,] values, object firstObj, object secondObj, bool absolute, string format, object[,] breakObject, bool shouldOffset)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    double negativeBreak = 0d;
                    double first = 0d;
                    double second = 0d;

                    if (breakObject != null)
                    {
                        double.TryParse(breakObject[0, 0].ToString(), out negativeBreak);
                    }

                    if (firstObj != null)
                    {
                        double.TryParse(firstObj.ToString(), out first);
                    }

                    if (secondObj != null)
                    {
                        double.TryParse(secondObj.ToString(), out second);
                    }

                    // Only a negative break shifts the values; a zero or positive break is treated
                    // as 0. Example: break -30, first 100 and second 150 give 70 and 120.
                    negativeBreak = negativeBreak < 0d ? negativeBreak : 0;
                    var firstResult = first + negativeBreak;
                    var secondResult = second + negativeBreak;
                    return CalculateDifferenceLabels(values, firstResult, secondResult, absolute, format, shouldOffset);
                }, true);
            }

            /// <summary>
            /// Caps an axis break by the cumulative values. The result is 0 if any value lies on
            /// the wrong side of zero, otherwise the lesser in magnitude of the break and the
            /// cumulative value closest to zero. Unparseable break text gives 0.
            /// </summary>
            public static object ContributionMaxAllowedBreak(object[,] breakObject, object[,] cumulative, bool positive)
            {
                return UDFWrapper.SafelyRunUdf<object>(() =>
                {
                    double breakValue;
                    if (double.TryParse(breakObject[0, 0].ToString(), out breakValue))
                    {
                        // A zero break returns double.MaxValue for the positive side or
                        // double.MinValue for the negative side, before any cumulative value is
                        // read.
                        var minOrMax = positive ? double.MaxValue : double.MinValue;
                        if (breakValue == 0)
                        {
                            return minOrMax;
                        }
                        var dh = DataHandlerFactory.CreateDataHandlerFromValues(cumulative);
                        for (int i = 0; i < dh.Count; i++)
                        {
                            var dhValue = UDFHelpers.GetDoubleValueOrDefault(dh.GetValueAt(cumulative, i));

                            if (positive)
                            {
                                // Positive side: any cumulative value at or below zero returns 0
                                // at once; otherwise the smallest value is kept.
                                if (dhValue <= 0)
                                {
                                    return 0;
                                }
                                if (dhValue < minOrMax)
                                {
                                    minOrMax = dhValue;
                                }
                            }
                            else if (!positive)
                            {
                                // Negative side: any value at or above zero returns 0 at once;
                                // otherwise the value closest to zero (the largest) is kept.
                                if (dhValue >= 0)
                                {
                                    return 0;
                                }
                                if (dhValue > minOrMax)
                                {
                                    minOrMax = dhValue;
                                }
                            }
                        }                        
                        // Example, positive side: break 50 and cumulative 120, 80, 200 give a
                        // minimum of 80, which exceeds 50, so 50 is returned. With cumulative 120,
                        // 30 the result is 30.
                        if (positive && minOrMax > breakValue && minOrMax != double.MaxValue)
                        {
                            return breakValue;
                        }

                        // Example, negative side: break -50 and cumulative -120, -80 give -80,
                        // which is below -50, so -50 is returned. With cumulative -30 the result
                        // is -30.
                        if (!positive && minOrMax < breakValue && minOrMax != double.MinValue)
                        {
                            return breakValue;
                        }

                        // Reached when the break is within range, or when no rows were read; in
                        // that case the sentinel MaxValue or MinValue comes back unchanged.
                        return minOrMax;
                    }

                    return 0;
                }, true);                
            }

            /// <summary>
            /// Returns the series for one segment of a time-and-structure chart. Rows inside the
            /// current segment's start-to-end range hold the segment's numeric values, and all
            /// other rows hold #N/A. When requested, the row just before the segment takes the
            /// previous segment's value there.
            /// </summary>
            public static object[,] TimeAndStructureSeries(object[,] segment1, object[,] segment2, object[,] segment3, object[,] segment4, int segmentNumber, int segmentStart, int segmentEnd, int repeatPoint)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                    dh.SetSegments(segmentNumber, segmentStart, segmentEnd, segment1, segment2, segment3, segment4);

                    // GetArray receives #N/A as its argument, so rows outside the current segment
                    // carry #N/A in the result.
                    var values = dh.GetArray(ADXExcelError.xlErrorNA);

                    // The segment range is half-open: currentSegmentStart is included and
                    // currentSegmentEnd is not.
                    for (int i = dh.currentSegmentStart; i < dh.currentSegmentEnd; i++)
                    {                        
                        var value = dh.GetValueAt(dh.currentSegment, i);
                        // Only boxed doubles are copied; text, null and other values in the
                        // segment become #N/A.
                        if (value is double)
                        {
                            values[i, 0] = value;
                        }
                        else
                        {
                            values[i, 0] = ADXExcelError.xlErrorNA;
                        }
                    }

                    // The repeat row is written only when the segment starts after row 0 and
                    // before Count, so index currentSegmentStart - 1 stays in bounds.
                    if (ShouldRepeatTheLastPointOfPreviousSegment(segmentNumber, repeatPoint) && dh.currentSegmentStart > 0 && dh.currentSegmentStart < dh.Count)
                    {
                        // segments is indexed from zero while segment numbers start at 1, so
                        // segmentNumber - 2 picks the segment before the current one. For example,
                        // segment 3 reads segments[1].
                        var prevSegment = dh.segments[segmentNumber - 2];
                        values[dh.currentSegmentStart - 1, 0] = dh.GetValueAt(prevSegment, dh.currentSegmentStart - 1);
                    }

                    return values;
                }, true);
            }

            /// <summary>
            /// Marks only the last point of the current segment. The scan runs backwards from
            /// currentSegmentEnd - 1 and copies the first non-null value it meets, then stops;
            /// every other row stays #N/A.
            /// </summary>
            public static object[,] TimeAndStructurePoint(object[,] segment1, object[,] segment2, object[,] segment3, object[,] segment4, int segmentNumber, int segmentStart, int segmentEnd)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                    dh.SetSegments(segmentNumber, segmentStart, segmentEnd, segment1, segment2, segment3, segment4);

                    var values = dh.GetArray(ADXExcelError.xlErrorNA);                    

                    for (int i = dh.currentSegmentEnd - 1; i >= dh.currentSegmentStart; i--)
                    {
                        var value = dh.GetValueAt(dh.currentSegment, i);
                        if (value != null)
                        {
                            values[i, 0] = value;
                            break;
                        }
                    }

                    return values;
                }, true);
            }

            /// <summary>
            /// True only when repeatPoint equals 1 and the segment is not the first, because
            /// segment 1 has no earlier segment to repeat from.
            /// </summary>
            private static bool ShouldRepeatTheLastPointOfPreviousSegment(int segmentNumber, int repeatPoint)
            {
                return repeatPoint == 1 && !(segmentNumber == 1);
            }

            /// <summary>
            /// Returns a column that holds the current segment's values only at the rows whose
            /// categories match one of the highlight items, with #N/A everywhere else.
            /// </summary>
            public static object[,] Highlights(object[,] categories, object[,] segment1, object[,] segment2, object[,] segment3, object[,] segment4, int segmentNumber, int segmentStart, int segmentEnd, object[] highlights)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                    var categoriesDh = DataHandlerFactory.CreateDataHandlerFromValues(categories);
                    dh.SetSegments(segmentNumber, segmentStart, segmentEnd, segment1, segment2, segment3, segment4);

                    var values = dh.GetArray(ADXExcelError.xlErrorNA);

                    foreach (var item in highlights)
                    {
                        // Each highlight is matched by its string form against the categories
                        // column; a null result means no match and is skipped.
                        var indexes = categoriesDh.GetHighlightIndexes(item.ToString(), categories);
                        if (indexes != null)
                        {
                            foreach (var index in indexes)
                            {
                                // Matched rows that fall outside the current segment are left as
                                // #N/A.
                                if (dh.IsHighlightInCurrentSegment(index))
                                {
                                    values[index, 0] = dh.GetValueAt(dh.currentSegment, index);
                                }
                            }
                        }
                    }

                    return values;
                }, true);
            }

            /// <summary>
            /// Marks the last non-null value of a single, whole column, leaving all other rows
            /// #N/A.
            /// </summary>
            public static object[,] TimeAndStructurePointBase(object[,] values)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    // The column is set up as segment 1 with start and end -1 and no other
                    // segments; the handler derives the range that the loops use.
                    dh.SetSegments(1, -1, -1, values, null, null, null);

                    object[,] array = dh.GetArray(ADXExcelError.xlErrorNA);

                    // The loop stops before reaching currentSegmentStart, so the first row of the
                    // range is never examined.
                    for (int i = dh.currentSegmentEnd - 1; i > dh.currentSegmentStart; i--)
                    {
                        var a = dh.GetValueAt(values, i);
                        if (a != null)
                        {
                            array[i, 0] = a;
                            break;
                        }
                    }

                    return array;
                }, true);
            }

            /// <summary>
            /// Copies a base column over the range the handler sets up for segment 1. With lines ==
            /// 1, empty rows become #N/A so a line breaks at gaps; otherwise they become 0. The
            /// segmentStart and segmentEnd arguments are not read.
            /// </summary>
            public static object[,] TimeAndStructureBaseSeries(object[,] values, int segmentStart, int segmentEnd, int lines)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var hasLines = lines == 1;
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    dh.SetSegments(1, -1, -1, values, null, null, null);

                    // The filler handed to GetArray follows the same choice, so rows outside the
                    // range also get #N/A in line mode.
                    var array = hasLines ? dh.GetArray(ADXExcelError.xlErrorNA) : dh.GetArray();

                    for (int i = dh.currentSegmentStart; i < dh.currentSegmentEnd; i++)
                    {
                        var a = dh.GetValueAt(values, i);
                        if (a == null)
                        {
                            if (hasLines)
                            {
                                array[i, 0] = ADXExcelError.xlErrorNA;
                            }
                            else
                            {
                                array[i, 0] = 0;
                            }
                        }
                        else
                        {
                            array[i, 0] = a;
                        }
                    }

                    return array;
                }, true);
            }

            /// <summary>
            /// Stacks the top-left cells of max and min into a two-row column, with max first.
            /// </summary>
            public static object[,] TimeAndStructureMinMax(object[,] max, object[,] min)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var result = new object[,] {
                        { max[0, 0] },
                        { min[0, 0] }};
                    return result;
                }, true);
            }

            /// <summary>
            /// Merges label columns for up to four scenarios (py, act, fc, tgt, in that order) into
            /// one result. Each present column is thinned by LabelsDensity, and its non-empty
            /// labels are written over the result, so on overlap the later scenario wins.
            /// </summary>
            public static object[,] TimeAndStructureLabels(object[,] py, object[,] act, object[,] fc, object[,] tgt, int density)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    int min = 0;
                    int max = 0;
                    DataHandler dh = null;

                    // The int density is cast straight to LabelDensity with no range check.
                    var labelDensity = (LabelDensity)density;

                    var list = new List<object[,]>();
                    list.Add(py);
                    list.Add(act);
                    list.Add(fc);
                    list.Add(tgt);

                    object[,] result = null;

                    foreach (var item in list)
                    {
                        // Absent columns are skipped; the result array is built from the first
                        // present column, with empty-string filler.
                        if (UDFHelpers.IsColumnPresent(item))
                        {
                            dh = DataHandlerFactory.CreateDataHandlerFromValues(item);
                            if (result == null)
                            {
                                result = dh.GetArray(string.Empty);
                            }

                            // Min and max row indexes are found only for the two density modes
                            // that label extremes; in other modes both stay 0.
                            if (labelDensity == LabelDensity.FirstLastAndMinMax || labelDensity == LabelDensity.MinMax)
                            {
                                min = dh.MinIndex(item);
                                max = dh.MaxIndex(item);
                            }

                            var arr = UDFHelpers.LabelsDensity(item, labelDensity, min, max, string.Empty, -1, -1);
                            for (int i = 0; i < arr.GetLength(0); i++)
                            {
                                for (int j = 0; j < arr.GetLength(1); j++)
                                {
                                    // A cell is copied unless its text is empty or equals
                                    // "xlErrorNA", so a thinned-out cell does not erase an earlier
                                    // label. A null cell passes both tests and is copied as null.
                                    if (arr[i, j]?.ToString() != string.Empty)
                                        if (arr[i, j]?.ToString() != "xlErrorNA")
                                            result[i, j] = arr[i, j];
                                }
                            }
                        }
                    }
                    return result;
                }, true);
            }

            /// <summary>
            /// Labels for one segment line: the segment's values are placed in a full-length #N/A
            /// column, then LabelsDensity thins them using that segment's start and end and the min
            /// and max positions.
            /// </summary>
            public static object[,] TimeAndStructureLabelsLine(object[,] segment1, object[,] segment2, object[,] segment3, object[,] segment4, int segmentNumber, int segmentStart, int segmentEnd, int density)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                    dh.SetSegments(segmentNumber, segmentStart, segmentEnd, segment1, segment2, segment3, segment4);

                    var array = dh.GetArray(ADXExcelError.xlErrorNA);

                    var start = dh.currentSegmentStart;
                    var end = dh.currentSegmentEnd;
                    // Null rows inside the segment become #N/A, matching the filler outside it.
                    for (var i = start; i < end; i++)
                    {
                        var value = dh.GetValueAt(dh.currentSegment, i);
                        if (value == null)
                        {
                            array[i, 0] = ADXExcelError.xlErrorNA;
                        }
                        else
                        {
                            array[i, 0] = value;
                        }
                    }

                    // A new handler is built over the filled array, so the min and max indexes
                    // below are taken over this array and not the raw segment.
                    dh = DataHandlerFactory.CreateDataHandlerFromValues(array);
                    var labelDensity = (LabelDensity)density;

                    var min = 0;
                    var max = 0;
                    if (labelDensity == LabelDensity.FirstLastAndMinMax || labelDensity == LabelDensity.MinMax)
                    {
                        min = dh.MinIndex(array);
                        max = dh.MaxIndex(array);
                    }

                    // Thinned-out cells use #N/A as filler, and start and end let the density
                    // rules work within the segment range.
                    return UDFHelpers.LabelsDensity(array, labelDensity, min, max, ADXExcelError.xlErrorNA, start, end);
                }, true);
            }

            /// <summary>
            /// Builds density-thinned labels from a single column. The min and max indexes are
            /// taken from the input before its values are copied into a fresh array, and
            /// empty-string filler is used.
            /// </summary>
            public static object[,] TimeAndStructureLabelsMultiple(object[,] values, int density)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    int min = 0;
                    int max = 0;

                    var labelDensity = (LabelDensity)density;

                    DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    if (labelDensity == LabelDensity.FirstLastAndMinMax || labelDensity == LabelDensity.MinMax)
                    {
                        min = dh.MinIndex(values);
                        max = dh.MaxIndex(values);
                    }
                    var result = dh.GetArray();

                    for (int i = 0; i < dh.Count; i++)
                    {
                        var value = dh.GetValueAt(values, i);

                        result[i, 0] = value;
                    }

                    return UDFHelpers.LabelsDensity(result, labelDensity, min, max, string.Empty, -1, -1);
                }, true);
            }

            /// <summary>
            /// Labels for one of up to three segment lines drawn against a base series. A row keeps
            /// its value only when ShouldShowLabel accepts it, given the base value at that row and
            /// the upper flag; other rows stay #N/A before density thinning.
            /// </summary>
            public static object[,] TimeAndStructureLabelsMultipleLine(object[,] baseValues, object[,] segment1, object[,] segment2, object[,] segment3, int segmentNumber, int segmentStart, int segmentEnd, int density, bool upper)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                    dh.SetSegments(segmentNumber, segmentStart, segmentEnd, segment1, segment2, segment3, null);

                    var start = dh.currentSegmentStart;
                    var end = dh.currentSegmentEnd;

                    object[,] array = dh.GetArray(ADXExcelError.xlErrorNA);

                    for (int i = start; i < end; i++)
                    {
                        // The as casts turn any value that is not a double into null, so text and
                        // empty cells reach ShouldShowLabel as null.
                        double? value = dh.GetValueAt(dh.currentSegment, i) as double?;
                        var baseValue = dh.GetValueAt(baseValues, i) as double?;

                        if (UDFHelpers.ShouldShowLabel(value, baseValue, upper))
                        {
                            array[i, 0] = value;
                        }
                    }

                    var labelDensity = (LabelDensity)density;

                    var min = 0;
                    var max = 0;
                    if (labelDensity == LabelDensity.FirstLastAndMinMax || labelDensity == LabelDensity.MinMax)
                    {
                        // The extremes are searched only within the segment range, by the
                        // overloads that take start and end.
                        min = dh.MinIndex(dh.currentSegment, start, end);
                        max = dh.MaxIndex(dh.currentSegment, start, end);
                    }

                    return UDFHelpers.LabelsDensity(array, labelDensity, min, max, ADXExcelError.xlErrorNA, start, end);
                }, true);
            }

            /// <summary>
            /// Builds labels for a base series, shown only at the trailing rows where the two
            /// merged comparison columns are empty, then thins them by density with empty-string
            /// filler.
            /// </summary>
            public static object[,] TimeAndStructureLabelsMultipleBase(object[,] comparisonValues1, object[,] comparisonValues2, object[,] baseValues, int density)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dh = null;

                    var list = new List<object[,]>();
                    list.Add(comparisonValues1);
                    list.Add(comparisonValues2);

                    // The handler comes from the first present comparison column; if neither
                    // column is present, dh stays null.
                    foreach (var item in list)
                    {
                        if (UDFHelpers.IsColumnPresent(item))
                        {
                            dh = DataHandlerFactory.CreateDataHandlerFromValues(item);
                            break;
                        }
                    }

                    var arr = dh.CombineNaScenarios(comparisonValues1,
                        comparisonValues2);
                    object[,] array = dh.GetArray();

                    // The scan runs backwards and copies base values until the first row with a
                    // merged comparison value. For example, merged values 1, 2, null, null copy
                    // the base values into rows 3 and 2 only.
                    for (int i = dh.Count - 1; i >= 0; i--)
                    {
                        if (arr[i, 0] != null)
                        {
                            break;
                        }

                        array[i, 0] = baseValues[i, 0];
                    }

                    var min = 0;
                    var max = 0;
                    var labelDensity = (LabelDensity)density;

                    if (labelDensity == LabelDensity.FirstLastAndMinMax || labelDensity == LabelDensity.MinMax)
                    {
                        min = dh.MinIndex(array);
                        max = dh.MaxIndex(array);
                    }

                    return UDFHelpers.LabelsDensity(array, labelDensity, min, max, string.Empty, -1, -1);
                }, true);
            }
        }
    }
}
