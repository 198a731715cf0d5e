/*
 * Classifies one row or column of cells, read through the abstract indexer, by scanning every
 * value and setting flags. The flags record whether the cells are numbers, integers, strings,
 * dates or scenario aliases, whether they repeat, and whether the aliases form an unbroken run.
 * Parse stores the alias list and runs SetProperties, which must happen before any query such as
 * IsHeader, IsCategoriesClass, AreCategories or IsHeaderWithRepeatingItems, because those read the
 * flags and the Headers tally. Several queries rescan from a later index, which overwrites the
 * flags but leaves the Headers tally from the full scan in place.
 */
using System;
using System.Collections.Generic;
using MimeRo.DataParsing.RowAndColumnParsers;
using MimeRo.Helpers;
using System.Linq;

namespace MimeRo.DataParsing.Data
{
    public abstract class Data
    {
        protected object[,] data;
        /// <summary>
        /// The cell under examination; the parameterless predicates all read it, so it must be
        /// assigned before they are called, and SetScenarioAliasesContigious overwrites it during
        /// its own pass.
        /// </summary>
        object currentValue;
        /// <summary>
        /// Tally of the non-blank values and blanks, filled only by scans that start at index 0.
        /// </summary>
        readonly Headers headers;

        /// <summary>
        /// Assigned only when a scan finds nothing but aliases and blanks; otherwise it keeps its
        /// previous value, which starts as false.
        /// </summary>
        public bool areScenarioAliasesContigious;
        private bool containsDoubles;
        private bool ContainsStrings;
        /// <summary>
        /// Stays -1 until IsCategoriesClass matches on an identifier cell.
        /// </summary>
        public int CategoriesClassIdentifierIndex = -1;

        public abstract object this[int index] { get; set; }
        private List<string> aliases;
        public int Count { get; }

        public bool IsFullInt { get; private set; }
        bool IsStringOrNull { get; set; }
        public bool IsFullDouble { get; private set; }
        bool IsDoubleOrNull { get; set; }
        bool IsStringAndNumber { get; set; }
        public bool IsFullString { get; private set; }
        public bool IsFullScenarioAlias { get; private set; }
        public bool IsScenarioAliasOrNull { get; set; }
        public bool IsFullDate { get; set; }
        public bool IsDateOrNull { get; set; }
        public bool IsFullNull { get; set; }
        public string FirstDateFormat { get; set; }
        public bool DoesntContainScenarioAliases { get; private set; }
        public bool HasRepeatingItems { get; private set; }
        private bool AreStringsAndNumbersInterleaving { get; set; }

        public bool ContainsInts { get; private set; }

        public bool ContainsARangeOfInts { get; set; }

        public bool ContainsExactlyOneValue { get; set; }

        protected Data(int count)
        {
            Count = count;
            headers = new Headers();
        }

        /// <summary>
        /// The alias list must be set before scanning, because CurrentValueIsNotScenarioAlias calls
        /// Contains on it for every non-blank string cell.
        /// </summary>
        public void Parse(List<string> scenarioAliases, int startingIndex = 0)
        {
            aliases = scenarioAliases;
            SetProperties(startingIndex);
        }

