/*
 * Abstract base that turns worksheet columns (object[,] arrays of Count rows by one column) into
 * per-row results for worksheet functions. Up to four series columns are filtered down to the ones
 * present. One of them is chosen as currentSegment together with a half-open row range
 * [currentSegmentStart, currentSegmentEnd). Subclasses supply how a cell is read at an index and
 * set Count. SetSegments must run before the range-based methods, and SetDifferenceCalculation
 * before GetDifference is called. The Combine methods also replace segments as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AddinExpress.MSO;
using MimeRo.Constants;
using MimeRo.Helpers;
using MimeRo.Helpers.DifferenceHighlight;

namespace MimeRo.DataParsing.UDFDataHandling
{
    public abstract class DataHandler
    {
        /// <summary>
        /// Holds the present columns in the order they were passed, so index 0 is the first present
        /// one, not necessarily the first argument.
        /// </summary>
        public List<object[,]> segments;
        public object[,] currentSegment;
        public int currentSegmentStart;
        public int currentSegmentEnd;

        /// <summary>
        /// Stays null until SetDifferenceCalculation assigns it.
        /// </summary>
        public DifferenceCalculation GetDifference;

        public abstract double GetValueOrZero(object[,] values, int index);
        protected abstract object GetValueOrNA(object[,] values, int index);
        public abstract object GetValueAt(object[,] values, int index);
        public abstract object[,] TransposeArray(object[,] values);

        public int Count { get; protected set; }

        /// <summary>
        /// Reflects the last SetPresentSegments call, and is 0 before any call.
        /// </summary>
        public int NumberOfDataColumns => segments?.Count ?? 0;


        /// <summary>
        /// Cells start as null, so callers must fill every row they want to show.
        /// </summary>
        public object[,] GetArray()
        {
            return new object[Count, 1];
        }
        public object[,] GetArray(ADXExcelError error)
        {
            var newArray = GetArray();
            for (var i = 0; i < Count; i++)
            {
                newArray[i, 0] = error;
            }
            return newArray;
        }
        public object[,] GetArray(object value)
        {
            var newArray = GetArray();
            for (var i = 0; i < Count; i++)
            {
                newArray[i, 0] = value;
            }
            return newArray;
        }

        protected double GetValueOrZero(object value)
        {
            // Boxed doubles pass through unchanged, and anything else is parsed from its text. For
            // example "3.5" gives 3.5, while null, blank text or an error value gives 0.0.
            if (value is double) return (double)value;
            return double.TryParse(value?.ToString(), out var doubleValue) ? doubleValue : 0.0;
        }

        protected static object GetValueOrNA(object o)
        {
            // Only a boxed double survives, so numeric text still becomes #N/A.
            return o is double ? o : ADXExcelError.xlErrorNA;
        }

        protected static object GetValueOrNull(object value)
        {
            // Nulls, Excel error values and blank or whitespace text all collapse to null.
            return value == null || value is ADXExcelError || string.IsNullOrWhiteSpace(value.ToString())
                ? null
                : value;
        }

        /// <summary>
        /// Segment 1 starts at row 0, and each later segment starts where the previous one ends, so
        /// the segments tile the rows in order.
        /// </summary>
        private int GetSegmentStart(List<object[,]> segmentsList, int segmentNumber)
        {
            if (segmentNumber == 1)
            {
                return 0;
            }
            return GetSegmentEnd(segmentsList, segmentNumber - 1);
        }

        /// <summary>
        /// Segment 4 always runs to Count. Any other segment ends one past the last non-null row
        /// seen in it or in any earlier segment. Example: segment 1 has data through row 4 and
        /// segment 2 through row 9, so segment 2 ends at 10. Asking for more segments than are
        /// present makes the list indexer throw.
        /// </summary>
        private int GetSegmentEnd(List<object[,]> segmentsList, int segmentNumber)
        {
            if (segmentNumber == 4)
            {
                return Count;
            }

            var end = 0;
            for (var i = 0; i < segmentNumber; i++)
            {
                end = Math.Max(end, FindLastNonNullValue(segmentsList[i]));
            }


            return end;
        }

        /// <summary>
        /// Returns one past the last non-null index, or 0 when every row is null. Example: with
        /// Count 10 and data in rows 0 to 6, the result is 7.
        /// </summary>
        public int FindLastNonNullValue(object[,] segment)
        {
            for (var i = Count - 1; i >= 0; i--)
            {
                if (GetValueAt(segment, i) == null)
                {
                    continue;
                }
                return i + 1;
            }

            return 0;
        }

        /// <summary>
        /// Only segment 1 is cut at its last real value; every other segment runs to Count.
        /// </summary>
        public int GetSegmentEnd(int segmentNumber, object[,] values)
        {
            return segmentNumber == 1 ? FindLastNonNAValue(values) : Count;
        }

        /// <summary>
        /// Relies on the #N/A marker printing as the enum name "xlErrorNA".
        /// </summary>
        private int FindLastNonNAValue(object[,] values)
        {
            for (var i = Count - 1; i >= 0; i--)
            {
                if (GetValueOrNA(values, i).ToString() == "xlErrorNA")
                {
                    continue;
                }
                return i + 1;
            }
            return 0;
        }

        /// <summary>
        /// Passing -1 as the start makes the other overload compute the bounds from the data. The
        /// last column is passed through as the fourth segment.
        /// </summary>
        public void SetSegments(int segmentNumber, object[,] segment1, object[,] segment2 = null, object[,] segment3 = null, object[,] baseValues = null)
        {
            SetSegments(segmentNumber, -1, -1, segment1, segment2, segment3, baseValues);
        }

        /// <summary>
        /// segmentNumber is 1-based and counts only present segments. When segmentStart is -1,
        /// segmentEnd is ignored and both bounds are derived from the data.
        /// </summary>
        public void SetSegments(int segmentNumber, int segmentStart, int segmentEnd, object[,] segment1, object[,] segment2 = null, object[,] segment3 = null, object[,] segment4 = null)
        {
            SetPresentSegments(segment1, segment2, segment3, segment4);
            // Throws if segmentNumber is larger than the number of present segments.
            currentSegment = segments[segmentNumber - 1];
            
            if (segmentStart == -1)
            { 
                currentSegmentStart = GetSegmentStart(segments, segmentNumber);
                currentSegmentEnd = GetSegmentEnd(segments, segmentNumber);
            }
            else
            {
                currentSegmentStart = segmentStart;
                currentSegmentEnd = segmentEnd;
            }
        }

        public void SetPresentSegments(object[,] segment1, object[,] segment2, object[,] segment3, object[,] segment4)
        {
            var allSegments = new List<object[,]>() { segment1, segment2, segment3, segment4 };
            // Drops null columns and columns whose first cell reads as a name or reference error.
            segments = allSegments.Where(IsColumnPresent).ToList();
        }

        /// <summary>
        /// Rows outside the current range become 0.0, so each series shows only its own stretch of
        /// rows.
        /// </summary>
        public object[,] GetCurrentSegmentValues()
        {
            var result = GetArray();
            for (var i = 0; i < Count; i++)
            {
                if (i >= currentSegmentStart && i < currentSegmentEnd)
                {
                    result[i, 0] = GetValueOrZero(currentSegment, i);
                }
                else
                {
                    result[i, 0] = 0.0;
                }
            }

            return result;
        }

        /// <summary>
        /// For each row, the value comes from the first segment holding something other than null
        /// or #N/A. Example: if segment 1 is #N/A at row 3 and segment 2 holds 5, the result is 5.
        /// Rows where no segment has a value stay null.
        /// </summary>
        public object[,] CombineNaScenarios(object[,] scenario1, object[,] scenario2 = null, object[,] scenario3 = null, object[,] scenario4 = null)
        {
            SetPresentSegments(scenario1, scenario2, scenario3, scenario4);

            var resultArray = GetArray();
            
            for (var i = 0; i < Count; i++)
            {
                foreach (var segment in segments)
                {
                    var value = GetValueAt(segment, i);
                    if (value == null || value.ToString() == "xlErrorNA") continue;

                    resultArray[i, 0] = value;
                    break;
                }
            }

            return resultArray;
        }

        /// <summary>
        /// Works like CombineNaScenarios but also skips values whose text is "0", which is how a
        /// double zero prints. Rows with no usable value stay 0.0.
        /// </summary>
        public object[,] CombineScenariosWithZeroes(object[,] scenario1, object[,] scenario2, object[,] scenario3, object[,] scenario4)
        {
            SetPresentSegments(scenario1, scenario2, scenario3, scenario4);

            var resultArray = GetArray(0.0);

            for (var i = 0; i < Count; i++)
            {
                foreach (var segment in segments)
                {
                    var value = GetValueAt(segment, i);
                    if (value == null || value.ToString() == "xlErrorNA" || value.ToString() == "0") continue;

                    resultArray[i, 0] = value;
                    break;
                }
            }

            return resultArray;
        }

        /// <summary>
        /// Computes comparison minus base, and returns 0.0 when either side is missing or not a
        /// double.
        /// </summary>
        public double GetAbsoluteDifference(object[,] comparisonValues, object[,] baseValues, int index)
        {
            var baseObj = GetValueAt(baseValues, index);
            var comparisonObj = GetValueAt(comparisonValues, index);

            return baseObj == null || comparisonObj == null ? 0.0 : SafelySubtract(comparisonObj, baseObj);
        }

        private double SafelySubtract(object comparisonObj, object baseObj)
        {
            return comparisonObj is double && baseObj is double ? (double)comparisonObj - (double)baseObj : 0.0;
        }

        /// <summary>
        /// Negative differences are clamped to 0. Example: comparison 7 against base 10 gives -3,
        /// which becomes 0. Rows outside the current range are 0.
        /// </summary>
        public object[,] GetAbsoluteDifferenceBetween(object[,] comparisonValues, object[,] baseValues)
        {
            var result = GetArray();
            for (var i = 0; i < Count; i++)
            {
                if (i >= currentSegmentStart && i < currentSegmentEnd)
                {
                    result[i, 0] = Math.Max(GetAbsoluteDifference(comparisonValues, baseValues, i), 0.0);
                }
                else
                {
                    result[i, 0] = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns 0.0 when either value is missing, and otherwise a percentage change.
        /// </summary>
        public double GetRelativeDifference(object[,] comparisonValues, object[,] baseValues, int index)
        {
            var baseObj = GetValueAt(baseValues, index);
            var comparisonObj = GetValueAt(comparisonValues, index);

            if (baseObj == null || comparisonObj == null)
            {
                return 0.0;
            }
            return SafelyCalculateRelativeDifference(comparisonObj, baseObj);
        }

        /// <summary>
        /// Divides by the absolute value of the base so the sign follows the direction of change.
        /// Example: base -20 and comparison -10 give (-10 + 20) / 20 * 100 = 50. A zero base yields
        /// 0.0 instead of dividing by zero.
        /// </summary>
        private static double SafelyCalculateRelativeDifference(object comparisonObj, object baseObj)
        {
            if (comparisonObj is double && baseObj is double)
            {
                double comparison = (double)comparisonObj, baseComparison = (double)baseObj;

                return baseComparison == 0 ? 0.0 : (comparison - baseComparison) / Math.Abs(baseComparison) * 100.0;
            }
            return 0.0;
        }

        /// <summary>
        /// "-1" means no highlight and returns null. Otherwise the result lists rows whose category
        /// text equals the highlight exactly, and it is null rather than empty when nothing
        /// matches.
        /// </summary>
        public IEnumerable<int> GetHighlightIndexes(string highlight, object[,] categories)
        {
            if (highlight == "-1") return null;

            List<int> result = null;
            for (var i = 0; i < Count; i++)
            {
                var value = GetValueAt(categories, i);
                if (value == null || highlight != value.ToString()) continue;
                if ( result == null) result = new List<int>();
                result.Add(i);
            }
            return result;
        }

        public void SetDifferenceCalculation(bool absolute)
        {
            GetDifference = absolute
                ? (comparison, baseValues, index) => GetAbsoluteDifference(comparison, baseValues, index)
                : (DifferenceCalculation)((comparison, baseValues, index) => GetRelativeDifference(comparison, baseValues, index));
        }

        /// <summary>
        /// A row is reversed when its category text contains a minus sign. Without a category
        /// column, no row is reversed. NotReversedRow is the exact complement for the same inputs.
        /// </summary>
        public bool ReversedRow(object[,] categoriesClass1, int index)
        {
            return IsColumnPresent(categoriesClass1) && IsReversed(GetValueAt(categoriesClass1, index));
        }

        private static bool IsReversed(object value)
        {
            return value != null && value.ToString().Trim().Contains("-");
        }

        public bool NotReversedRow(object[,] categoriesClass1, int index)
        {
            return !IsColumnPresent(categoriesClass1) || NotReveresed(GetValueAt(categoriesClass1, index));
        }

        private static bool NotReveresed(object value)
        {
            return value == null || !value.ToString().Trim().Contains("-");
        }

        /// <summary>
        /// An empty first cell still counts as present. Only a null array or a first cell printing
        /// as the name or reference error enum name counts as absent.
        /// </summary>
        public static bool IsColumnPresent(object[,] values)
        {
            if (values == null)
            {
                return false;
            }

            if (values[0, 0] == null)
            {
                return true;
            }

            var valueText = values[0, 0].ToString();

            return valueText != "xlErrorName" && valueText != "xlErrorRef";
        }

        /// <summary>
        /// Non-numeric cells become double.MaxValue and can never beat the running minimum. Because
        /// the comparison is strict, ties keep the earliest row.
        /// </summary>
        public int MinIndex(object[,] values)
        {
            return GetExtreme(IsValueSmaller, values, double.MaxValue, 0, Count, double.MaxValue);
        }

        public int MinIndex(object[,] values, int start, int end)
        {
            return GetExtreme(IsValueSmaller, values, double.MaxValue, start, end, double.MaxValue);
        }

        /// <summary>
        /// Non-numeric cells become double.MinValue, so they are never picked over a real number.
        /// </summary>
        public int MaxIndex(object[,] values)
        {
            return GetExtreme(IsValueBigger, values, double.MinValue, 0, Count, double.MinValue);
        }

        public int MaxIndex(object[,] values, int start, int end)
        {
            return GetExtreme(IsValueBigger, values, double.MinValue, start, end, double.MinValue);
        }

        delegate bool CompareTwoValues(double value, double max);
        
        private static bool IsValueSmaller(double value, double min)
        {
            return value < min;
        }

        private static bool IsValueBigger(double value, double max)
        {
            return value > max;
        }

        /// <summary>
        /// extremeIndex starts at 0, not at start. If no row in [start, end) beats startValue, the
        /// result is 0 even when start is greater than 0.
        /// </summary>
        private int GetExtreme(CompareTwoValues conditionForExtreme, object[,] values, double startValue, int start,
            int end, double defaultValue)
        {
            var extremeValue = startValue;
            var extremeIndex = 0;
            for (var i = start; i < end; i++)
            {
                var doubleValue = UDFHelpers.GetDoubleValueOrDefault(GetValueAt(values, i), defaultValue);
                if (!conditionForExtreme(doubleValue, extremeValue)) continue;

                extremeValue = doubleValue;
                extremeIndex = i;
            }

            return extremeIndex;
        }

        /// <summary>
        /// A row is fixed when its marker is X (any case) or "=" after trimming. Without a fix
        /// column, no row is fixed. NotFixedRow returns the exact complement.
        /// </summary>
        public bool FixedRow(object[,] fix, int index)
        {
            if (!IsColumnPresent(fix))
            {
                return false;
            }
            var value = GetValueAt(fix, index);
            return value != null && (value.ToString().Trim().ToUpper() == "X" || value.ToString().Trim() == "=");
        }

        public bool NotFixedRow(object[,] fix, int index)
        {
            if (!IsColumnPresent(fix))
            {
                return true;
            }
            var value = GetValueAt(fix, index);
            return value == null || value.ToString().Trim().ToUpper() != "X" && value.ToString().Trim() != "=";
        }

        /// <summary>
        /// An integer in the fix column is used as an offset magnitude, so "-2" gives 2.
        /// Non-integer or null cells give 0.
        /// </summary>
        public int GetContributionOffsetIndex(object[,] fix, int i)
        {
            var valueToCheck = GetValueAt(fix, i);
            return valueToCheck != null && int.TryParse(valueToCheck.ToString(), out var result) ? Math.Abs(result) : 0;
        }

        /// <summary>
        /// Reads column 0 directly instead of going through GetValueAt.
        /// </summary>
        public double GetValueOrZeroFromRows(object[,] cumulative, int index)
        {
            var value = cumulative[index, 0];
            return GetValueOrZero(value);
        }

        /// <summary>
        /// -1 means no highlight, and that value never falls inside the range.
        /// </summary>
        public bool IsHighlightInCurrentSegment(int highlightIndex)
        {
            return highlightIndex != -1 &&
                       highlightIndex >= currentSegmentStart &&
                       highlightIndex < currentSegmentEnd;
        }

        /// <summary>
        /// The running minimum starts at 0, so the result is never above 0. An all-positive column
        /// returns 0. The array must have at least Count rows.
        /// </summary>
        public double Min(object[,] values)
        {
            if (values[0, 0] != null && !IsColumnPresent(values))
            {
                return 0.0;
            }

            var result = 0.0;
            for (var i = 0; i < Count; i++)
            {
                var currentValue = GetValueOrZero(values[i, 0]);

                if (currentValue < result)
                {
                    result = currentValue;
                }
            }

            return result;
        }

        /// <summary>
        /// The running maximum starts at 0, so the result is never below 0. A column with an error
        /// marker in its first cell returns 0.0 immediately.
        /// </summary>
        public double Max(object[,] values)
        {
            if (values[0, 0] != null && !IsColumnPresent(values))
            {
                return 0.0;
            }

            var result = 0.0;
            for (var i = 0; i < Count; i++)
            {
                var currentValue = GetValueOrZero(values[i, 0]);

                if (currentValue > result)
                {
                    result = currentValue;
                }
            }

            return result;
        }

        internal int GetDifferenceHighlightIndex(object[,] categories, object[,] values, string category, int categoryIndex)
        {
            return DifferenceHighlightHelper.GetDifferenceHighlightHelper(categories, values, category, categoryIndex, this).GetDifferenceHighlightValueIndex();
        }

        /// <summary>
        /// Maps the integer to a DifferenceType. Corresponding returns the index the caller passes
        /// in, and any unmatched value falls back to the index of the last value.
        /// </summary>
        internal int GetDifferenceHighlightIndex(object[,] values, int differenceTypeInt, int differenceCalculatedIndex1)
        {
            switch ((ChartConstant.DifferenceType) differenceTypeInt)
            {
                case ChartConstant.DifferenceType.First:
                    return UDFHelpers.GetIndexOfFirstValue(values);

                case ChartConstant.DifferenceType.Last:
                    return UDFHelpers.GetIndexOfLastValue(values);

                case ChartConstant.DifferenceType.NextToLast:
                    return UDFHelpers.GetIndexOfBeforeLastValue(values);

                case ChartConstant.DifferenceType.Max:
                    return UDFHelpers.GetIndexOfMaxValue(values);

                case ChartConstant.DifferenceType.Min:
                    return UDFHelpers.GetIndexOfMinValue(values);

                case ChartConstant.DifferenceType.Corresponding:
                    return differenceCalculatedIndex1;
            }
            return UDFHelpers.GetIndexOfLastValue(values);
        }

        /// <summary>
        /// Builds a handler from the first present column, which sets Count and throws if no column
        /// is present. Each row belongs to the earliest segment holding a value other than null or
        /// #N/A there. The output keeps a row only when that owner is segmentNumber, counted among
        /// present segments, and leaves other rows null. Example: if a row has values in segments 1
        /// and 2 and segment 2 is requested, that row stays null.
        /// </summary>
        static internal object[,] GetValuesForSegment(object[,] segment1, object[,] segment2, object[,] segment3, object[,] segment4, int segmentNumber)
        {
            var allSegments = new List<object[,]>() { segment1, segment2, segment3, segment4 };
            var presentSegments = allSegments.Where(UDFHelpers.IsColumnPresent).ToList();

            var dataHandler = DataHandlerFactory.CreateDataHandlerFromValues(presentSegments[0]);

            var resultArray = dataHandler.GetArray();

            for (var i = 0; i < dataHandler.Count; i++)
            {
                for (var j = 0; j < presentSegments.Count; j++)
                {
                    var currentSegment = presentSegments[j];
                    var value = dataHandler.GetValueAt(currentSegment, i);
                    if (value == null || value.ToString() == "xlErrorNA") continue;

                    if (j + 1 != segmentNumber) break;
                    resultArray[i, 0] = value;
                    break;
                }
            }

            return resultArray;
        }

        /// <summary>
        /// Shape shared by the absolute and relative difference methods, which are bound through
        /// SetDifferenceCalculation.
        /// </summary>
        public delegate double DifferenceCalculation(object[,] comparisonValues, object[,] baseValues, int index);
    }
}
