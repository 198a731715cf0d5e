/*
 * Tallies how often each distinct cell value occurs in a header row or column, then classifies
 * that tally to help decide how the data is laid out. Callers feed values in order through
 * AddCurrentValueToHeadersDictionary and AddNull, then query the counts. The repetition checks
 * decide whether every value repeats equally, as a dimension label would. The integer checks look
 * for a numeric or year sequence. The marker checks look for X, = and minus signs. Several checks
 * read entries by position, and the code treats the dictionary's enumeration order as the order in
 * which values were first added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRo.Helpers;

namespace MimeRo.DataParsing.RowAndColumnParsers
{
    public class Headers
    {
        /// <summary>
        /// Maps each upper-cased value to how many times it was added, so "a" and "A" share one
        /// count.
        /// </summary>
        private readonly Dictionary<string, int> headers;
        /// <summary>
        /// Set only when a null arrives before any value. It lets the sequence check accept two
        /// integers instead of three.
        /// </summary>
        private bool leadingNullsPresent;

        public int Count { get { return headers.Count; } }

        public Headers()
        {
            headers = new Dictionary<string, int>();
        }

        /// <summary>
        /// Returns the count of the last entry. Last() throws on an empty set, so callers must
        /// ensure at least one header exists.
        /// </summary>
        private int GetNumberOfOccurences()
        {
            return headers.Last().Value;
        }

        /// <summary>
        /// Counts the distinct headers whose occurrence count equals the last header's. For {A:3,
        /// B:3, C:1, D:3} this gives 3.
        /// </summary>
        private int GetHeadersWithSameNumberOfOccurences()
        {
            int occurences = GetNumberOfOccurences();
            return headers.Count(Header => Header.Value == occurences);
        }

        private bool NoHeadersOrLastHeaderNotRepeating()
        {
            if (headers.Count != 0)
            {
                return headers.Last().Value == 1;
            }
            return true;
        }

        /// <summary>
        /// True only when the last header is "0" and it occurs more than once.
        /// </summary>
        private bool RepeatingZero()
        {
            if (headers.Last().Value > 1)
            {
                return headers.Last().Key == "0";
            }
            return false;
        }

        /// <summary>
        /// True when the last key parses as a float and exactly one header lies past the given
        /// index. For {"2020":2} at index 0, a lone repeating number is not treated as a dimension.
        /// </summary>
        private bool NumericalValuesAreRepeating(int indexOfCategoriesOrCategoriesCalss)
        {
            float f;
            return float.TryParse(headers.Last().Key, out f) && (headers.Count - indexOfCategoriesOrCategoriesCalss) == 1;
        }

        /// <summary>
        /// Compares the number of equally repeating headers with the number of headers from
        /// startingIndex on. For {A:3, B:3, C:3} at index 0, 3 &gt;= 3 gives true.
        /// </summary>
        private bool AllHeadersAreRepeating(int startingIndex, int headersWithSameNumberOfOccurences)
        {
            if (headers.Last().Value > 1)
            {
                if (headers.Last().Key == "0")
                {
                    return false; // if the first repeating thing is a 0
                }
            }
            return headersWithSameNumberOfOccurences >= (headers.Count - startingIndex); // all of them are repeating
        }

        private bool AllHeadersExceptTheFirstOneAreRepeating(int startingIndex, int headersWithSameNumberOfOccurences)
        {
            if (RepeatingZero())
            {
                return false; // if we only have one 0 assume it's a not set value
            }

            int value;
            bool isParseableToInt = Int32.TryParse(headers.Last().Key, out value);
            // Two headers past the start, with an integer last key occurring exactly twice, is
            // rejected.
            if ((headers.Count - startingIndex) == 2 && isParseableToInt && headers.Last().Value == 2)
            {
                return false;
            }
            // Example: {"TOTAL":1, "A":2, "B":2} at index 0 gives 2 == 3-1-0, and TOTAL occurs
            // once, so the result is true.
            if (headersWithSameNumberOfOccurences == headers.Count - 1 - startingIndex)
            {
                return headers.First().Value == 1; // the first one or the second one (if we have a multi-value header) can be a 'not set'
            }
            return false;
        }

        /// <summary>
        /// Unlike AreAllHeadersRepeating, this has no empty check, so calling it with no headers
        /// throws from Last().
        /// </summary>
        public bool AllHeadersExceptTheFirstOneAreRepeating(int startingIndex)
        {
            int headersWithSameNumberOfOccurences = GetHeadersWithSameNumberOfOccurences();
            return AllHeadersExceptTheFirstOneAreRepeating(startingIndex, headersWithSameNumberOfOccurences);
        }

        /// <summary>
        /// This function checks if the header group has all of the values repeating - to determine if we have a segmented chart and the header is an unit/scenario/other dimension.
        /// </summary>
        /// <param name="indexOfCategoriesOrCategoriesClass"></param>
        /// <returns></returns>
        public bool AreAllHeadersRepeating(int indexOfCategoriesOrCategoriesClass = 0)
        {
            // Rules out an empty set first, which keeps the Last() calls below from throwing.
            if (NoHeadersOrLastHeaderNotRepeating() || RepeatingZero())
            {
                return false;
            }
            int headersWithSameNumberOfOccurences = GetHeadersWithSameNumberOfOccurences();

            if (AllHeadersAreRepeating(indexOfCategoriesOrCategoriesClass, headersWithSameNumberOfOccurences))
            {
                // For {"ACTUAL":4, "BUDGET":4} this returns true. For a single repeating number,
                // such as {"2020":2}, it returns false.
                return !NumericalValuesAreRepeating(indexOfCategoriesOrCategoriesClass);
            }
            if (AllHeadersExceptTheFirstOneAreRepeating(indexOfCategoriesOrCategoriesClass, headersWithSameNumberOfOccurences))
            {
                return true;
            }

            return false;
        }

        private bool SomeHeadersRepeat()
        {
            return headers.Where(header => header.Value > 1).Count() != 0;
        }

        /// <summary>
        /// Needs all values distinct, an integer within the first six entries, and an evenly
        /// stepped run of integers from there to the end.
        /// </summary>
        public bool SetContainsARangeOfInts()
        {
            if (SomeHeadersRepeat())
            {
                return false;
            }

            int? startIndex = FindIndexOfFirstIntegerInTheHeader();
            if (startIndex == null)
            {
                return false;
            }
            return AreHeadersStartingFromIndexAnIntegerSequence((int)startIndex);
        }

        /// <summary>
        /// Only the first two integers are checked. They must differ by exactly 1, or both must
        /// fall between 1991 and 2049. For example, 2010 and 2015 pass, but 5 and 7 do not.
        /// </summary>
        public bool AreTheHeadersInTheRightRange()
        {
            int? startIndexOfIntegers = FindIndexOfFirstIntegerInTheHeader();
            if (startIndexOfIntegers == null)
            {
                return false;
            }
            if ((int)startIndexOfIntegers + 1 >= Count)
            {
                return false;
            }
            int? firstInt = GetIntAtIndex((int)startIndexOfIntegers);
            int? secondInt = GetIntAtIndex((int)startIndexOfIntegers + 1);
            if (firstInt == null || secondInt == null)
            {
                return false;
            }

            if (Math.Abs((int)firstInt - (int)secondInt) == 1) //contiguous
            {
                return true;
            }

            if (InRangeOfYears(firstInt) && InRangeOfYears(secondInt))
            {
                return true;
            }

            return false;
        }

        private bool InRangeOfYears(int? value)
        {
            // A null value makes both comparisons false, so null is never a year.
            return value > 1990 && value < 2050;
        }

        private int? FindIndexOfFirstIntegerInTheHeader()
        {
            // Entries 0 through 5 are inspected. At index 5, a non-integer triggers the stop
            // below, so no later entry is reached.
            for (int startIndex = 0; startIndex < headers.Count; startIndex++)
            {
                int? temp = GetIntAtIndex(startIndex);
                if (temp != null)
                {
                    return startIndex;
                }

                // if we don't have an int at startIndex + 4 stop trying to find one
                if (startIndex > 4)
                {
                    return null;
                }
            }
            return null;
        }

        private bool AreHeadersStartingFromIndexAnIntegerSequence(int startIndex)
        {
            // Without leading nulls, three integers are needed. With them, two are enough, but the
            // second must still exist.
            if (NotEnoughHeadersToDetermineSequence(startIndex))
            {
                return false;
            }
            int? currentValue = GetIntAtIndex(startIndex);
            if (startIndex + 1 >= Count)
            {
                return false;
            }
            int? nextValue = GetIntAtIndex(startIndex + 1);
            if (currentValue == null || nextValue == null)
            {
                return false;
            }
            // Direction and step come from the first two values, and every later value must
            // continue that step. For example, 2020, 2019, 2018 has a step of 1 and descends,
            // while 10, 20, 31 fails at 31.
            bool descendingSequence = currentValue > nextValue;
            int? difference = descendingSequence ? currentValue - nextValue : nextValue - currentValue;
            int? previous = nextValue;
            for (int index = startIndex + 2; index < headers.Count; index++)
            {
                int? current = GetIntAtIndex(index);
                if (current == null || ValuesAreNotAnIncrementOrDecrement(previous, current, descendingSequence, difference))
                {
                    return false;
                }
                previous = current;
            }
            return true;
        }

        private bool NotEnoughHeadersToDetermineSequence(int startIndex)
        {
            if (leadingNullsPresent)
            {
                return false;
            }
            return headers.Count - startIndex < 3;
        }

        private int? GetIntAtIndex(int startIndex)
        {
            // The code treats a null result as "not an integer". ElementAt walks the dictionary,
            // so each call costs time linear in the position.
            return headers.ElementAt(startIndex).Key.GetIntFromObject();
        }

        public void AddCurrentValueToHeadersDictionary(object currentValue)
        {
            // A null value would throw on ToString(), so callers route nulls through AddNull.
            // ToUpper uses the current culture.
            string currentValueAsString = currentValue.ToString().ToUpper();
            if (headers.ContainsKey(currentValueAsString))
            {
                headers[currentValueAsString]++;
                return;
            }
            headers.Add(currentValueAsString, 1);
        }

        public void AddNull()
        {
            // Nulls after the first value are neither counted nor recorded.
            if (Count == 0)
            {
                leadingNullsPresent = true;
            }
        }

        /// <summary>
        /// first is the earlier value and second the later one. For an ascending step of 10, 20
        /// followed by 30 passes because 20 == 30 - 10.
        /// </summary>
        private bool ValuesAreNotAnIncrementOrDecrement(int? first, int? second, bool descendingSequence, int? difference)
        {
            return descendingSequence ? first != second + difference : first != second - difference;
        }

        /// <summary>
        /// Keys are upper-cased, so a lowercase "x" also counts as "X".
        /// </summary>
        public bool HeadersContainXAndMinuses(bool isStringOrNull)
        {
            if (headers.ContainsKey("X") && headers["X"] > 1)
            {
                return true;
            }
            if (headers.ContainsKey("=") && headers["="] > 1)
            {
                return true;
            }
            if (headers.ContainsKey("-") && headers["-"] > 1)
            {
                return true;
            }
            if (headers.ContainsKey("-X") && headers["-X"] > 1)
            {
                return true; 
            } 
            if (headers.ContainsKey("X-") && headers["X-"] > 1)
            {
                return true;
            }
            if (headers.ContainsKey("X") && headers.ContainsKey("-"))
            {
                return true;
            }
            if (headers.ContainsKey("=") && headers.ContainsKey("-"))
            {
                return true;
            }

            // A single occurrence of X, = or - is enough only when the caller reports the data as
            // string or null.
            if ((headers.ContainsKey("X") || headers.ContainsKey("=") || headers.ContainsKey("-")) && isStringOrNull)
            {
                return true;
            }

            return false;
        }

        public bool AnyValueNotRepeating()
        {
            // On an empty set this returns false.
            return headers.Values.Any(value => value == 1);
        }

        public bool StartsWithNulls()
        {
            return leadingNullsPresent;
        }

        /// <summary>
        /// Aliases are compared with the upper-cased keys using exact matching, so they must be
        /// upper case to match.
        /// </summary>
        internal bool RepeatingScenarioHeaders(System.Collections.Generic.List<string> aliases)
        {
            int headersCount = headers.Count;
            int encounteredScenarios = 0; 
            bool aliasesStarted = false;
            int aliasOcurrences = 0;

            foreach (KeyValuePair<string,int> item in headers)
            {
                // The aliases must form one unbroken run. The first alias must occur at least
                // twice, and every later alias must occur the same number of times.
                if (aliases.Contains(item.Key))
                {
                    if (!aliasesStarted)
                    {
                        aliasesStarted = true;
                        if (item.Value < 2)
                        {
                            return false;
                        }
                        aliasOcurrences = item.Value;
                    }
                    if (item.Value != aliasOcurrences)
                    {
                        return false;
                    }
                    encounteredScenarios++;
                }
                else if (aliasesStarted)
                {
                    return false;
                }

            }
            // Allows at most one non-alias header, and it must come before the run. For example,
            // {"TOTAL":1, "ACTUAL":3, "BUDGET":3} with aliases ACTUAL and BUDGET returns true.
            // With no alias present, the result is true only for zero or one headers.
            if (headersCount == encounteredScenarios || headersCount == encounteredScenarios + 1)
            {
                return true;
            }
            return false;
        }
    }
}
