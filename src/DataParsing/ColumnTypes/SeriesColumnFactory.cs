/*
 * Turns one row or column of an Excel selection into a SeriesColumn for charting, or rejects it.
 * GetSeriesColumn locates the slice through GetCurrentData, splits it into leading text lines
 * (header and title) and a numeric series range, and returns null when the series holds any
 * non-blank text. Orientation decides whether slices are columns or rows. The text-line count
 * decides whether a header, a title or neither is read.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRo.DataParsing.VisualizationData;
using MimeRo.Helpers;
using MimeRo.Standards;
using MimeRo.VisualizationLogic;
using Style = MimeRo.Standards.Style;

namespace MimeRo.DataParsing.ColumnTypes
{
    public class SeriesColumnFactory
    {
        /// <summary>
        /// The dimensions of sourceData. They give the last index of every series range, so series
        /// run to the end of the source block.
        /// </summary>
        private readonly int numberOfRows;
        private readonly int numberOfColumns;
        private readonly Range selectionRange;
        private readonly VisualizationDataOrganizer.CategoriesLocation orientation;
        private readonly int numberOfTextRows;
        private readonly Style style;
        private readonly ChartTask chartTask;
        private readonly List<string> aliases;
        private readonly ChartOptions chartOptions;

        /// <summary>
        /// sourceData is read only for its dimensions; its values are not stored.
        /// </summary>
        public SeriesColumnFactory(Range selectionRange, 
            VisualizationDataOrganizer.CategoriesLocation orientation, 
            ChartTask chartTask,
            ChartOptions chartOptions,
            int numberOfTextRows, 
            Style style,
            List<String> aliases, 
            object[,] sourceData)
        {
            this.aliases = aliases;
            this.chartTask = chartTask;
            this.style = style;
            this.numberOfTextRows = numberOfTextRows;
            this.orientation = orientation;
            this.selectionRange = selectionRange;
            this.chartOptions = chartOptions;
            this.numberOfRows = sourceData.GetLength(0);
            this.numberOfColumns = sourceData.GetLength(1);
        }

        /// <summary>
        /// Index is 1-based, following Excel collections. Returns null for a text-bearing slice, so
        /// callers must allow for a missing column.
        /// </summary>
        public SeriesColumn GetSeriesColumn(int index, int seriesCount)
        {
            var currentData = GetCurrentData(index);
            var seriesRange = GetSeriesRange(currentData);

            if (ContainsText(seriesRange))
            {
                return null;
            }
            else
            {
                // This check must come before GetSeriesHeader: with zero text lines the header
                // lookup would index cell 0.
                if (IsHeaderNotPresent())
                {
                    return new SeriesColumn(string.Empty, seriesRange);
                }

                var header = GetSeriesHeader(currentData);

                // With exactly one text line there is a header but no title line above it.
                if (IsTitleNotPresent())
                {
                    if (ShouldUseHeaderForTitle(header, seriesCount))
                    {
                        return new SeriesColumn(null, header, seriesRange, style);
                    }
                    else
                    {
                        return new SeriesColumn(header, seriesRange, style);
                    }
                }

                var title = GetSeriesTitle(currentData);

                return new SeriesColumn(header, title, seriesRange, style);
            }
        }

        /// <summary>
        /// With one area, the slice is taken directly. With several areas, the index runs through
        /// the areas in order. For example, with areas of 3 and 2 columns, index 5 fails 5 &lt;= 3
        /// in the first area, so the offset becomes 3; it then passes 5 &lt;= 5 in the second area
        /// and takes its column 2. If the index is past the last area, null is returned.
        /// </summary>
        private Range GetCurrentData(int index)
        {
            if (selectionRange.Areas.Count == 1)
            {
                var range = orientation == VisualizationDataOrganizer.CategoriesLocation.Columns
                    ? selectionRange.Columns[index]
                    : selectionRange.Rows[index];
                return (Range)range;
            }
            else
            {
                // Only the counter matching the orientation advances; the other stays 0.
                var currentIndex = 0;
                var currentRow = 0;
                Range range = null;

                foreach (Range area in selectionRange.Areas)
                {
                    if (orientation == VisualizationDataOrganizer.CategoriesLocation.Columns)
                    {
                        if (index <= currentIndex + area.Columns.Count)
                        {
                            range = (Range)area.Columns[index - currentIndex];
                            break;
                        }

                        currentIndex += area.Columns.Count;
                        continue;
                    }

                    if (index <= currentRow + area.Rows.Count)
                    {
                        range = (Range)area.Rows[index - currentRow];
                        break;
                    }

                    currentRow += area.Rows.Count;
                }

                return range;
            }
        }

        /// <summary>
        /// The range covers the cells after the text lines up to the source's last row or column.
        /// For example, with 2 text lines and 10 rows, it covers 3 to 10. The Offset shifts the
        /// result back by the selection's top row and left column, less one each.
        /// </summary>
        private Range GetSeriesRange(Range array)
        {
            if (orientation == VisualizationDataOrganizer.CategoriesLocation.Columns)
            {
                return selectionRange.Range[array.Rows[numberOfTextRows + 1], array.Rows[numberOfRows]]
                    .Offset[-selectionRange.Row + 1, -selectionRange.Column + 1];
            }
            else
            {
                return selectionRange.Range[array.Columns[numberOfTextRows + 1], array.Columns[numberOfColumns]]
                    .Offset[-selectionRange.Row + 1, -selectionRange.Column + 1];
            }
        }

        /// <summary>
        /// The header is the last text line. The title, when present, is the line just above it.
        /// </summary>
        private Range GetSeriesHeader(Range array)
        {
            return (Range)(orientation == VisualizationDataOrganizer.CategoriesLocation.Columns
                ? array.Cells[numberOfTextRows, 1]
                : array.Cells[1, numberOfTextRows]);
        }

        /// <summary>
        /// n is the slice length, since one dimension is 1. A single cell yields a scalar Value2,
        /// so it is read directly instead of indexed. Otherwise Value2 is indexed 1-based.
        /// Whitespace-only strings do not count as text.
        /// </summary>
        private bool ContainsText(Range seriesRange)
        {
            var n = Math.Max(seriesRange.Columns.Count, seriesRange.Rows.Count);
            for (var j = 1; j <= n; j++)
            {
                dynamic value;
                if (seriesRange.Count == 1)
                    value = seriesRange.Value2;
                else if (orientation == VisualizationDataOrganizer.CategoriesLocation.Columns)
                    value = seriesRange.Value2[j, 1];
                else
                    value = seriesRange.Value2[1, j];

                if (value is string && !string.IsNullOrWhiteSpace(value as string))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsHeaderNotPresent()
        {
            return numberOfTextRows == 0;
        }

        private bool IsTitleNotPresent()
        {
            // Two or more text lines are needed for a title above the header.
            return numberOfTextRows < 2;
        }

        /// <summary>
        /// The header is used as a title only when it has a value outside the alias list, and one
        /// of these holds: the chart is a structure chart, or it is a variance chart whose series
        /// count is not 2.
        /// </summary>
        private bool ShouldUseHeaderForTitle(Range header, int seriesCount)
        {
            return HeaderValuePresentAndNotScenarioAliases(header) && 
                (StructureChart() || VarianceMultiples(seriesCount) || StructureWaterfall());
        }

        private bool HeaderValuePresentAndNotScenarioAliases(Range header)
        {
            // The cell value is upper-cased before lookup, so the match depends on aliases being
            // stored in upper case.
            return header.Value2 != null && !aliases.Contains(header.Value2.ToString().ToUpper());
        }

        private bool StructureChart()
        {
            return chartTask == ChartTask.Structure;
        }

        private bool VarianceMultiples(int seriesCount)
        {
            return (ChartHelpers.IsVarianceChart(chartTask, chartOptions) && seriesCount != 2);
        }

        private bool StructureWaterfall()
        {
            return chartTask == ChartTask.Structure && chartOptions == ChartOptions.None;
        }

        private Range GetSeriesTitle(Range array)
        {
            return (Range)(orientation == VisualizationDataOrganizer.CategoriesLocation.Columns 
                ? array.Cells[numberOfTextRows - 1, 1] 
                : array.Cells[1, numberOfTextRows - 1]);
        }
    }
}
