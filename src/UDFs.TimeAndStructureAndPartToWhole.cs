/*
 * Excel user-defined functions that produce helper series for time-and-structure, part-to-whole
 * and butterfly charts. Each public entry point hands a lambda to UDFWrapper.SafelyRunUdf, and a
 * private Create* helper in the Helpers region computes the result; all entry points pass cache:
 * true except PartToWholeMax and PartToWholeMin. Most helpers build a DataHandler from an input
 * range, take its Count as the number of rows, and fill one column of an array obtained from
 * GetArray. The part-to-whole functions accept up to eight series, keep only those that
 * UDFHelpers.GetPresentColumns returns, and take the row count from value1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AddinExpress.MSO;
using MimeRo.Constants;
using static MimeRo.Constants.ChartConstant;
using MimeRo.DataParsing;
using MimeRo.DataParsing.UDFDataHandling;
using MimeRo.Helpers;
using MimeRo.VisualizationLogic;

namespace MimeRo
{
    /// <summary>
    /// Helper user defined functions.
    /// </summary>
    public partial class UDFs : ADXXLLModule
    {
        public static partial class XLLContainer
        {
            #region Nested types

            /// <summary>
            /// Two-valued choice between laying data out by columns or by rows.
            /// </summary>
            public enum Orientation
            {
                Columns,
                Rows
            }

            private delegate bool CompareTwoValues(double baseValue, double comparisionValue);

            private delegate bool Condition(double value);

            /// <summary>
            /// Signature for a test on row i that receives a fixed-value array, the row's value and
            /// the DataHandler that indexes the array.
            /// </summary>
            private delegate bool ContributionDeviationCondition(object[,] fix, double value, DataHandler dh, int i);

            private delegate double ContributionDeviationValue(double value);

            private delegate bool ContributionLabelCondition(object[,] fix, double value, DataHandler dh, int i);

            private delegate bool ExtremesCondition(double value, double currentExtreme);

            /// <summary>
            /// Signature for a function that derives a deviation for row i from a base array and a
            /// comparison array, both indexed through the given DataHandler.
            /// </summary>
            private delegate double GetAreaDeviation(object[,] baseValues, object[,] comparisonValues1,
                                                     DataHandler dh, int i);

            private delegate bool LimitCondition(double value, double limit);

            #endregion

            /// <summary>
            /// Builds the label column for a baseline: a row keeps its base value only where
            /// UDFHelpers.ShouldShowLabel accepts it against the combined comparison value and the
            /// upper flag. The result is then thinned by the requested label density.
            /// </summary>
            public static object[,] TimeAndStructureLabelsMultipleBaseLine(object[,] comparisonValues1,
                                                                           object[,] comparisonValues2,
                                                                           object[,] baseValues, int density, bool upper)
            {
                return
                    UDFWrapper.SafelyRunUdf(
                        () =>
                            {
                                // The base range sets the row count for the loop and the shape of
                                // the label array, so the comparison ranges are read with the base
                                // range's indexing.
                                var bData = DataHandlerFactory.CreateDataHandlerFromValues(baseValues);
                                // Only two comparison series take part here, so the third and
                                // fourth slots of CombineNaScenarios receive null.
                                object[,] combination = bData.CombineNaScenarios(comparisonValues1, comparisonValues2,
                                                                                 null, null);
                                var combinationData = DataHandlerFactory.CreateDataHandlerFromValues(combination);
                                // Every row starts as #N/A, so a row that fails the test below or
                                // is dropped by the density rule still holds #N/A.
                                object[,] labels = bData.GetArray(ADXExcelError.xlErrorNA);
                                for (int i = 0; i < bData.Count; i++)
                                {
                                    // The "as double?" cast yields null for any cell that is not a
                                    // double, and ShouldShowLabel then receives null.
                                    double? combinationValue = combinationData.GetValueAt(combination, i) as double?;
                                    double? baseValue = bData.GetValueAt(baseValues, i) as double?;
                                    if (UDFHelpers.ShouldShowLabel(baseValue, combinationValue, upper))
                                    {
                                        labels[i, 0] = baseValue;
                                    }
                                }
                                // The int is cast straight to LabelDensity with no range check, so
                                // a value outside the defined members passes through to
                                // LabelsDensity unchanged.
                                var labelDensity = (LabelDensity) density;

                                // first and last stay -1 unless the density needs the first and
                                // last data points; only those three densities call
                                // GetStartAndEnd.
                                int first = -1, last = -1;
                                if (labelDensity == LabelDensity.FirstLast ||
                                    labelDensity == LabelDensity.FirstLastAndMinMax ||
                                    labelDensity == LabelDensity.Last)
                                {
                                    UDFHelpers.GetStartAndEnd(baseValues, bData.Count, out first, out last);
                                }
                                // min and max stay 0 unless the density needs the extreme rows, so
                                // other densities pass index 0 for both.
                                int min = 0, max = 0;
                                if (labelDensity == LabelDensity.FirstLastAndMinMax ||
                                    labelDensity == LabelDensity.MinMax)
                                {
                                    min = bData.MinIndex(baseValues);
                                    max = bData.MaxIndex(baseValues);
                                }
                                // LabelsDensity applies the density to the labels already chosen,
                                // using #N/A as the value for positions it clears.
                                return UDFHelpers.LabelsDensity(labels, labelDensity, min, max,
                                                                ADXExcelError.xlErrorNA, first, last);
                            },
                        cache: true);
            }

            /// <summary>
            /// Y positions for dots, one per row, offset by half a unit: 0.5, 1.5, 2.5 and so on.
            /// </summary>
            public static object[,] TimeAndStructureDotYValues(object[,] values)
            {
                return UDFWrapper.SafelyRunUdf(() => CreateTimeAndStructureDotYValues(values), cache: true);
            }

            /// <summary>
            /// X positions for the line, numbered 1, 2, 3 and so on, one per row.
            /// </summary>
            public static object[,] TimeAndStructureLineXValues(object[,] values)
            {
                return UDFWrapper.SafelyRunUdf(() => CreateTimeAndStructureLineXValues(values), cache: true);
            }

            /// <summary>
            /// Single-cell X position for the delimiter, or #N/A when none is drawn.
            /// </summary>
            public static object[,] TimeAndStructureDelimiterXValues(object[,] values)
            {
                return UDFWrapper.SafelyRunUdf(() => CreateTimeAndStructureDelimiterXValues(values), cache: true);
            }

            /// <summary>
            /// Two offsets for the delimiter, derived from the spread between the first cells of
            /// max and min.
            /// </summary>
            public static object[,] TimeAndStructureDelimiterValues(object[,] max, object[,] min)
            {
                return UDFWrapper.SafelyRunUdf(() => CreateTimeAndStructureDelimiterValues(max, min), cache: true);
            }

            /// <summary>
            /// Returns one Y value for a difference marker at row index. The value comes from
            /// segment4, segment3, segment2 or the combination of all four, depending on
            /// dataColumnInt and arrows.
            /// </summary>
            public static object TimeAndStructureDifferenceY(int index, object[,] segment1, object[,] segment2, object[,] segment3, object[,] segment4,
                                                             int dataColumnInt, bool arrows)
            {
                return UDFWrapper.SafelyRunUdf(() => CreateTimeAndStructureDifferenceY(index, segment1, segment2, segment3, segment4, dataColumnInt, arrows),
                    cache: true);
            }

            /// <summary>
            /// X positions for arrows, one per row, starting at 0.7.
            /// </summary>
            public static object TimeAndStructureArrowsXPositions(object[,] array)
            {
                return UDFWrapper.SafelyRunUdf(() => CreateTimeAndStructureArrowsXPositions(array), cache: true);
            }

            /// <summary>
            /// Largest total of positive values in any row across the present series; cache is
            /// false for this call.
            /// </summary>
            public static object PartToWholeMax(object[,] value1, object[,] value2, object[,] value3, object[,] value4, object[,] value5, object[,] value6,
                                                object[,] value7, object[,] value8)
            {
                // value1 both fixes the row count and, through GetPresentColumns, appears among
                // the series that are summed.
                return UDFWrapper.SafelyRunUdf(
                    () => CreatePartToWholeMax(value1,
                                               UDFHelpers.GetPresentColumns(value1, value2, value3, value4, value5, value6, value7, value8)),
                    cache: false);
            }

            /// <summary>
            /// Most negative total of negative values in any row across the present series; cache
            /// is false here as well.
            /// </summary>
            public static object PartToWholeMin(object[,] value1, object[,] value2, object[,] value3, object[,] value4, object[,] value5, object[,] value6,
                                                object[,] value7, object[,] value8)
            {
                return UDFWrapper.SafelyRunUdf(
                    () => CreatePartToWholeMin(value1,
                                               UDFHelpers.GetPresentColumns(value1, value2, value3, value4, value5, value6, value7, value8)),
                    cache: false);
            }

            /// <summary>
            /// Y position of the legend for the series at position index among the present series,
            /// placed at the first or last point.
            /// </summary>
            public static object PartToWholeLegend(int index, bool lastPointLegend, object[,] value1, object[,] value2, object[,] value3, object[,] value4,
                                                   object[,] value5, object[,] value6, object[,] value7, object[,] value8)
            {
                return UDFWrapper.SafelyRunUdf(
                    () => CreatePartToWholeLegend(index, lastPointLegend, value1, value2, value3, value4, value5,
                                                  value6, value7, value8),
                    cache: true);
            }

            /// <summary>
            /// Returns the constant 1.3 without reading value1 and without going through
            /// SafelyRunUdf.
            /// </summary>
            public static object PartToWholeVerticalLegend(object[,] value1)
            {
                return 1.3;
            }

            /// <summary>
            /// Position of a vertical legend for one present series, always computed at the first
            /// point.
            /// </summary>
            public static object PartToWholeVerticalLegendXValues(int index, bool lastPointLegend, object[,] value1, object[,] value2,
                                                                  object[,] value3, object[,] value4, object[,] value5,
                                                                  object[,] value6, object[,] value7, object[,] value8)
            {
                return UDFWrapper.SafelyRunUdf(
                    () => CreatePartToWholeVerticalLegendXValues(index, lastPointLegend, value1, value2, value3, value4, value5, value6,
                                                                 value7, value8), cache: true);
            }

            /// <summary>
            /// X position of the part-to-whole legend, just before the first point or just after
            /// the last.
            /// </summary>
            public static object PartToWholeLegendXValues(object[,] value1, bool lastPointLegend)
            {
                return UDFWrapper.SafelyRunUdf(() => CreatePartToWholeLegendXValues(value1, lastPointLegend), cache: true);
            }

            /// <summary>
            /// Y values for the part-to-whole chart, computed by
            /// UDFHelpers.CalculateLogaritmicYValues with 0.5 as its second argument.
            /// </summary>
            public static object[,] PartWholeYValues(object[,] values)
            {
                return UDFWrapper.SafelyRunUdf(() => CreatePartWholeYValues(values), cache: true);
            }

            /// <summary>
            /// Per-row totals of all present series, returned as numbers or as text formatted with
            /// the given format string.
            /// </summary>
            public static object[,] PartToWholeSum(string format, bool returnValues, object[,] value1, object[,] value2, object[,] value3, object[,] value4,
                                                   object[,] value5, object[,] value6, object[,] value7, object[,] value8)
            {
                return UDFWrapper.SafelyRunUdf(
                    () =>
                    CreatePartToWholeSum(format, returnValues, value1,
                                         UDFHelpers.GetPresentColumns(value1, value2, value3, value4, value5, value6, value7, value8)),
                    cache: true);
            }

            /// <summary>
            /// Per-row totals of only the positive values of the present series; this calls the
            /// two-argument CreatePartToWholeSum overload.
            /// </summary>
            public static object[,] PartToWholeSumPositive(object[,] value1, object[,] value2, object[,] value3, object[,] value4, object[,] value5,
                                                           object[,] value6, object[,] value7, object[,] value8)
            {
                return
                    UDFWrapper.SafelyRunUdf(
                        () => CreatePartToWholeSum(value1,
                                                   UDFHelpers.GetPresentColumns(value1, value2, value3, value4, value5, value6, value7, value8)),
                        cache: true);
            }

            /// <summary>
            /// A column of zeros with one row for each row of value1.
            /// </summary>
            public static object[,] PartToWholeZeros(object[,] value1)
            {
                return UDFWrapper.SafelyRunUdf(() => CreatePartToWholeZeros(value1), cache: true);
            }

            /// <summary>
            /// The value of the sum range at row index, or 0 when index lies outside it.
            /// </summary>
            public static object PartToWholeDifferenceY(int index, object[,] sum)
            {
                return UDFWrapper.SafelyRunUdf(() => CreatePartToWholeDifferenceY(index, sum), cache: true);
            }

            /// <summary>
            /// Half of the first value in values; leftLegend is passed in but CreateButterflyLegend
            /// receives only values.
            /// </summary>
            public static object ButterflyLegend(object[,] values, bool leftLegend)
            {
                return UDFWrapper.SafelyRunUdf(() => CreateButterflyLegend(values), cache: true);
            }

            #region Helpers   

            /// <summary>
            /// Numbers the rows from 1: with three rows the column becomes 1, 2, 3. Cells beyond
            /// dh.Count keep whatever GetArray put there.
            /// </summary>
            private static object[,] CreateTimeAndStructureLineXValues(object[,] values)
            {
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(values);
                object[,] array = dh.GetArray();
                var i = 1;
                for (int j = 0; j < dh.Count; j++)
                {
                    array[j, 0] = i++;
                }
                return array;
            }

            /// <summary>
            /// Same pattern as the line X values but starting at 0.5, so the values sit halfway
            /// between whole numbers.
            /// </summary>
            private static object[,] CreateTimeAndStructureDotYValues(object[,] values)
            {
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(values);
                object[,] array = dh.GetArray();
                double i = 0.5;
                for (int j = 0; j < dh.Count; j++)
                {
                    // i is a double, so i++ adds 1.0 and keeps the .5 fraction: 0.5, 1.5, 2.5.
                    array[j, 0] = i++;
                }
                return array;
            }

            /// <summary>
            /// Places the delimiter half a unit after the index that FindLastNonNullValue returns,
            /// so it falls between two category positions.
            /// </summary>
            private static object[,] CreateTimeAndStructureDelimiterXValues(object[,] values)
            {
                var array = new object[1,1];
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(values);
                var index = dh.FindLastNonNullValue(values);
                // An index equal to Count or to 0 gives #N/A instead of a position. For example,
                // with Count 5, an index of 3 yields 3.5, while 5 or 0 yields #N/A.
                if ((index != dh.Count) && (index != 0))
                {
                    array[0, 0] = index + 0.5;
                }
                else
                {
                    array[0, 0] = ADXExcelError.xlErrorNA;
                }
                return array;
            }

            /// <summary>
            /// Reads only the top-left cell of max and of min; a non-numeric cell counts as 0.
            /// </summary>
            private static object[,] CreateTimeAndStructureDelimiterValues(object[,] max, object[,] min)
            {
                var array = new object[2,1];
                // With max 200 and min 100, d is 100 and the result is {5; -10}, that is 5% above
                // and 10% below.
                double d = (UDFHelpers.GetDoubleValueOrDefault(max[0, 0], 0))
                           - (UDFHelpers.GetDoubleValueOrDefault(min[0, 0], 0));
                array[0, 0] = (d * 0.05);
                array[1, 0] = (d * -0.10);
                return array;
            }

            /// <summary>
            /// Checks are made in a fixed order: segment4 for the base column, then segment3 or
            /// segment2 when arrows is set, and finally the combination of all four segments. The
            /// first value found at index is returned, and 0 when none applies.
            /// </summary>
            private static object CreateTimeAndStructureDifferenceY(int index, object[,] segment1, object[,] segment2, object[,] segment3, object[,] segment4,
                                                             int dataColumnInt, bool arrows)
            {
                // Only the first check goes through the DataColumn enum; the later checks compare
                // the raw int with 3 and 2.
                var dataColumn = (DataColumn) dataColumnInt;
                DataHandler dh;
                // An explicit segment4 column takes precedence when the base column is
                // requested. If the index is out of range, the code falls through to the branches
                // below.
                if (UDFHelpers.IsColumnPresent(segment4) && (dataColumn == DataColumn.BaseColumn))
                {
                    dh = DataHandlerFactory.CreateDataHandlerFromValues(segment4);
                    if (UDFHelpers.IsIndexInRange(index, dh))
                    {
                        return dh.GetValueAt(segment4, index);
                    }
                }
                // When one of the arrow branches is entered but index is out of range for that
                // segment, control skips the final else and the method returns 0 rather than the
                // combined value.
                if (arrows && (dataColumnInt == 3) && UDFHelpers.IsColumnPresent(segment3))
                {
                    if (UDFHelpers.IsColumnPresent(segment3))
                    {
                        dh = DataHandlerFactory.CreateDataHandlerFromValues(segment3);
                        if (UDFHelpers.IsIndexInRange(index, dh))
                        {
                            return dh.GetValueAt(segment3, index);
                        }
                    }
                }
                else if (arrows && (dataColumnInt == 2) && UDFHelpers.IsColumnPresent(segment2))
                {
                    if (UDFHelpers.IsColumnPresent(segment2))
                    {
                        dh = DataHandlerFactory.CreateDataHandlerFromValues(segment2);
                        if (UDFHelpers.IsIndexInRange(index, dh))
                        {
                            return dh.GetValueAt(segment2, index);
                        }
                    }
                }
                else
                {
                    // This branch runs when arrows is false or the requested segment is absent.
                    // segment1's handler merges all four segments, and a new handler on the merged
                    // array supplies the range check and the lookup.
                    dh = DataHandlerFactory.CreateDataHandlerFromValues(segment1);
                    var values = dh.CombineNaScenarios(segment1, segment2, segment3, segment4);
                    dh = DataHandlerFactory.CreateDataHandlerFromValues(values);
                    if (UDFHelpers.IsIndexInRange(index, dh))
                    {
                        return dh.GetValueAt(values, index);
                    }
                }
                // Reached for any index outside the chosen range, so the chart receives 0 rather
                // than an error.
                return 0;
            }

            /// <summary>
            /// Same numbering as the dot Y values but starting at 0.7, giving 0.7, 1.7, 2.7 and so
            /// on.
            /// </summary>
            private static object CreateTimeAndStructureArrowsXPositions(object[,] array)
            {
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(array);
                object[,] xPositions = dh.GetArray();
                double i = 0.7;
                for (int j = 0; j < dh.Count; j++)
                {
                    xPositions[j, 0] = i++;
                }
                return xPositions;
            }

            /// <summary>
            /// For each row it adds only the positive values across the series and keeps the
            /// largest row total. For rows {3, -2} and {4, 5}, the row totals are 3 and 9, so the
            /// result is 9.
            /// </summary>
            private static object CreatePartToWholeMax(object[,] value1, List<object[,]> values)
            {
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(value1);
                // Starting at Double.MinValue means the first row always replaces the start value.
                double maximum = Double.MinValue;
                for (int i = 0; i < dh.Count; i++)
                {
                    double currentValue = 0;
                    foreach (var array in values)
                    {
                        double value = dh.GetValueOrZero(array, i);
                        if (value > 0)
                        {
                            currentValue += value;
                        }
                    }
                    if (currentValue > maximum)
                    {
                        maximum = currentValue;
                    }
                }
                // When no row has a positive total, or value1 has no rows so maximum is still
                // Double.MinValue, the result is clamped to 0.
                return maximum > 0 ? maximum : 0;
            }

            /// <summary>
            /// Mirror of CreatePartToWholeMax: only negative values are added per row and the
            /// smallest row total is kept. For rows {-2, -3} and {1, -4}, the totals are -5 and -4,
            /// so the result is -5.
            /// </summary>
            private static object CreatePartToWholeMin(object[,] value1, List<object[,]> values)
            {
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(value1);
                double minimum = Double.MaxValue;
                for (int i = 0; i < dh.Count; i++)
                {
                    double currentValue = 0;
                    foreach (var array in values)
                    {
                        double value = dh.GetValueOrZero(array, i);
                        if (value < 0)
                        {
                            currentValue += value;
                        }
                    }
                    if (currentValue < minimum)
                    {
                        minimum = currentValue;
                    }
                }
                // Clamped to 0 when no row has a negative total or there are no rows.
                return minimum < 0 ? minimum : 0;
            }

            /// <summary>
            /// Method calculates the legend position of a scenario of the part to whole chart, at the first or the last point.
            /// </summary>
            /// <param name="index"> index of the scenario among the present columns </param>
            /// <param name="lastPointLegend"> true if the legend is placed at the last point, false if at the first point</param>
            private static object CreatePartToWholeLegend(int index, bool lastPointLegend, object[,] value1, object[,] value2,
                                                          object[,] value3, object[,] value4, object[,] value5,
                                                          object[,] value6, object[,] value7, object[,] value8)
            {
                // index refers to this filtered list, not to the argument position; an index
                // outside the list makes values[index] throw.
                var values = UDFHelpers.GetPresentColumns(value1, value2, value3, value4, value5, value6, value7, value8);
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(value1);
                object[,] array = values[index];
                if (!lastPointLegend)
                {
                    // The series' own value at the first point picks the stack side. A non-numeric
                    // or zero value counts as non-negative, so it stacks with the positive series.
                    var sign1 = UDFHelpers.GetDoubleValueOrDefault(dh.GetValueAt(array, 0), 0) >= 0;
                    double result1 = 0;
                    // Only earlier series on the same side as this one are added, and half of its
                    // own value is added to reach the middle of its segment. With first-point
                    // values 10, -4 and 6 and index 2, the sum is 10 plus 6/2, giving 13.
                    for (int i = 0; i < index; i++)
                    {
                        double currentValue = dh.GetValueOrZero(values[i], 0);
                        if ((sign1 && currentValue >= 0) || (!sign1 && currentValue < 0))
                        {
                            result1 += currentValue;
                        }
                    }
                    return result1 + dh.GetValueOrZero(values[index], 0)/2;
                }
                // The last point is row dh.Count - 1 of value1, so every series is read at
                // value1's last row.
                var sign2 = UDFHelpers.GetDoubleValueOrDefault((dh.GetValueAt(array, dh.Count - 1)), 0) >= 0;
                double result2 = 0;
                for (int i = 0; i < index; i++)
                {
                    double currentValue = dh.GetValueOrZero(values[i], dh.Count - 1);
                    if ((sign2 && currentValue >= 0) || (!sign2 && currentValue < 0))
                    {
                        result2 += currentValue;
                    }                    
                }
                return result2 + dh.GetValueOrZero(values[index], dh.Count - 1) / 2;
            }

            /// <summary>
            /// Method calculates the position of the vertical legend of a scenario of the part to whole chart, at the first point.
            /// </summary>
            /// <param name="index"> index of the scenario among the present columns </param>
            private static object CreatePartToWholeVerticalLegendXValues(int index, bool lastPointLegend, object[,] value1, object[,] value2,
                                                                  object[,] value3, object[,] value4, object[,] value5,
                                                                  object[,] value6, object[,] value7, object[,] value8)
            {
                // Same stacking rule as the first-point branch of CreatePartToWholeLegend:
                // same-signed earlier series plus half of this series, all read at row 0.
                var values = UDFHelpers.GetPresentColumns(value1, value2, value3, value4, value5, value6, value7, value8);
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(value1);
                object[,] array = values[index];
                
                var sign1 = UDFHelpers.GetDoubleValueOrDefault(dh.GetValueAt(array, 0), 0) >= 0;
                double result1 = 0;
                for (int i = 0; i < index; i++)
                {
                    double currentValue = dh.GetValueOrZero(values[i], 0);
                    if ((sign1 && currentValue >= 0) || (!sign1 && currentValue < 0))
                    {
                        result1 += currentValue;
                    }
                }
                return result1 + dh.GetValueOrZero(values[index], 0) / 2;
                
            }

            /// <summary>
            /// Method calculates the XValue of the legend of the part to whole chart, before the first point or after the last point.
            /// </summary>
            /// <param name="lastPointLegend"> true if the legend is placed after the last point, false if before the first point</param>
            private static object CreatePartToWholeLegendXValues(object[, ] value1, bool lastPointLegend)
            {
                // After the last point the position is the row count plus 0.25, so 12 rows give
                // 12.25. Before the first point it is always 0.75, whatever the data.
                if (lastPointLegend)
                {
                    var dh = DataHandlerFactory.CreateDataHandlerFromValues(value1);
                    return dh.Count + 0.25;
                }
                return 0.75;
            }

            /// <summary>
            /// Method calculates YValues for part to whole chart.
            /// </summary>
            private static object[,] CreatePartWholeYValues(object[,] values)
            {
                // All of the work happens in the shared helper; 0.5 is the only value this method
                // supplies.
                return UDFHelpers.CalculateLogaritmicYValues(values, 0.5);
            }

            /// <summary>
            /// Unlike the two-argument overload, this one adds negative values as well, so series
            /// 5, -2 and 3 give 6.
            /// </summary>
            private static object[,] CreatePartToWholeSum(string format, bool returnValues, object[,] value1, List<object[,]> values)
            {
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(value1);
                object[,] sums = dh.GetArray();
                // replace the encoded quotes by the correct symbol
                format = format.Replace("|", "\"");
                // The format is passed through FormatHelpers.ReverseDecimalScaleIfNeeded with
                // false before it is used for any row.
                format = FormatHelpers.ReverseDecimalScaleIfNeeded(format, false);
                // Uses the add-in's number format when an AddinModule instance exists, and
                // otherwise the current culture's format.
                NumberFormatInfo numberFormatInfo = AddinModule.CurrentInstance?.CurrentNumberFormatInfo ??
                                                    CultureInfo.CurrentCulture.NumberFormat;
                for (int i = 0; i < dh.Count; i++)
                {
                    // GetValueOrZero makes missing or non-numeric cells count as 0, so a row is
                    // never skipped.
                    double sum = values.Sum(column => dh.GetValueOrZero(column, i));
                    if (returnValues)
                    {
                        sums[i, 0] = sum;
                    }
                    else
                    {
                        // With format 0.0 and a sum of 12.345, the cell holds "12.3", with the
                        // decimal separator taken from numberFormatInfo.
                        sums[i, 0] = sum.ToString(format, numberFormatInfo);
                    }
                }
                return sums;
            }

            /// <summary>
            /// Only positive values count: series values 5, -2 and 3 in a row give 8, and a row
            /// with no positive value gives 0.
            /// </summary>
            private static object[,] CreatePartToWholeSum(object[,] value1, List<object[,]> values)
            {
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(value1);
                object[,] sums = dh.GetArray();
                for (int i = 0; i < dh.Count; i++)
                {
                    double currentValue = 0;
                    foreach (var array in values)
                    {
                        double value = dh.GetValueOrZero(array, i);
                        if (value > 0)
                        {
                            currentValue += value;
                        }
                    }
                    sums[i, 0] = currentValue;
                }
                return sums;
            }

            /// <summary>
            /// The zeros are sized by value1's row count, so the column lines up with the other
            /// series.
            /// </summary>
            private static object[,] CreatePartToWholeZeros(object[,] value1)
            {
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(value1);
                object[,] zeros = dh.GetArray();
                for (int i = 0; i < dh.Count; i++)
                {
                    zeros[i, 0] = 0;
                }
                return zeros;
            }

            /// <summary>
            /// Any index outside the sum range returns 0, the same as a missing or non-numeric
            /// cell.
            /// </summary>
            private static object CreatePartToWholeDifferenceY(int index, object[,] sum)
            {
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(sum);
                if (UDFHelpers.IsIndexInRange(index, dh))
                {
                    return dh.GetValueOrZero(sum, index);
                }
                return 0;

            }

            /// <summary>
            /// Halves the first value so that the label sits in the middle of the first bar: 8
            /// gives 4, and a missing first value gives 0.
            /// </summary>
            private static object CreateButterflyLegend(object[,] values)
            {
                var dh = DataHandlerFactory.CreateDataHandlerFromValues(values);
                return dh.GetValueOrZero(values, 0) / 2;
            }

            #endregion
        }
    }
}
