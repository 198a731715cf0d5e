/*
 * Turns rows of a base series and up to three comparison series into the single-column arrays that
 * plus-minus and area charts plot. These include per-row differences, sign- and range-filtered
 * labels, zero markers, clipped label positions, and X/Y coordinate series for filled areas, with
 * linearly interpolated points where the difference changes sign. Every public function runs its
 * body through Helpers.UDFWrapper.SafelyRunUdf with execution-time logging, and most then build a
 * DataHandler, optionally limit work to a segment, and fill a result array row by row. Private
 * helpers are shared by passing predicate delegates (Condition, CompareTwoValues,
 * GetAreaDeviation) that pick positive or negative values, or which of two series wins. When the
 * base range's column count differs from the comparison range's, several functions pass it through
 * Reverse before indexing both by the same row number.
 */
using System;

using AddinExpress.MSO;

namespace MimeRo
{
    public partial class UDFs : ADXXLLModule
    {
        public static partial class XLLContainer
        {
            /// <summary>
            /// Returns the limit itself, not the value, when the value satisfies the sign condition
            /// and ValueNotInRange holds against limit. Every other value becomes #N/A, so that row
            /// yields no number.
            /// </summary>
            private static object CheckForReveresedRowsOutlierValues(Condition conditionFunction, double value, double limit)
            {
                if (conditionFunction(value) && ValueNotInRange(value, limit))
                {
                    return limit;
                }
                else
                {
                    return ADXExcelError.xlErrorNA;
                }
            }

            /// <summary>
            /// The positive flag only chooses the sign predicate. Both branches share
            /// CalculateOutlierLabelNameBasedOnCondition, which returns a rounded number (or 0)
            /// rather than text.
            /// </summary>
            public static object PlusMinusOutlierLabelName(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, bool absolute, double limit, int count, bool positive, string format)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    if (!positive)
                    {
                        return CalculateOutlierLabelNameBasedOnCondition(ValueIsNegative, baseValues, comparisonValues1, comparisonValues2, comparisonValues3, segmentNumber, segmentStart, segmentEnd, absolute, limit, count, format);
                    }
                    else
                    {
                        return CalculateOutlierLabelNameBasedOnCondition(ValueIsPositive, baseValues, comparisonValues1, comparisonValues2, comparisonValues3, segmentNumber, segmentStart, segmentEnd, absolute, limit, count, format);
                    }
                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// Finds the count-th outlier (1-based, in row order) inside the current segment and
            /// returns it scaled and rounded. The first pass gives each segment row its value or
            /// difference when it passes the sign condition and lies outside limit; otherwise the
            /// row keeps #N/A. The second pass counts numeric entries until it reaches the
            /// count-th. If the segment holds fewer than count outliers, or count is zero or
            /// negative, the result is 0.
            /// </summary>
            private static object CalculateOutlierLabelNameBasedOnCondition(Condition conditionFunction, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, bool absolute, double limit, int count, string format)
            {
                DataParsing.UDFDataHandling.DataHandler dh = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1, absolute);

                // SetSegments must run before currentSegment, currentSegmentStart and
                // currentSegmentEnd are read below; it receives all three comparison ranges and
                // the base.
                dh.SetSegments(segmentNumber, segmentStart, segmentEnd, comparisonValues1, comparisonValues2, comparisonValues3, baseValues);

                int nrOfDataColumns = dh.NumberOfDataColumns;

                // Rows outside the segment keep this #N/A fill and so are never counted as
                // outliers.
                object[,] values = dh.GetArray(ADXExcelError.xlErrorNA);
                for (int i = dh.currentSegmentStart; i < dh.currentSegmentEnd; i++)
                {
                    double val;
                    // With one data column the comparison value itself is tested; otherwise the
                    // test uses the difference between the current segment series and the base at
                    // this row.
                    if (nrOfDataColumns == 1)
                    {
                        val = dh.GetValueOrZero(comparisonValues1, i);
                    }
                    else
                    {
                        val = dh.GetDifference(dh.currentSegment, baseValues, i);
                    }

                    values[i, 0] = CheckForReveresedRowsOutlierNames(conditionFunction, val, limit);
                }

                int countOutlier = 0;
                for (int i = 0; i < values.Length; i++)
                {
                    // Only boxed doubles are outliers. The #N/A marker from
                    // CheckForReveresedRowsOutlierNames is not a double, so it is skipped without
                    // being counted.
                    if (!(values[i, 0] is double))
                    {
                        continue;
                    }

                    countOutlier += 1;
                    if (countOutlier != count)
                    {
                        continue;
                    }

                    // Decimal places and scale are parsed from the format only once the count-th
                    // entry is reached.
                    int decimalPlaces = Helpers.UDFHelpers.GetDecimalPlacesFromFormat(format);
                    int scale = Helpers.UDFHelpers.GetScaleFromFormat(format);
                    double value;
                    // An unquoted percent sign means the number is shown as a percentage, so
                    // absolute values are multiplied by 100. "|%|" is the quoted-literal form
                    // (pipes become quotes elsewhere in this file) and stays unscaled. Example:
                    // 0.1234 with format "0.0%" becomes 12.34.
                    if (absolute && format.Contains("%") && !format.Contains("|%|"))
                    {
                        value = ((double)values[i, 0]) * 100;
                    }
                    else
                    {
                        value = (double)values[i, 0];
                    }

                    // Example: a value of 12340 with scale 1000 and 1 decimal place gives
                    // Math.Round(12.34, 1) = 12.3.
                    return Math.Round(value / scale, decimalPlaces);
                }
                // Reached when fewer than count numeric outliers were found.
                return 0;
            }

