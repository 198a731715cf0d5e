// Stands in for Excel's object model: the chart with its series, axes, chart groups, title, areas and events.
// In memory only: nothing is drawn; what is set is kept and handed back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void ChartEvents_ResizeEventHandler();
    public delegate void ChartEvents_MouseDownEventHandler(int Button, int Shift, int x, int y);
    public delegate void ChartEvents_DeactivateEventHandler();

    /// <summary>
    /// The chart itself. Series are kept in plot order; axes and chart groups are made when first asked for.
    /// </summary>
    public class _Chart
    {
        internal readonly List<Series> SeriesList = new List<Series>();
        private readonly Dictionary<(XlAxisType, XlAxisGroup), Axis> axes = new Dictionary<(XlAxisType, XlAxisGroup), Axis>();
        private readonly Dictionary<int, ChartGroup> chartGroups = new Dictionary<int, ChartGroup>();
        private XlChartType chartType = XlChartType.xlColumnClustered;
        internal bool Deleted;

        internal _Chart(ChartObject parent)
        {
            ChartObject = parent;
            Shapes = new Shapes(this);
            ChartArea = new ChartArea(parent);
            PlotArea = new PlotArea { Width = parent.Width - 10, Height = parent.Height - 10 };
            ChartTitle = new ChartTitle(this);
            foreach (XlAxisType type in new[] { XlAxisType.xlCategory, XlAxisType.xlValue })
            {
                AxisAt(type, XlAxisGroup.xlPrimary).Exists = true;
            }
        }

        internal ChartObject ChartObject { get; }

        /// <summary>The chart object that holds the chart.</summary>
        public dynamic Parent => ChartObject;

        /// <summary>"Sheet Chart n"; reading it throws once the chart has been deleted.</summary>
        public string Name
        {
            get
            {
                if (Deleted) throw new COMException("The chart has been deleted.");
                return ChartObject.Shape.Owner.Parent == null ? ChartObject.Name : ChartObject.Shape.Owner.Parent.Name + " " + ChartObject.Name;
            }
        }

        public XlChartType ChartType
        {
            get => chartType;
            set
            {
                chartType = value;
                foreach (Series series in SeriesList) series.ChartType = value;
            }
        }

        public bool HasTitle { get; set; }
        public ChartTitle ChartTitle { get; }
        public bool HasLegend { get; set; } = true;
        public bool PlotVisibleOnly { get; set; } = true;
        public ChartArea ChartArea { get; }
        public PlotArea PlotArea { get; }
        public Shapes Shapes { get; }

        /// <summary>HasAxis[type, group]: whether the axis is shown.</summary>
        public HasAxisIndexer HasAxis => new HasAxisIndexer(this);

        /// <summary>The default member: the same as HasAxis[type, group].</summary>
        public dynamic this[object Index1, object Index2 = null]
        {
            get => HasAxis[Index1, Index2];
            set => HasAxis[Index1, Index2] = value;
        }

        /// <summary>The series collection, or one series by 1-based index or name.</summary>
        public dynamic SeriesCollection(object Index = null)
        {
            var collection = new SeriesCollection(this);
            return IsMissing(Index) ? collection : (dynamic)collection.Item(Index);
        }

        /// <summary>The axes, or one axis when the type is given.</summary>
        public dynamic Axes(object Type = null, XlAxisGroup AxisGroup = XlAxisGroup.xlPrimary)
        {
            var collection = new Axes(this);
            return IsMissing(Type) ? collection : (dynamic)collection.Item((XlAxisType)Convert.ToInt32(Type), AxisGroup);
        }

        /// <summary>One chart group by index (1 primary, 2 secondary; an axis group counts as its number).</summary>
        public dynamic ChartGroups(object Index)
        {
            int index = Convert.ToInt32(Index);
            if (!chartGroups.TryGetValue(index, out ChartGroup group))
            {
                chartGroups[index] = group = new ChartGroup();
            }
            return group;
        }

        /// <summary>Shows, hides or reverses the element, as the ribbon's chart element choices do.</summary>
        public void SetElement(MsoChartElementType Element)
        {
            switch (Element)
            {
                case MsoChartElementType.msoElementChartTitleCenteredOverlay:
                    HasTitle = true;
                    break;
                case MsoChartElementType.msoElementPrimaryCategoryAxisNone:
                    HasAxis[XlAxisType.xlCategory, XlAxisGroup.xlPrimary] = false;
                    break;
                case MsoChartElementType.msoElementPrimaryCategoryGridLinesMajor:
                    AxisAt(XlAxisType.xlCategory, XlAxisGroup.xlPrimary).HasMajorGridlines = true;
                    break;
                case MsoChartElementType.msoElementPrimaryValueAxisShow:
                    HasAxis[XlAxisType.xlValue, XlAxisGroup.xlPrimary] = true;
                    break;
                case MsoChartElementType.msoElementSecondaryCategoryAxisNone:
                    HasAxis[XlAxisType.xlCategory, XlAxisGroup.xlSecondary] = false;
                    break;
                case MsoChartElementType.msoElementSecondaryCategoryAxisShow:
                    HasAxis[XlAxisType.xlCategory, XlAxisGroup.xlSecondary] = true;
                    break;
                case MsoChartElementType.msoElementSecondaryCategoryAxisReverse:
                    HasAxis[XlAxisType.xlCategory, XlAxisGroup.xlSecondary] = true;
                    AxisAt(XlAxisType.xlCategory, XlAxisGroup.xlSecondary).ReversePlotOrder = true;
                    break;
                case MsoChartElementType.msoElementSecondaryValueAxisNone:
                    HasAxis[XlAxisType.xlValue, XlAxisGroup.xlSecondary] = false;
                    break;
                case MsoChartElementType.msoElementSecondaryValueAxisShow:
                    HasAxis[XlAxisType.xlValue, XlAxisGroup.xlSecondary] = true;
                    break;
            }
        }

        /// <summary>The axis of that type and group, made (hidden) when first asked for.</summary>
        internal Axis AxisAt(XlAxisType type, XlAxisGroup group)
        {
            if (!axes.TryGetValue((type, group), out Axis axis))
            {
                axes[(type, group)] = axis = new Axis(type, group);
            }
            return axis;
        }

        /// <summary>There is no renderer: the application keeps what was exported, to which file and which pages.</summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename = null, object Quality = null, object IncludeDocProperties = null,
            object IgnorePrintAreas = null, object From = null, object To = null, object OpenAfterPublish = null) =>
            ChartObject.Shape.Owner.Sheet?.Application.ExportFixedFormat(this, Filename, From, To);

        internal static bool IsMissing(object value) => value == null || value == Type.Missing;
    }

    /// <summary>
    /// A chart with its events. Activating one chart deactivates the one that was active before.
    /// </summary>
    public class Chart : _Chart
    {
        internal static Chart Active;

        internal Chart(ChartObject parent) : base(parent)
        {
        }

        public event ChartEvents_ResizeEventHandler Resize;
        public event ChartEvents_MouseDownEventHandler MouseDown;
        public event ChartEvents_DeactivateEventHandler Deactivate;

        /// <summary>
        /// Makes this the active chart of its workbook, as selecting its shape does (the chart active before raises
        /// Deactivate), and selects its chart area.
        /// </summary>
        internal void Activate()
        {
            ChartObject.Shape.Select();
            Worksheet sheet = ChartObject.Shape.Owner.Sheet;
            if (sheet != null) sheet.Application.Selection = ChartArea;
        }

        /// <summary>
        /// Ends the active chart's activation, raising its Deactivate: called when another shape or chart is selected.
        /// </summary>
        internal static void DeactivateActive()
        {
            Chart previous = Active;
            Active = null;
            previous?.Deactivate?.Invoke();
        }

        internal void RaiseResize() => Resize?.Invoke();
    }

    /// <summary>HasAxis[type, group] on a chart.</summary>
    public class HasAxisIndexer
    {
        private readonly _Chart chart;

        internal HasAxisIndexer(_Chart chart)
        {
            this.chart = chart;
        }

        public dynamic this[object Index1, object Index2 = null]
        {
            get => Axis(Index1, Index2).Exists;
            set => Axis(Index1, Index2).Exists = Convert.ToBoolean(value);
        }

        private Axis Axis(object type, object group) =>
            chart.AxisAt((XlAxisType)Convert.ToInt32(type), _Chart.IsMissing(group) ? XlAxisGroup.xlPrimary : (XlAxisGroup)Convert.ToInt32(group));
    }

    public class ChartGroup
    {
        public int GapWidth { get; set; } = 150;
        public int Overlap { get; set; }
    }

    public class ChartTitle
    {
        private readonly _Chart chart;
        private string text = string.Empty;

        internal ChartTitle(_Chart chart)
        {
            this.chart = chart;
        }

        public string Text { get => text; set => text = value ?? string.Empty; }
        public string Caption { get => text; set => text = value ?? string.Empty; }
        public double Left { get; set; }
        public double Top { get; set; }
        public object HorizontalAlignment { get; set; }
        public ChartFormat Format { get; } = new ChartFormat();

        public dynamic Delete()
        {
            text = string.Empty;
            chart.HasTitle = false;
            return true;
        }
    }

    public class ChartArea
    {
        private readonly ChartObject owner;

        internal ChartArea(ChartObject owner)
        {
            this.owner = owner;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        /// <summary>The chart area is as large as the chart object that holds it.</summary>
        public double Width { get => owner.Width; set => owner.Width = value; }
        public double Height { get => owner.Height; set => owner.Height = value; }
        public ChartFormat Format { get; } = new ChartFormat();

        /// <summary>Selects the chart area: the chart is activated.</summary>
        public dynamic Select()
        {
            owner.Chart.Activate();
            return true;
        }
    }

    /// <summary>The plot area: made 5 points inside the chart object; what is set is kept until the chart object is resized.</summary>
    public class PlotArea
    {
        public double Left { get; set; } = 5;
        public double Top { get; set; } = 5;
        public double Width { get; set; }
        public double Height { get; set; }
        public ChartFormat Format { get; } = new ChartFormat();
    }
}
