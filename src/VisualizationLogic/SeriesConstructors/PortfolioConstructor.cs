/*
 * Adds series with bubble sizes to an Excel chart through the SeriesCollection that the
 * Constructor base provides. AddSeries takes cell ranges, fills each series with the given color,
 * draws a white outline and labels it with its series name. AddMaxSeries takes plain strings for
 * every value and hides the fill.
 */
using System;
using Microsoft.Office.Interop.Excel;
using System.Drawing;

namespace MimeRo.VisualizationLogic.SeriesConstructors
{
    class PortfolioConstructor : Constructor
    {
        public PortfolioConstructor(string name, Microsoft.Office.Interop.Excel.Chart chart) : base(name, chart)
        {
        }
        public void AddSeries(string seriesName, Microsoft.Office.Interop.Excel.Range xValue, Microsoft.Office.Interop.Excel.Range value, Microsoft.Office.Interop.Excel.Range bubbleSize, Color color)
        {
            Series serie = SeriesCollection.NewSeries();
            serie.Name = seriesName;
            serie.XValues = xValue;
            serie.Values = value;
            // Without a Size column the series keeps the bubble size the new series starts with.
            if (bubbleSize != null)
            {
                serie.BubbleSizes = bubbleSize;
            }
            serie.Format.Fill.ForeColor.RGB = color.ToArgb();
            serie.Format.Line.Visible = Microsoft.Office.Core.MsoTriState.msoTrue;
            // The outline is always drawn in white, whatever fill color is passed.
            serie.Format.Line.ForeColor.RGB = Color.White.ToArgb();
            serie.Format.Line.ForeColor.TintAndShade = 0f;
            serie.Format.Line.Transparency = 0f;

            // Data labels are first created showing values, then switched to show the series name
            // instead, centered on each point.
            serie.ApplyDataLabels(XlDataLabelsType.xlDataLabelsShowValue, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            serie.DataLabels(Type.Missing).ShowValue = false;
            serie.DataLabels(Type.Missing).ShowSeriesName = true;
            serie.DataLabels(Type.Missing).Position = XlDataLabelPosition.xlLabelPositionCenter;

        }

        public void AddMaxSeries(string seriesName, string xValue, string yValue, string bubbleSize)
        {
            Series serie = SeriesCollection.NewSeries();
            serie.Name = seriesName;
            serie.XValues = xValue;
            serie.Values = yValue;
            // Unlike AddSeries, the bubble size is assigned without a null check.
            serie.BubbleSizes = bubbleSize;
            // Only the fill is hidden; the line and labels are left as the new series starts with
            // them.
            serie.Format.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;

        }
    }
}
