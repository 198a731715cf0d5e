/*
 * Reads an Excel selection into memory, sorts each of its rows or columns into series, category
 * classes or category labels, and then splits the series across one or more chart data objects.
 * GetData runs the steps in a fixed order: SetVariables fills the counts, orientation and
 * rows-and-columns handler that every later step reads. SetArrayTypes then fills the series list
 * and the category fields, DetermineNumberOfCharts counts series headers, and
 * CreateVisualizationsData divides the series among charts. The series and visualizationsData
 * lists are never cleared, so a second GetData call appends to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using MimeRo.DataParsing.ColumnTypes;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.ExceptionHandling;
using MimeRo.Helpers;
using MimeRo.Localizations;
using MimeRo.Standards;
using MimeRo.VisualizationLogic;

namespace MimeRo.DataParsing.VisualizationData
{
    public class VisualizationDataOrganizer
    {
        /// <summary>
        /// Tells which way category labels run in the selection; with Columns, each selection
        /// column is one data item and its values run down the rows.
        /// </summary>
        public enum CategoriesLocation
        {
            Columns,
            Rows,
            NotSet
        }

        private DataParsing.RowAndColumnParsers.RowsAndColumnsHandler rowsAndColumnsHandler;

        /// <summary>
        /// Filled only by CreateVisualizationsData, with one entry appended per chart.
        /// </summary>
        public readonly List<ChartDataHandlers.VisualizationData> visualizationsData;

        private readonly List<SeriesColumn> series;       
        private readonly Standards.Style style;
        private readonly ChartTask chartTask;

        private int numberOfRows;
        private int numberOfColumns;
        /// <summary>
        /// Number of leading text rows or columns before the values; the header sits at this index
        /// and values start one past it, and zero means there is no header cell.
        /// </summary>
        private int numberOfTextRows;
        private int numberOfSeries;

        private CategoriesLocation orientation;


        /// <summary>
        /// Holds the last item parsed as categories, since each ParseCategory call overwrites it.
        /// </summary>
        private CategoriesColumn categories;
        private CategoriesColumn categoryClass1;
        private CategoriesColumn categoryClass2;
        /// <summary>
        /// Set by DetermineNumberOfCharts, and may be lowered to 1 in CreateVisualizationsData when
        /// there is only one series.
        /// </summary>
        private int numberOfCharts;

        private readonly ChartOptions chartOptions;
        private readonly ChartOrientation chartOrientation;

        private readonly Range fullSelection;

        private object[,] data;

        private bool dateCategories;

        public VisualizationDataOrganizer(ChartTask chartTask, ChartOptions chartOptions, ChartOrientation chartOrientation, Standards.Style style, Range fullSelection)
        {
            this.chartOrientation = chartOrientation;
            this.chartOptions = chartOptions;
            this.chartTask = chartTask;
            this.style = style;
            this.fullSelection = fullSelection;

            series = new List<SeriesColumn>();
            visualizationsData = new List<ChartDataHandlers.VisualizationData>();
        }


        public void GetData()
        {
            SetVariables();
            SetArrayTypes();
            DetermineNumberOfCharts();
            CreateVisualizationsData();
        }


        private void SetVariables()
        {
            data = SourceDataReader.ReadIntoMemory(fullSelection);

            rowsAndColumnsHandler = new RowAndColumnParsers.RowsAndColumnsHandler(data, AddinModule.CurrentInstance.scenarioAliases, chartTask, chartOrientation, chartOptions);
            // Must run before the handler's counts and flags below are read, because they are
            // filled by this call.
            rowsAndColumnsHandler.DetermineRowAndColumnProperties();
            numberOfRows = rowsAndColumnsHandler.numberOfRows;
            numberOfColumns = rowsAndColumnsHandler.numberOfColumns;
            numberOfTextRows = rowsAndColumnsHandler.numberOfTextRows;
            numberOfSeries = rowsAndColumnsHandler.numberOfSeries;
            orientation = rowsAndColumnsHandler.categoriesLocation;
            dateCategories = rowsAndColumnsHandler.dateCategories;
        }


        private void SetArrayTypes()
        {
            var seriesArrayLength = rowsAndColumnsHandler.seriesArray.Length;

            var seriesColumnFactory = new SeriesColumnFactory(this.fullSelection, this.orientation, this.chartTask, this.chartOptions, this.numberOfTextRows, this.style, AddinModule.CurrentInstance.scenarioAliases, this.data);

            // Indexes are 1-based to match Excel's Columns and Rows indexers, and each index takes
            // exactly one branch; anything that is neither a series nor a class is treated as
            // categories.
            for (int i = 1; i <= seriesArrayLength; i++)
            {
                if (rowsAndColumnsHandler.IsSeries(i))
                {
                    ParseSeries(seriesColumnFactory, i, numberOfSeries);
                }
                else if (rowsAndColumnsHandler.IsCategoriesClass(i))
                {
                    ParseCategoryClass(i);
                }
                else
                {
                    ParseCategory(i);
                }
            }
        }

        private void ParseSeries(SeriesColumnFactory seriesColumnFactory, int currentDataItem, int seriesCount)
        {
            // The factory can return null, and such indexes are skipped, so series.Count can end
            // up smaller than numberOfSeries.
            var seriesColumn = seriesColumnFactory.GetSeriesColumn(currentDataItem, seriesCount);
            if (seriesColumn != null)
            {
                series.Add(seriesColumn);

                if (rowsAndColumnsHandler.titlePresentOutsideOfSeriesColumn)
                {
                    // The title is taken from the top-left cell, falling back to the cell beside
                    // it when that one is empty or only whitespace.
                    Range seriesTitle = fullSelection.Cells[1, 1];
                    if (seriesTitle.Value2 == null || string.IsNullOrEmpty(seriesTitle.Value2.ToString().Trim()))
                    {
                        seriesTitle = fullSelection.Cells[1, 2];
                    }
                    seriesColumn.AddSeriesClassOutsideOfSeries(seriesTitle);
                }
            }
        }

        private void ParseCategory(int index)
        {
            Range categoriesRange;
            Range sourceRange;

            if (orientation == CategoriesLocation.Columns)
            {
                Range categoryColumn = fullSelection.Columns[index];
                // With numberOfTextRows = 2, row 2 of this column is the header cell and rows 3
                // through numberOfRows hold the category values.
                categoriesRange = numberOfTextRows == 0 ? null : categoryColumn.Rows[numberOfTextRows];
                sourceRange = fullSelection.Range[categoryColumn.Cells[numberOfTextRows + 1, 1], categoryColumn.Cells[numberOfRows, 1]];
                // Shifts the range as if the selection began at A1; for a selection starting at
                // C5, a range at C7 moves by (-4, -2) to A3.
                sourceRange = sourceRange.Offset[-fullSelection.Row + 1, -fullSelection.Column + 1];
            }
            else
            {
                Range categoryRow = fullSelection.Rows[index];
                categoriesRange = numberOfTextRows == 0 ? null : categoryRow.Columns[numberOfTextRows];
                sourceRange = fullSelection.Range[categoryRow.Cells[1, numberOfTextRows + 1], categoryRow.Cells[1, numberOfColumns]];
                sourceRange = sourceRange.Offset[-fullSelection.Row + 1, -fullSelection.Column + 1];
            }

            categories = new CategoriesColumn(categoriesRange, sourceRange);
        }

        private void ParseCategoryClass(int index)
        {
            Range classRange;

            if (orientation == CategoriesLocation.Columns)
            {
                Range categoryColumn = fullSelection.Columns[index];
                // Unlike ParseCategory, no header cell is kept; only the value part of the row or
                // column forms the class.
                classRange = fullSelection.Range[categoryColumn.Rows[numberOfTextRows + 1], categoryColumn.Rows[numberOfRows]];
                classRange = classRange.Offset[-fullSelection.Row + 1, -fullSelection.Column + 1];
            }
            else
            {

                Range categoryRow = fullSelection.Rows[index];
                classRange = fullSelection.Range[categoryRow.Columns[numberOfTextRows + 1], categoryRow.Columns[numberOfColumns]];
                classRange = classRange.Offset[-fullSelection.Row + 1, -fullSelection.Column + 1];
            }

            // Only the first two class items are kept, and any further ones are ignored.
            if (categoryClass1 == null)
            {
                categoryClass1 = new CategoriesColumn(string.Empty, classRange);
            }
            else if (categoryClass2 == null)
            {
                categoryClass2 = new CategoriesColumn(string.Empty, classRange);
            }
        }

        private void DetermineNumberOfCharts()
        {
            Dictionary<string, int> headers = CountHeaderOccurences();

            // Every branch below overwrites this starting value.
            numberOfCharts = int.MinValue;

            if (NoHeaders(headers))
            {
                if (ShouldUseHeaderAsChartTitles())
                {
                    // One chart per series, with each series header serving as a chart title.
                    numberOfCharts = series.Count;
                }
                else
                {
                    // Series are grouped by the default column count using integer division; 7
                    // series with a default of 3 give 2 charts, and 2 series with a default of 3
                    // give 0, which makes CreateVisualizationsData throw NoDataFound.
                    numberOfCharts = series.Count / ChartHelpers.GetDefaultNumberOfColumns(chartTask, chartOptions, series.Count);
                }
            }
            else
            {
                // With headers {A:1, B:1, C:1} and a single-structure or waterfall setup, there
                // are 3 charts; otherwise the largest repeat count wins, so {A:2, B:2, C:1} gives
                // 2.
                numberOfCharts = SingleStructureMultiples(headers) ? headers.Values.Count : headers.Values.Max();
            }
        }

        private bool ShouldUseHeaderAsChartTitles()
        {
            return MultipleVariance() || SingleStructureAndTimeMultiples() || StructureContribution();
        }

        private bool SingleStructureAndTimeMultiples()
        {
            return (StructureSingle() || TimeSingle()) && series.Count > 1;
        }

        private bool MultipleVariance()
        {
            return series.Count > 2 && ChartHelpers.IsVarianceChart(chartTask, chartOptions);
        }

        private bool StructureContribution()
        {
            // True only when the task is the enum's default value and no options are set.
            return chartTask == default(ChartTask) && chartOptions == ChartOptions.None;
        }

        private bool SingleStructureMultiples(Dictionary<string, int> headers)
        {
            return (StructureSingle() || WaterfallStructure()) && MultipleNonRepeatingHeaders(headers);
        }

        private static bool MultipleNonRepeatingHeaders(Dictionary<string, int> headers)
        {
            if (headers.Count > 1)
            {
                // True when there are at least two distinct headers and each appears exactly once.
                return headers.Values.All(value => value == 1);
            }
            return false;
        }

        private bool TimeSingle()
        {
            return chartTask == ChartTask.Structure && chartOptions == ChartOptions.Single && chartOrientation == ChartOrientation.Horizontal;
        }

        private bool StructureSingle()
        {
            return chartTask == ChartTask.Structure && chartOptions == ChartOptions.Single && chartOrientation == ChartOrientation.Vertical;
        }

        private bool WaterfallStructure()
        {
            return StructureContribution() && chartOrientation == ChartOrientation.Vertical;
        }

        private Dictionary<string, int> CountHeaderOccurences()
        {
            Dictionary<string, int> headers = new Dictionary<string, int>();

            foreach (var item in series)
            {
                // Empty headers are never added, so the tally skips them; the headers A, A, empty,
                // B give {A:2, B:1}.
                if (headers.ContainsKey(item.header))
                {
                    int times;
                    // The count is incremented by removing the entry and adding it back with the
                    // value plus one.
                    headers.TryGetValue(item.header, out times);
                    headers.Remove(item.header);
                    headers.Add(item.header, times + 1);
                }
                else if (!string.IsNullOrEmpty(item.header))
                {
                    headers.Add(item.header, 1);
                }
            }

            return headers;
        }

        private static bool NoHeaders(Dictionary<string, int> headers)
        {
            int value;
            // True for an empty tally or for one whose only key is the empty string.
            return headers.Count == 0 || (headers.Count == 1 && headers.TryGetValue(string.Empty, out value));
        }

        private void CreateVisualizationsData()
        {
            // This check also guards the division just below against a zero divisor.
            if (numberOfCharts == 0)
            {
                throw new InsertionException(Notifications.NoDataFound);
            }

            // Integer division, so 7 series over 2 charts give 3 series per chart.
            var seriesPerChartCount = series.Count / numberOfCharts;

            // A lone series always yields exactly one chart, whatever count was computed.
            if (series.Count == 1)
            {
                numberOfCharts = 1;
            }

            int currentSerieColumn = 0;

            // The title outside the series columns is passed on only when a single chart is
            // produced.
            bool titleOutsideOfSeriesColumn = (numberOfCharts == 1 && rowsAndColumnsHandler.titlePresentOutsideOfSeriesColumn);

            for (int chartNumberCounter = 0; chartNumberCounter < numberOfCharts; chartNumberCounter++)
            {
                // This local shadows the data field holding the in-memory cell values.
                var data = VisualizationDataFactory.Create(chartTask, chartOptions, seriesPerChartCount, orientation, dateCategories);

                // Each call returns the series index where the next chart should start, so
                // successive charts take consecutive series from the shared list.
                currentSerieColumn = data.SetCurrentVisualizationData(categories, categoryClass1, categoryClass2, currentSerieColumn, series, titleOutsideOfSeriesColumn);

                visualizationsData.Add(data);
            }
        }
    }
}
