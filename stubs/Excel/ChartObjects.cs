// Stands in for Excel's object model: the chart objects embedded in a worksheet. Each is a shape on the sheet
// that holds one chart, at the top level or inside a group; resizing it resizes the chart area, scales the plot area
// in proportion and raises the chart's Resize event.
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The chart objects of a sheet: its shapes that hold a chart, 1-based, by index or name.</summary>
    public class ChartObjects
    {
        private readonly Shapes shapes;

        internal ChartObjects(Shapes shapes)
        {
            this.shapes = shapes;
        }

        /// <summary>The charts among the sheet's shapes and, in order, among the members of its groups.</summary>
        private System.Collections.Generic.List<Shape> Items => shapes.Items.SelectMany(Flatten).Where(s => s.ChartObjectOf != null).ToList();

        private static System.Collections.Generic.IEnumerable<Shape> Flatten(Shape shape) =>
            shape.Members == null ? new[] { shape } : shape.Members.SelectMany(Flatten);

        public int Count => Items.Count;

        public ChartObject Item(object Index) => Shapes.Find(Items, Index).ChartObjectOf;

        /// <summary>Adds an empty chart at the given place.</summary>
        public ChartObject Add(double Left, double Top, double Width, double Height)
        {
            Shape shape = shapes.Add("Chart", Microsoft.Office.Core.MsoAutoShapeType.msoShapeNotPrimitive, Left, Top, Width, Height);
            shape.ChartObjectOf = new ChartObject(shape);
            return shape.ChartObjectOf;
        }
    }

    /// <summary>A chart embedded in a sheet.</summary>
    public class ChartObject : DrawingObject
    {
        internal ChartObject(Shape shape) : base(shape)
        {
            Chart = new Chart(this);
        }

        public Chart Chart { get; }

        public override double Width
        {
            get => Shape.Width;
            set
            {
                double ratio = value / Shape.Width;
                Chart.PlotArea.Left *= ratio;
                Chart.PlotArea.Width *= ratio;
                Shape.Width = (float)value;
                Chart.RaiseResize();
            }
        }

        public override double Height
        {
            get => Shape.Height;
            set
            {
                double ratio = value / Shape.Height;
                Chart.PlotArea.Top *= ratio;
                Chart.PlotArea.Height *= ratio;
                Shape.Height = (float)value;
                Chart.RaiseResize();
            }
        }
    }
}
