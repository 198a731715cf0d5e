/*
 * Formats the Excel chart points that draw a difference highlight: a thin connector line, a circle
 * marker and a thick coloured variance line. Each override fetches the point's Format, Line and,
 * where needed, ForeColor COM objects and releases them in a finally block, inner objects first,
 * so they are freed even if a property set throws. Sizes come from the two constants below.
 */
using MimeRo.Helpers;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using ColorFormat = Microsoft.Office.Interop.Excel.ColorFormat;

namespace MimeRo.VisualizationLogic.DifferenceHighlight
{
    internal class DifferenceHighlightLineFormatter : MimeRo.src.VisualizationLogic.DifferenceHighlight.DifferenceHighlightFormatter
    {
        public const int LINE_WEIGHT = 4;
        public const int MARKER_SIZE = 5;
        public DifferenceHighlightLineFormatter(Chart chart) : base(chart)
        {
        }

        protected override void FormatLineConnector(Microsoft.Office.Interop.Excel.Point point)
        {
            ChartFormat format  = null;
            LineFormat line = null;
            ColorFormat foreColor = null;

            try
            {
                format = point.Format;
                line = format.Line;
                line.Visible = MsoTriState.msoTrue;
                // Joins the ends with a visible, opaque 0.25 pt line and no marker.
                line.Weight = 0.25f;
                line.Transparency = 0;
                foreColor = line.ForeColor;
                point.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(foreColor);
                Helpers.Helpers.ReleaseComObject(line);
                Helpers.Helpers.ReleaseComObject(format);
            }
        }

        protected override void FormatMarker(Point point)
        {
            ChartFormat format = null;
            LineFormat line = null;

            try
            {
                // The point's line is hidden so only the marker shows.
                format = point.Format;
                line = format.Line;
                line.Weight = 1;
                line.Visible = MsoTriState.msoFalse;
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(line);
                Helpers.Helpers.ReleaseComObject(format);
            }

            point.MarkerSize = MARKER_SIZE;
            point.MarkerStyle = XlMarkerStyle.xlMarkerStyleCircle;
            // Marker colours are OLE colour values from ColorTranslator.ToOle: a white outline
            // around a black fill.
            point.MarkerForegroundColor = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.White);
            point.MarkerBackgroundColor = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black); 
        }

        protected override void FormatDifferenceVariance(Point point, System.Drawing.Color normalColor, System.Drawing.Color invertedColor, bool invertedArrows)
        {
            ChartFormat format = null;
            LineFormat line = null;
            ColorFormat foreColor = null;
            try
            {
                format = point.Format;
                line = format.Line;
                line.Visible = MsoTriState.msoTrue;
                line.Weight = LINE_WEIGHT;
                foreColor = line.ForeColor;
                // invertedColor is used when invertedArrows is set, otherwise normalColor;
                // arrowheads are cleared at both ends so the line stays plain.
                foreColor.RGB = invertedArrows ? invertedColor.ToArgb() : normalColor.ToArgb();
                line.EndArrowheadStyle = MsoArrowheadStyle.msoArrowheadNone;
                line.BeginArrowheadStyle = MsoArrowheadStyle.msoArrowheadNone;
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(foreColor);
                Helpers.Helpers.ReleaseComObject(line);
                Helpers.Helpers.ReleaseComObject(format);
            }
        }
    }
}
