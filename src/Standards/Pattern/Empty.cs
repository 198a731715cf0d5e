/*
 * Styles chart series, markers, shapes, cell ranges and semantic axes as outlines only, with no
 * colored fill. It is one StyleApplicator strategy, and PatternFactory returns it for the Empty
 * pattern.
 */
using System.Drawing;

using Microsoft.Office.Core;

using Microsoft.Office.Interop.Excel;

using MimeRo.Helpers;
using MimeRo.VisualizationLogic;

namespace MimeRo.Standards.Pattern
{
    sealed internal class Empty : StyleApplicator
    {
        protected override void ApplyToSeries(Series series, Color color, Scenario scenario, bool applyToFillBorder)
        {
            series.Format.Line.Visible = MsoTriState.msoTrue;

            // With no fill, a very bright outline could barely be seen, so colors whose
            // StyleHelpers.Brightness is over 230 are drawn with a darker version.
            if (StyleHelpers.Brightness(color) > 230)
            {
                series.Format.Line.ForeColor.RGB = StyleHelpers.GetDarkerColor(color).ToArgb();
            }
            else
            {
                series.Format.Line.ForeColor.RGB = color.ToArgb();
            }

            series.Format.Line.Weight = scenario.border;
            series.Format.Fill.Visible = MsoTriState.msoFalse;
        }
        public override void ApplyToShape(Shape shape, Color color, float border)
        {
            shape.Fill.Visible = MsoTriState.msoFalse;
            shape.Line.Visible = MsoTriState.msoCTrue;
            shape.Line.Weight = 3f;
            shape.Line.ForeColor.RGB = color.ToArgb();
        }

        protected override void ApplyToMarkers(Series series, Color color, Scenario scenario)
        {
            // Markers get a white solid fill inside a colored outline, so they read as hollow but
            // still hide what lies behind them.
            series.Format.Fill.Visible = MsoTriState.msoTrue;
            series.Format.Fill.Solid();
            series.Format.Fill.ForeColor.RGB = Color.White.ToArgb();
            series.Format.Line.Visible = MsoTriState.msoTrue;
            series.Format.Line.ForeColor.RGB = color.ToArgb();
            series.Format.Line.Weight = scenario.border;
            series.Border.LineStyle = XlLineStyle.xlLineStyleNone;
        }

        public override void ApplyToRange(Range range, Scenario scenario)
        {
            // Draws a medium outer border in the scenario color and then colors all inner borders
            // too, leaving the interior unfilled.
            range.BorderAround(XlLineStyle.xlContinuous, XlBorderWeight.xlMedium, XlColorIndex.xlColorIndexAutomatic, scenario.color.ToArgb());
            range.Borders.Color = scenario.color.ToArgb();
            SetScenarioText(range, scenario);
        }

        /// <summary>
        /// Paints the series with a three-band black, white, black gradient in the chart's
        /// direction and ignores the color argument. A null series is skipped.
        /// </summary>
        protected override void ApplyColorToSemanticAxis(Series series, Scenario scenario, ChartOrientation orientation, Color color)
        {
            int whiteRGB = Color.White.ToArgb();
            int blackRGB = Color.Black.ToArgb();

            if (series != null)
            {
                if (orientation == ChartOrientation.Vertical)
                {
                    series.Fill.TwoColorGradient(MsoGradientStyle.msoGradientVertical, 1);
                }
                else
                {
                    series.Fill.TwoColorGradient(MsoGradientStyle.msoGradientHorizontal, 1);
                }

                GradientStops gradientStops = series.Format.Fill.GradientStops;

                // Count is read again on every pass while stops are removed from index 1, because
                // Office collections start at 1.
                for (int i = 0; i < (gradientStops.Count - 2); i++)
                {
                    gradientStops.Delete(1);
                }

                // Each color uses two stops with close positions, 0.32 and 0.33 for example, so
                // the band edges are hard instead of blended.
                gradientStops.Insert(blackRGB, 0, 0, -1);
                gradientStops.Insert(blackRGB, 0.32f, 0, -1);
                gradientStops.Insert(whiteRGB, 0.33f, 0, -1);
                gradientStops.Insert(whiteRGB, 0.65f, 0, -1);
                gradientStops.Insert(blackRGB, 0.66f, 0, -1);
                gradientStops.Insert(blackRGB, 1, 0, -1);
                // These two calls remove two more stops from the front of the collection after the
                // inserted ones were added.
                gradientStops.Delete(1);
                gradientStops.Delete(1);
            }
        }
    }
}