            /// <summary>
            /// Applies the same test as CheckForReveresedRowsOutlierValues but keeps the value
            /// itself, so the caller can report it.
            /// </summary>
            private static object CheckForReveresedRowsOutlierNames(Condition conditionFunction, double value, double limit)
            {
                if (conditionFunction(value) && ValueNotInRange(value, limit))
                {
                    return value;
                }
                else
                {
                    return ADXExcelError.xlErrorNA;
                }
            }

            /// <summary>
            /// Puts 0 on segment rows whose value or difference is exactly zero and #N/A everywhere
            /// else, so only zero-deviation rows produce a number. The handler is always created
            /// with absolute set to true here.
            /// </summary>
            public static object[,] PlusMinusZeros(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    DataParsing.UDFDataHandling.DataHandler dh = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1, true);

                    dh.SetSegments(segmentNumber, segmentStart, segmentEnd, comparisonValues1, comparisonValues2, comparisonValues3, baseValues);

                    int nrOfDataColumns = dh.NumberOfDataColumns;

                    object[,] result = dh.GetArray(ADXExcelError.xlErrorNA);

                    // Rows outside the segment stay #N/A from GetArray.
                    for (int i = dh.currentSegmentStart; i < dh.currentSegmentEnd; i++)
                    {
                        // Missing cells are caught before GetValueOrZero turns them into 0, which
                        // would otherwise produce a zero marker. The base is only required when
                        // there is more than one data column, because a single column is tested on
                        // its own.
                        if (dh.GetValueAt(comparisonValues1, i) == null)
                        {
                            result[i, 0] = ADXExcelError.xlErrorNA;
                        }
                        else if (nrOfDataColumns != 1 && dh.GetValueAt(baseValues, i) == null)
                        {
                            result[i, 0] = ADXExcelError.xlErrorNA;
                        }
                        else
                        {
                            double val;
                            if (nrOfDataColumns == 1)
                            {
                                val = dh.GetValueOrZero(comparisonValues1, i);
                            }
                            else
                            {
                                val = dh.GetDifference(dh.currentSegment, baseValues, i);
                            }

                            // This is an exact floating-point comparison, so a difference of 1e-12
                            // does not count as zero.
                            if (val == 0)
                            {
                                result[i, 0] = 0;
                            }
                            else
                            {
                                result[i, 0] = ADXExcelError.xlErrorNA;
                            }
                        }
                    }

                    return result;
                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// FullLabels accepts every sign, so only ValueInRange against limit filters these
            /// labels.
            /// </summary>
            public static object[,] PlusMinusLabels(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, bool absolute, int density, double limit)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    return CalculatePlusMinusLabelsBasedOnCondition(FullLabels, baseValues, comparisonValues1, comparisonValues2, comparisonValues3, absolute, density, limit);
                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// Positive-only labels, with maxLimit serving as the range limit.
            /// </summary>
            public static object[,] PlusMinusPositiveLabels(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, bool absolute, int density, double maxLimit)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    return CalculatePlusMinusLabelsBasedOnCondition(ValueIsPositive, baseValues, comparisonValues1, comparisonValues2, comparisonValues3, absolute, density, maxLimit);
                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// Negative-only labels, with minLimit serving as the range limit.
            /// </summary>
            public static object[,] PlusMinusNegativeLabels(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, bool absolute, int density, double minLimit)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    return CalculatePlusMinusLabelsBasedOnCondition(ValueIsNegative, baseValues, comparisonValues1, comparisonValues2, comparisonValues3, absolute, density, minLimit);
                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// Builds one label value per row over the whole series, not per segment. A row with
            /// data gets its value or difference if it passes condition and ValueInRange, and 0
            /// otherwise; a row with missing data gets null. When the density needs them, min and
            /// max row indices are tracked, and everything is handed to LabelsDensity, which picks
            /// the rows that keep labels.
            /// </summary>
            private static object[,] CalculatePlusMinusLabelsBasedOnCondition(Condition condition, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, bool absolute, int density, double limit)
            {
                DataParsing.UDFDataHandling.DataHandler dh = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1, absolute);

                // Only the first two comparison ranges are merged here. comparisonValues3 reaches
                // only SetPresentSegments.
                object[,] combinedComparisonValues = dh.CombineNaScenarios(comparisonValues1, comparisonValues2, null, null);
                if (comparisonValues1.GetLength(1) > 1)
                {
                    //reverse the combined comparison only if there are multiple comparison columns
                    combinedComparisonValues = Reverse(combinedComparisonValues, dh.Count);
                }
                dh.SetPresentSegments(comparisonValues1, baseValues, comparisonValues2, comparisonValues3);

