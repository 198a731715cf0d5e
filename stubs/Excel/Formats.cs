// Stands in for Excel's object model and the Office core library: the format objects (fill, line, colour, glow,
// shadow, text frame, gradient stops) that charts, data labels and shapes hand out. Each holds what is set.
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The Format of a chart element: its fill, line, glow and text frame.</summary>
    public class ChartFormat
    {
        public FillFormat Fill { get; } = new FillFormat();
        public LineFormat Line { get; } = new LineFormat();
        public GlowFormat Glow { get; } = new GlowFormat();
        public TextFrame2 TextFrame2 { get; } = new TextFrame2();
    }

    /// <summary>The older Fill of a series or data labels: another view of the element's Format.Fill.</summary>
    public class ChartFillFormat
    {
        private readonly FillFormat fill;

        internal ChartFillFormat(FillFormat fill)
        {
            this.fill = fill;
        }

        public MsoTriState Visible { get => fill.Visible; set => fill.Visible = value; }

        public void Patterned(MsoPatternType Pattern) => fill.Patterned(Pattern);

        /// <summary>A gradient from the fore to the back colour: two stops, at 0 and 1.</summary>
        public void TwoColorGradient(MsoGradientStyle Style, int Variant)
        {
            while (fill.GradientStops.Count > 0) fill.GradientStops.Delete(1);
            fill.GradientStops.Insert(fill.ForeColor.RGB, 0);
            fill.GradientStops.Insert(fill.BackColor.RGB, 1);
            fill.Visible = MsoTriState.msoTrue;
        }
    }

    public class FillFormat
    {
        public MsoTriState Visible { get; set; } = MsoTriState.msoTrue;
        public ColorFormat ForeColor { get; } = new ColorFormat();
        public ColorFormat BackColor { get; } = new ColorFormat();
        public GradientStops GradientStops { get; } = new GradientStops();

        /// <summary>Solid and patterned fills are not drawn here: choosing one shows the fill.</summary>
        public void Solid() => Visible = MsoTriState.msoTrue;

        public void Patterned(MsoPatternType Pattern) => Visible = MsoTriState.msoTrue;
    }

    public class LineFormat
    {
        public MsoTriState Visible { get; set; } = MsoTriState.msoTrue;
        public ColorFormat ForeColor { get; } = new ColorFormat();
        public ColorFormat BackColor { get; } = new ColorFormat();
        public float Weight { get; set; } = 0.75f;
        public float Transparency { get; set; }
        public MsoLineDashStyle DashStyle { get; set; } = MsoLineDashStyle.msoLineSolid;
        public MsoLineStyle Style { get; set; } = MsoLineStyle.msoLineSingle;
        public MsoArrowheadStyle BeginArrowheadStyle { get; set; } = MsoArrowheadStyle.msoArrowheadNone;
        public MsoArrowheadStyle EndArrowheadStyle { get; set; } = MsoArrowheadStyle.msoArrowheadNone;
        public MsoTriState InsetPen { get; set; } = MsoTriState.msoFalse;
    }

    public class ColorFormat
    {
        public int RGB { get; set; }
        public MsoThemeColorIndex ObjectThemeColor { get; set; }
        public float TintAndShade { get; set; }
    }

    public class ShadowFormat
    {
        public MsoTriState Visible { get; set; } = MsoTriState.msoFalse;
    }

    /// <summary>The text frame of a chart element or shape; its TextRange holds the text and font.</summary>
    public class TextFrame2
    {
        public TextRange2 TextRange { get; } = new TextRange2();
        public MsoTriState WordWrap { get; set; } = MsoTriState.msoTrue;
        public MsoAutoSize AutoSize { get; set; } = MsoAutoSize.msoAutoSizeNone;
        public float MarginLeft { get; set; } = 7.2f;
        public float MarginRight { get; set; } = 7.2f;
        public float MarginTop { get; set; } = 3.6f;
        public float MarginBottom { get; set; } = 3.6f;
    }
}

namespace Microsoft.Office.Core
{
    public class FillFormat
    {
        public MsoTriState Visible { get; set; } = MsoTriState.msoTrue;
        public ColorFormat ForeColor { get; } = new ColorFormat();
        public float Transparency { get; set; }

        public void Solid() => Visible = MsoTriState.msoTrue;
    }

    public class ColorFormat
    {
        public int RGB { get; set; }
    }

    public class GlowFormat
    {
        public ColorFormat Color { get; } = new ColorFormat();
        public float Radius { get; set; }
        public double Transparency { get; set; }
    }

    /// <summary>Text with its font and paragraph format.</summary>
    public class TextRange2
    {
        public string Text { get; set; } = string.Empty;
        public Font2 Font { get; } = new Font2();
        public ParagraphFormat2 ParagraphFormat { get; } = new ParagraphFormat2();
    }

    public class Font2
    {
        public string Name { get; set; } = "Calibri";
        public float Size { get; set; } = 10;
        public MsoTriState Bold { get; set; } = MsoTriState.msoFalse;
        public MsoTriState Italic { get; set; } = MsoTriState.msoFalse;
        public FillFormat Fill { get; } = new FillFormat();
        public GlowFormat Glow { get; } = new GlowFormat();
    }

    public class ParagraphFormat2
    {
        public MsoParagraphAlignment Alignment { get; set; } = MsoParagraphAlignment.msoAlignLeft;
        public BulletFormat2 Bullet { get; } = new BulletFormat2();
        public float LeftIndent { get; set; }
        public float FirstLineIndent { get; set; }
        public MsoTriState WordWrap { get; set; } = MsoTriState.msoTrue;
        public MsoTriState LineRuleBefore { get; set; }
        public MsoTriState LineRuleAfter { get; set; }
        public MsoTriState LineRuleWithin { get; set; }
        public float SpaceBefore { get; set; }
        public float SpaceAfter { get; set; }
    }

    public class BulletFormat2
    {
        public int Character { get; set; }
    }

    /// <summary>The stops of a gradient fill, 1-based.</summary>
    public class GradientStops
    {
        private readonly List<Stop> stops = new List<Stop>();

        /// <summary>One stop: colour, position (0 to 1) and transparency.</summary>
        private class Stop
        {
            public int RGB;
            public float Position;
            public float Transparency;
        }

        public int Count => stops.Count;

        /// <summary>Adds a stop at Index (1-based); -1 appends.</summary>
        public void Insert(int RGB, float Position, float Transparency = 0, int Index = -1)
        {
            var stop = new Stop { RGB = RGB, Position = Position, Transparency = Transparency };
            if (Index < 1 || Index > stops.Count) stops.Add(stop);
            else stops.Insert(Index - 1, stop);
        }

        public void Delete(int Index = -1) => stops.RemoveAt(Index < 1 ? stops.Count - 1 : Index - 1);
    }
}
