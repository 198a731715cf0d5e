/*
 * Fills series, shapes, markers and cell ranges with the plain scenario color, using the shared
 * base helpers for series fill and border.
 */
using System.Drawing;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;

namespace MimeRo.Standards.Pattern
{
    public sealed class SolidColor : StyleApplicator
    {
        protected override void ApplyToSeries(Series series, Color color, Scenario scenario, bool applyToFillBorder)
        {
            ApplyColorToFill(series, color);
            ApplyColorToBorder(series, color, scenario, applyToFillBorder);
        }

        public override void ApplyToShape(Shape shape, Color color, float border)
        {
            shape.Fill.Solid();
            shape.Fill.ForeColor.RGB = color.ToArgb();
            shape.Line.Visible = MsoTriState.msoFalse;
            shape.Shadow.Visible = MsoTriState.msoFalse;
        }

        /// <summary>
        /// Marker foreground and background share one color, and a visible outline is drawn only
        /// when the scenario's border is positive.
        /// </summary>
        protected override void ApplyToMarkers(Series series, Color color, Scenario scenario)
        {
            series.Format.Fill.Solid();
            series.MarkerForegroundColor = color.ToArgb();
            series.MarkerBackgroundColor = color.ToArgb();

            // The legacy Border line style is set to none so it does not draw a second outline on
            // top of the formatted line.
            if (scenario.border > 0)
            {
                series.Format.Line.Visible = MsoTriState.msoCTrue;
                series.Format.Line.Weight = scenario.border;
                series.Format.Line.ForeColor.RGB = color.ToArgb();
                series.Border.LineStyle = XlLineStyle.xlLineStyleNone;
            }
            else
            {
                series.Format.Line.Weight = 0;
                series.Format.Line.Visible = MsoTriState.msoFalse;
            }
        }

        public override void ApplyToRange(Range range, Scenario scenario)
        {
            //no border for solid fill
            range.Interior.Color = scenario.color.ToArgb();
            SetScenarioText(range, scenario);
        }
    }
}
