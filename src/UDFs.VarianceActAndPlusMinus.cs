/*
 * Excel worksheet functions that compute the helper series behind horizontal and vertical variance
 * charts and plus/minus deviation charts, with every public function running its body through
 * UDFWrapper.SafelyRunUdf. Most build a DataHandler from the first comparison range. They then
 * either fix one segment with SetSegments or merge the three comparison ranges with a Combine
 * call, fill an array from GetArray row by row, and return it to Excel. Cells meant to stay blank
 * in a chart hold an Excel error value or null, while drawn cells hold numbers or formatted label
 * text. The plus/minus functions share one pipeline: a public entry picks a sign predicate and a
 * limit order, a Calculate helper walks the rows of the current segment, and a Check helper
 * decides each row's output.
 */
using AddinExpress.MSO;
using System;
using MimeRo.Constants;
using MimeRo.DataParsing.UDFDataHandling;
using System.Linq;
using MimeRo.DataParsing;
using System.Security.Principal;
using System.Security.Permissions;
using MimeRo.Helpers;
using System.Globalization;

namespace MimeRo
{
    #region ADX addin module
    public partial class UDFs : ADXXLLModule
    {
        #region XLLs
        public static partial class XLLContainer
        {
            #region ACT Horizontal
            /// <summary>
            /// Builds a bar series for one sign of the current segment's values, then blanks
            /// highlighted rows so that a separate highlight series can draw them instead. With
            /// positive true, a row value of 4 becomes 4 and a value of -3 keeps the xlErrorNull
            /// fill; with positive false, -3 becomes 3 and 4 keeps the fill. Zero rows match
            /// neither test, so they always keep the fill.
            /// </summary>
            public static object[,] VarianceACTHSeries(object[,] categories, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, object[] highlights, Boolean positive)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                    {
                        // The handler built from comparisonValues1 sets the row count for the
                        // output; categories get their own handler only to resolve highlight names
                        // to row indexes.
                        DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);
                        DataHandler categoriesDh = DataHandlerFactory.CreateDataHandlerFromValues(categories);
                        // SetSegments must run before GetCurrentSegmentValues, currentSegment or
                        // IsHighlightInCurrentSegment are read, because it picks the segment those
                        // members refer to.
                        dh.SetSegments(segmentNumber, segmentStart, segmentEnd, comparisonValues1, comparisonValues2, comparisonValues3, baseValues);
                        var segmentValues = dh.GetCurrentSegmentValues();
                        // Starts every row at xlErrorNull; the loop overwrites only rows whose
                        // sign matches, so the rest stay as that error and draw no bar.
                        var transparentSeries = dh.GetArray(ADXExcelError.xlErrorNull);
                        for(int i = 0; i < dh.Count; i++)
                        {
                            // Blank or non-numeric cells read as 0.0 and therefore fall into
                            // neither sign branch below.
                            double value = UDFHelpers.GetDoubleValueOrDefault(segmentValues[i, 0], 0.0);
                            if(ValueIsPositive(value) && positive)
                            {
                                transparentSeries[i, 0] = value;
                            }
                            // Negative values are flipped to their magnitude so that both the
                            // positive and the negative series draw upward bars of comparable
                            // length.
                            if(ValueIsNegative(value) && !positive)
                            {
                                transparentSeries[i, 0] = Math.Abs(value);
                            }
                        }
                        // Each highlight entry is converted with ToString, so a null entry in
                        // highlights would throw here instead of being skipped.
                        foreach (var catName in highlights)
                        {
                            // A null result means the name matched no category, and the name is
                            // then ignored.
                            var indexes = categoriesDh.GetHighlightIndexes(catName.ToString(), categories);
                            if (indexes != null)
                            {
                                foreach (var index in indexes)
                                {
                                    // Only highlight rows inside the current segment are cleared;
                                    // a highlight in another segment leaves this series unchanged.
                                    if (dh.IsHighlightInCurrentSegment(index))
                                    {
                                        // Setting the cell to null removes the bar from this
                                        // series, leaving the row to the matching highlight
                                        // series.
                                        transparentSeries[index, 0] = null;
                                    }
                                }
                            }
                        }
                        return transparentSeries;
                    }, true);
            }

            /// <summary>
            /// Produces the counterpart of the bar series: a row gets a value only if it is a
            /// highlighted category in the current segment, and every other row keeps the GetArray
            /// default. The value is copied unchanged from the current segment through GetValueAt,
            /// with no sign filtering.
            /// </summary>
            public static object[,] VarianceACTVHighlights(object[,] categories, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, object[] highlights)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);
                    DataHandler categoriesDh = DataHandlerFactory.CreateDataHandlerFromValues(categories);
                    dh.SetSegments(segmentNumber, segmentStart, segmentEnd, comparisonValues1, comparisonValues2, comparisonValues3, baseValues);
                    var highlightValues = dh.GetArray();
                    foreach (var catName in highlights)
                    {
                        var indexes = categoriesDh.GetHighlightIndexes(catName.ToString(), categories);
                        if (indexes != null)
                        {
                            foreach (var index in indexes)
                            {
                                if (dh.IsHighlightInCurrentSegment(index))
                                {
                                    // GetValueAt reads the raw cell from the current segment, so
                                    // text or errors pass through exactly as stored.
                                    highlightValues[index, 0] = dh.GetValueAt(dh.currentSegment, index);
                                }
                            }
                        }
                    }
                    return highlightValues;
                }, true);
            }

            /// <summary>
            /// Highlight counterpart of VarianceACTHSeries: a highlighted row of the current
            /// segment gets its value only when the sign matches the positive flag, and a negative
            /// value is stored as its magnitude. Example: positive false and a value of -7 gives 7,
            /// while a value of 2 leaves the GetArray default.
            /// </summary>
            public static object[,] VarianceACTHHighlights(object[,] categories, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, object[] highlights, Boolean positive)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {  
                    DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);
                    DataHandler categoriesDh = DataHandlerFactory.CreateDataHandlerFromValues(categories);
                        dh.SetSegments(segmentNumber, segmentStart, segmentEnd, comparisonValues1, comparisonValues2, comparisonValues3, baseValues);
                    var highlightValues = dh.GetArray();
                    foreach (var catName in highlights)
                    {
                        var indexes = categoriesDh.GetHighlightIndexes(catName.ToString(), categories);
                        if (indexes != null)
                        {
                            foreach (var index in indexes)
                            {
                                if (dh.IsHighlightInCurrentSegment(index))
                                {
                                    // Non-numeric cells become 0.0, which neither branch below
                                    // accepts, so they stay at the default.
                                    var value = UDFHelpers.GetDoubleValueOrDefault(dh.GetValueAt(dh.currentSegment, index), 0.0);
                                    if (positive && value > 0.0)
                                    {
                                        highlightValues[index, 0] = value;
                                    }
                                    else if (!positive && value < 0.0)
                                    {
                                        highlightValues[index, 0] = value * -1.0;
                                    }
                                }
                            }
                        }
                    }
                    return highlightValues;
                }, true);
            }

            /// <summary>
            /// Computes the invisible base bar that the vertical variance bar stacks on: for each
            /// row it is the smaller of the combined comparison value and the base value. Example:
            /// comparison 8 with base 5 gives 5, and comparison 3 with base 5 gives 3, so the
            /// visible variance bar starts at the lower of the two.
            /// </summary>
            public static object[,] VarianceACTVOffset(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);
                    // The three comparison ranges are merged into one column before the per-row
                    // loop reads them.
                    var combinedComparisonValues = dh.CombineNaScenarios(comparisonValues1, comparisonValues2, comparisonValues3, comparisonValues1);
                    var offsetValues = dh.GetArray();
                    for(int i =0; i < dh.Count; i++)
                    {
                        var comparisonValue = combinedComparisonValues[i, 0];
                        // Rows that NotANumber flags become #N/A, so no offset bar is drawn for
                        // them.
                        if(NotANumber(comparisonValue))
                        {
                            offsetValues[i, 0] = ADXExcelError.xlErrorNA;
                        }
                        else
                        {
                            // A blank base cell reads as zero, so a comparison of 4 with a missing
                            // base gives an offset of 0.
                            offsetValues[i, 0] = Math.Min(UDFHelpers.GetValueOrZero(comparisonValue), dh.GetValueOrZero(baseValues, i));
                        }
                    }
                    return offsetValues;
                }, true);
            }

            /// <summary>
            /// Computes the negative offset that moves horizontal variance labels or bars to the
            /// left of the limit line given in min. Example with min -10 and labelOffset 2: a
            /// combined value of -3 gives (-10 - -3) * -1 = 7 and then 7 + 2 = 9, while a value of
            /// 5 gives 10 and then 12. Only the top-left cells of min and labelOffset are read.
            /// </summary>
            public static Object[,] VarianceACTHOffset(object[,] c1, object[,] c2, object[,] c3, object[,] b, object[,] min, object[,] labelOffset)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(c1);
                    // Unlike the other functions, this one combines the scenarios including the
                    // base range, and does so through CombineScenariosWithZeroes.
                    var combinedValues = dh.CombineScenariosWithZeroes(c1, c2, c3, b);
                    var LimitValue = UDFHelpers.GetValueOrZero(min[0, 0]);
                    var offsetValues = dh.GetArray();
                    for(int i = 0; i < dh.Count; i++)
                    {
                        // A zero limit stops the loop at its first row, so the whole result keeps
                        // the GetArray defaults and no offsets are produced.
                        if (LimitValue == 0)
                        {
                            break;
                        }
                        else
                        {
                            // Missing combined values count as zero and so take the non-negative
                            // branch below.
                            var value =UDFHelpers.GetValueOrZero(combinedValues[i, 0]);
                            if (value < 0)
                            {
                                // For a negative value the offset is shifted by the value itself,
                                // so the bar end lines up with the limit; for zero or positive
                                // values only the limit is used.
                                offsetValues[i, 0] = (LimitValue - value) * -1;
                            } 
                            else
                            {
                                offsetValues[i, 0] = LimitValue *-1;
                            }
                            // The label offset is added only when the limit is negative; the null
                            // check guards rows a branch might not have filled, although both
                            // branches above always assign.
                            if (LimitValue < 0 && offsetValues[i, 0] != null)
                            {
                                offsetValues[i, 0] = UDFHelpers.GetValueOrZero(labelOffset[0, 0]) + UDFHelpers.GetValueOrZero(offsetValues[i, 0]);
                            }
                        }
                    }
                    return offsetValues;
                }, true);
            }

            /// <summary>
            /// Computes where each deviation label or bar starts on a horizontal chart, choosing
            /// the reference point by the sign of comparison minus base and the sign of the base.
            /// Example with min -10: base 5 and comparison 8 give (-10 - 5) * -1 = 15, while base 5
            /// and comparison 3 give (-10 - 3) * -1 = 13. With min 0, the first case returns the
            /// base value 5. A zero difference or a zero base matches no branch, and the row keeps
            /// the GetArray default.
            /// </summary>
            public static Object[,] VarianceACTHDeviationOffset(object[,] c1, object[,] c2, object[,] c3, object[,] b, object[,] min, object[,] labelOffset)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(c1);
                    // Here c3 is passed as the fourth argument of CombineNaScenarios; base values
                    // are read separately per row.
                    var combinedValues = dh.CombineNaScenarios(c1, c2, c3, c3);
                    var LimitValue = UDFHelpers.GetValueOrZero(min[0, 0]);
                    var offsetValues = dh.GetArray();
                    for (int i = 0; i < dh.Count; i++)
                    {
                        var baseValue = dh.GetValueOrZero(b, i);
                        // Rows with no combined comparison stay null, so no label or bar appears
                        // for them.
                        if (combinedValues[i, 0] == null)
                        {
                            offsetValues[i, 0] = null;
                        } else
                        {
                            var comparisonValue = UDFHelpers.GetValueOrZero(combinedValues[i, 0]);
                            var valueDifference = comparisonValue - baseValue;
                            // Both positive-difference branches measure from the base value, and
                            // both negative-difference branches measure from the comparison value;
                            // only the positive-base case with a zero limit returns the raw base
                            // instead.
                            if (valueDifference > 0 && baseValue < 0)
                            {
                                offsetValues[i, 0] = (LimitValue - baseValue) * -1;
                            }
                            else if (valueDifference > 0 && baseValue > 0)
                            {
                                if (LimitValue == 0)
                                {
                                    offsetValues[i, 0] = baseValue;
                                }
                                else
                                {
                                    offsetValues[i, 0] = (LimitValue - baseValue) * -1;
                                }
                            }
                            else if (valueDifference < 0 && baseValue > 0)
                            {
                                offsetValues[i, 0] = (LimitValue - comparisonValue) * -1;
                            }
                            else if (valueDifference < 0 && baseValue < 0)
                            {
                                offsetValues[i, 0] = (LimitValue - comparisonValue) * -1;
                            }
                            // The label offset is added only for a negative limit, matching
                            // VarianceACTHOffset.
                            if (LimitValue < 0 && offsetValues[i, 0] != null)
                            {
                                offsetValues[i, 0] = UDFHelpers.GetValueOrZero(labelOffset[0, 0]) + UDFHelpers.GetValueOrZero(offsetValues[i, 0]);
                            }
                        }
                    }
                    return offsetValues;
                }, true);
            }
            #endregion
            #region ACT Vertical
            /// <summary>
            /// Returns the absolute difference with the current segment first and the base second,
            /// giving the positive variance bars; VarianceACTVNegative passes the same two
            /// arguments in the opposite order.
            /// </summary>
            public static object[,] VarianceACTVPositive(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                    {
                        var dh = SetDataHandlerAndSegments(baseValues, comparisonValues1, comparisonValues2, comparisonValues3, segmentNumber, segmentStart, segmentEnd);
                        return dh.GetAbsoluteDifferenceBetween(dh.currentSegment, baseValues);
                    }, true);
            }

            public static object[,] VarianceACTVNegative(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                    {
                        var dh = SetDataHandlerAndSegments(baseValues, comparisonValues1, comparisonValues2, comparisonValues3, segmentNumber, segmentStart, segmentEnd);
                        // The swapped argument order relative to VarianceACTVPositive is the only
                        // difference between the two functions.
                        return dh.GetAbsoluteDifferenceBetween(baseValues, dh.currentSegment);
                    }, true);
            }

            /// <summary>
            /// Shared setup for the vertical positive and negative series: a handler sized from
            /// comparisonValues1 whose current segment is chosen from the three comparison ranges
            /// and the base range.
            /// </summary>
            private static DataHandler SetDataHandlerAndSegments(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd)
            {
                DataHandler dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);
                dh.SetSegments(segmentNumber, segmentStart, segmentEnd, comparisonValues1, comparisonValues2, comparisonValues3, baseValues);
                return dh;
            }

            /// <summary>
            /// Places vertical deviation labels at zero: rows with a combined comparison value get
            /// 0, and rows without one keep the GetArray default so that no label is shown.
            /// </summary>
            public static object[,] VarianceACTVDeviationLabels(object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);
                    var comparisonValues = dh.CombineNaScenarios(comparisonValues1, comparisonValues2, comparisonValues3, null);
                    var reverseOffsetValues = dh.GetArray();
                    for (int i = 0; i < dh.Count; i++)
                    {
                        if (comparisonValues[i, 0] != null)
                        {
                            reverseOffsetValues[i, 0] = 0;
                        }
                    }
                    return reverseOffsetValues;
                }, true);
            }

            /// <summary>
            /// Computes the position of horizontal deviation labels, either beyond the larger of
            /// comparison and base (upper) or at the smaller one (lower), both shifted by the
            /// limit. Example with min -10 and labelOffset 2, giving a limit of 12: comparison 8
            /// and base 5 give 12 + 8 = 20 for upper and max(12 + 5, 0) = 17 for lower. With
            /// comparison -20 and base 5, the lower label is max(12 - 20, 0) = 0.
            /// </summary>
            public static object[,] VarianceACTHDeviationLabels(object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, object[,] baseValues, object[,] min, Boolean upper, object[,] labelOffset)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);
                    var comparisonValues = dh.CombineNaScenarios(comparisonValues1, comparisonValues2, comparisonValues3, null);
                    var offsetValues = dh.GetArray();
                    // Only the magnitude of min is used, so -10 and 10 give the same label
                    // positions.
                    var limitValue = Math.Abs(UDFHelpers.GetValueOrZero(min[0, 0]));
                    // The label offset is added only when a limit exists; with min 0 the labels
                    // sit directly at the data values.
                    if (limitValue > 0)
                    {
                        limitValue += UDFHelpers.GetValueOrZero(labelOffset[0, 0]);
                    }
                    for (int i = 0; i < dh.Count; i++)
                    {
                        if (comparisonValues[i, 0] != null)
                        {
                            if (upper)
                            {
                                offsetValues[i, 0] = limitValue + Math.Max(UDFHelpers.GetValueOrZero(comparisonValues[i, 0]), dh.GetValueOrZero(baseValues, i)); ;
                            }
                            else
                            {
                                // The lower position is clamped at zero, so labels never move left
                                // of the axis.
                                offsetValues[i, 0] = Math.Max(limitValue + Math.Min(UDFHelpers.GetValueOrZero(comparisonValues[i, 0]), dh.GetValueOrZero(baseValues, i)), 0);
                            }
                        }
                    }
                    return offsetValues;
                }, true);
            }

            /// <summary>
            /// Builds the text for vertical deviation labels, either the absolute difference or the
            /// relative difference, formatted with the given number format and the add-in's number
            /// format info. A row without a combined comparison keeps the GetArray default. In
            /// relative mode, a zero or blank base gives an empty string, so GetRelativeDifference
            /// is not reached for that row.
            /// </summary>
            public static object[,] VarianceACTVDeviationLabelsXValues(object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, object[,] baseValues, bool absolute, string format)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);
                    var comparisonValues = dh.CombineNaScenarios(comparisonValues1, comparisonValues2, comparisonValues3, null);
                    var labelValues = dh.GetArray();
                    // A pipe in the format string stands for a double quote, so "0.0|%|" becomes
                    // 0.0"%" and the percent sign is output literally.
                    format = format.Replace("|", "\"");
                    format = FormatHelpers.ReverseDecimalScaleIfNeeded(format, true);
                    // Uses the number format of the running add-in instance when there is one;
                    // otherwise the current culture's number format drives decimal and group
                    // separators.
                    var nfi = AddinModule.CurrentInstance?.CurrentNumberFormatInfo ?? System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
                    // When the first comparison range spans more than one column, the combined
                    // values are passed through Reverse before the rows are read.
                    if (comparisonValues1.GetLength(1) > 1)
                    {
                        comparisonValues = Reverse(comparisonValues, dh.Count);
                    }
					for (int i = 0; i < dh.Count; i++)
					{
						// Rows are tested through GetValueAt on the combined values, which must
						// match the order of baseValues for the difference calls below to line up.
						if (dh.GetValueAt(comparisonValues, i) != null)
						{
							if (absolute)
							{
								var absoluteDifference = dh.GetAbsoluteDifference(comparisonValues, baseValues, i);
								labelValues[i, 0] = absoluteDifference.ToString(format, nfi);
							}
							else
							{
								if (dh.GetValueOrZero(baseValues, i) == 0)
								{
									labelValues[i, 0] = "";
								}
                                else
                                {
								    var relativeDifference = dh.GetRelativeDifference(comparisonValues, baseValues, i);					
								    labelValues[i, 0] = relativeDifference.ToString(format, nfi);
                                }
                            }
						}
					}
					return labelValues;
				}, true);
            }

            /// <summary>
            /// Horizontal variant of VarianceACTVDeviationLabelsXValues that also splits labels
            /// between an upper and a lower label series. Each row's text is computed as in the
            /// vertical version and then cleared to null unless ShouldDisplayUpperLabels agrees
            /// with the upper flag. As a result, every row with a comparison value appears in
            /// exactly one of the two series.
            /// </summary>
            public static object[,] VarianceACTHDeviationLabelsXValues(object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, object[,] baseValues, bool absolute, string format, bool upper)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1);
                    var comparisonValues = dh.CombineNaScenarios(comparisonValues1, comparisonValues2, comparisonValues3, null);
                    var labelValues = dh.GetArray();
                    format = format.Replace("|", "\"");
                    format = FormatHelpers.ReverseDecimalScaleIfNeeded(format, true);
                    var nfi = AddinModule.CurrentInstance?.CurrentNumberFormatInfo ?? System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
                    if (comparisonValues1.GetLength(1) > 1)
                    {
                        comparisonValues = Reverse(comparisonValues, dh.Count);
                    }
					for (int i = 0; i < dh.Count; i++)
					{
						if (dh.GetValueAt(comparisonValues, i) != null)
						{
                            // The deviation stays 0 when the base is zero in relative mode. The
                            // upper/lower decision then depends only on signs being non-zero, so
                            // that row always goes to the lower label.
                            double deviation = 0;
                            if (absolute)
                            {
                                deviation = dh.GetAbsoluteDifference(comparisonValues, baseValues, i);
                                labelValues[i, 0] = deviation.ToString(format, nfi);
                            }
                            else
                            {
                                if (dh.GetValueOrZero(baseValues, i) == 0)
                                {
                                    labelValues[i, 0] = "";
                                }
                                else
                                {
                                    deviation = dh.GetRelativeDifference(comparisonValues, baseValues, i);
                                    labelValues[i, 0] = deviation.ToString(format, nfi);
                                }
                            }
                            // The decision uses the numeric deviation, not the label text, so an
                            // empty label in relative mode still counts as a zero deviation here.
                            var displayUpperLabel = ShouldDisplayUpperLabels(dh, deviation, comparisonValues, baseValues, i);
                            // Keeps the label in the upper series only for upper rows, and in the
                            // lower series only for the other rows.
                            if ((upper && !displayUpperLabel)||(!upper && displayUpperLabel))
                            {
                                labelValues[i, 0] = null;
                            }
						}
					}
					return labelValues;
				}, true);
            }

            /// <summary>
            /// Decides whether a row's label belongs to the upper series: true when the deviation
            /// is positive and the comparison value is positive, or when the deviation is negative
            /// and the base is positive. Example: deviation 3 with comparison 8 gives true,
            /// deviation -2 with base 5 gives true, and deviation 3 with comparison -1 gives false.
            /// </summary>
            private static bool ShouldDisplayUpperLabels(DataHandler dh, double deviation, object[,] values, object[,] baseValues, int i)
            {
                double? comparisonValue = dh.GetValueAt(values, i) as double?;
                double? baseValue = dh.GetValueAt(baseValues, i) as double?;
                // Cells that are not boxed doubles, such as text or blanks, turn into null through
                // the as cast and send the label to the lower series.
                if (comparisonValue == null || baseValue == null)
                {
                    return false;
                }
                if (deviation > 0 && comparisonValue > 0)
                {
                    return true;
                }
                else if(deviation < 0 && baseValue > 0)
                {
                    return true;
                }
                return false;
            }
            #endregion

            #region VarianceAct_H
			/// <summary>
			/// Returns a two-row column holding the same x position twice, for a vertical line
			/// drawn at the horizontal chart's limit. Example: min -10 with labelOffset 2 gives 12
			/// in both rows, and min 0 gives 0. If either top-left cell is not a double, both rows
			/// stay null and no line is drawn.
			/// </summary>
			public static object[,] VarianceActHAxis(object[,] min, object[,] labelOffset)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                    {
                        var axisValue = new object[2, 1];
                        var minLimit = min[0, 0] as double?;
                        var offset = labelOffset[0, 0] as double?;
                        if (minLimit != null && offset != null)
                        {
                            var axisLimit = minLimit.Value == 0 ? 0 : Math.Abs(minLimit.Value) + offset.Value;
                            axisValue[0, 0] = axisLimit;
                            axisValue[1, 0] = axisLimit;
                        }
                        return axisValue;
                    }, true);
            }

            /// <summary>
            /// Single-cell version of VarianceActHAxis that returns the same limit position, but
            /// returns 0 instead of null when min or labelOffset is not a double.
            /// </summary>
            public static object VarianceActHDelimiterValue(object[,] min, object[,] labelOffset)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                    {
                        var minLimit = min[0, 0] as double?;
                        var offset = labelOffset[0, 0] as double?;
                        if (minLimit != null && offset != null)
                        {
                            return minLimit.Value == 0 ? 0 : Math.Abs(minLimit.Value) + offset.Value;
                        }
                        else
                        {
                            return 0;
                        }
                    }, true);
            }

            /// <summary>
            /// Returns the two y positions spanning all category rows, half a unit beyond the first
            /// and last; four categories give 0.5 and 4.5.
            /// </summary>
            public static object[,] VarianceActHAxisXValues(object[,] categories)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(categories);
                    return new object[2, 1] { { 0.5 }, { dh.Count + 0.5 } }; ;
                }, true);
            }

            /// <summary>
            /// Returns one value for the row at index, taken from either the base column or the
            /// combined comparison columns, with negatives raised to 0 and the row's offset added.
            /// Example: a value of -3 with an offset of 2 gives 2, and a value of 6 with an offset
            /// of 2 gives 8. An index outside the handler's range gives 0.
            /// </summary>
            public static object VarianceActHDifferenceY(int index, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, object[,] offset, int dataColumnInt)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    // The integer argument is cast straight to the enum, so any value other than
                    // BaseColumn selects the combined comparison path.
                    ChartConstant.DataColumn dataColumn = (ChartConstant.DataColumn)dataColumnInt;
                    object[,] values;
                    if (dataColumn == ChartConstant.DataColumn.BaseColumn)
                    {
                        values = baseValues;
                    }
                    else
                    {
                        var dhComp = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1, true);
                        values = dhComp.CombineNaScenarios(comparisonValues1, comparisonValues2, comparisonValues3, baseValues);
                    }
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    // The range check uses a handler built from the selected values, so the base
                    // and comparison paths can accept different index ranges.
                    if (UDFHelpers.IsIndexInRange(index, dh))
                    {
                        var value = dh.GetValueOrZero(values, index);
                        value = value < 0 ? 0 : value;
                        var offsetDataHandler = DataHandlerFactory.CreateDataHandlerFromValues(offset);
                        return value + offsetDataHandler.GetValueOrZero(offset, index);
                    }
                    return 0;
                }, true);
            }
            #endregion

            #region plus minus
            /// <summary>
            /// Positive plus/minus series: positive values on normal rows, or non-positive values
            /// on reversed rows, within the limits. Here maxLimit is passed first as limit and
            /// minLimit as otherLimit, so positive values are bounded by maxLimit and reversed rows
            /// by minLimit. PlusMinusNegative passes them in the opposite order.
            /// </summary>
            public static object[,] PlusMinusPositive(object[,] categoriesClass1, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, bool absolute, double minLimit, double maxLimit) 
            {

                Condition conditionFunction = ValueIsPositive;
                return UDFWrapper.SafelyRunUdf(() =>
                {
                   return CalculateDeviationsBasedOnCondition(conditionFunction, categoriesClass1, baseValues, comparisonValues1, comparisonValues2, comparisonValues3, segmentNumber, segmentStart, segmentEnd, absolute, maxLimit, minLimit);
                }, true);
            }

            /// <summary>
            /// Negative plus/minus series: minLimit bounds the negative values on normal rows, and
            /// maxLimit bounds the non-negative values on reversed rows.
            /// </summary>
            public static object[,] PlusMinusNegative(object[,] categoriesClass1, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, bool absolute, double minLimit, double maxLimit)
            {
                Condition conditionFunction = ValueIsNegative;
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    return CalculateDeviationsBasedOnCondition(conditionFunction, categoriesClass1, baseValues, comparisonValues1, comparisonValues2, comparisonValues3, segmentNumber, segmentStart, segmentEnd, absolute, minLimit, maxLimit);
                }, true);
            }

            private static Boolean ValueIsPositive(double value)
            {
                return value > 0;
            }

            private static Boolean ValueIsNegative(double value)
            {
                return value < 0;
            }

            /// <summary>
            /// A zero limit means no limit, so every value passes; otherwise the magnitude must not
            /// exceed the limit's magnitude. Example: limit -5 accepts 4 and -5 but rejects 6.
            /// </summary>
            private static Boolean ValueInRange(double value, double limit)
            {
                return limit == 0 || Math.Abs(limit) - Math.Abs(value) >= 0;
            }

            /// <summary>
            /// Exact complement of ValueInRange: true only when a non-zero limit is exceeded in
            /// magnitude, so a value of 6 with a limit of 5 is an outlier.
            /// </summary>
            private static Boolean ValueNotInRange(double value, double limit)
            {
                return limit != 0 && Math.Abs(limit) - Math.Abs(value) < 0;
            }

            /// <summary>
            /// Fills one plus/minus series for the rows of the current segment, from
            /// currentSegmentStart up to but not including currentSegmentEnd. All rows outside that
            /// range stay #N/A, so each segment's series draws only its own rows. The absolute flag
            /// is passed on to the handler factory and also governs its data.
            /// </summary>
            private static object[,] CalculateDeviationsBasedOnCondition(Condition conditionFunction, object[,] categoriesClass1, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, bool absolute, double limit, double otherLimit)
            {
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1, absolute);
                dh.SetSegments(segmentNumber, segmentStart, segmentEnd, comparisonValues1, comparisonValues2, comparisonValues3, baseValues);
                // With a single data column, the column itself is treated as the deviation; with
                // several columns, the deviation is the current segment minus the base at that
                // row.
                int columnNumber = dh.NumberOfDataColumns;
                var deviationValues = dh.GetArray(ADXExcelError.xlErrorNA);
                for (int index = dh.currentSegmentStart; index < dh.currentSegmentEnd; index++)
                {
                    double value;
                    if (columnNumber == 1)
                    {
                        value = dh.GetValueOrZero(comparisonValues1, index);
                    }
                    else
                    {
                        value = dh.GetDifference(dh.currentSegment, baseValues, index);
                    }
                    // Each row becomes either the deviation value or #N/A, depending on sign, row
                    // reversal and limit.
                    deviationValues[index, 0] = CheckForReveresedRows(categoriesClass1, index, conditionFunction, value, dh, limit, otherLimit);
                }
                return deviationValues;
            }

            /// <summary>
            /// Decides one row of a plus/minus series. A value matching the series sign is kept on
            /// a normal row within limit. A value failing the sign test, including zero, is kept
            /// only on a reversed row within otherLimit. Example for the positive series with
            /// otherLimit 5: a value of -4 on a reversed row returns -4, while the same value on a
            /// normal row returns #N/A.
            /// </summary>
            private static object CheckForReveresedRows(object[,] categoriesClass1, int index, Condition conditionFunction, double value, DataHandler dh, double limit, double otherLimit)
            {
                if (conditionFunction(value))
                {
                    if (dh.NotReversedRow(categoriesClass1, index) && ValueInRange(value, limit))
                    {
						return value;
					}
					else
					{
						return ADXExcelError.xlErrorNA;
					}
                }
                else
                {
                    if (dh.ReversedRow(categoriesClass1, index) && ValueInRange(value, otherLimit))
                    {
						return value;
					}
					else
					{
						return ADXExcelError.xlErrorNA;
					}
                }
            }

            #endregion

            /// <summary>
            /// Entry point for outlier markers in plus/minus charts; the positive flag chooses the
            /// sign predicate and the limit order, mirroring PlusMinusPositive and
            /// PlusMinusNegative.
            /// </summary>
            public static object[,] PlusMinusOutliers(object[,] categoriesClass1, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, bool absolute, double minLimit, double maxLimit, bool inverted, bool positive)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    // For the negative series minLimit is the primary limit, and for the positive
                    // series maxLimit is, so outliers are measured against the limit on their own
                    // side.
                    if (!positive)
                    {
                        return CalculateOutliersBasedOnCondition(ValueIsNegative, categoriesClass1, baseValues, comparisonValues1, comparisonValues2, comparisonValues3, segmentNumber, segmentStart, segmentEnd, absolute, minLimit, maxLimit, inverted);
                    } else
                    {
                        return CalculateOutliersBasedOnCondition(ValueIsPositive, categoriesClass1, baseValues, comparisonValues1, comparisonValues2, comparisonValues3, segmentNumber, segmentStart, segmentEnd, absolute, maxLimit, minLimit, inverted);
                    }

                }, true);
            }

            /// <summary>
            /// Same segment walk as CalculateDeviationsBasedOnCondition, but each row yields the
            /// limit it exceeds instead of the value, so outlier bars are cut off at the limit
            /// line.
            /// </summary>
            private static object[,] CalculateOutliersBasedOnCondition(Condition conditionFunction, object[,] categoriesClass1, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, bool absolute, double limit, double otherLimit, bool inverted)
            {
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1, absolute);
                dh.SetSegments(segmentNumber, segmentStart, segmentEnd, comparisonValues1, comparisonValues2, comparisonValues3, baseValues);
                int columnNumber = dh.NumberOfDataColumns;
                var outliers = dh.GetArray(ADXExcelError.xlErrorNA);
                for (int index = dh.currentSegmentStart; index < dh.currentSegmentEnd; index++)
                {
                    double value;
                    if (columnNumber == 1)
                    {
                        value = dh.GetValueOrZero(comparisonValues1, index);
                    }
                    else
                    {
                        value = dh.GetDifference(dh.currentSegment, baseValues, index);
                    }
                    outliers[index, 0] = CheckForReveresedRowsOutliers(categoriesClass1, index, conditionFunction, value, dh, limit, otherLimit, inverted);
                }
                return outliers;
            }

            /// <summary>
            /// Returns the exceeded limit for a row, or #N/A. Without inversion, a row counts when
            /// its value matches the sign, the row is not reversed, and the value exceeds limit.
            /// With inversion, a row counts when the value fails the sign test, the row is
            /// reversed, and the value exceeds otherLimit. Example: limit 100 with a value of 150
            /// on a normal row returns 100. A zero limit never produces an outlier.
            /// </summary>
            private static object CheckForReveresedRowsOutliers(object[,] categoriesClass1, int index, Condition conditionFunction, double value, DataHandler dh, double limit, double otherLimit, bool inverted)
            {
                if (!inverted && conditionFunction(value) && dh.NotReversedRow(categoriesClass1, index) && ValueNotInRange(value, limit))
                {
                    return limit;
                } else if (inverted && !conditionFunction(value) && dh.ReversedRow(categoriesClass1, index) && ValueNotInRange(value, otherLimit))
                {
                    return otherLimit;
                } else
                {
                    return ADXExcelError.xlErrorNA;
                }
            }
            /// <summary>
            /// Places a label for one chosen outlier: the count-th numeric outlier value in row
            /// order, moved by 80 percent of the offset. Positive series move the label up and
            /// negative ones down. Example: offset 10 becomes 8 or -8, and with count 2 only the
            /// second numeric row is shifted, while other numeric rows become #N/A.
            /// </summary>
            public static object[,] PlusMinusOutlierLabel(object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, bool absolute, double limit, int count, bool positive, double offset)
            {
                return UDFWrapper.SafelyRunUdf(() =>
                {
                    object[,] outlierValues;
                    if (positive)
                    {
                        offset *= 0.8;
                        outlierValues = CalculateOutlierValuesBasedOnCondition(ValueIsPositive, baseValues, comparisonValues1, comparisonValues2, comparisonValues3, segmentNumber, segmentStart, segmentEnd, absolute, limit);
                    } else
                    {
                        offset *= -0.8;
                        outlierValues = CalculateOutlierValuesBasedOnCondition(ValueIsNegative, baseValues, comparisonValues1, comparisonValues2, comparisonValues3, segmentNumber, segmentStart, segmentEnd, absolute,  limit);
                    }
                    // Non-numeric cells such as the #N/A fill are copied through unchanged and are
                    // not counted.
                    return GetOutlierArray(count, outlierValues, offset);
                }, true);
            }

            /// <summary>
            /// Keeps only the count-th double in the array, adding offset to it. Other doubles
            /// become #N/A, and all remaining cells are copied as they are. A count of zero or
            /// below, or above the number of doubles, leaves no numeric cell.
            /// </summary>
            private static object[,] GetOutlierArray(int count, object[,] array, double offset)
            {
                var counter = 0;
                // array.Length counts every element of the two-dimensional array, so it equals the
                // row count for a one-column input.
                var outlierValues = new object[array.Length,  1];
                for (int i = 0; i < array.Length; i++)
                {
                    if (array[i, 0] is double)
                    {
                        counter++;
                        if (counter == count)
                        {
                            outlierValues[i, 0] = (double)array[i, 0] + offset;
                        }
                        else
                        {
                            outlierValues[i, 0] = ADXExcelError.xlErrorNA;
                        }
                    }
                    else
                    {
                        outlierValues[i, 0] = array[i, 0];
                    }
                }
                return outlierValues;
            }

            /// <summary>
            /// Same walk over the current segment as the other plus/minus helpers, reading a
            /// deviation per row from the single data column or as the current segment minus the
            /// base. Each row's result is left to CheckForReveresedRowsOutlierValues with one
            /// limit, and rows outside the segment stay #N/A.
            /// </summary>
            private static object[,] CalculateOutlierValuesBasedOnCondition(Condition conditionFunction, object[,] baseValues, object[,] comparisonValues1, object[,] comparisonValues2, object[,] comparisonValues3, int segmentNumber, int segmentStart, int segmentEnd, bool absolute, double limit)
            {
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(comparisonValues1, absolute);
                dh.SetSegments(segmentNumber, segmentStart, segmentEnd, comparisonValues1, comparisonValues2, comparisonValues3, baseValues);
                int columnNumber = dh.NumberOfDataColumns;
                var outliers = dh.GetArray(ADXExcelError.xlErrorNA);
                for (int index = dh.currentSegmentStart; index < dh.currentSegmentEnd; index++)
                {
                    double value;
                    if (columnNumber == 1)
                    {
                        value = dh.GetValueOrZero(comparisonValues1, index);
                    }
                    else
                    {
                        value = dh.GetDifference(dh.currentSegment, baseValues, index);
                    }
                    outliers[index, 0] = CheckForReveresedRowsOutlierValues(conditionFunction, value, limit);
                }
                return outliers;
            }
        }
        #endregion
    }
    #endregion
}
