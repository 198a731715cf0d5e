/*
 * Registers worksheet names backed by UDF formulas and adds scatter series that read them, to draw
 * a numbered difference highlight with absolute and relative labels on an Excel chart. Names are
 * defined as Name plus a Difference{index} suffix and later referenced through chartPrefix plus
 * the same suffix. SetDifferenceHighlightNames has to run before AddDifferenceHighlightSeries and
 * AddDifferenceLabelsSeries, because the series formulas point at names it creates. Each interop
 * object fetched here is released in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using Series = Microsoft.Office.Interop.Excel.Series;
using Style = MimeRo.Standards.Style;
using WorksheetHelpers = MimeRo.Helpers.WorksheetHelpers;

namespace MimeRo.VisualizationLogic.SeriesConstructors
{
    public class DifferenceHighlightConstructor : Constructor
    {
        /// <summary>
        /// Provides the highlight model, the values column reference and the connector width, and
        /// performs the value and label steps between this class's own name definitions.
        /// </summary>
        private readonly Chart zebraChart;

        /// <summary>
        /// The Chart type of zebraChart is the one offering the highlight methods used below, not
        /// the interop Chart, which is why the first parameter spells out the interop type in full.
        /// </summary>
        public DifferenceHighlightConstructor(string name, Microsoft.Office.Interop.Excel.Chart chart, Chart zebraChart) : base(name, chart)
        {
            this.zebraChart = zebraChart;
        }

        public void SetDifferenceHighlightNames(ShowDifferenceLabel showDifferenceLabel, int index, bool useMax)
        {
            // The order matters: each step defines worksheet names that later formulas refer to,
            // e.g. X values use Difference{index}CalculatedIndex1 and the label Y uses
            // Difference{index}Y1. useMax is the offset switch: the bracket and its label go three
            // columns past the data instead of one.
            AddOrSetDifferenceHighlightParameters(index);
            SetDifferenceXValues(index, useMax);
            zebraChart.SetDifferenceHighlightValues(index);
            AddDifferenceYValues(index);
            SetDifferenceHighlightLabelValues(index, useMax);
            zebraChart.SetDifferenceHighlightLabel(index);
        }

        public void AddOrSetDifferenceHighlightParameters(int index)
        {
            // Creates or updates the per-index names, such as Difference{index}CalculatedIndex1
            // and Difference{index}Y1, that the later formulas refer to.
            zebraChart.GetDifferenceHighlight(index).AddNames(index);
        }

        public void SetDifferenceXValues(int index, bool shouldOffset)
        {
            // The arguments are positional for the DifferenceX UDF; with index 2 and shouldOffset
            // true, the last two arguments are "2" and "1", since Convert.ToInt16(true) is 1. The
            // width uses the add-in's current number format so the literal fits the formula's
            // locale.
            List<string> ranges = new List<string>
            {
                zebraChart.GetDifferenceHighlightValuesColumn(),
                chartPrefix + string.Format("Difference{0}CalculatedIndex1", index),
                chartPrefix + string.Format("Difference{0}CalculatedIndex2", index),
                zebraChart.GetDifferenceConnectorColumnWidth().ToString(AddinModule.CurrentInstance.CurrentNumberFormatInfo),
                index.ToString(CultureInfo.InvariantCulture),
                Convert.ToInt16(shouldOffset).ToString(CultureInfo.InvariantCulture)
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + string.Format("Difference{0}X", index), "DifferenceX", ranges, "");
        }

        private void AddDifferenceYValues(int index)
        {
            List<string> ranges = new List<string>
            {
                chartPrefix + string.Format("Difference{0}Y1", index),
                chartPrefix + string.Format("Difference{0}Y2", index)
            };
            // Pairs the two endpoint names, so the highlight series gets its Y values from both
            // ends of the difference.
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + string.Format("Difference{0}Y", index), "DifferenceY", ranges, "");
        }

        public void SetDifferenceHighlightLabelValues(int index, bool shouldOffsetDifferenceHighlight)
        {
            // Sends the offset flag as a literal "1" or "0", matching the value
            // SetDifferenceXValues produces from its bool.
            List<string> ranges = new List<string>
            {
                zebraChart.GetDifferenceHighlightValuesColumn(),
                chartPrefix + string.Format("Difference{0}Y1", index),
                chartPrefix + string.Format("Difference{0}Y2", index),
                shouldOffsetDifferenceHighlight ? "1" : "0"
            };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + string.Format("Difference{0}LabelY", index), "DifferenceLabelY", ranges, "");
        }

        public void AddDifferenceHighlightSeries(int index)
        {
            // Starts as null so the finally block has something to release, whether or not adding
            // the series succeeds.
            Series series = null;
            try
            {
                series = ChartHelpers.AddSeriesUDF(SeriesCollection, string.Format("Difference{0}", index), chartPrefix + string.Format("Difference{0}Y", index), XlAxisGroup.xlPrimary);
                series.ChartType = XlChartType.xlXYScatter;
                // X values are set only after the series becomes a scatter chart, which is the
                // type that takes separate X values.
                series.XValues = chartPrefix + string.Format("Difference{0}X", index);
            } finally
            {
                Helpers.Helpers.ReleaseComObject(series);
            }
        }

        public void AddDifferenceLabelsSeries(int index, Style style)
        {
            // Both label series share the Y name Difference{index}LabelY. They differ only in
            // series name, which also selects their X values name, and in the relative flag, which
            // chooses italics.
            AddDifferenceLabelSeries(string.Format("Difference{0}AbsoluteLabel", index), string.Format("Difference{0}LabelY", index), false, style);
            AddDifferenceLabelSeries(string.Format("Difference{0}RelativeLabel", index), string.Format("Difference{0}LabelY", index), true, style);
        }

        private void AddDifferenceLabelSeries(string seriesName, string seriesValues, bool relative, Style style)
        {
            Series series = null;
            try
            {
                series = ChartHelpers.AddSeriesUDF(SeriesCollection, seriesName, chartPrefix + seriesValues, XlAxisGroup.xlPrimary);
                series.ChartType = XlChartType.xlXYScatter;
                series.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
                // The X values name equals the series name, so a worksheet name such as
                // Difference{index}AbsoluteLabel must already exist.
                series.XValues = chartPrefix + seriesName;
                // Offset 0 leaves these labels where FormatDataLabels places them.
                FormatDifferenceDataLabels(relative, series, 0, style);
            } finally
            {
                Helpers.Helpers.ReleaseComObject(series);
            }
        }

        public void FormatDifferenceDataLabels(bool relative, Series series, int offset, Style style)
        {
            // Labels must be switched on before DataLabels() returns a collection to format.
            series.HasDataLabels = true;
            DataLabels labels = null;
            DataLabel label = null;
            try
            {
                labels = series.DataLabels() as DataLabels;
                // The label text shows the category, meaning the X values name, and hides the Y
                // value, which only places the label.
                labels.ShowCategoryName = true;
                labels.ShowValue = false;
                var isItalic = relative ? style.italicRelativeLabels : style.labelsFontSettings.IsItalic;
                ChartHelpers.FormatDataLabels(series, isItalic, style.labelsFontSettings.IsBold, 0, 0, true);
                //In case of a custom highlight with format we need to position the label for offset from column tops
                try
                {
                    // Only the last label, at 1-based Count, moves. With offset 5 its Top grows by
                    // 5 points, shifting it down.
                    label = labels.Item(labels.Count);
                    if (offset != 0)
                        label.Top = label.Top + offset;
                } finally
                {
                    Helpers.Helpers.ReleaseComObject(label);
                }
            } finally
            {
                Helpers.Helpers.ReleaseComObject(labels);
            }
        }
    }
}
