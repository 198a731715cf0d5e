/*
 * Holds the data for a part-to-whole chart, either built fresh through the base class or rebuilt
 * from a chart already on the sheet by looking up the worksheet names tied to each of its series.
 * SetSeries takes one chart's columns from a shared column list, keeps at most eight and returns
 * where the next chart's columns begin, so repeated calls walk the list chart by chart.
 */
namespace MimeRo.DataParsing.VisualizationData.ChartDataHandlers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Office.Interop.Excel;

    using MimeRo.DataParsing.ColumnTypes;
    using MimeRo.Forms;
    using MimeRo.Helpers;
    using MimeRo.VisualizationLogic;

    using Range = Microsoft.Office.Interop.Excel.Range;

    internal class VisualizationDataPartWhole : VisualizationData
    {
        public VisualizationDataPartWhole(int columnsPerChart, VisualizationDataOrganizer.CategoriesLocation orientation, bool dateCategories, ChartOptions chartoptions)
            : base(columnsPerChart, orientation, dateCategories, chartoptions) { }

        /// <summary>
        /// Rebuilds the series of an existing chart: for each series key containing "Series", the
        /// values come from the name VI{id}_{key} and, when a name with a Header suffix exists, the
        /// header cells come from that name too.
        /// </summary>
        public VisualizationDataPartWhole(Dictionary<string, string> properties, PartToWholeChart chart)
            : base(properties)
        {
            series = new List<SeriesColumn>();
            foreach (KeyValuePair<string, Series> keyValuePair in chart.GetSeries())
            {
                try
                {
                    string seriesName = keyValuePair.Key;

                    if (seriesName.Contains("Series"))
                    {
                        Name seriesNameRange = WorksheetHelpers.GetNameFromActiveWorksheet($"VI{chart.id}_{seriesName}");
                        Name seriesHeaderNameRange = WorksheetHelpers.GetNameFromActiveWorksheet($"VI{chart.id}_{seriesName}Header");

                        Range valuesRange = seriesNameRange.RefersToRange;
                        if (seriesHeaderNameRange != null)
                        {
                            // The header text is set to the series key itself.
                            SeriesColumn seriesColumn =
                                new SeriesColumn(seriesHeaderNameRange.RefersToRange, valuesRange, chart.Style)
                                {header = seriesName};
                            this.series.Add(seriesColumn);
                        }
                        else
                        {
                            this.series.Add(new SeriesColumn(null, valuesRange, chart.Style));
                        }
                    }
                    else 
                    {
                        PartToWholeChart.IsLegendSeries(seriesName);
                    }
                }
                finally
                {
                    // Each Series COM object from GetSeries is released here, even when a name
                    // lookup throws.
                    Helpers.ReleaseComObject(keyValuePair.Value);
                }
            }
        }

        protected override int SetSeries(int nextSeries,
            List<SeriesColumn> seriesColumns)
        {
            CurrentChartSeries = GetCurrentChartSeries(nextSeries, seriesColumns);

            // default without headers and series class
            if (IsSeriesClassPresent())
            {
                SetTitle();
            }

            // A non-empty header on the first column of this chart marks the chart as having
            // headers; nothing here sets HasHeaders back to false.
            if (seriesColumns[nextSeries].header != string.Empty)
            {
                HasHeaders = true;
            }

            // The warning appears on every call with more than eight columns, so once per chart.
            if (columnsPerChart > 8)
            {
                new MessageBox("Part-to-Whole analysis supports up to 8 series, only first 8 rows of data will be presented.").ShowDialog();
            }
            for (int i = 0, supportFor = Math.Min(8, columnsPerChart); i < supportFor; i++)
            {
                // Appends to series rather than replacing it. Example: with 10 columns per chart
                // starting at 0, columns 0..7 are added and 10 is returned, skipping 8 and 9.
                this.series.Add(seriesColumns[nextSeries++]);
            }
            // Skips the columns past the eighth so the returned index is the first column of the
            // next chart; with eight or fewer columns this adds zero.
            nextSeries += columnsPerChart - Math.Min(8, columnsPerChart);

            return nextSeries;
        }
    }
}
