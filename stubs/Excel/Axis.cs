// Stands in for Excel's object model: a chart's axes with their tick labels and gridlines. An axis exists while the
// chart shows it (HasAxis, SetElement, Delete); its settings are kept either way.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The axes of a chart.</summary>
    public class Axes
    {
        private readonly _Chart chart;

        internal Axes(_Chart chart)
        {
            this.chart = chart;
        }

        /// <summary>The axis of that type and group; made when first asked for.</summary>
        public Axis Item(XlAxisType Type, XlAxisGroup AxisGroup = XlAxisGroup.xlPrimary) => chart.AxisAt(Type, AxisGroup);
    }

    public class Axis
    {
        private bool hasMajorGridlines;

        internal Axis(XlAxisType type, XlAxisGroup group)
        {
            MajorGridlines = new Gridlines(this);
            hasMajorGridlines = type == XlAxisType.xlValue && group == XlAxisGroup.xlPrimary;
        }

        /// <summary>Whether the chart shows the axis (HasAxis).</summary>
        internal bool Exists;

        public dynamic CategoryNames { get; set; }
        public XlCategoryType CategoryType { get; set; }
        public ChartFormat Format { get; } = new ChartFormat();
        public TickLabels TickLabels { get; } = new TickLabels();
        public XlTickLabelPosition TickLabelPosition { get; set; } = XlTickLabelPosition.xlTickLabelPositionNextToAxis;
        public XlTickMark MajorTickMark { get; set; }
        public XlTickMark MinorTickMark { get; set; } = XlTickMark.xlTickMarkNone;
        public double MajorUnit { get; set; } = 1;
        public double MinorUnit { get; set; } = 0.2;
        public double MinimumScale { get; set; }
        public XlScaleType ScaleType { get; set; }
        public double LogBase { get; set; } = 10;
        public bool ReversePlotOrder { get; set; }
        public bool HasDisplayUnitLabel { get; set; }
        public bool HasMajorGridlines { get => hasMajorGridlines; set => hasMajorGridlines = value; }
        public Gridlines MajorGridlines { get; }
        public double Width { get; set; }
        public double Height { get; set; }

        /// <summary>Removes the axis from the chart.</summary>
        public dynamic Delete()
        {
            Exists = false;
            return true;
        }
    }

    public class TickLabels
    {
        public Font Font { get; } = new Font();
        public dynamic NumberFormat { get; set; } = "General";
        public int Offset { get; set; } = 100;
        internal bool Deleted;

        public dynamic Delete()
        {
            Deleted = true;
            return true;
        }
    }

    public class Gridlines
    {
        private readonly Axis axis;

        internal Gridlines(Axis axis)
        {
            this.axis = axis;
        }

        public ChartFormat Format { get; } = new ChartFormat();

        public dynamic Delete()
        {
            axis.HasMajorGridlines = false;
            return true;
        }
    }
}
