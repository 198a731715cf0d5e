/*
 * Finds which row or column of a two-dimensional value grid holds categories, a categories class
 * and headers, and from that marks which lines are data series. The caller constructs it, calls
 * DetermineRowAndColumnProperties once, and then reads the public fields or calls IsSeries and
 * IsCategoriesClass. Parsing looks at no more than the first three rows and columns, and it never
 * includes the last one. The steps share state: the categories location, three indices that use -1
 * for "not found", and parse counts that shrink as the search goes on. A handler from
 * HandlerFactory supplies the default location, the preferences and the fallback location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRo.DataParsing.Data;
using MimeRo.DataParsing.RowAndColumnParsers.ChartHandlers;
using MimeRo.DataParsing.VisualizationData;
using MimeRo.VisualizationLogic;

namespace MimeRo.DataParsing.RowAndColumnParsers
{
    public class RowsAndColumnsHandler
    {
        // fields
        #region Fields

        readonly object[,] values;

        /// <summary>
        /// Start as the number of parsed lines, but LimitTheSearch and
        /// CurrentDataHasFullScenarioHeaders can lower them, which narrows later searches.
        /// </summary>
        int numberOfRowsToParse;
        int numberOfColumnsToParse;

        public readonly int numberOfRows;
        public readonly int numberOfColumns;

        /// <summary>
        /// Set by SetColumnTypes to the number of true entries in seriesArray.
        /// </summary>
        public int numberOfSeries;

        Data.Data[] rows;
        Data.Data[] columns;

        /// <summary>
        /// Written by several steps; a step that only fills it when it is NotSet leaves an earlier
        /// decision in place.
        /// </summary>
        public VisualizationDataOrganizer.CategoriesLocation categoriesLocation;

        /// <summary>
        /// Positions within the parsed rows or columns; -1 means not found, and the *Found helpers
        /// test for that.
        /// </summary>
        int categoriesClassIndex;
        int headerIndex;
        int categoriesIndex;

        /// <summary>
        /// Indexed by data line along the chosen orientation and filled by SetColumnTypes; the
        /// public accessors take a 1-based index.
        /// </summary>
        public bool[] seriesArray;
        bool[] categoriesClassArray;

        readonly bool preferHeadersOverCategories;
        bool preferCategoriesInRows;

        /// <summary>
        /// The header index plus one, when a header is found; otherwise left at 0.
        /// </summary>
        public int numberOfTextRows;
        public bool titlePresentOutsideOfSeriesColumn;
        public bool dateCategories;
        readonly List<string> aliases;

        readonly GeneralHandler handler;
        #endregion

        /// <summary>
        /// Rows come from dimension 0 of values and columns from dimension 1. Nothing is parsed
        /// until DetermineRowAndColumnProperties is called.
        /// </summary>
        public RowsAndColumnsHandler(object[,] values, List<string> aliases, ChartTask chartTask, ChartOrientation orientation, ChartOptions chartOptions)
        {
            this.aliases = aliases;
            this.values = values;
            numberOfRows = values.GetLength(0);
            numberOfColumns = values.GetLength(1);
            handler = HandlerFactory.Create(chartTask, orientation, numberOfColumns, numberOfRows, chartOptions);

            // All three indices start at -1 so that the *Found checks report nothing found.
            categoriesIndex = headerIndex = categoriesClassIndex = -1;
            preferHeadersOverCategories = handler.PreferHeadersOverCategories;
        }

        /// <summary>
        /// A categories class found in the first row or column fixes the orientation and narrows
        /// the search. Only the category just after it and the headers are then looked for. Without
        /// one, the steps try full-scenario headers, then repeating headers, then categories, then
        /// general headers, in that order. Each step skips work or keeps the location an earlier
        /// step set.
        /// </summary>
        public void DetermineRowAndColumnProperties()
        {
            ParseRowsAndColumns(aliases);

            categoriesLocation = handler.SetDefaultOrientation(columns, rows);
            // helper variable for deciding between categories orientation in columns and rows
            preferCategoriesInRows = handler.PreferCategoriesInRows();

            FindCategoriesClass();

            if (CategoriesClassFound())
            {
                CheckIfCategoriesAreNextToCategoriesClass();

                FindHeaders();
            }
            else
            {
                FindFullScenarioHeaders();

                FindRepeatingHeaders();

                FindCategories();

                FindHeaders();

                // Categories are searched again once a header is known, because the header index
                // and any orientation the header set change what FindCategoryInRows and
                // FindCategoryInColumns accept.
                if (HeaderFound() && !CategoriesFound())
                {
                    FindCategories();
                }

                if (CategoriesNotOnFirstPosition())
                {
                    CheckIfCategoriesClassOrTitleIsNextToCategories();
                }
            }

            SetColumnTypes();
        }

        void ParseRowsAndColumns(List<string> aliasesToParse)
        {
            // At most three rows are parsed and the last row is always left out, so a one-row grid
            // parses none and a five-row grid parses three.
            numberOfRowsToParse = Math.Min(numberOfRows - 1, 3);
            rows = new Data.Data[numberOfRowsToParse];
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i] = GetRow(i);
                rows[i].Parse(aliasesToParse, 0);
            }

            numberOfColumnsToParse = Math.Min(numberOfColumns - 1, 3);
            columns = new Data.Data[numberOfColumnsToParse];
            for (int j = 0; j < columns.Length; j++)
            {
                columns[j] = GetColumn(j);
                columns[j].Parse(aliasesToParse, 0);
            }
        }

        Data.Data GetRow(int index)
        {
            RowData rowOfData = new RowData(numberOfColumns);
            for (int i = 0; i < numberOfColumns; i++)
            {
                rowOfData[i] = values[index, i];
            }
            return rowOfData;
        }

        Data.Data GetColumn(int index)
        {
            ColumnData columnOfData = new ColumnData(numberOfRows);
            for (int i = 0; i < numberOfRows; i++)
            {
                columnOfData[i] = values[i, index];
            }
            return columnOfData;
        }

        // uses boolean interpretation of Data to find categories class
        void FindCategoriesClass()
        {
            if (numberOfRowsToParse >= 1)
            {
                Data.Data possibleCategories = numberOfRowsToParse >= 2 ? rows[1] : null;
                // The class is always looked for at index 0. The next line, if parsed, is passed
                // as the likely categories.
                IsCategoriesClass(rows[0], 0, possibleCategories);
            }

            // Columns are tried only when the first row is not a categories class.
            if (!CategoriesClassFound() && numberOfColumnsToParse >= 1)
            {
                Data.Data possibleCategories = numberOfColumnsToParse >= 2 ? columns[1] : null;
                IsCategoriesClass(columns[0], 0, possibleCategories);
            }
        }

        void IsCategoriesClass(Data.Data data, int index, Data.Data possibleCategories)
        {
            if (data.IsCategoriesClass(possibleCategories))
            {
                // The location follows the type of the line holding the class: a RowData class
                // puts the categories in rows.
                categoriesLocation = data is RowData ? VisualizationDataOrganizer.CategoriesLocation.Rows : VisualizationDataOrganizer.CategoriesLocation.Columns;
                categoriesClassIndex = index;
                // series can be only below categories class and on the right of categories class
                // heading is near categories (on the right or below)
                LimitTheSearch(data);
            }
        }

        /// <summary>
        /// if there are multiple categories classes we will get the one which is closest to empty cell
        /// <para>
        /// we have to search for all remaining values on the same or lower rows or to the right or on the same column
        /// </para>
        /// </summary>
        void LimitTheSearch(Data.Data data)
        {
            // An identifier index of -1 means nothing narrows the search.
            if (data.CategoriesClassIdentifierIndex == -1)
            {
                return;
            }

            // categories class is near a row
            if (data is RowData)
            {
                // For example, a class in row 0 whose identifier index is 1 lowers the column
                // count from 3 to 1, so later column searches only look at column 0.
                numberOfColumnsToParse = Math.Min(numberOfColumnsToParse, data.CategoriesClassIdentifierIndex);
                return;
            }

            // categories class is near a column
            numberOfRowsToParse = Math.Min(numberOfRowsToParse, data.CategoriesClassIdentifierIndex);
        }

        /// <summary>
        /// we are checking if categories are near categories class
        /// --> this is next to categories class, next row or next column from current position
        /// </summary>
        void CheckIfCategoriesAreNextToCategoriesClass()
        {
            // if categories class is at position 0 and categories are at position 1 or categories class was found in column
            int possibleCategoryIndex = categoriesClassIndex + 1;

            if (ShouldSearchCategoriesInColumns() && PossibleCategoryIndexWithinRangeOfColumns(possibleCategoryIndex))
            {
                IsDataAtCurrentIndexCategory(possibleCategoryIndex, columns);
            }
            else if (ShouldSearchCategoriesInRows() && PossibleCategoryIndexWithinRangeOfRows(possibleCategoryIndex))
            {
                IsDataAtCurrentIndexCategory(possibleCategoryIndex, rows);
            }
        }

        bool ShouldSearchCategoriesInColumns()
        {
            return categoriesLocation == VisualizationDataOrganizer.CategoriesLocation.Columns;
        }

        bool ShouldSearchCategoriesInRows()
        {
            return categoriesLocation == VisualizationDataOrganizer.CategoriesLocation.Rows;
        }

        bool ShouldSearchHeadersInColumns()
        {
            return categoriesLocation != VisualizationDataOrganizer.CategoriesLocation.Columns;
        }

        bool ShouldSearchHeadersInRows()
        {
            return categoriesLocation != VisualizationDataOrganizer.CategoriesLocation.Rows;
        }

        bool PossibleCategoryIndexWithinRangeOfRows(int possibleCategoryIndex)
        {
            return possibleCategoryIndex < numberOfRowsToParse;
        }

        bool PossibleCategoryIndexWithinRangeOfColumns(int possibleCategoryIndex)
        {
            return possibleCategoryIndex < numberOfColumnsToParse;
        }

        void IsDataAtCurrentIndexCategory(int possibleCategoryIndex, Data.Data[] data)
        {
            // The candidate is tested with headers preferred and the line before treated as empty.
            // It is accepted or left alone; nothing else is tried.
            if (data[possibleCategoryIndex].AreCategories(true, headerIndex, previousDataIsEmpty: true, dataAbove: null))
            {
                categoriesIndex = possibleCategoryIndex;
            }
        }

        // helper method for SQ charts where both header and categories starts with time categories
        void FindFullScenarioHeaders()
        {
            int maxDepthRows = Math.Min(numberOfRowsToParse, 2);
            int maxDepthColumns = Math.Min(numberOfColumnsToParse, 2);

            for (int i = maxDepthRows - 1; i >= 0; i--)
            {
                if (CurrentDataHasFullScenarioHeaders(rows, i))
                {
                    return;
                }
            }

            for (int i = maxDepthColumns - 1; i >= 0; i--)
            {
                if (CurrentDataHasFullScenarioHeaders(columns, i))
                {
                    return;
                }
            }
        }

        bool CurrentDataHasFullScenarioHeaders(Data.Data[] data, int i)
        {
            Data.Data currentData = data[i];

            // On a match, the categories go to the other orientation, and the parse count on that
            // side is cut to the first scenario header index so that lines from the header onward
            // are not taken as categories.
            if (currentData.HasFullScenarioHeaders())
            {
                headerIndex = i;

                //  categories should be positioned on the other orientation than headers
                if (currentData is RowData)
                {
                    categoriesLocation = VisualizationDataOrganizer.CategoriesLocation.Columns;
                    numberOfColumnsToParse = Math.Min(numberOfColumnsToParse, currentData.GetFirstScenarioHeaderIndex());
                }
                else
                {
                    categoriesLocation = VisualizationDataOrganizer.CategoriesLocation.Rows;
                    numberOfRowsToParse = Math.Min(numberOfRowsToParse, currentData.GetFirstScenarioHeaderIndex());
                }
                return true;
            }
            return false;
        }

        void FindRepeatingHeaders()
        {
            if (HeaderFound())
            {
                return;
            }

            // Rows are checked before columns, and the second line before the first, so a deeper
            // row header wins.
            int maxDepthRows = Math.Min(numberOfRowsToParse, 2);
            int maxDepthColumns = Math.Min(numberOfColumnsToParse, 2);

            // first header in rows should have highest priority - we need to prefer rows over columns
            for (int i = maxDepthRows - 1; i >= 0; i--)
            {
                if (CurrentDataHasRepeatingHeaders(rows, i))
                {
                    return;
                }
            }

            for (int i = maxDepthColumns - 1; i >= 0; i--)
            {
                if (CurrentDataHasRepeatingHeaders(columns, i))
                {
                    return;
                }
            }
        }

        bool CurrentDataHasRepeatingHeaders(Data.Data[] data, int i)
        {
            Data.Data currentData = data[i];
            Data.Data nextData = null;
            if (i >= 1)
            {
                nextData = data[i - 1];
            }

            int maximumNumberOfColumns = handler.GetMaximumNumberOfColumns();
            if (!currentData.IsHeaderWithRepeatingItems(nextData, maximumNumberOfColumns))
            {
                return false;
            }

            headerIndex = i;
            // An orientation set earlier, e.g. by a full-scenario header, is kept.
            if (OrientionIsNotSet())
            {
                // headers are positioned on the other orientation than categories
                categoriesLocation = currentData is RowData ? VisualizationDataOrganizer.CategoriesLocation.Columns : VisualizationDataOrganizer.CategoriesLocation.Rows;
            }
            return true;
        }

        void FindHeaders()
        {
            if (HeaderFound())
            {
                return;
            }

            // Headers are only looked for across from the categories. When the location is NotSet,
            // rows are tried first, then columns, and the first line that passes wins.
            if (ShouldSearchHeadersInRows())
            {
                for (int i = numberOfRowsToParse - 1; i >= 0; i--)
                {
                    if (IsCurrentDataAHeader(rows, i))
                    {
                        return;
                    }
                }
            }
            if (ShouldSearchHeadersInColumns())
            {
                for (int i = numberOfColumnsToParse - 1; i >= 0; i--)
                {
                    if (IsCurrentDataAHeader(columns, i))
                    {
                        return;
                    }
                }
            }
        }

        bool IsCurrentDataAHeader(Data.Data[] data, int i)
        {
            if (IsHeader(data, i))
            {
                headerIndex = i;
                if (OrientionIsNotSet())
                {
                    // headers are positioned on the other orientation than categories
                    categoriesLocation = data[i] is RowData ? VisualizationDataOrganizer.CategoriesLocation.Columns : VisualizationDataOrganizer.CategoriesLocation.Rows;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Three tests in order: the line's own header check, a check that takes the found category
        /// or class index into account, and a difference check against the next line.
        /// </summary>
        bool IsHeader(Data.Data[] data, int i)
        {
            Data.Data currentData = data[i];

            if (currentData.IsHeader())
            {
                return true;
            }

            if (CategoriesFound() || CategoriesClassFound())
            {
                if (currentData.IsHeaderWhenCategoriesOrCategoriesClassFound(categoriesIndex, categoriesClassIndex))
                {
                    return true;
                }
            }

            if (SignificantDifferenceBetweenAdjacentData(currentData, i))
            {
                return true;
            }
            return false;
        }

        bool SignificantDifferenceBetweenAdjacentData(Data.Data currentData, int i)
        {
            // The line after it is reparsed from just past the later of the category and class
            // indices, or from 0 when neither is found.
            int indexOfData = Math.Max(categoriesIndex, categoriesClassIndex);
            Data.Data nextData = GetNextRowOrColumn(currentData, i + 1, indexOfData + 1);

            if (nextData == null)
            {
                return false;
            }

            // This holds only for the first line, when it is all integers, the next line is
            // exactly one of fully double or fully int, and the header cell at indexOfData is
            // empty.
            if (nextData.IsFullDouble != nextData.IsFullInt && currentData.IsFullInt && i == 0 && currentData.HeaderIsEmpty(indexOfData))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A fresh Data is built from values and parsed, so the shared rows and columns entries
        /// keep their own parse. The bounds are the array lengths set at parse time, not the counts
        /// that may have been lowered since; past them the result is null.
        /// </summary>
        Data.Data GetNextRowOrColumn(Data.Data currentData, int i, int startingIndex)
        {
            if (currentData is RowData && i < rows.Length)
            {
                Data.Data data = GetRow(i);
                data.Parse(aliases, startingIndex);
                return data;
            }

            if (currentData is ColumnData && i < columns.Length)
            {
                Data.Data data = GetColumn(i);
                data.Parse(aliases, startingIndex);
                return data;
            }

            return null;
        }

        /// <summary>
        /// Unlike the one-argument GetRow, this reparses the entry already stored in rows, from
        /// startingIndex, and returns that same object. It gives null for an index outside the
        /// grid's row count.
        /// </summary>
        Data.Data GetRow(int rowIndex, int startingIndex)
        {
            if (rowIndex >= 0 && rowIndex < numberOfRows)
            {
                Data.Data data = rows[rowIndex];
                data.Parse(aliases, startingIndex);
                return data;
            }
            else
            {
                return null;
            }
        }

        void FindCategories()
        {
            int? rowIndex = FindCategoryInRows();
            int? columnIndex = FindCategoryInColumns();

            Data.Data row = null;
            if (rowIndex.HasValue)
            {
                row = rows[rowIndex.Value];
            }

            Data.Data column = null;
            if (columnIndex.HasValue)
            {
                column = columns[columnIndex.Value];
            }

            // When both a row and a column qualify, a row holding a run of ints or dates wins,
            // then such a column; otherwise preferCategoriesInRows decides.
            if (row != null && column != null)
            {
                if (row.ContainsARangeOfInts || row.IsDateOrNull)
                {
                    categoriesLocation = VisualizationDataOrganizer.CategoriesLocation.Rows;
                }
                else if (column.ContainsARangeOfInts || column.IsDateOrNull)
                {
                    categoriesLocation = VisualizationDataOrganizer.CategoriesLocation.Columns;
                }
                else if (preferCategoriesInRows)
                {
                    categoriesLocation = VisualizationDataOrganizer.CategoriesLocation.Rows;
                }
                else
                {
                    categoriesLocation = VisualizationDataOrganizer.CategoriesLocation.Columns;
                }
            }
            else if (preferCategoriesInRows && rowIndex.HasValue)
            {
                categoriesLocation = VisualizationDataOrganizer.CategoriesLocation.Rows;
            }
            else if (!preferCategoriesInRows && columnIndex.HasValue)
            {
                categoriesLocation = VisualizationDataOrganizer.CategoriesLocation.Columns;
            }

            // The index is recorded only for the side the location now names, so a candidate on
            // the other side is thrown away.
            if (categoriesLocation == VisualizationDataOrganizer.CategoriesLocation.Rows && rowIndex.HasValue)
            {
                categoriesIndex = rowIndex.Value;
                if (row.IsDateOrNull)
                {
                    dateCategories = true;
                }
            }
            else if (categoriesLocation == VisualizationDataOrganizer.CategoriesLocation.Columns && columnIndex.HasValue)
            {
                categoriesIndex = columnIndex.Value;
                if (column.IsDateOrNull)
                {
                    dateCategories = true;
                }
            }
        }

        int? FindCategoryInRows()
        {
            // Skipped once the categories are fixed to columns. Rows are scanned from the last
            // parsed row up to row 0, so the deepest match wins.
            if (ShouldSearchCategoriesInColumns())
            {
                return null;
            }

            for (int i = numberOfRowsToParse - 1; i >= 0; i--)
            {
                Data.Data dataAbove = i >= 1 ? rows[i - 1] : null;
                if (rows[i].AreCategories(preferHeadersOverCategories, headerIndex, previousDataIsEmpty: false, dataAbove))
                {
                    return i;
                }
            }

            return null;
        }

        int? FindCategoryInColumns()
        {
            // Skipped once the categories are fixed to rows; the scan mirrors FindCategoryInRows,
            // using the column to the left as context.
            if (ShouldSearchCategoriesInRows())
            {
                return null;
            }

            for (int i = numberOfColumnsToParse - 1; i >= 0; i--)
            {
                Data.Data columnToTheLeft = i >= 1 ? columns[i - 1] : null;
                if (columns[i].AreCategories(preferHeadersOverCategories, headerIndex, previousDataIsEmpty: false, columnToTheLeft))
                {
                    return i;
                }
            }

            return null;
        }

        // when headers are not found this method tries to find the categories class
        // if it was not handled when finding headers
        bool CategoriesNotOnFirstPosition()
        {
            return categoriesIndex >= 1 && !CategoriesClassFound();
        }

        void CheckIfCategoriesClassOrTitleIsNextToCategories()
        {
            // With column categories, or no header, the line just before the categories becomes
            // the categories class with no further check.
            if (categoriesLocation == VisualizationDataOrganizer.CategoriesLocation.Columns || !HeaderFound())
            {
                categoriesClassIndex = categoriesIndex - 1;
                return;
            }

            // With row categories and a header, a row before the categories whose only value sits
            // above the header or first category is taken as a title and no class is set. For
            // example, with categoriesIndex 2, row 1 is tested first; if it is not a title, row 1
            // becomes the class and row 0 is tested as a title.
            Data.Data possibleTitleRow = GetRow(rowIndex: categoriesIndex - 1, startingIndex: 0);
            if (possibleTitleRow != null && possibleTitleRow.TheOnlyValueIsAboveHeaderOrFirstCategory(headerIndex: headerIndex))
            {
                titlePresentOutsideOfSeriesColumn = true;
                return;
            }

            categoriesClassIndex = categoriesIndex - 1;

            if (categoriesClassIndex > 0)
            {
                possibleTitleRow = GetRow(rowIndex: categoriesClassIndex - 1, startingIndex: 0);
                if (possibleTitleRow != null && possibleTitleRow.TheOnlyValueIsAboveHeaderOrFirstCategory(headerIndex: headerIndex))
                {
                    titlePresentOutsideOfSeriesColumn = true;
                }
            }
        }

        void SetColumnTypes()
        {
            if (OrientionIsNotSet())
            {
                // The count-based fallback is used only when no step has set a location.
                categoriesLocation = handler.SetOrientationBasedOnNumberOfRowsAndColumns();
            }

            // Categories in columns mean each column is a data line; any other location, NotSet
            // included, counts rows.
            int numberOfDataColumns = GetNumberOfDataColumns();

            seriesArray = new bool[numberOfDataColumns];
            categoriesClassArray = new bool[numberOfDataColumns];

            if (HeaderFound())
            {
                // set textRows for title and series names
                numberOfTextRows = headerIndex + 1;
            }

            if (CategoriesClassFound())
            {
                // categories class is interpreted as datalabels without series name
                categoriesClassArray[categoriesClassIndex] = true;
            }

            for (int i = 0; i < numberOfDataColumns; i++)
            {
                seriesArray[i] = true;
            }

            // series are defined after categoriesClass and categories
            for (int i = 0; i <= Math.Max(categoriesClassIndex, categoriesIndex); i++)
            {
                seriesArray[i] = false;
            }

            numberOfSeries = seriesArray.Where(item => item).Count();
        }

        int GetNumberOfDataColumns()
        {
            if (categoriesLocation != VisualizationDataOrganizer.CategoriesLocation.Columns)
            {
                return numberOfRows;
            }

            return numberOfColumns;
        }

        bool OrientionIsNotSet()
        {
            return categoriesLocation == VisualizationDataOrganizer.CategoriesLocation.NotSet;
        }

        /// <summary>
        /// Takes a 1-based line number and maps it to the 0-based seriesArray entry.
        /// </summary>
        public bool IsSeries(int index)
        {
            return seriesArray[index - 1];
        }

        public bool IsCategoriesClass(int index)
        {
            return categoriesClassArray[index - 1];
        }

        bool CategoriesFound()
        {
            return categoriesIndex != -1;
        }

        bool HeaderFound()
        {
            return headerIndex != -1;
        }

        bool CategoriesClassFound()
        {
            return categoriesClassIndex != -1;
        }
    }
}
