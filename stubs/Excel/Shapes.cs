// Stands in for Excel's object model: the shapes of a sheet or chart (text boxes, auto shapes, freeforms, chart
// objects, groups), shape ranges, and the drawing objects (ChartObject, GroupObject, TextBox) that Selection hands back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The shapes on a worksheet (or inside a chart), 1-based, found by index or name.</summary>
    public class Shapes : IEnumerable
    {
        internal readonly List<Shape> Items = new List<Shape>();
        internal Shape DefaultShape;
        private int lastId;

        internal Shapes(object parent)
        {
            Parent = parent;
        }

        internal dynamic Parent { get; }

        /// <summary>The sheet the shapes are on (null inside a chart).</summary>
        internal Worksheet Sheet => Parent as Worksheet;

        public int Count => Items.Count;

        public Shape Item(object Index) => Find(Items, Index);

        public ShapeRangeIndexer Range => new ShapeRangeIndexer(Items);

        public Shape AddTextbox(MsoTextOrientation Orientation, float Left, float Top, float Width, float Height) =>
            Add("TextBox", MsoAutoShapeType.msoShapeRectangle, Left, Top, Width, Height);

        public Shape AddShape(MsoAutoShapeType Type, float Left, float Top, float Width, float Height) =>
            Add(Type == MsoAutoShapeType.msoShapeOval ? "Oval" : Type == MsoAutoShapeType.msoShapeIsoscelesTriangle ? "Isosceles Triangle" : "Rectangle",
                Type, Left, Top, Width, Height);

        public FreeformBuilder BuildFreeform(MsoEditingType EditingType, float X1, float Y1) => new FreeformBuilder(this, X1, Y1);

        /// <summary>The chart objects on the sheet, or one of them by index or name.</summary>
        internal dynamic ChartObjects(object Index)
        {
            var charts = new ChartObjects(this);
            return _Chart.IsMissing(Index) ? charts : (dynamic)charts.Item(Index);
        }

        internal Shape Add(string kind, MsoAutoShapeType type, double left, double top, double width, double height)
        {
            var shape = new Shape(this, kind + " " + ++lastId)
            {
                AutoShapeType = type, Left = (float)left, Top = (float)top, Width = (float)width, Height = (float)height
            };
            Items.Add(shape);
            return shape;
        }

        internal static Shape Find(List<Shape> items, object index)
        {
            if (index is string name)
            {
                return items.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
                    ?? throw new ArgumentException("The item with the specified name wasn't found.");
            }
            int i = Convert.ToInt32(index);
            if (i < 1 || i > items.Count) throw new COMException("The index into the specified collection is out of bounds.");
            return items[i - 1];
        }

        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    /// <summary>One shape: its place, formats and text; a chart object's shape holds the chart, a group's its members.</summary>
    public class Shape
    {
        internal Shapes Owner;
        internal ChartObject ChartObjectOf;
        internal List<Shape> Members;
        internal Shape Group;
        private DrawingObject drawingObject;

        internal Shape(Shapes owner, string name)
        {
            Owner = owner;
            Name = name;
        }

        public string Name { get; set; }
        public string AlternativeText { get; set; } = string.Empty;
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public float Rotation { get; set; }
        public XlPlacement Placement { get; set; }
        public MsoAutoShapeType AutoShapeType { get; set; } = MsoAutoShapeType.msoShapeRectangle;
        public FillFormat Fill { get; } = new FillFormat();
        public LineFormat Line { get; } = new LineFormat();
        public ShadowFormat Shadow { get; } = new ShadowFormat();
        public TextFrame2 TextFrame2 { get; } = new TextFrame2();
        public MsoTriState HasChart => ChartObjectOf != null ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        public Chart Chart => ChartObjectOf?.Chart;
        public GroupShapes GroupItems => Members != null ? new GroupShapes(Members) : throw new COMException("This member can only be accessed for a group.");
        internal Shape ParentGroup => Group ?? throw new COMException("This member can only be accessed for a grouped shape.");
        internal Range TopLeftCell => CellAt(Left, Top);
        internal Range BottomRightCell => CellAt(Left + Width, Top + Height);

        /// <summary>What Selection hands back once the shape is selected: its chart object, group object or text box.</summary>
        internal DrawingObject DrawingObject =>
            drawingObject ?? (drawingObject = (DrawingObject)ChartObjectOf ?? (Members != null ? new GroupObject(this) : (DrawingObject)new TextBox(this)));

        /// <summary>Removes the shape (a group with its members) from its sheet.</summary>
        public void Delete()
        {
            if (Group != null) Group.Members.Remove(this);
            Owner.Items.Remove(this);
            if (ChartObjectOf != null) ChartObjectOf.Chart.Deleted = true;
            foreach (Shape member in Members ?? new List<Shape>()) member.Delete();
        }

        /// <summary>
        /// Selects the shape; with Replace false it joins the shapes already selected on the sheet. One chart shape selected
        /// makes its chart the active chart; any other selection leaves none active.
        /// </summary>
        public void Select(object Replace = null)
        {
            var selected = new List<Shape>();
            if (Replace is bool replace && !replace && Owner.Sheet?.Application.Selection is DrawingObject current)
            {
                selected.AddRange(current.ShapeRange.Items);
            }
            if (!selected.Contains(this)) selected.Add(this);
            if (Owner.Sheet == null) return;
            if (Owner.Sheet.Book.ActiveSheet != Owner.Sheet) Owner.Sheet.Activate();
            Chart active = selected.Count == 1 ? Chart : null;
            if (Chart.Active != active)
            {
                Chart.DeactivateActive();
                Chart.Active = active;
            }
            Owner.Sheet.Book.ActiveChart = active;
            Owner.Sheet.Application.Selection = selected.Count == 1 ? (object)DrawingObject : new DrawingObjects(selected);
        }

        /// <summary>Puts a picture of the shape on the application's clipboard.</summary>
        public void CopyPicture(object Appearance = null, object Format = null) => Copy();

        internal void Copy()
        {
            if (Owner.Sheet != null) Owner.Sheet.Application.Clipboard = this;
            AppDomain.CurrentDomain.SetData("Office.Clipboard", this);
        }

        /// <summary>Ungroups a group: its members go back to the sheet; the group shape goes.</summary>
        public ShapeRange Ungroup()
        {
            if (Members == null) throw new COMException("This member can only be accessed for a group.");
            var members = Members.ToList();
            int at = Owner.Items.IndexOf(this);
            Owner.Items.InsertRange(at < 0 ? Owner.Items.Count : at, members);
            Owner.Items.Remove(this);
            foreach (Shape member in members) member.Group = null;
            Members = null;
            return new ShapeRange(members);
        }

        /// <summary>Makes this shape's formats the sheet's default for new shapes.</summary>
        public void SetShapesDefaultProperties()
        {
            if (Owner.Sheet != null) Owner.DefaultShape = this;
        }

        private Range CellAt(double left, double top)
        {
            if (Owner.Sheet == null) return null;
            int row = 1, column = 1;
            while (Owner.Sheet.Cells[row + 1, 1].Top <= top) row++;
            while (Owner.Sheet.Cells[1, column + 1].Left <= left) column++;
            return Owner.Sheet.Cells[row, column];
        }
    }

    /// <summary>Some shapes of one sheet, 1-based.</summary>
    public class ShapeRange
    {
        internal readonly List<Shape> Items;

        internal ShapeRange(List<Shape> items)
        {
            Items = items;
        }

        public int Count => Items.Count;

        public Shape Item(object Index) => Shapes.Find(Items, Index);

        public string AlternativeText
        {
            get => Items[0].AlternativeText;
            set { foreach (Shape shape in Items) shape.AlternativeText = value; }
        }

        /// <summary>The members of the first shape, a group.</summary>
        public GroupShapes GroupItems => Items[0].GroupItems;

        /// <summary>The group the first shape belongs to; throws when it is not grouped.</summary>
        public Shape ParentGroup => Items[0].ParentGroup;

        /// <summary>Groups the shapes into a new group shape that takes their place on the sheet.</summary>
        public Shape Group()
        {
            Shapes owner = Items[0].Owner;
            double left = Items.Min(s => s.Left), top = Items.Min(s => s.Top);
            Shape group = owner.Add("Group", MsoAutoShapeType.msoShapeNotPrimitive, left, top,
                Items.Max(s => s.Left + s.Width) - left, Items.Max(s => s.Top + s.Height) - top);
            group.Members = Items.ToList();
            foreach (Shape shape in Items)
            {
                owner.Items.Remove(shape);
                shape.Group = group;
            }
            return group;
        }

        public ShapeRange Ungroup() => new ShapeRange(Items.SelectMany(s => s.Ungroup().Items).ToList());

        /// <summary>
        /// Lines the shapes up against each other (RelativeTo msoFalse, the only way the callers align): AlignCmd 0 lefts,
        /// 1 centres, 2 rights, 3 tops, 4 middles, 5 bottoms, as MsoAlignCmd numbers them.
        /// </summary>
        public void Align(object AlignCmd, MsoTriState RelativeTo)
        {
            float left = Items.Min(s => s.Left), right = Items.Max(s => s.Left + s.Width);
            float top = Items.Min(s => s.Top), bottom = Items.Max(s => s.Top + s.Height);
            foreach (Shape shape in Items)
            {
                switch (Convert.ToInt32(AlignCmd))
                {
                    case 0: shape.Left = left; break;
                    case 1: shape.Left = (left + right - shape.Width) / 2; break;
                    case 2: shape.Left = right - shape.Width; break;
                    case 3: shape.Top = top; break;
                    case 4: shape.Top = (top + bottom - shape.Height) / 2; break;
                    case 5: shape.Top = bottom - shape.Height; break;
                }
            }
        }

        /// <summary>
        /// Spaces the shapes evenly within their own bounds (RelativeTo msoFalse, the only way the callers distribute), the
        /// first and last staying where they are: DistributeCmd 0 across, 1 down, as MsoDistributeCmd numbers them.
        /// </summary>
        public void Distribute(object DistributeCmd, MsoTriState RelativeTo)
        {
            bool across = Convert.ToInt32(DistributeCmd) == 0;
            Func<Shape, float> start = s => across ? s.Left : s.Top, size = s => across ? s.Width : s.Height;
            List<Shape> ordered = Items.OrderBy(start).ToList();
            float at = start(ordered[0]), gap = (ordered.Max(s => start(s) + size(s)) - at - ordered.Sum(size)) / (ordered.Count - 1);
            foreach (Shape shape in ordered)
            {
                if (across) shape.Left = at;
                else shape.Top = at;
                at += size(shape) + gap;
            }
        }

        public void Select(object Replace = null)
        {
            for (int i = 0; i < Items.Count; i++) Items[i].Select(i == 0 ? Replace : false);
        }
    }

    /// <summary>The members of a group shape, 1-based.</summary>
    public class GroupShapes : IEnumerable
    {
        private readonly List<Shape> items;

        internal GroupShapes(List<Shape> items)
        {
            this.items = items;
        }

        public int Count => items.Count;

        public Shape Item(object Index) => Shapes.Find(items, Index);

        public ShapeRangeIndexer Range => new ShapeRangeIndexer(items);

        public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();
    }

    /// <summary>Stands in for the indexed property Range[Index] of Shapes and GroupShapes: C# cannot declare it.</summary>
    public class ShapeRangeIndexer
    {
        private readonly List<Shape> items;

        internal ShapeRangeIndexer(List<Shape> items)
        {
            this.items = items;
        }

        /// <summary>Some shapes, by indexes or names.</summary>
        public ShapeRange this[object Index]
        {
            get
            {
                IEnumerable<object> keys = Index is Array array ? array.Cast<object>() : new[] { Index };
                return new ShapeRange(keys.Select(k => Shapes.Find(items, k)).ToList());
            }
        }
    }

    /// <summary>Draws a freeform from nodes; the finished shape joins the sheet.</summary>
    public class FreeformBuilder
    {
        private readonly Shapes owner;
        private readonly List<float[]> nodes = new List<float[]>();

        internal FreeformBuilder(Shapes owner, float x, float y)
        {
            this.owner = owner;
            nodes.Add(new[] { x, y });
        }

        public void AddNodes(MsoSegmentType SegmentType, MsoEditingType EditingType, float X1, float Y1,
            object X2 = null, object Y2 = null, object X3 = null, object Y3 = null)
        {
            nodes.Add(new[] { X1, Y1 });
        }

        public Shape ConvertToShape()
        {
            float left = nodes.Min(n => n[0]), top = nodes.Min(n => n[1]);
            Shape shape = owner.Add("Freeform", MsoAutoShapeType.msoShapeNotPrimitive, left, top,
                nodes.Max(n => n[0]) - left, nodes.Max(n => n[1]) - top);
            if (owner.DefaultShape != null)
            {
                shape.Line.ForeColor.RGB = owner.DefaultShape.Line.ForeColor.RGB;
                shape.Line.Weight = owner.DefaultShape.Line.Weight;
            }
            return shape;
        }
    }

    /// <summary>
    /// A selected drawing object as Selection hands it back: it stands for its shape (place, name, delete, select).
    /// </summary>
    public abstract class DrawingObject
    {
        internal readonly Shape Shape;

        internal DrawingObject(Shape shape)
        {
            Shape = shape;
        }

        public string Name { get => Shape.Name; set => Shape.Name = value; }
        public double Left { get => Shape.Left; set => Shape.Left = (float)value; }
        public double Top { get => Shape.Top; set => Shape.Top = (float)value; }
        public virtual double Width { get => Shape.Width; set => Shape.Width = (float)value; }
        public virtual double Height { get => Shape.Height; set => Shape.Height = (float)value; }
        public Range TopLeftCell => Shape.TopLeftCell;
        public Range BottomRightCell => Shape.BottomRightCell;
        public virtual ShapeRange ShapeRange => new ShapeRange(new List<Shape> { Shape });

        public dynamic Select(object Replace = null)
        {
            Shape.Select(Replace);
            return true;
        }

        public dynamic Delete()
        {
            Shape.Delete();
            return true;
        }

        public dynamic Copy()
        {
            Shape.Copy();
            return true;
        }

        public dynamic CopyPicture(object Appearance = null, object Format = null)
        {
            Shape.CopyPicture(Appearance, Format);
            return true;
        }
    }

    /// <summary>A group of shapes as a drawing object.</summary>
    public class GroupObject : DrawingObject
    {
        internal GroupObject(Shape shape) : base(shape)
        {
        }
    }

    /// <summary>A text box as a drawing object.</summary>
    public class TextBox : DrawingObject
    {
        internal TextBox(Shape shape) : base(shape)
        {
        }
    }

    /// <summary>Several selected shapes.</summary>
    public class DrawingObjects : DrawingObject
    {
        private readonly List<Shape> shapes;

        internal DrawingObjects(List<Shape> shapes) : base(shapes[0])
        {
            this.shapes = shapes;
        }

        public override ShapeRange ShapeRange => new ShapeRange(shapes);
    }
}