        /// <summary>
        /// Visits cells from startingIndex to the end, so cells before startingIndex affect none of
        /// the flags this pass sets.
        /// </summary>
        void SetProperties(int startingIndex)
        {
            InitializeVariables();
            int dataCount = 0;
            for (int i = startingIndex; i < Count; i++)
            {
                currentValue = this[i];

                SetNumberProperties();
                SetStringProperties();
                SetScenarioAliasProperties();
                SetDateProperties();

                // Only full scans feed the Headers tally, so the rescans made by AreCategories and
                // IsHeaderWhenCategoriesOrCategoriesClassFound keep the tally of the whole row or
                // column.
                if (startingIndex == 0)
                {
                    SetNullOrNaOrEmptyStringProperties();
                }

                // Blank cells (null, "xlErrorNA" or whitespace) are not counted, so dataCount is
                // the number of real values.
                if (!NullOrNAOrEmptyString())
                {
                    dataCount++;
                }

                // Unlike the blank checks, any non-null value clears IsFullNull, including an
                // empty string or "xlErrorNA".
                if (currentValue != null)
                {
                    IsFullNull = false;
                }
            }
            // Both "OrNull" flags start true and are cleared only by a non-blank counterexample,
            // so this is true exactly when the scan saw at least one non-blank non-number and at
            // least one non-blank non-string.
            IsStringAndNumber = !IsDoubleOrNull && !IsStringOrNull;
            if (IsStringAndNumber)
            {
                SetAreStringsAndNumbersInterleaving();
            }
            HasRepeatingItems = headers.AreAllHeadersRepeating(0);

            if (IsScenarioAliasOrNull)
            {
                SetScenarioAliasesContigious(startingIndex);
            }

            // The integer-range check is skipped when values repeat, so repeating integers never
            // count as a range.
            if (ContainsInts && !HasRepeatingItems)
            {
                ContainsARangeOfInts = headers.SetContainsARangeOfInts();
            }

            if (dataCount ==1)
            {
                ContainsExactlyOneValue = true;
            }
        }
        /// <summary>
        /// "Full" and "OrNull" flags start true and are disproved by one counterexample, while the
        /// "Contains" flags start false and are proved by one example.
        /// </summary>
        void InitializeVariables()
        {
            IsFullDouble = true;
            IsFullString = true;
            IsStringOrNull = true;
            IsFullInt = true;
            IsStringAndNumber = true;
            IsDoubleOrNull = true;
            IsFullScenarioAlias = true;
            IsScenarioAliasOrNull = true;
            IsFullDate = true;
            IsDateOrNull = true;
            ContainsInts = false;
            ContainsARangeOfInts = false;
            DoesntContainScenarioAliases = true;
            ContainsStrings = false;
            IsFullNull = true;
        }

        /// <summary>
        /// A value counts as a number when Helpers.GetDoubleFromObject returns non-null. Blanks
        /// clear IsFullDouble and IsFullInt but keep IsDoubleOrNull, and the integer test runs
        /// before the fallback, so only numbers that are not integers set containsDoubles.
        /// </summary>
        void SetNumberProperties()
        {
            if (CurrentValueIsNotANumber())
            {
                IsFullDouble = IsFullInt = false;
                if (!NullOrNAOrEmptyString())
                {
                    IsDoubleOrNull = false;
                }
            }
            else if (CurrentValueIsInteger())
            {
                ContainsInts = true;
            }
            else
            {
                containsDoubles = true;
                IsFullInt = false;
            }
        }

        void SetStringProperties()
        {
            if (CurrentValueIsNotString())
            {
                IsFullString = false;
                if (!NullOrNAOrEmptyString())
                {
                    IsStringOrNull = false;
                }
            }
            else
            {
                ContainsStrings = true;
            }
        }

        /// <summary>
        /// A match needs a value of type string whose upper-cased text is in the alias list, so
        /// only upper-case list entries can ever match.
        /// </summary>
        void SetScenarioAliasProperties()
        {
            if (CurrentValueIsNotScenarioAlias())
            {
                IsFullScenarioAlias = false;
                if (!NullOrNAOrEmptyString())
                {
                    IsScenarioAliasOrNull = false;
                }
            }
            else
            {
                DoesntContainScenarioAliases = false;
            }
        }
        /// <summary>
        /// Only values typed as DateTime count as dates; date-like strings do not.
        /// </summary>
        void SetDateProperties()
        {
            if (CurrentValueIsNotDate())
            {
                IsFullDate = false;
                if (!NullOrNAOrEmptyString())
                {
                    IsDateOrNull = false;
                }
            }
        }

