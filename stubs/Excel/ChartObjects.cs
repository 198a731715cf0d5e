// Stands in for Excel's object model: the chart objects embedded in a worksheet. Each is a shape on the sheet
// that holds one chart; resizing it resizes the chart area and raises the chart's Resize event.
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

        private System.Collections.Generic.List<Shape> Items => shapes.Items.Where(s => s.ChartObjectOf != null).ToList();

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
                Shape.Width = (float)value;
                Chart.RaiseResize();
            }
        }

        public override double Height
        {
            get => Shape.Height;
            set
            {
                Shape.Height = (float)value;
                Chart.RaiseResize();
            }
        }
    }
}
