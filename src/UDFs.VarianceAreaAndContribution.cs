using System;
using System.Linq;
using AddinExpress.MSO;
using MimeRo.Constants;
using MimeRo.DataParsing.UDFDataHandling;
using MimeRo.Helpers;

namespace MimeRo
{
    public partial class UDFs : ADXXLLModule
    {
        public static partial class XLLContainer
        {
            /// <summary>
            /// Returns one output column in which the rows of highlighted categories that fall
            /// inside the selected segment carry their segment value. All other rows keep whatever
            /// dh.GetArray put there: #N/A when returnNA is true, the parameterless overload's
            /// content otherwise.
            /// </summary>
            public static object[,] VarianceAreaHighlights(object[,] categories, object[,] baseValues,
                object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3,
                int segmentNumber, int segmentStart, int segmentEnd, object[] highlights, bool returnNA)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                {
                    // Two handlers with separate jobs: the one over the first comparison column
                    // owns segment state and the result array, and the one over categories is used
                    // only to look up the rows that match a highlight.
                    DataHandler dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);
                    DataHandler catDataHandler = DataHandlerFactory.CreateDataHandlerFromValues(categories);
                    // Must run before GetArray, IsHighlightInCurrentSegment and currentSegment are
                    // used below, since it sets the segment those calls read.
                    dataHandler.SetSegments(segmentNumber,
                        segmentStart,
                        segmentEnd,
                        comparisonValues1,
                        comparisonValues2,
                        comparisonValues3,
                        baseValues);
                    var array = returnNA ? dataHandler.GetArray(ADXExcelError.xlErrorNA) : dataHandler.GetArray();

                    // Each highlight is matched by its string form, so numeric and text highlights
                    // both go through the same category lookup.
                    foreach (var highlight in highlights)
                    {
                        var indexes = catDataHandler.GetHighlightIndexes(highlight.ToString(), categories);
                        // A null result means the highlight matched no category, and the highlight
                        // is skipped without touching the array.
                        if (indexes != null)
                        {
                            foreach (var index in indexes)
                            {
                                // A category can match but lie outside the chosen segment range;
                                // such rows are left as initialised so only the current segment is
                                // highlighted.
                                if (dataHandler.IsHighlightInCurrentSegment(index))
                                {
                                    // Only column 0 is written, and the value comes from the
                                    // active segment's data, not from the category range.
                                    array[index, 0] = dataHandler.GetValueAt(dataHandler.currentSegment, index);
                                }
                            }
                        }
                    }