                int nrOfDataColumns = dh.NumberOfDataColumns;

                object[,] values = dh.GetArray(ADXExcelError.xlErrorNA);
                int minIndex = 0;
                int maxIndex = 0;
                // These seeds make the first present row replace both extremes. If no row is
                // present, minIndex and maxIndex stay 0.
                double minValue = double.MaxValue;
                double maxValue = double.MinValue;
                MimeRo.VisualizationLogic.LabelDensity labelDensity = (MimeRo.VisualizationLogic.LabelDensity)density;
                for (int i = 0; i < dh.Count; i++)
                {
                    double val;
                    bool skip;
                    if (nrOfDataColumns == 1)
                    {
                        val = dh.GetValueOrZero(comparisonValues1, i);
                        // skip is decided from the raw cell rather than from val, because
                        // GetValueOrZero reports a missing cell as 0.
                        skip = dh.GetValueAt(comparisonValues1, i) == null;
                    }
                    else
                    {
                        val = dh.GetDifference(combinedComparisonValues, baseValues, i);
                        // With several columns the merged comparison is compared against the base,
                        // and a missing cell in either series skips the row.
                        skip = dh.GetValueAt(combinedComparisonValues, i) == null || dh.GetValueAt(baseValues, i) == null;
                    }
                    if (!skip)
                    {
                        if (condition(val) && ValueInRange(val, limit))
                        {
                            values[i, 0] = val;
                        }
                        else
                        {
                            // A present value that fails the filter becomes 0, which keeps it
                            // distinct from null, the marker for missing data.
                            values[i, 0] = 0;
                        }
                    }
                    else
                    {
                        values[i, 0] = null;
                    }

                    // Extremes use val even when the stored label was replaced by 0. Example: with
                    // ValueIsPositive and values -5, 3, 8, the labels are 0, 3, 8, but minIndex
                    // points at the -5 row.
                    if (!skip && (labelDensity == MimeRo.VisualizationLogic.LabelDensity.FirstLastAndMinMax || labelDensity == MimeRo.VisualizationLogic.LabelDensity.MinMax))
                    {
                        if (val > maxValue)
                        {
                            maxValue = val;
                            maxIndex = i;
                        }
                        if (val < minValue)
                        {
                            minValue = val;
                            minIndex = i;
                        }
                    }
                }

                return Helpers.UDFHelpers.LabelsDensity(values, labelDensity, minIndex, maxIndex);

            }

            /// <summary>
            /// Condition that accepts every value.
            /// </summary>
            private static bool FullLabels(double value)
            {
                return true;
            }

