using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System.Drawing;
using MimeRo.Helpers;
using MimeRo.VisualizationLogic;
using Point = Microsoft.Office.Interop.Excel.Point;
using Chart = MimeRo.VisualizationLogic.Chart;
using ChartFormat = Microsoft.Office.Interop.Excel.ChartFormat;
using LineFormat = Microsoft.Office.Interop.Excel.LineFormat;
using ColorFormat = Microsoft.Office.Interop.Excel.ColorFormat;

namespace MimeRo.src.VisualizationLogic.DifferenceHighlight
{
    /// <summary>
    /// Draws each variance as a line with one arrowhead instead of a marker, with the direction set
    /// by the inverted flag.
    /// </summary>
    class DifferenceHighlightArrowFormatter : DifferenceHighlightFormatter
    {
        /// <summary>
        /// Points of weight for the variance arrow line; the arrowhead size follows this weight.
        /// </summary>
        public const int LINE_WEIGHT = 2;

        private MsoArrowheadStyle arrowHeadStyle;

        /// <summary>
        /// Creates the DifferenceHighlightArrowFormatter instance responsible for the 
        /// arrow difference highlight chart formatting.
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="arrowHeadStyle"></param>
        public DifferenceHighlightArrowFormatter(Chart chart, MsoArrowheadStyle arrowHeadStyle) : base(chart)
        {
            this.arrowHeadStyle = arrowHeadStyle;
        }

        /// <summary>
        /// Formats the line connector of the chart
        /// </summary>
        /// <param name="point"></param>
        protected override void FormatLineConnector(Point point)
        {
            ChartFormat chartFormat = null;
            LineFormat lineFormat = null;
            ColorFormat colorFormat = null;
            try
            {
                chartFormat = point.Format;
                lineFormat = chartFormat.Line;
                // show the normal line connector as a thin, faint line
                lineFormat.Visible = MsoTriState.msoTrue;
                // A 0.25 pt line at 70% transparency keeps the connector visible but behind the
                // arrows.
                lineFormat.Weight = 0.25f;
                lineFormat.Transparency = 0.7f;
                colorFormat = lineFormat.ForeColor;
                // Color.ToArgb packs alpha into the high byte, so the value given to RGB carries
                // that byte as well.
                colorFormat.RGB = Color.Black.ToArgb();
                point.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
            }
            finally
            {
                // The COM objects are released in reverse order of access, and also when a
                // property set throws.
                MimeRo.Helpers.Helpers.ReleaseComObject(colorFormat);
                MimeRo.Helpers.Helpers.ReleaseComObject(lineFormat);
                MimeRo.Helpers.Helpers.ReleaseComObject(chartFormat);
            }
        }

        /// <summary>
        /// Formats the chart marker
        /// </summary>
        /// <param name="point"></param>
        protected override void FormatMarker(Point point)
        {
            point.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
        }

        /// <summary>
        /// Formats the chart markers for the data points placed on the difference highlight axis
        /// </summary>
        /// <param name="point"></param>
        /// <param name="normalColor"></param>
        /// <param name="invertedColor"></param>
        /// <param name="invertedArrows"></param>
        protected override void FormatDifferenceVariance(Point point, Color normalColor, Color invertedColor, bool invertedArrows)
        {
            ChartFormat chartFormat = null;
            LineFormat lineFormat = null;
            ColorFormat colorFormat = null;
            try
            {
                chartFormat = point.Format;
                lineFormat = chartFormat.Line;
                // show it
                lineFormat.Visible = MsoTriState.msoTrue;
                // thicker line
                lineFormat.Weight = LINE_WEIGHT;
                colorFormat = lineFormat.ForeColor;
                // LineStyle, Weight are resposibile for how the arrow shape looks
                if (invertedArrows)
                {
                    // For inverted arrows the head goes at the start of the segment, so the arrow
                    // points the other way and takes the inverted color.
                    lineFormat.BeginArrowheadStyle = arrowHeadStyle;
                    lineFormat.EndArrowheadStyle = MsoArrowheadStyle.msoArrowheadNone;
                    colorFormat.RGB = invertedColor.ToArgb();
                }
                else
                {
                    // The opposite end is set to no arrowhead so a style left over from an earlier
                    // pass cannot give a double-headed arrow.
                    lineFormat.EndArrowheadStyle = arrowHeadStyle;
                    lineFormat.BeginArrowheadStyle = MsoArrowheadStyle.msoArrowheadNone;
                    colorFormat.RGB = normalColor.ToArgb();
                }
            }
            finally
            {
                MimeRo.Helpers.Helpers.ReleaseComObject(colorFormat);
                MimeRo.Helpers.Helpers.ReleaseComObject(lineFormat);
                MimeRo.Helpers.Helpers.ReleaseComObject(chartFormat);
            }
        }
    }
}