        void SetNullOrNaOrEmptyStringProperties()
        {
            if (NullOrNAOrEmptyString())
            {
                headers.AddNull();
            }
            else
            {
                headers.AddCurrentValueToHeadersDictionary(currentValue);
            }
        }

        /// <summary>
        /// Contiguous means no blank appears after the first non-blank cell; leading blanks are
        /// allowed. Because this only runs when every non-blank cell is an alias, any non-blank
        /// cell starts the run. Example: [null, "A", "B", null] starts at index 1 and fails at
        /// index 3.
        /// </summary>
        void SetScenarioAliasesContigious(int start)
        {
            bool started = false;
            areScenarioAliasesContigious = true;
            for (int i = start; i < Count; i++)
            {
                currentValue = this[i];
                if (ScenarioSequenceEnded(started))
                {
                    areScenarioAliasesContigious = false;
                    return;
                }

                if (ScenarioAliasSequenceStarted())
                {
                    started = true;
                }
            }
        }

        bool ScenarioSequenceEnded(bool started)
        {
            return started && NullOrNAOrEmptyString();
        }

        bool ScenarioAliasSequenceStarted()
        {
            return !NullOrNAOrEmptyString();
        }

        /// <summary>
        /// Walks backwards from the last cell down to firstCategory (default 4, inclusive) and
        /// stops once both a double-typed and a string-typed value have been seen, in any order.
        /// Example: with seven cells holding "a" at 6 and 2.0 at 5, it returns true at index 5.
        /// Cells below firstCategory are never checked, and values boxed as int are not counted as
        /// double.
        /// </summary>
        void SetAreStringsAndNumbersInterleaving(int firstCategory = 4)
        {
            bool stringFound = false;
            bool doubleFound = false;
            AreStringsAndNumbersInterleaving = false;
            for (int i = Count-1; i >= firstCategory; i--)
            {
                object valueToCheckType = this[i];

                if (valueToCheckType is double)
                {
                    doubleFound = true;
                }

                if (valueToCheckType is string)
                {
                    stringFound = true;
                }

                if (stringFound && doubleFound)
                {
                    AreStringsAndNumbersInterleaving = true;
                    return;
                }
            }
        }

        bool CurrentValueIsNotScenarioAlias()
        {
            return NullOrNAOrEmptyString()
                   || currentValue.GetType() != typeof(string)
                   || !aliases.Contains(currentValue.ToString().ToUpper());
        }

        bool CurrentValueIsNotString()
        {
            return NullOrNAOrEmptyString() || currentValue.GetType() != typeof(string);
        }

        bool CurrentValueIsNotDate()
        {
            return (NullOrNAOrEmptyString() || currentValue.GetType()!=typeof(DateTime));
        }

        /// <summary>
        /// An integer is any non-blank value for which Helpers.GetIntFromObject returns non-null.
        /// </summary>
        bool CurrentValueIsInteger()
        {
            return !NullOrNAOrEmptyString()
                   && (Helpers.Helpers.GetIntFromObject(currentValue)!=null);
        }

        bool CurrentValueIsNotANumber()
        {
            return NullOrNAOrEmptyString()
                   || (Helpers.Helpers.GetDoubleFromObject(currentValue) == null);
        }

        bool NullOrNAOrEmptyString()
        {
            return NullOrNAOrEmptyString(currentValue);
        }

        /// <summary>
        /// Blank means null, the text "xlErrorNA", or text that is empty after trimming.
        /// </summary>
        bool NullOrNAOrEmptyString(object value)
        {
            return value == null || value.ToString() == "xlErrorNA"
                   || string.IsNullOrEmpty(value.ToString().Trim());
        }

