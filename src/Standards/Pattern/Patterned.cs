/*
 * Draws hatched fills: white pattern lines over a background in the scenario color, for chart
 * series, shapes, markers and cell ranges.
 */
using System.Drawing;

using Microsoft.Office.Core;

using Microsoft.Office.Interop.Excel;

using MimeRo.Helpers;

namespace MimeRo.Standards.Pattern
{
    sealed internal class Patterned : StyleApplicator
    {
        /// <summary>
        /// Set once in the constructor and turned into the Office fill pattern on every call.
        /// </summary>
        readonly Scenario.Pattern pattern;

        public Patterned(Scenario.Pattern pattern)
        {
            this.pattern = pattern;
        }

        protected override void ApplyToSeries(Series series, Color color, Scenario scenario, bool applyToFillBorder)
        {
            //set pattern of a series
            series.Fill.Visible = MsoTriState.msoTrue;
            series.Fill.Patterned(StyleHelpers.GetPattern(pattern));
            // The scenario color becomes the back color and white the fore color, so the pattern
            // shows as white lines on the colored background.
            series.Format.Fill.BackColor.RGB = color.ToArgb();
            series.Format.Fill.ForeColor.RGB = Color.White.ToArgb();

            ApplyColorToBorder(series, color, scenario, applyToFillBorder);
        }

        /// <summary>
        /// Applies conditional sheet color to shape, depending on designated sheet style.
        /// </summary>
        /// <param name="shape">Shape</param>
        /// <param name="color">Designated Color for shape</param>
        public override void ApplyToShape(Shape shape, Color color, float border)
        {
            //fill
            shape.Fill.Visible = MsoTriState.msoTrue;
            shape.Fill.Patterned(StyleHelpers.GetPattern(pattern));
            shape.Fill.BackColor.RGB = color.ToArgb();
            shape.Fill.ForeColor.RGB = Color.White.ToArgb();

            //border
            if (border > 0)
            {
                shape.Line.Visible = MsoTriState.msoCTrue;
                shape.Line.Weight = border;
                shape.Line.ForeColor.RGB = color.ToArgb();
            }
            else
            {
                shape.Line.Visible = MsoTriState.msoFalse;
            }

            //remove shadow
            shape.Shadow.Visible = MsoTriState.msoFalse;
        }

        protected override void ApplyToMarkers(Series series, Color color, Scenario scenario)
        {
            //fill
            series.Format.Fill.Visible = MsoTriState.msoTrue;
            series.Format.Fill.Patterned(StyleHelpers.GetPattern(pattern));
            series.MarkerBackgroundColor = color.ToArgb();

            //border
            if (scenario.border > 0)
            {
                series.MarkerForegroundColorIndex = XlColorIndex.xlColorIndexNone;
                series.Format.Line.Visible = MsoTriState.msoTrue;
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
            // For cells, the pattern lines take the scenario color instead of white.
            range.Interior.Pattern = StyleHelpers.GetInteriorPattern(scenario.pattern);
            range.Interior.PatternColor = scenario.color.ToArgb();
            SetScenarioText(range, scenario);
        }
    }
}