                    return array;
                }, true
                );
            }

            /// <summary>
            /// Returns the single value at index from either the base column or the merged
            /// comparison columns, picked by dataColumnInt; an index outside the chosen column
            /// gives 0.
            /// </summary>
            public static object VarianceAreaDifferenceY(int index, object[,] baseValues, object[,] comparisonValues1,
                object[,] comparisonValues2, object[,] comparisonValues3, int dataColumnInt)
            {
                return UDFWrapper.SafelyRunUdf<object>(() =>
                {
                    // The int comes straight from the worksheet and is cast without a check;
                    // values other than BaseColumn go to the combined comparison branch.
                    var dataColumn = (ChartConstant.DataColumn)dataColumnInt;
                    object[,] currentColumn;
                    if (dataColumn == ChartConstant.DataColumn.BaseColumn)
                    {
                        currentColumn = baseValues;
                    }
                    else
                    {
                        // The comparison branch merges all three comparison columns together with
                        // the base values into one column before the lookup.
                        var currentComparisonDataHandler = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1, true);
                        currentColumn = currentComparisonDataHandler.CombineNaScenarios(comparisonValues1, comparisonValues2, comparisonValues3, baseValues);
                    }  
                    
                    // A new handler is built over whichever column was chosen, so the range check
                    // below is measured against that column and not against comparisonValues1.
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(currentColumn);

                    if (UDFHelpers.IsIndexInRange(index, dh))
                    {
                        return dh.GetValueAt(currentColumn, index);
                    }

                    // An out-of-range index yields 0 instead of an error, so a chart point built
                    // from this value sits on zero.
                    return 0;
                }, true
                );
            }

            /// <summary>
            /// Builds the bar series for fixed rows within the selected segment. Each row's value
            /// is taken from the segment, or as its absolute difference from baseColumn, and
            /// GetValue turns it into a height or null.
            /// </summary>
            public static object[,] ContributionFix(object[,] baseColumn, object[,] comparisonColumn1,
                object[,] comparisonColumn2, object[,] comparisonColumn3, object[,] fix,
                int segmentNumber, bool positive, object[,] negativeBreakObject, object[,] positiveBreakObject)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                    {
                        DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonColumn1);
                        // baseValues is passed as null here, so segment selection uses only the
                        // comparison columns; baseColumn is used later, row by row.
                        dh.SetSegments(segmentNumber,
                            comparisonColumn1,
                            comparisonColumn2,
                            comparisonColumn3,
                            baseValues: null);
                        var array = dh.GetArray();

                        // The range is half-open: currentSegmentStart is included and
                        // currentSegmentEnd is not. Rows outside it keep the initial content from
                        // GetArray.
                        for (int i = dh.currentSegmentStart; i < dh.currentSegmentEnd; i++)
                        {
                            double value;
                            // The test depends only on baseColumn, so every row takes the same
                            // branch; with a base column the value is the row's absolute
                            // difference from it.
                            if (UDFHelpers.IsOneColumnContribution(baseColumn))
                            {
                                value = dh.GetValueOrZero(dh.currentSegment, i);
                            }
                            else
                            {
                                value = dh.GetAbsoluteDifference(dh.currentSegment, baseColumn, i);
                            }

                            array[i, 0] = GetValue(dh, fix, i, positive, value, positiveBreakObject, negativeBreakObject);
                        }

                        return array;
                    }, true
                );
            }

            /// <summary>
            /// Segments form of ContributionFix: the segment chosen by segmentNumber is read
            /// directly for every row, with no base comparison and no segment-start limit.
            /// </summary>
            public static object[,] ContributionFixSegments(object[,] segment1, object[,] segment2, object[,] segment3,
                object[,] segment4, object[,] fix, int segmentNumber, bool positive, object[,] negativeBreakObject, object[,] positiveBreakObject)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                {
                    DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                    // GetValuesForSegment is static and picks the data of one of the four segment
                    // ranges by segmentNumber.
                    object[,] combinedSegments =
                        DataHandler.GetValuesForSegment(segment1, segment2, segment3,
                            segment4, segmentNumber);
                    // A width mismatch with segment1 triggers Reverse over dh.Count rows, the same
                    // check the column-based functions perform.
                    if (combinedSegments.GetLength(1) != segment1.GetLength(1))
                    {
                        combinedSegments = Reverse(combinedSegments, dh.Count);
                    }

                    var array = dh.GetArray();

                    for (int i = 0; i < dh.Count; i++)
                    {
                        double value = dh.GetValueOrZero(combinedSegments, i);
                        array[i, 0] = GetValue(dh, fix, i, positive, value, positiveBreakObject, negativeBreakObject);
                    }

                    return array;
                }, true);
            }

            /// <summary>
            /// Turns one row's value into the height of its fixed bar, or null so the chart leaves
            /// the cell empty. Breaks come from the top-left cell of each break range, and a
            /// non-numeric cell gives 0, which counts as no break. With positive set, value 80 and
            /// break 50 give 30, value 40 and break 50 give 0, and value 80 with no break gives 80.
            /// </summary>
            private static object GetValue(DataHandler dh, object[,] fix, int i, bool positive, double value, object[,] positiveBreakObject, object[,] negativeBreakObject)
            {
                double positiveBreakValue;
                double negativeBreakValue;
                double.TryParse(positiveBreakObject[0, 0].ToString(), out positiveBreakValue);
                double.TryParse(negativeBreakObject[0, 0].ToString(), out negativeBreakValue);

                // Rows that are not fixed return null whatever their sign, as do fixed rows whose
                // sign does not match the positive flag, including a value of exactly 0.
                if (dh.FixedRow(fix, i))
                {
                    if (positive && value > 0)
                    {
                        if (positiveBreakValue > 0)
                        {
                            return Math.Max(0, value - positiveBreakValue);
                        }
                        return value;
                    }
                    else if (!positive && value < 0)
                    {
                        if (negativeBreakValue < 0)
                        {
                            // Value -50 with break -30 gives -30 + 50 = 20, the part of the bar
                            // beyond the break.
                            return Math.Max(0, negativeBreakValue - value);
                        }
                        // Without a negative break the whole magnitude is returned, so the bar
                        // height is always non-negative.
                        return Math.Abs(value);
                    }
                }

                return null;
            }

            /// <summary>
            /// Positive bars for ordinary rows: a row gets its value when it is positive, not fixed
            /// and not reversed.
            /// </summary>
            public static object[,] ContributionPositive(object[,] baseColumn, object[,] comparisonColumn1,
                object[,] comparisonColumn2, object[,] comparisonColumn3, object[,] fix, int segmentNumber)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                {
                    return GetContributionDeviation(IsPositiveContribution, PositiveContributionValue, baseColumn,
                        comparisonColumn1, comparisonColumn2, comparisonColumn3, fix, segmentNumber);
                }, true
                );
            }

            /// <summary>
            /// Segments form of ContributionPositive, reading the selected segment directly for
            /// every row.
            /// </summary>
            public static object[,] ContributionPositiveSegments(object[,] segment1, object[,] segment2,
                object[,] segment3,
                object[,] segment4, object[,] fix, int segmentNumber)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                    {
                        return GetContributionDeviationSegments(IsPositiveContribution, PositiveContributionValue,
                            segment1,
                            segment2, segment3, segment4, fix, segmentNumber);
                    }, true
                );
            }

            /// <summary>
            /// Identity, because the condition already guarantees a positive value.
            /// </summary>
            private static double PositiveContributionValue(double value)
            {
                return value;
            }

            /// <summary>
            /// Each of the four deviation conditions requires value above or below zero, so a row
            /// whose value is exactly 0 never appears in any of these series.
            /// </summary>
            private static bool IsPositiveContribution(object[,] fix, double value, DataHandler dh, int i)
            {
                return value > 0 && dh.NotFixedRow(fix, i) && dh.NotReversedRow(fix, i);
            }

            /// <summary>
            /// Negative bars for ordinary rows; the value is negated so the chart gets a positive
            /// height.
            /// </summary>
            public static object[,] ContributionNegative(object[,] baseColumn, object[,] comparisonColumn1,
                object[,] comparisonColumn2, object[,] comparisonColumn3, object[,] fix, int segmentNumber)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                    {
                        return GetContributionDeviation(IsNegativeContribution, NegativeContributionValue, baseColumn,
                            comparisonColumn1, comparisonColumn2, comparisonColumn3, fix, segmentNumber);
                    }, true
                );
            }

            public static object[,] ContributionNegativeSegments(object[,] segment1, object[,] segment2,
                object[,] segment3,
                object[,] segment4, object[,] fix, int segmentNumber)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                {
                    return GetContributionDeviationSegments(IsNegativeContribution, NegativeContributionValue, segment1,
                        segment2, segment3, segment4,
                        fix, segmentNumber);
                }, true
                );
            }

            /// <summary>
            /// Only called when the value is negative, so -25 becomes 25.
            /// </summary>
            private static double NegativeContributionValue(double value)
            {
                return value * -1;
            }

            private static bool IsNegativeContribution(object[,] fix, double value, DataHandler dh, int i)
            {
                return value < 0 && dh.NotFixedRow(fix, i) && dh.NotReversedRow(fix, i);
            }

            /// <summary>
            /// Negative bars for reversed rows, drawn at their absolute size.
            /// </summary>
            public static object[,] ContributionReversedNegative(object[,] baseColumn, object[,] comparisonColumn1,
                object[,] comparisonColumn2, object[,] comparisonColumn3, object[,] fix, int segmentNumber)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                    {
                        return GetContributionDeviation(IsReveresedNegativeContribution, NegativeReversedContributionValue,
                            baseColumn, comparisonColumn1,
                            comparisonColumn2, comparisonColumn3, fix, segmentNumber);
                    }, true
                );
            }

            public static object[,] ContributionReversedNegativeSegments(object[,] segment1, object[,] segment2,
                object[,] segment3, object[,] segment4,
                object[,] fix, int segmentNumber)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                    {
                        return GetContributionDeviationSegments(IsReveresedNegativeContribution,
                            NegativeReversedContributionValue, segment1, segment2,
                            segment3, segment4, fix, segmentNumber);
                    }, true
                );
            }

            /// <summary>
            /// Same sign test as IsNegativeContribution, but it keeps reversed rows instead of
            /// excluding them, so a non-fixed negative row lands in only one of the two series.
            /// </summary>
            private static bool IsReveresedNegativeContribution(object[,] fix, double value, DataHandler dh, int i)
            {
                return value < 0 && dh.NotFixedRow(fix, i) && dh.ReversedRow(fix, i);
            }

            /// <summary>
            /// The condition has already ensured the value is negative; Abs turns -12 into 12.
            /// </summary>
            private static double NegativeReversedContributionValue(double value)
            {
                return Math.Abs(value);
            }

            /// <summary>
            /// Positive bars for reversed rows.
            /// </summary>
            public static object[,] ContributionReversedPositive(object[,] baseColumn, object[,] comparisonColumn1,
                object[,] comparisonColumn2, object[,] comparisonColumn3, object[,] fix, int segmentNumber)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                    {
                        return GetContributionDeviation(IsReversedPositiveContribution, PositiveReversedContributionValue,
                            baseColumn, comparisonColumn1,
                            comparisonColumn2, comparisonColumn3, fix, segmentNumber);
                    }, true
                );
            }

            public static object[,] ContributionReversedPositiveSegments(object[,] segment1, object[,] segment2,
                object[,] segment3, object[,] segment4,
                object[,] fix, int segmentNumber)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                {
                    return GetContributionDeviationSegments(IsReversedPositiveContribution,
                        PositiveReversedContributionValue, segment1, segment2,
                        segment3, segment4, fix, segmentNumber);
                }, true
                );
            }

            /// <summary>
            /// Abs leaves a positive value unchanged; the condition admits only positive values.
            /// </summary>
            private static double PositiveReversedContributionValue(double value)
            {
                return Math.Abs(value);
            }

            /// <summary>
            /// Mirror of IsPositiveContribution for reversed rows: the ReversedRow check in place
            /// of NotReversedRow.
            /// </summary>
            private static bool IsReversedPositiveContribution(object[,] fix, double value, DataHandler dh, int i)
            {
                return value > 0 && dh.NotFixedRow(fix, i) && dh.ReversedRow(fix, i);
            }

            /// <summary>
            /// Shared loop for the column-based deviation series. condition decides whether a row
            /// belongs to this series and contributionValue maps its value to a bar height, so each
            /// public wrapper differs only in the pair of delegates it passes. Rows that fail the
            /// condition or lie outside the current segment keep GetArray's initial content.
            /// </summary>
            private static object[,] GetContributionDeviation(ContributionDeviationCondition condition,
                ContributionDeviationValue contributionValue, object[,] baseColumn, object[,] comparisonColumn1, object[,] comparisonColumn2,
                object[,] comparisonColumn3, object[,] fix, int segmentNumber)
            {
                DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonColumn1);
                dh.SetSegments(segmentNumber,
                    comparisonColumn1,
                    comparisonColumn2,
                    comparisonColumn3,
                    baseValues: null);
                var array = dh.GetArray();

                for (int i = dh.currentSegmentStart; i < dh.currentSegmentEnd; i++)
                {
                    double value;
                    if (UDFHelpers.IsOneColumnContribution(baseColumn))
                    {
                        value = dh.GetValueOrZero(dh.currentSegment, i);
                    }
                    else
                    {
                        value = dh.GetAbsoluteDifference(dh.currentSegment, baseColumn, i);
                    }

                    // The row's raw signed value is what the condition sees, before
                    // contributionValue changes its sign or magnitude.
                    if (condition(fix, value, dh, i))
                    {
                        array[i, 0] = contributionValue(value);
                    }
                }

                return array;
            }

            /// <summary>
            /// Segments counterpart of GetContributionDeviation: it uses the same delegates but
            /// reads the merged segment values across all dh.Count rows.
            /// </summary>
            private static object[,] GetContributionDeviationSegments(ContributionDeviationCondition condition,
                ContributionDeviationValue contributionValue,
                object[,] segment1, object[,] segment2, object[,] segment3,
                object[,] segment4, object[,] fix, int segmentNumber)
            {
                DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                object[,] combinedSegments =
                    DataHandler.GetValuesForSegment(segment1, segment2, segment3, segment4, segmentNumber);
                if (combinedSegments.GetLength(1) != segment1.GetLength(1))
                {
                    combinedSegments = Reverse(combinedSegments, dh.Count);
                }

                var array = dh.GetArray();
                for (int i = 0; i < dh.Count; i++)
                {
                    double value = dh.GetValueOrZero(combinedSegments, i);
                    if (condition(fix, value, dh, i))
                    {
                        array[i, 0] = contributionValue(value);
                    }
                }

                return array;
            }

            /// <summary>
            /// Computes, for every row, the height of the offset bar that lifts each visible
            /// contribution bar to its place on the running total, using cumulative values, the fix
            /// range, the axis offset and both breaks.
            /// </summary>
            public static object[,] ContributionOffset(object[,] cumulative, object[,] baseColumn,
                object[,] comparisonColumn1, object[,] comparisonColumn2, object[,] comparisonColumn3, object[,] fix,
                object[,] axisOffset, object[,] negativeBreakObject, object[,] positiveBreakObject)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                {
                    DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonColumn1);

                    // Passing null as the fourth range merges only the three comparison columns;
                    // the base column is applied later through GetContribution.
                    object[,] combined = dh.CombineNaScenarios(comparisonColumn1, comparisonColumn2, comparisonColumn3,
                        null);

                    //We need to reversse arrays if the base column is first because of the floating bar chart 
                    if (comparisonColumn1.GetLength(1) != combined.GetLength(1))
                    {
                        combined = Reverse(combined, dh.Count);
                    }
                    // The real baseColumn is passed on, so GetContribution measures differences
                    // from it unless IsOneColumnContribution says otherwise.
                    return GetOffsetValues(dh, cumulative, baseColumn, combined, fix, axisOffset, positiveBreakObject, negativeBreakObject);
                }, true
                );
            }

            /// <summary>
            /// Segments form of ContributionOffset: all four segment ranges are merged, and null is
            /// passed as the base column.
            /// </summary>
            public static object[,] ContributionOffsetSegments(object[,] cumulative, object[,] segment1,
                object[,] segment2, object[,] segment3,
                object[,] segment4, object[,] fix, object[,] axisOffset, object[,] negativeBreakObject, object[,] positiveBreakObject)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                {
                    DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                    object[,] combinedSegments = dh.CombineNaScenarios(segment1, segment2, segment3, segment4);

                    if (combinedSegments.GetLength(1) != segment1.GetLength(1))
                    {
                        combinedSegments = Reverse(combinedSegments, dh.Count);
                    }

                    return GetOffsetValues(dh, cumulative, null, combinedSegments, fix, axisOffset, positiveBreakObject, negativeBreakObject);
                }, true
                );
            }

            /// <summary>
            /// Offset height per row, clipped at 0. shift is the axis offset minus the positive
            /// break when the running total is above zero, and the axis offset plus the size of the
            /// negative break otherwise. Ordinary positive rows subtract their value so the bar
            /// ends at the total: cumulative 100, value 30, axis 10, no breaks gives 100 - 30 + 10
            /// = 80. Reversed negative rows add their value, and fixed rows ignore the running
            /// total and start from the axis offset.
            /// </summary>
            private static object[,] GetOffsetValues(DataHandler dh, object[,] cumulative,
                object[,] baseColumn, object[,] values,
                object[,] fix, object[,] axisOffset,object[,] positiveBreakObject, object[,] negativeBreakObject)
            {
                double positiveBreakValue;
                double negativeBreakValue;
                // The breaks are parsed from text. A cell that does not parse leaves 0, so shift
                // falls back to the plain axis offset.
                double.TryParse(positiveBreakObject[0, 0].ToString(), out positiveBreakValue);
                double.TryParse(negativeBreakObject[0, 0].ToString(), out negativeBreakValue);

                object[,] result = dh.GetArray();

                // A non-numeric axis offset cell is treated as 0.
                double axisOffsetValue = UDFHelpers.GetDoubleValueOrDefault(axisOffset[0, 0], 0);

                for (int i = 0; i < dh.Count; i++)
                {
                    double value = GetContribution(baseColumn, values, dh, i);
                    // Cumulative figures are read through GetValueOrZeroFromRows, a different
                    // accessor from the one used for values.
                    double cumulativeValue = dh.GetValueOrZeroFromRows(cumulative, i);

                    bool isFixed = dh.FixedRow(fix, i);
                    bool isReversed = dh.ReversedRow(fix, i);
                    // Despite its name, this shift is applied in every non-fixed branch, for
                    // positive and negative totals alike.
                    double positiveBreak = cumulativeValue > 0 ? axisOffsetValue - positiveBreakValue : axisOffsetValue + Math.Abs(negativeBreakValue);
                    // The fixed test comes first, so isReversed only matters for rows that are not
                    // fixed.
                    if (isFixed)
                    {
                        if (value < 0)
                        {
                            // A negative fixed value reaches down from the axis: axis 10, value -4
                            // and no break give 6.
                            result[i, 0] = Math.Max(0, axisOffsetValue + value + Math.Abs(negativeBreakValue));
                        }
                        else
                        {
                            result[i, 0] = Math.Max(0, axisOffsetValue - Math.Abs(negativeBreakValue));
                        }
                    }
                    else if (isReversed)
                    {
                        if (value < 0)
                        {
                            result[i, 0] = Math.Max(0, cumulativeValue + value + positiveBreak);
                        }
                        else
                        {
                            result[i, 0] = Math.Max(0, cumulativeValue + positiveBreak);
                        }
                    }
                    else if (value > 0)
                    {
                        // The value is subtracted because for a positive ordinary row the
                        // cumulative total already includes it, so the bar must start below that
                        // total.
                        result[i, 0] = Math.Max(0, cumulativeValue - value + positiveBreak);
                    }
                    else
                    {
                        result[i, 0] = Math.Max(0, cumulativeValue + positiveBreak);
                    }
                }

                return result;
            }

            /// <summary>
            /// Signed contribution of one row: the merged value itself in a one-column setup,
            /// otherwise its absolute difference from baseColumn as computed by DataHandler.
            /// </summary>
            private static double GetContribution(object[,] baseColumn, object[,] combined, DataHandler dh, int i)
            {
                double value;
                if (UDFHelpers.IsOneColumnContribution(baseColumn))
                {
                    value = dh.GetValueOrZero(combined, i);
                }
                else
                {
                    value = dh.GetAbsoluteDifference(combined, baseColumn, i);
                }

                return value;
            }

            /// <summary>
            /// Asks the handler how many rows back the previous running total sits for this row; 0
            /// means no special offset.
            /// </summary>
            private static int GetIndexOffset(object[,] fix, DataHandler dh, int index)
            {
                return dh.GetContributionOffsetIndex(fix, index);
            }

            /// <summary>
            /// Running totals over the merged comparison columns, with each row measured against
            /// baseColumn.
            /// </summary>
            public static object[,] ContributionCumulative(object[,] baseColumn, object[,] comparisonColumn1,
                object[,] comparisonColumn2, object[,] comparisonColumn3, object[,] fix)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                    {
                        DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonColumn1);

                        object[,] combined = dh.CombineNaScenarios(comparisonColumn1, comparisonColumn2, comparisonColumn3, null);

                        //We need to reversse arrays if the base column is first because of the floating bar chart 
                        if (comparisonColumn1.GetLength(1) != combined.GetLength(1))
                        {
                            combined = Reverse(combined, dh.Count);
                        }

                        return GetCumulativeValues(dh, baseColumn, fix, combined);
                    }, true
                );
            }

            /// <summary>
            /// Segments form of ContributionCumulative: all four segments are merged and no base
            /// column is given.
            /// </summary>
            public static object[,] ContributionCumulativeSegments(object[,] segment1, object[,] segment2,
                object[,] segment3, object[,] segment4,
                object[,] fix)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                {
                    DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                    object[,] combinedSegments = dh.CombineNaScenarios(segment1, segment2, segment3, segment4);

                    if (combinedSegments.GetLength(1) != segment1.GetLength(1))
                    {
                        combinedSegments = Reverse(combinedSegments, dh.Count);
                    }

                    return GetCumulativeValues(dh, null, fix, combinedSegments);
                }, true
                );
            }

            /// <summary>
            /// Builds the running total in place, so rows must be processed in ascending order
            /// because each row reads totals written earlier in result. Fixed rows store their own
            /// value and restart the total, reversed rows subtract and other rows add. Values 100
            /// (fixed), 20, then 5 (reversed) give 100, 120, 115, assuming no index offset.
            /// </summary>
            private static object[,] GetCumulativeValues(DataHandler dh, object[,] baseColumn,
                object[,] fix, object[,] values)
            {
                object[,] result = dh.GetArray();

                for (int i = 0; i < dh.Count; i++)
                {
                    double value = GetContribution(baseColumn, values, dh, i);
                    double cumulativeValue;
                    if (dh.NotFixedRow(fix, i))
                    {
                        if (dh.ReversedRow(fix, i))
                        {
                            // Row 0 has no predecessor, so its total is the value itself, negated
                            // for a reversed row.
                            if (i == 0)
                            {
                                cumulativeValue = -value;
                            }
                            else
                            {
                                cumulativeValue = GetPreviousCumulative(result, i, fix, dh) - value;
                            }
                        }
                        else
                        {
                            if (i == 0)
                            {
                                cumulativeValue = value;
                            }
                            else
                            {
                                cumulativeValue = GetPreviousCumulative(result, i, fix, dh) + value;
                            }
                        }
                    }
                    else
                    {
                        cumulativeValue = value;
                    }
                    result[i, 0] = cumulativeValue;
                }

                return result;
            }

            /// <summary>
            /// Finds the total to build on for row i. Unless the fix range's first cell reads as
            /// the text xlErrorName, it asks for an index offset and uses row i - offset when that
            /// offset is non-zero and does not reach before row 0; otherwise it uses row i - 1. For
            /// i 5 and offset 2 it reads row 3; for i 1 and offset 3 it falls back to row 0.
            /// </summary>
            private static double GetPreviousCumulative(object[,] array, int i, object[,] fix, DataHandler dh)
            {
                // The condition reduces to: the first cell is empty or its text is not
                // xlErrorName.
                if (fix[0, 0] == null || fix[0, 0] != null && fix[0, 0].ToString() != "xlErrorName")
                {
                    int offset = GetIndexOffset(fix, dh, i);
                    if (offset != 0)
                    {
                        if (i >= offset)
                        {
                            // A cell that holds no number is read as 0, so an earlier row without
                            // a usable total does not raise an error.
                            return UDFHelpers.GetDoubleValueOrDefault(array[i - offset, 0], 0);
                        }
                    }
                }
                
                // Callers only reach this for i of at least 1, so i - 1 stays in range.
                return UDFHelpers.GetDoubleValueOrDefault(array[i - 1, 0], 0);
            }

            /// <summary>
            /// Single value by which the chart axis is shifted so that negative bars and their
            /// labels fit. This one does not go through SafelyRunUdf and returns 1 whenever
            /// ShouldReturnStaticValues is true. For min -40, a negative break of -15 with
            /// hasNegativeBreak set and a label offset of 5, the result is max(0, 25) + 5 = 30;
            /// without the break flag it is 45.
            /// </summary>
            public static object ContributionAxisOffset(object[,] minObject, object[,] labelOffset, object[,] negativeBreakObject, bool hasNegativeBreak)
            {
                if (UDFHelpers.ShouldReturnStaticValues())
                {
                    return 1;
                }

                double negativeBreak;
                double.TryParse(negativeBreakObject[0, 0].ToString(), out negativeBreak);

                // The as double? conversion yields null for any cell not boxed as a double, such
                // as text or an empty cell, and a null skips the calculation and returns 0.
                double? min = minObject[0, 0] as double?;
                double? labelOffsetA = labelOffset[0, 0] as double?;
                
                if (min != null && labelOffsetA != null)
                {
                    // A minimum of zero or more needs no room below the axis, so 0 is returned and
                    // the label offset is not added.
                    if (min < 0)
                    {
                        double breakValue = hasNegativeBreak ? Math.Abs(negativeBreak) : 0;

                        return Math.Max(0, (min.Value + breakValue) * -1) + labelOffsetA.Value;
                    }
                }

                return 0;
            }

            /// <summary>
            /// Label mask for the positive label series: 0 for rows that get a positive label, #N/A
            /// for the rest.
            /// </summary>
            public static object[,] ContributionLabelsPositive(object[,] comparisonColumn1, object[,] comparisonColumn2,
                object[,] comparisonColumn3, object[,] baseValues, object[,] fix, int segmentNumber)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                {
                    return GetContributionLabels(ContributionLabelPositive, comparisonColumn1, comparisonColumn2,
                    comparisonColumn3, baseValues, fix, segmentNumber);
                }, true
                );
            }

            public static object[,] ContributionLabelsPositiveSegments(object[,] segment1, object[,] segment2,
                object[,] segment3, object[,] segment4, object[,] fix)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                {
                    return GetContributionLabelsSegments(ContributionLabelPositive, segment1, segment2, segment3,
                        segment4, fix);
                }, true
                );
            }

            /// <summary>
            /// Positive, non-reversed rows only. Together with ContributionLabelNegative, every
            /// non-zero row on a non-fixed line gets a label in exactly one of the two series.
            /// </summary>
            private static bool ContributionLabelPositive(object[,] fix, double value, DataHandler dh, int i)
            {
                return value > 0 && !dh.ReversedRow(fix, i);
            }

            public static object[,] ContributionLabelsNegative(object[,] comparisonColumn1, object[,] comparisonColumn2,
                object[,] comparisonColumn3, object[,] baseValues, object[,] fix, int segmentNumber)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                {
                    return GetContributionLabels(ContributionLabelNegative, comparisonColumn1, comparisonColumn2,
                        comparisonColumn3, baseValues, fix, segmentNumber);
                }, true
                );
            }

            public static object[,] ContributionLabelsNegativeSegments(object[,] segment1, object[,] segment2,
                object[,] segment3,
                object[,] segment4, object[,] fix)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                {
                    return GetContributionLabelsSegments(ContributionLabelNegative, segment1, segment2, segment3,
                        segment4, fix);
                }, true
                );
            }

            /// <summary>
            /// Reversed positive rows are labelled with the negative series, alongside every
            /// negative row whatever its reversed state.
            /// </summary>
            private static bool ContributionLabelNegative(object[,] fix, double value, DataHandler dh, int i)
            {
                return value < 0 || (value > 0 && dh.ReversedRow(fix, i));
            }

            /// <summary>
            /// Merges the comparison columns, matches their orientation to comparisonColumn1 with
            /// Reverse, and hands off to GetContributionLabelValues with the given condition.
            /// </summary>
            private static object[,] GetContributionLabels(ContributionLabelCondition condition,
                object[,] comparisonColumn1, object[,] comparisonColumn2, object[,] comparisonColumn3,
                object[,] baseColumn, object[,] fix, int segmentNumber)
            {
                DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonColumn1);
                object[,] combined = dh.CombineNaScenarios(comparisonColumn1, comparisonColumn2, comparisonColumn3, null);
                if (comparisonColumn1.GetLength(1) != combined.GetLength(1))
                {
                    combined = Reverse(combined, dh.Count);
                }

                return GetContributionLabelValues(dh, fix, condition, baseColumn, combined);
            }

            /// <summary>
            /// Segments counterpart of GetContributionLabels; null is passed as the base column, so
            /// label values come from the merged segments.
            /// </summary>
            private static object[,] GetContributionLabelsSegments(ContributionLabelCondition condition, object[,] segment1,
                object[,] segment2, object[,] segment3, object[,] segment4, object[,] fix)
            {
                DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                object[,] combined = dh.CombineNaScenarios(segment1, segment2, segment3, segment4);

                if (combined.GetLength(1) != segment1.GetLength(1))
                {
                    combined = Reverse(combined, dh.Count);
                }

                var array = dh.GetArray();

                return GetContributionLabelValues(dh, fix, condition, null, combined);
            }

            /// <summary>
            /// Decides per row whether a label is shown. A row must hold data and must not be
            /// fixed; with a base column both the merged cell and the base cell must be non-null.
            /// Rows that pass and meet condition get 0, every other row gets #N/A, so the label
            /// series only shows at intended rows.
            /// </summary>
            private static object[,] GetContributionLabelValues(DataHandler dh, object[,] fix, ContributionLabelCondition condition,
                object[,] baseColumn, object[,] values)
            {
                object[,] result = dh.GetArray();
                bool isOneColumnContribution = UDFHelpers.IsOneColumnContribution(baseColumn);

                for (int i = 0; i < dh.Count; i++)
                {
                    // Despite its name, this value only serves as a presence check; it is never
                    // used as a number.
                    object cumulativeValue = dh.GetValueAt(values, i);
                    if (!isOneColumnContribution)
                    {
                        // The base cell replaces the merged cell only when the merged cell is
                        // present, so a missing comparison still gives null.
                        if (cumulativeValue != null)
                        {
                            cumulativeValue = dh.GetValueAt(baseColumn, i);
                        }
                    }

                    if (dh.NotFixedRow(fix, i) && cumulativeValue != null)
                    {
                        // The label's sign is taken from the same value the bar series uses, so
                        // each label follows its bar.
                        double value = isOneColumnContribution ? dh.GetValueOrZero(values, i) : 
                            dh.GetAbsoluteDifference(values, baseColumn, i);

                        if (condition(fix, value, dh, i))
                        {
                            result[i, 0] = 0;
                        }
                        else
                        {
                            result[i, 0] = ADXExcelError.xlErrorNA;
                        }
                    }
                    else
                    {
                        result[i, 0] = ADXExcelError.xlErrorNA;
                    }
                }

                return result;
            }

            /// <summary>
            /// Label mask for fixed bars: 0 on fixed rows whose value is positive, #N/A elsewhere,
            /// with values measured against baseColumn unless it is a one-column setup.
            /// </summary>
            public static object[,] ContributionLabelsFixPositive(object[,] comparisonColumn1, object[,] comparisonColumn2,
                object[,] comparisonColumn3, object[,] baseColumn, object[,] fix, int segmentNumber)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                    {
                        DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonColumn1);
                        object[,] combined = dh.CombineNaScenarios(comparisonColumn1, comparisonColumn2, comparisonColumn3,
                            null);
                        object[,] rowLabels = dh.GetArray();

                        //We need to reversse arrays if the base column is first because of the floating bar chart 
                        if (comparisonColumn1.GetLength(1) != combined.GetLength(1))
                        {
                            combined = Reverse(combined, dh.Count);
                        }

                        // The row loop runs over every row, not just the current segment, since
                        // segmentNumber plays no part in this calculation.
                        for (int i = 0; i < dh.Count; i++)
                        {
                            double value;
                            if (UDFHelpers.IsOneColumnContribution(baseColumn))
                            {
                                value = dh.GetValueOrZero(combined, i);
                            }
                            else
                            {
                                value = dh.GetAbsoluteDifference(combined, baseColumn, i);
                            }

                            rowLabels[i, 0] = GetContributionLabelsFixPositiveValue(fix, dh, i, value, rowLabels);
                        }

                        return rowLabels;
                    }, true
                );
            }

            /// <summary>
            /// Segments form of ContributionLabelsFixPositive, reading merged segment values
            /// directly.
            /// </summary>
            public static object[,] ContributionLabelsFixPositiveSegments(object[,] segment1, object[,] segment2,
                object[,] segment3, object[,] segment4, object[,] fix)
            {
                return UDFWrapper.SafelyRunUdf<object[,]>(() =>
                {
                    DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                    object[,] combinedSegments = dh.CombineNaScenarios(segment1, segment2, segment3, segment4);

                    if (combinedSegments.GetLength(1) != segment1.GetLength(1))
                    {
                        combinedSegments = Reverse(combinedSegments, dh.Count);
                    }

                    object[,] rowLabels = dh.GetArray();

                    for (int i = 0; i < dh.Count; i++)
                    {
                        double value = dh.GetValueOrZero(combinedSegments, i);
                        
                        rowLabels[i, 0] = GetContributionLabelsFixPositiveValue(fix, dh, i, value, rowLabels);
                    }

                    return rowLabels;
                }, true
                );
            }

            /// <summary>
            /// Returns 0 only when the row is fixed and its value is strictly positive; negative or
            /// zero fixed rows and all unfixed rows get #N/A.
            /// </summary>
            private static object GetContributionLabelsFixPositiveValue(object[,] fix, DataHandler dh, int i, double value, object[,] array)
            {
                if (dh.FixedRow(fix, i) && value > 0)
                {
                    return 0;
                }
                else
                {
                    return ADXExcelError.xlErrorNA;
                }
            }
        }
    }
}