        /// <summary>
        /// Three tests are tried in order, and only the first one, the identifier-cell test, sets
        /// CategoriesClassIdentifierIndex.
        /// </summary>
        public bool IsCategoriesClass(Data possibleCategories)
        {
            if (headers.HeadersContainXAndMinuses(IsStringOrNull))
            {
                CategoriesClassIdentifierIndex = GetCategoriesClassIdentifierIndex();
                return true;
            }

            if (HasScenarioAliasesButTheyDontRepeat())
            {
                return true;
            }

            return HasScenarioAliasesAndNeighbourDataCouldBeCategories(possibleCategories);
        }

        /// <summary>
        /// Like CurrentValueIsNotScenarioAlias, this upper-cases text before comparing. Returns
        /// Count when no alias is found.
        /// </summary>
        internal int GetFirstScenarioHeaderIndex()
        {
            for (int i = 0; i < Count; i++)
            {
                object value = this[i];
                if(NullOrNAOrEmptyString(value))
                    continue;
                if(value.GetType()!=typeof(string))
                    continue;
                if (aliases.Contains(value.ToString().ToUpper()))
                    return i;
            }

            return Count;
        }

        /// <summary>
        /// Scenario headers are full in three cases: every cell is an alias; the cells are aliases
        /// and blanks forming one unbroken run, with at least one non-null cell; or some alias is
        /// present and the Headers tally reports repeating scenario headers.
        /// </summary>
        internal bool HasFullScenarioHeaders()
        {
            if (IsFullScenarioAlias)
                return true;
            if (IsScenarioAliasOrNull && areScenarioAliasesContigious &&!IsFullNull)
                return true;
            if (!DoesntContainScenarioAliases && headers.RepeatingScenarioHeaders(aliases))
                return true;
            return false;
        }