            /// <summary>
            /// CalculateLogaritmicYValues does all the work; this wrapper only adds error handling
            /// and timing.
            /// </summary>
            public static object[,] PlusMinusDotYValues(object[,] values)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    return Helpers.UDFHelpers.CalculateLogaritmicYValues(values);
                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// Returns the Y position for one row's difference label, clipped to the chart limits.
            /// All three comparison ranges and the base are merged through CombineNaScenarios
            /// before the difference is taken. A negative index returns 0 without reading any data.
            /// </summary>
            public static object PlusMinusDifferenceY(int index, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, bool absolute, double minLimit, double maxLimit, double labelOffsetMin, double labelOffsetMax)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    DataParsing.UDFDataHandling.DataHandler dh = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1, absolute);
                    object[,] combinedReferenceValues = dh.CombineNaScenarios(comparisonValues1, comparisonValues2, comparisonValues3, baseValues);
                    int nrOfDataColumns = dh.NumberOfDataColumns;

                    // Here the merged range, not the base, goes through Reverse when its column
                    // count differs from the base's.
                    if (baseValues.GetLength(1) != combinedReferenceValues.GetLength(1))
                    {
                        combinedReferenceValues = Reverse(combinedReferenceValues, dh.Count);
                    }

                    if (index >= 0)
                    {
                        // A single column uses the raw value at index rather than a difference.
                        if (nrOfDataColumns == 1)
                        {
                            return ClipTheOutlierIfNeeded(dh.GetValueOrZero(comparisonValues1, index), minLimit, maxLimit, labelOffsetMin, labelOffsetMax);
                        }
                        return ClipTheOutlierIfNeeded(dh.GetDifference(combinedReferenceValues, baseValues, index), minLimit, maxLimit, labelOffsetMin, labelOffsetMax);
                    }
                    return (object)0;

                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// A limit of 0 turns off clipping on that side, and minLimit is checked first. Values
            /// below minLimit are placed past it by labelOffsetMin, and values above maxLimit by
            /// labelOffsetMax. Example: minLimit -50, offset 5, value -80 gives -55; maxLimit 100,
            /// offset 10, value 150 gives 110; a value of 40 comes back unchanged.
            /// </summary>
            private static double ClipTheOutlierIfNeeded(double value, double minLimit, double maxLimit, double labelOffsetMin, double labelOffsetMax)
            {
                if (minLimit != 0 && value < minLimit)
                {
                    return minLimit - labelOffsetMin;
                }
                else if (maxLimit != 0 && value > maxLimit)
                {
                    return maxLimit + labelOffsetMax;
                }
                else
                {
                    return value;
                }
            }

            /// <summary>
            /// Fills the current segment rows with the value (one column) or the difference from
            /// the base. Other rows keep GetArray's default fill.
            /// </summary>
            public static object[,] AreaPlusMinus(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, bool absolute)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    DataParsing.UDFDataHandling.DataHandler dh = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1, absolute);

                    dh.SetSegments(segmentNumber, segmentStart, segmentEnd, comparisonValues1, comparisonValues2, comparisonValues3, baseValues);

                    int nrOfDataColumns = dh.NumberOfDataColumns;

                    object[,] values = dh.GetArray();

                    for (int i = dh.currentSegmentStart; i < dh.currentSegmentEnd; i++)
                    {
                        double val;
                        if (nrOfDataColumns == 1)
                        {
                            // With one column this reads currentSegment, whereas the other
                            // single-column branches in this file read comparisonValues1.
                            val = dh.GetValueOrZero(dh.currentSegment, i);
                        }
                        else
                        {
                            val = dh.GetDifference(dh.currentSegment, baseValues, i);
                        }
                        values[i, 0] = val;
                    }

                    return values;
                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// Spreads rows evenly over a 0 to 1000 axis, with each point at the centre of its
            /// slot. Example: 4 rows give step 250 and positions 125, 375, 625, 875. Slot 0 is
            /// written before the loop, so at least one row is expected.
            /// </summary>
            public static object[,] AreaXValuesLines(object[,] values)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    DataParsing.UDFDataHandling.DataHandler dh = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(values);

                    double step = 1000.0 / dh.Count;
                    object[,] lines = new object[dh.Count, 1];

                    lines[0, 0] = step / 2;
                    for (int i = 1; i < dh.Count; i++)
                    {
                        lines[i, 0] = (double)lines[i - 1, 0] + step;
                    }
                    return lines;
                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// Builds a Y series with three parts. First comes a leading 0.0, then the smaller of
            /// base and comparison for each row, with extra zeros around rows with missing data and
            /// at the ends. Last come the Y values where comparison minus base changes sign between
            /// neighbouring rows. The result length varies with the number of gaps and sign
            /// changes.
            /// </summary>
            public static object[,] AreaBlanks(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    DataParsing.UDFDataHandling.DataHandler dh = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);
                    if (baseValues.GetLength(1) != comparisonValues1.GetLength(1))
                    {
                        baseValues = Reverse(baseValues, dh.Count);
                    }
                    dh.SetSegments(segmentNumber, segmentStart, segmentEnd, comparisonValues1, comparisonValues2, comparisonValues3, baseValues);

                    System.Collections.ArrayList list = new System.Collections.ArrayList { 0.0 };

                    object comparisonVal, baseVal;
                    object min;

                    for (int i = 0; i < dh.Count; i++)
                    {
                        // min is computed before the presence check, and for a missing row it is
                        // overwritten with 0.
                        min = Math.Min(dh.GetValueOrZero(baseValues, i), dh.GetValueOrZero(comparisonValues1, i));

                        comparisonVal = dh.GetValueAt(comparisonValues1, i);
                        baseVal = dh.GetValueAt(baseValues, i);

                        // A missing row contributes two zeros (0, then min set to 0).
                        if (baseVal == null || comparisonVal == null)
                        {
                            min = 0;
                            list.Add(0);
                            list.Add(min);
                        }
                        else
                        {
                            // Only row 0, when it has data, gets an extra 0 before its minimum;
                            // later present rows add just their minimum.
                            if (i == 0)
                            {
                                list.Add(0);
                            }
                            list.Add(min);
                        }
                    }

                    comparisonVal = dh.GetValueAt(comparisonValues1, dh.Count - 1);
                    baseVal = dh.GetValueAt(baseValues, dh.Count - 1);

                    // When the last row has data, two zeros close the series; a missing last row
                    // already added its two zeros inside the loop.
                    if (baseVal != null && comparisonVal != null)
                    {
                        list.Add(0);
                        list.Add(0);
                    }

                    // Crossings are sought only between consecutive rows where all four cells have
                    // data.
                    for (int i = 0; i < dh.Count - 1; i++)
                    {
                        comparisonVal = dh.GetValueAt(comparisonValues1, i);
                        baseVal = dh.GetValueAt(baseValues, i);

                        var comparisonValNext = dh.GetValueAt(comparisonValues1, i + 1);
                        var baseValNext = dh.GetValueAt(baseValues, i + 1);

                        if (baseVal != null && comparisonVal != null && baseValNext != null && comparisonValNext != null)
                        {
                            double valA = dh.GetAbsoluteDifference(comparisonValues1, baseValues, i);
                            double valB = dh.GetAbsoluteDifference(comparisonValues1, baseValues, i + 1);
                            // A negative product means the difference changes sign between rows i
                            // and i+1; a zero difference on either side does not count. The
                            // crossing lies valA/(valA-valB) of the way from base i to base i+1.
                            // Example: base 10 then 20, differences +2 then -3, fraction 0.4, so Y
                            // = 10 + 0.4*10 = 14.
                            if ((valA * valB) < 0)
                            {
                                // These casts need the raw base cells to be boxed doubles.
                                list.Add((valA / (valA - valB) * ((double)baseValNext - (double)baseVal)) + (double)baseVal);
                            }
                        }
                    }

                    object[,] res = new object[list.Count, 1];
                    for (int i = 0; i < list.Count; i++)
                    {
                        res[i, 0] = list[i];
                    }
                    return res;

                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// Builds the matching X series on a 0 to 1000 axis. It holds a leading 0.0, then a
            /// position per row (the first row's doubled, with extra positions around rows missing
            /// data), then the right end at 1000 or further by differenceHighlightCategories steps.
            /// Last come the X values of sign changes, interpolated between neighbouring rows.
            /// </summary>
            public static object[,] AreaXValues(object[,] baseValues, object[,] comparisonValues, int differenceHighlightCategories)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    DataParsing.UDFDataHandling.DataHandler dh = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues);
                    if (baseValues.GetLength(1) != comparisonValues.GetLength(1))
                    {
                        baseValues = Reverse(baseValues, dh.Count);
                    }

                    // Each row takes a slot of width step, and positions are slot centres starting
                    // at step/2.
                    double step = 1000.0 / dh.Count;
                    int addFlips = 0;
                    bool skippedLast = false;
                    // list will keep track of all the X coordinates
                    System.Collections.ArrayList list = new System.Collections.ArrayList { 0.0 };

                    double accum = step / 2;


                    object baseVal = dh.GetValueAt(baseValues, 0);
                    object comparisonVal = dh.GetValueAt(comparisonValues, 0);

                    // A present first row records its centre twice. Example with Count 4: the list
                    // so far is 0, 125, 125.
                    if (baseVal != null && comparisonVal != null)
                    {
                        list.Add(accum);
                        list.Add(accum);
                    }
                    else
                    {
                        // If the first category has missing data, we need to skip the land area
                        // and just add a category of the base area
                        list.Add(accum);
                        list.Add(accum + step);
                    }

                    for (int i = 1; i < dh.Count; i++)
                    {
                        comparisonVal = dh.GetValueAt(comparisonValues, i);
                        // For a missing row, the current position is recorded and advanced one
                        // step, then the following position is added unless it would pass 1000. In
                        // that case skippedLast suppresses the closing position after the loop.
                        if ((dh.GetValueAt(baseValues, i) == null || comparisonVal == null))
                        {
                            //If an NA occurs in the data, we need to skip the landarea calculation
                            //and keep the data correctly left-aligned.
                            list.Add(accum);
                            accum += step;
                            if (accum + step > 1000)
                            {
                                skippedLast = true;
                            }
                            else
                            {
                                list.Add(accum + step);
                            }
                        }
                        else
                        {
                            // A present row advances one slot and records its centre. Example
                            // continued: 375, 625, 875 for rows 1 to 3.
                            accum += step;
                            list.Add(accum);
                        }
                    }

                    if (!skippedLast)
                    {
                        // Repeats the last centre (875 in the example) unless a trailing gap
                        // already ended the series.
                        list.Add(accum);
                    }

                    // Extends the right end by whole steps, e.g. 2 categories with step 250 give
                    // 1500; otherwise the end is 1000. Four present rows with 0 give 0, 125, 125,
                    // 375, 625, 875, 875, 1000.
                    if (differenceHighlightCategories != 0)
                    {
                        list.Add(1000 + step * differenceHighlightCategories);
                    }
                    else
                    {
                        list.Add(1000);
                    }

                    for (int i = 0; i < dh.Count - 1; i++)
                    {
                        comparisonVal = dh.GetValueAt(comparisonValues, i);
                        baseVal = dh.GetValueAt(baseValues, i);

                        var comparisonValNext = dh.GetValueAt(comparisonValues, i + 1);
                        var baseValNext = dh.GetValueAt(baseValues, i + 1);

                        if (baseVal != null && comparisonVal != null && baseValNext != null && comparisonValNext != null)
                        {
                            double valA = dh.GetAbsoluteDifference(comparisonValues, baseValues, i);
                            double valB = dh.GetAbsoluteDifference(comparisonValues, baseValues, i + 1);

                            // The X values of rows i and i+1 are read back from the list. The
                            // leading 0.0 and the doubled first centre put row i at index i+2, and
                            // addFlips skips one extra entry for each earlier missing row after
                            // row 0. Example: row 1 is at index 3 (375) and row 2 at index 4
                            // (625).
                            double valXa = (double)list[i + 2 + addFlips];
                            double valXb = (double)list[i + 3 + addFlips];
                            
                            // Uses the same sign-change test as AreaBlanks, but interpolates X.
                            // Example: differences +1 at row 1 and -3 at row 2 give fraction 0.25,
                            // so X = 375 + 0.25*250 = 437.5.
                            if ((valA * valB) < 0)
                            {
                                list.Add(((valA / (valA - valB)) * (valXb - valXa)) + valXa);
                            }
                        }

                        comparisonVal = dh.GetValueAt(comparisonValues, i);
                        // The shift is updated after row i's own crossing check, so it affects
                        // only later pairs. Row 0 is excluded because a missing first row adds two
                        // entries, the same as a present one.
                        if ((dh.GetValueAt(baseValues, i) == null || comparisonVal == null) && i != 0)
                        {
                            addFlips += 1;
                        }
                    }

                    object[,] res = new object[list.Count, 1];
                    for (int i = 0; i < list.Count; i++)
                    {
                        res[i, 0] = list[i];
                    }
                    return res;
                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// Only baseValues and comparisonValues1 reach GetDeviation, which here takes the
            /// positive part of each row's difference.
            /// </summary>
            public static object[,] AreaPositive(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    return GetDeviation(GetPositiveValue, baseValues, comparisonValues1);
                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// Same as AreaPositive, but takes the size of the negative part of each difference.
            /// </summary>
            public static object[,] AreaNegative(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    return GetDeviation(GetNegativeValue, baseValues, comparisonValues1);
                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// i is 1-based, from GetDeviation's loop, hence i - 1. Example: a difference of 6
            /// gives 6, and -4 gives 0.
            /// </summary>
            private static double GetPositiveValue(object[,] baseValues, object[,] comparisonValues1, DataParsing.UDFDataHandling.DataHandler dh, int i)
            {
                return Math.Max(dh.GetAbsoluteDifference(comparisonValues1, baseValues, i - 1), 0);
            }

            /// <summary>
            /// Returns a positive magnitude. Example: a difference of -4 gives 4, and 6 gives 0.
            /// </summary>
            private static double GetNegativeValue(object[,] baseValues, object[,] comparisonValues1, DataParsing.UDFDataHandling.DataHandler dh, int i)
            {
                return Math.Abs(Math.Min(dh.GetAbsoluteDifference(comparisonValues1, baseValues, i - 1), 0));
            }

            /// <summary>
            /// Builds a height series: two leading zeros, one deviation per present row, zeros for
            /// missing rows, then zero padding up to skippedafterCount. With all rows present the
            /// length is 2*Count+4; e.g. Count 3 gives 0, 0, a, b, c followed by five zeros. A
            /// missing row after the first adds two entries in total, and a missing first row adds
            /// one.
            /// </summary>
            private static object[,] GetDeviation(GetAreaDeviation deviationFuction, object[,] baseValues, object[,] comparisonValues1)
            {

                DataParsing.UDFDataHandling.DataHandler dh = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);

                if (baseValues.GetLength(1) != comparisonValues1.GetLength(1))
                {
                    baseValues = Reverse(baseValues, dh.Count);
                }

                System.Collections.ArrayList list = new System.Collections.ArrayList { 0.0, 0.0 };
                // The loop leaves i at Count+1, so the padding adds skippedafterCount - Count - 1
                // zeros; each missing row raises that target by one.
                int skippedafterCount = 2 * dh.Count + 3;

                int i = 1;
                for (; i <= dh.Count; i++)
                {
                    object comparisonVal = dh.GetValueAt(comparisonValues1, i - 1);
                    if (dh.GetValueAt(baseValues, i - 1) != null && comparisonVal != null)
                    {
                        double abs = deviationFuction(baseValues, comparisonValues1, dh, i);
                        list.Add(abs);
                    }
                    else
                    {
                        // A missing row adds two zeros, except row 1, which adds one after the two
                        // leading zeros.
                        if (i !=  1)
                        {
                            list.Add(0);
                        }
                        list.Add(0);
                        skippedafterCount += 1;
                    }
                }

                for (; i < skippedafterCount; i++)
                {
                    list.Add(0);
                }
                object[,] res = new object[list.Count, 1];
                for (int values = 0; values < list.Count; values++)
                {
                    res[values, 0] = list[values];
                }
                return res;
            }

            /// <summary>
            /// Returns the segment's comparison values as labels, with #N/A elsewhere. It passes
            /// LabelsDensity the first present row and one past the last present row as bounds.
            /// Example: a segment of rows 2 to 5 (end 6) with data only in rows 3 and 4 gives
            /// bounds 3 and 5.
            /// </summary>
            public static object[,] AreaLabels(object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, int density)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    DataParsing.UDFDataHandling.DataHandler dh = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);
                    // No base is passed, so segments depend on the comparison ranges alone.
                    dh.SetSegments(segmentNumber, segmentStart, segmentEnd, comparisonValues1, comparisonValues2, comparisonValues3, null);

                    object[,] formattedValues = dh.GetArray(ADXExcelError.xlErrorNA);

                    int segmentRealStart = dh.currentSegmentStart;
                    int segmentRealEnd = dh.currentSegmentEnd;

                    bool isFirstReal = false;

                    for (int i = dh.currentSegmentStart; i < dh.currentSegmentEnd; i++)
                    {
                        object val = dh.GetValueAt(dh.currentSegment, i);
                        if (val == null)
                        {
                            formattedValues[i, 0] = ADXExcelError.xlErrorNA;
                        }
                        else
                        {
                            formattedValues[i, 0] = val;
                            if (!isFirstReal)
                            {
                                segmentRealStart = i;
                                isFirstReal = true;
                            }
                            segmentRealEnd = i;
                        }
                    }

                    // Makes the end bound exclusive. If no row had data, the start stays at
                    // currentSegmentStart and the end becomes currentSegmentEnd.
                    segmentRealEnd = Math.Min(segmentRealEnd + 1, dh.currentSegmentEnd);

                    int minIndex = 0;
                    int maxIndex = 0;
                    MimeRo.VisualizationLogic.LabelDensity labelDensity = (MimeRo.VisualizationLogic.LabelDensity)density;
                    // A second handler over the filled array finds the extremes, limited to the
                    // segment rows.
                    DataParsing.UDFDataHandling.DataHandler dhFormatted = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(formattedValues);
                    if (labelDensity == MimeRo.VisualizationLogic.LabelDensity.FirstLastAndMinMax || labelDensity == MimeRo.VisualizationLogic.LabelDensity.MinMax)
                    {
                        minIndex = dhFormatted.MinIndex(formattedValues, dh.currentSegmentStart, dh.currentSegmentEnd);
                        maxIndex = dhFormatted.MaxIndex(formattedValues, dh.currentSegmentStart, dh.currentSegmentEnd);
                    }

                    return Helpers.UDFHelpers.LabelsDensity(formattedValues, labelDensity, minIndex, maxIndex, ADXExcelError.xlErrorNA, segmentRealStart, segmentRealEnd);

                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// Labels rows where the base is strictly greater than the merged comparison.
            /// </summary>
            public static object[,] AreaLabelsXValuesUpperBase(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, bool absolute, string format, int density)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    return GetAreaBaseLabelsXValues(BaseBiggerThanComparison, ValueIsPositive, baseValues, comparisonValues1, comparisonValues2, comparisonValues3, segmentNumber, segmentStart, segmentEnd, absolute, format, density);
                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// Strict, so rows where the two are equal get no label from the upper variant.
            /// </summary>
            private static bool BaseBiggerThanComparison(double baseValue, double comparisonValue)
            {
                return baseValue > comparisonValue;
            }

            /// <summary>
            /// Labels rows where the base is strictly smaller than the merged comparison.
            /// </summary>
            public static object[,] AreaLabelsXValuesLowerBase(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, bool absolute, string format, int density)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    return GetAreaBaseLabelsXValues(BaseSmallerThanComparison, ValueIsNegative, baseValues, comparisonValues1, comparisonValues2, comparisonValues3, segmentNumber, segmentStart, segmentEnd, absolute, format, density);
                }, true /*logExecutionTime*/);
            }

            private static bool BaseSmallerThanComparison(double baseValue, double comparisonValue)
            {
                // Strict, so rows where the two are equal get no label from the lower variant
                // either.
                return baseValue < comparisonValue;
            }

            /// <summary>
            /// Formats the base value as text on rows where compare(base, merged comparison) holds,
            /// and leaves an empty string elsewhere. Missing cells read as 0 through
            /// GetValueOrZero, so a missing comparison counts as 0. Example: base 120 against
            /// comparison 100 gives the formatted "120" from the upper variant and an empty string
            /// from the lower one.
            /// </summary>
            private static object[,] GetAreaBaseLabelsXValues(CompareTwoValues compare, Condition condition, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, bool absolute, string format, int density)
            {
                DataParsing.UDFDataHandling.DataHandler dhBase = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);
                if (baseValues.GetLength(1) != comparisonValues1.GetLength(1))
                {
                    baseValues = Reverse(baseValues, dhBase.Count);
                }
                // All three comparison ranges are merged here; the base is left out.
                object[,] combinedComparisonValues = dhBase.CombineNaScenarios(comparisonValues1, comparisonValues2, comparisonValues3, null);
                DataParsing.UDFDataHandling.DataHandler dh = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(combinedComparisonValues);

                // Each "|" becomes a double quote, so a pipe-delimited part of the format becomes
                // a quoted literal for ToString.
                format = format.Replace("|", "\"");
                format = Helpers.FormatHelpers.ReverseDecimalScaleIfNeeded(format, true);
                // Falls back to the current culture's number format when no add-in instance or
                // format info is available.
                var numberFormat = AddinModule.CurrentInstance?.CurrentNumberFormatInfo ?? System.Globalization.CultureInfo.CurrentCulture.NumberFormat;

                object[,] values = new object[dhBase.Count, 1];
                int minIndex = 0;
                int maxIndex = 0;
                MimeRo.VisualizationLogic.LabelDensity labelDensity = (MimeRo.VisualizationLogic.LabelDensity)density;
                if (labelDensity == MimeRo.VisualizationLogic.LabelDensity.FirstLastAndMinMax || labelDensity == MimeRo.VisualizationLogic.LabelDensity.MinMax)
                {
                    // Extremes are taken over the base for the whole series, not a segment.
                    minIndex = dhBase.MinIndex(baseValues);
                    maxIndex = dhBase.MaxIndex(baseValues);
                }

                // Both stay -1 unless the density uses first or last rows.
                int start = -1;
                int end = -1;
                if (labelDensity == MimeRo.VisualizationLogic.LabelDensity.FirstLast || labelDensity == MimeRo.VisualizationLogic.LabelDensity.FirstLastAndMinMax || labelDensity == MimeRo.VisualizationLogic.LabelDensity.Last)
                {
                    Helpers.UDFHelpers.GetStartAndEnd(baseValues, dhBase.Count, out start, out end);
                }

                for (int i = 0; i < dhBase.Count; i++)
                {
                    double baseVal = dhBase.GetValueOrZero(baseValues, i);
                    double val = dh.GetValueOrZero(combinedComparisonValues, i);
                    if (compare(baseVal, val))
                    {
                        if (absolute)
                        {
                            values[i, 0] = baseVal.ToString(format, numberFormat);
                        }
                        else
                        {
                            values[i, 0] = baseVal.ToString(format, numberFormat);
                        }
                    }
                    else
                    {
                        values[i, 0] = string.Empty;
                    }
                }

                return Helpers.UDFHelpers.LabelsDensity(values, labelDensity, minIndex, maxIndex, string.Empty, start, end);
            }


            /// <summary>
            /// Labels rows where value1 &lt;= value2. The lower variant uses &gt;, so for ordinary
            /// numbers each row that has value2 gets text from exactly one of the pair.
            /// </summary>
            public static object[,] AreaLabelsXValuesComparisonUpper(object[,] value1, object[,] value2, bool absolute, string format, int density)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    return GetAreaLabelsComparisonXValues(BaseSmallerOrEqualToComparison, value1, value2, format, density);
                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// Not strict, so ties go to the upper comparison variant.
            /// </summary>
            private static bool BaseSmallerOrEqualToComparison(double baseValue, double comparisonValue)
            {
                return baseValue <= comparisonValue;
            }

            public static object[,] AreaLabelsXValuesComparisonLower(object[,] value1, object[,] value2, bool absolute, string format, int density)
            {
                return Helpers.UDFWrapper.SafelyRunUdf(delegate ()
                {
                    return GetAreaLabelsComparisonXValues(BaseBiggerThanComparison, value1, value2, format, density);
                }, true /*logExecutionTime*/);
            }

            /// <summary>
            /// Labels value2: missing cells give null, rows passing compare get formatted text, and
            /// the rest get an empty string. value1 goes through Reverse when its column count
            /// differs from value2's. Extremes come from value2, and LabelsDensity is called
            /// without start and end bounds.
            /// </summary>
            private static object[,] GetAreaLabelsComparisonXValues(CompareTwoValues compare, object[,] value1, object[,] value2, string format, int density)
            {
                DataParsing.UDFDataHandling.DataHandler dh = DataParsing.UDFDataHandling.DataHandlerFactory.CreateDataHandlerFromValues(value2);
                if (value1.GetLength(1) != value2.GetLength(1))
                {
                    value1 = Reverse(value1, dh.Count);
                }
                object[,] values = dh.GetArray();

                format = format.Replace("|", "\"");
                format = Helpers.FormatHelpers.ReverseDecimalScaleIfNeeded(format, true);
                var numberFormat = AddinModule.CurrentInstance?.CurrentNumberFormatInfo ?? System.Globalization.CultureInfo.CurrentCulture.NumberFormat;

                int minIndex = 0;
                int maxIndex = 0;
                MimeRo.VisualizationLogic.LabelDensity labelDensity = (MimeRo.VisualizationLogic.LabelDensity)density;
                if (labelDensity == MimeRo.VisualizationLogic.LabelDensity.FirstLastAndMinMax || labelDensity == MimeRo.VisualizationLogic.LabelDensity.MinMax)
                {
                    minIndex = dh.MinIndex(value2);
                    maxIndex = dh.MaxIndex(value2);
                }

                for (int i = 0; i < dh.Count; i++)
                {
                    double val1 = dh.GetValueOrZero(value1, i);
                    double val2 = dh.GetValueOrZero(value2, i);
                    // Presence is checked on the raw value2 cell, since val2 already reports a
                    // missing cell as 0; a missing value1 is still read as 0.
                    if (dh.GetValueAt(value2, i) == null)
                    {
                        values[i, 0] = null;
                    }
                    else if (compare(val1, val2))
                    {
                        values[i, 0] = val2.ToString(format, numberFormat);
                    }
                    else
                    {
                        values[i, 0] = string.Empty;
                    }
                }

                return Helpers.UDFHelpers.LabelsDensity(values, labelDensity, minIndex, maxIndex);
            }
        }
    }
}
