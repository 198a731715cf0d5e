/*
 * Works like the solid-color applicator, but every color is first passed through
 * StyleHelpers.GetLighterColor, including line series, which get their own ApplyToLine override.
 */
using System.Drawing;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;


namespace MimeRo.Standards.Pattern
{
    sealed internal class SolidColorLighter : StyleApplicator
    {
        protected override void ApplyToSeries(Series series, Color color, Scenario scenario, bool applyToFillBorder)
        {
            // The same lightened color is used for both fill and border, so the border matches the
            // fill's lighter shade.
            Color lightColor = StyleHelpers.GetLighterColor(color);

            ApplyColorToFill(series, lightColor);
            ApplyColorToBorder(series, StyleHelpers.GetLighterColor(color), scenario, applyToFillBorder);
        }

        /// <summary>
        /// The line pattern is applied before the color and weight, and the line is made visible
        /// first so those settings show.
        /// </summary>
        protected override void ApplyToLine(Series series, Color color, float lineWeight, Scenario.LinePattern linePattern)
        {
            series.Format.Line.Visible = MsoTriState.msoTrue;
            ApplyLineFormatToSeries(series, linePattern);
            series.Format.Line.ForeColor.RGB = StyleHelpers.GetLighterColor(color).ToArgb();
            series.Format.Line.Weight = lineWeight;
        }

        public override void ApplyToShape(Shape shape, Color color, float border)
        {
            shape.Fill.Solid();
            shape.Fill.ForeColor.RGB = StyleHelpers.GetLighterColor(color).ToArgb();
            shape.Line.Visible = MsoTriState.msoFalse;
            shape.Shadow.Visible = MsoTriState.msoFalse;
        }

        protected override void ApplyToMarkers(Series series, Color color, Scenario scenario)
        {
            series.MarkerForegroundColor = StyleHelpers.GetLighterColor(color).ToArgb();
            series.MarkerBackgroundColor = StyleHelpers.GetLighterColor(color).ToArgb();

            // A border of zero or less sets the weight to 0 and hides the line instead of leaving
            // an old outline behind.
            if (scenario.border > 0)
            {
                series.Format.Line.Visible = MsoTriState.msoCTrue;
                series.Format.Line.Weight = scenario.border;
                series.Format.Line.ForeColor.RGB = StyleHelpers.GetLighterColor(color).ToArgb();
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
            // Only the fill is lightened here; SetScenarioText then writes the scenario's text
            // into the range.
            range.Interior.Color = StyleHelpers.GetLighterColor(scenario.color).ToArgb();
            SetScenarioText(range, scenario);
        }
    }
}