        /// <summary>
        /// Returns the smallest index of any identifier cell, or -1 if none is found. Example: "X"
        /// at 5 and "=" at 2 gives 2.
        /// </summary>
        int GetCategoriesClassIdentifierIndex()
        {
            string[] identifiers = { "X", "-", "-X", "X-", "=" };
            int index = -1;
            foreach (string currentIdentifier in identifiers)
            {
                int currentIndex = GetIndexOf(currentIdentifier);
                if (CurrentIdentfierFound(currentIndex))
                {
                    if (index == -1)
                    {
                        index = currentIndex;
                    }
                    else
                    {
                        index = Math.Min(currentIndex, index);
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Matching upper-cases the cell text but does not trim it, so "x" matches "X" while " X"
        /// does not; null cells are skipped.
        /// </summary>
        int GetIndexOf(string identifier)
        {
            for (int i = 0; i < Count; i++)
            {
                object objectToCheck = this[i];
                if (objectToCheck != null)
                {
                    if (objectToCheck.ToString().ToUpper() == identifier)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        static bool CurrentIdentfierFound(int currentIndex)
        {
            return currentIndex != -1;
        }

        /// <summary>
        /// True when this data holds at least one alias and the neighbour holds only strings or
        /// blanks and no aliases; a null neighbour gives false.
        /// </summary>
        bool HasScenarioAliasesAndNeighbourDataCouldBeCategories(Data possibleCategories)
        {
            if (possibleCategories != null)
            {
                if (possibleCategories.IsFullString || possibleCategories.IsStringOrNull)
                {
                    return !DoesntContainScenarioAliases && possibleCategories.DoesntContainScenarioAliases;
                }
            }
            return false;
        }

        bool HasScenarioAliasesButTheyDontRepeat()
        {
            // Reads areScenarioAliasesContigious, which is only refreshed when the last scan found
            // nothing but aliases and blanks.
            return IsScenarioAliasOrNull && !HasRepeatingItems && !areScenarioAliasesContigious;
        }

        /// <summary>
        /// Any non-integer number seen by a scan rules out a header. After that, an unbroken run of
        /// aliases qualifies; otherwise strings and blanks that are not all null qualify, and so do
        /// repeating items.
        /// </summary>
        public bool IsHeader()
        {
            if (containsDoubles)
                return false;

            if ((IsFullScenarioAlias || ((IsScenarioAliasOrNull && !IsFullNull)))
                && areScenarioAliasesContigious)
            {
                return true;
            }

            return (IsStringOrNull && !IsFullNull) || HasRepeatingItems;
        }

        /// <summary>
        /// Rescans only the cells after the later of the two indices, and -1 for both means there
        /// is nothing to test. Example: categoriesIndex 1 and categoriesClassIndex 3 rescans from
        /// index 4. The header tests then branch on the number of entries in the Headers tally.
        /// </summary>
        public bool IsHeaderWhenCategoriesOrCategoriesClassFound(int categoriesIndex, int categoriesClassIndex)
        {
            int endOfCategoriesAndCategoriesClass = Math.Max(categoriesIndex, categoriesClassIndex);

            if (AreCategoriesOrClassPresent(endOfCategoriesAndCategoriesClass))
            {
                SetProperties(endOfCategoriesAndCategoriesClass+1);
                // Replaces the repeating verdict of SetProperties, which is based on index 0, with
                // one based on the cells after the categories.
                HasRepeatingItems = headers.AreAllHeadersRepeating(endOfCategoriesAndCategoriesClass +1);
                if (IsHeader())
                {
                    return true;
                }

                if (ContainsStrings)
                {
                    return true;
                }
                if (headers.Count > 2)
                {
                    if (HeaderIsEmpty(endOfCategoriesAndCategoriesClass))
                    {
                        ContainsARangeOfInts = headers.SetContainsARangeOfInts();
                        if (ContainsARangeOfInts)
                        {
                            return true;
                        }

                    }
                }
                else if (headers.Count == 2)
                {
                    if (HeaderIsEmpty(endOfCategoriesAndCategoriesClass))
                    {
                        ContainsARangeOfInts = headers.AreTheHeadersInTheRightRange();
                        if (ContainsARangeOfInts)
                        {
                            return true;
                        }
                    }

                    // With two tally entries and a blank cell at categoriesIndex, the answer
                    // depends only on whether the rescanned cells are all integers.
                    if (HeaderIsEmpty(categoriesIndex))
                    {
                        return IsFullInt;
                    }
                }
                else
                {
                    if (headers.StartsWithNulls() && categoriesIndex != -1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The neighbour is checked with a null neighbour of its own, so the recursion goes one
        /// level deep. If the neighbour itself qualifies as repeating headers or as categories,
        /// this data is rejected.
        /// </summary>
        public bool IsHeaderWithRepeatingItems(Data possibleHeaders, int maximumNumberOfColumns)
        {
            if (containsDoubles)
                return false;

            if ((IsFullScenarioAlias || ((IsScenarioAliasOrNull && !IsFullNull)))
                && areScenarioAliasesContigious)
            {
                return !(headers.AnyValueNotRepeating());
            }

            if (possibleHeaders != null)
            {
                if (possibleHeaders.IsHeaderWithRepeatingItems(null, maximumNumberOfColumns)
                    || possibleHeaders.AreCategories(false, -1))
                {
                    return false;
                }
            }

            // The else-if binds to the inner if, so it applies only when items repeat and the
            // tally is larger than maximumNumberOfColumns. In that case one extra entry is allowed
            // when every entry except the first repeats and there are more than two entries.
            if (HasRepeatingItems)
                if(headers.Count <= maximumNumberOfColumns)
                    return true;
                else if(headers.Count <= maximumNumberOfColumns+1 && 
                        headers.AllHeadersExceptTheFirstOneAreRepeating(0) && headers.Count > 2)
                {
                    return true;
                }

            return false;
        }

        /// <summary>
        /// An index of -1 counts as not empty, and unlike NullOrNAOrEmptyString, "xlErrorNA" is not
        /// treated as empty here.
        /// </summary>
        public bool HeaderIsEmpty(int index)
        {
            if (index == -1)
                return false;
            return (this[index] == null || this[index].ToString().Trim() == string.Empty);
        }

        static bool AreCategoriesOrClassPresent(int endOfCategoriesAndCategoriesClass)
        {
            return endOfCategoriesAndCategoriesClass != -1;
        }

        /// <summary>
        /// With a header index set, the data is rescanned from the cell after the header, and every
        /// later check reads the flags from that rescan rather than from the full scan.
        /// </summary>
        public bool AreCategories(bool preferHeadersOverCategories, int headerIndex,
            bool previousDataIsEmpty = false, Data dataAbove = null)
        {
            
            if (IsHeaderSet(headerIndex))
            {
                SetProperties(headerIndex + 1);
                if (IsStringAndNumber || ContainsStrings)
                {
                    if (NotTitleRow(headerIndex))
                    {
                        return true;
                    }
                }
            }

            // After an empty neighbour a looser test applies, which accepts strings, integer
            // ranges or interleaved strings and numbers.
            if (previousDataIsEmpty)
            {
                return (IsStringOrNull || IsFullString || ContainsARangeOfInts || AreStringsAndNumbersInterleaving);
            }

            if (IsStringOrNull || IsFullString)
            {
                if (!IsScenarioAliasOrNull && DoesntContainScenarioAliases)
                {
                    if (NotTitleRow(headerIndex))
                    {
                        // When headers are preferred and no header index is given, fewer than
                        // three tally entries makes this data a header candidate instead of
                        // categories.
                        if (preferHeadersOverCategories && headerIndex == -1 && headers.Count < 3)
                        {
                            return false;
                        }

                        return true;
                    }
                }
            }

            if (IsFullDate || IsDateOrNull)
            {
                return true;
            }

            if (ContainsARangeOfInts && !HasRepeatingItems)
            {
                // Integer ranges are categories only if the previous data would not itself be
                // taken as categories; that call re-parses dataAbove.
                if (dataAbove == null || !dataAbove.AreCategories(preferHeadersOverCategories, headerIndex, previousDataIsEmpty))
                {
                    return true;
                }
            }

            if (IsStringAndNumber && AreStringsAndNumbersInterleaving)
            {
                return true;
            }

            return false;
        }

        bool NotTitleRow(int headerIndex)
        {
            // Column data always passes; row data passes unless it holds a single value that is
            // not in the cell right after headerIndex.
            return (this is ColumnData || !ContainsExactlyOneValue || ExactlyOneValueExceptForHeaders(headerIndex) || NullOrNAOrEmptyString(this[headerIndex+1]));
        }

        bool ExactlyOneValueExceptForHeaders(int headerIndex)
        {
            // Both cases leave exactly one cell after the header index: two cells with the header
            // at 0, or three cells with the header at 1.
            return headerIndex == 0 && Count == 2 || headerIndex == 1 && Count == 3;
        }

        static bool IsHeaderSet(int headerIndex)
        {
            return headerIndex != -1;
        }

        /// <summary>
        /// Every value is followed by ", ", including the last one, and nulls add nothing before
        /// their separator.
        /// </summary>
        public override string ToString()
        {

            string result = string.Empty;
            for (int i = 0; i < Count; i++)
            {
                result += this[i] + ", ";
            }
            return result;
        }

        /// <summary>
        /// True only when the single non-blank value sits at headerIndex or at the cell after it;
        /// both indices are bounds-checked first, so -1 tests only cell 0.
        /// </summary>
        internal bool TheOnlyValueIsAboveHeaderOrFirstCategory(int headerIndex)
        {
            if (!ContainsExactlyOneValue)
                return false;

            if (IsInRange(headerIndex))
            {
                if (NullOrNAOrEmptyString(this[headerIndex])==false)
                {
                    return true;
                }
            }

            if (IsInRange(headerIndex + 1))
            {
                if (NullOrNAOrEmptyString(this[headerIndex+1])==false)
                {
                    return true;
                }
            }
            return false;
        }
        bool IsInRange(int index)
        {
            return index >= 0 && index < Count;
        }
    }
}
