// Stands in for Excel's object model: a chart's series, their points, data labels and error bars.
// A series is kept as the four parts of its formula =SERIES(name,x,y,order); the order is the series' place among
// the series of its chart group, so setting PlotOrder (or the order part of the formula) moves it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The series of a chart in plot order, 1-based; Item(name) throws when no series has that name.</summary>
    public class SeriesCollection : IEnumerable
    {
        private readonly _Chart chart;

        internal SeriesCollection(_Chart chart)
        {
            this.chart = chart;
        }

        public int Count => chart.SeriesList.Count;

        public Series Item(object Index)
        {
            if (Index is string name)
            {
                return chart.SeriesList.FirstOrDefault(s => s.Name == name)
                    ?? throw new ArgumentException("No series is named '" + name + "'.");
            }
            int i = Convert.ToInt32(Index);
            if (i < 1 || i > Count) throw new ArgumentOutOfRangeException(nameof(Index));
            return chart.SeriesList[i - 1];
        }

        /// <summary>Adds an empty series of the chart's type on the primary axis, last in its group.</summary>
        public Series NewSeries()
        {
            var series = new Series(chart) { ChartType = chart.ChartType };
            chart.SeriesList.Add(series);
            return series;
        }

        public IEnumerator GetEnumerator() => chart.SeriesList.ToList().GetEnumerator();
    }

    public class Series
    {
        private readonly _Chart chart;
        private string nameRef = string.Empty;
        private string xRef = string.Empty;
        private string yRef = string.Empty;
        private string bubbleRef;
        private object values, xValues, bubbleSizes;
        private XlChartType chartType;
        private XlAxisGroup axisGroup = XlAxisGroup.xlPrimary;
        private readonly Dictionary<int, Point> points = new Dictionary<int, Point>();
        private DataLabels dataLabels;
        private ErrorBars errorBars;

        internal Series(_Chart chart)
        {
            this.chart = chart;
            Fill = new ChartFillFormat(Format.Fill);
        }

        /// <summary>The name: a string name, or the text of the cell it refers to ("=Sheet!$B$2").</summary>
        public string Name
        {
            get
            {
                if (nameRef.Length == 0) return "Series" + (chart.SeriesList.IndexOf(this) + 1);
                if (nameRef.StartsWith("\"")) return nameRef.Substring(1, nameRef.Length - 2).Replace("\"\"", "\"");
                object found = Resolve(nameRef);
                return found is Range range ? Convert.ToString(range.Value2, CultureInfo.CurrentCulture) : nameRef;
            }
            set
            {
                nameRef = value == null ? string.Empty
                    : value.StartsWith("=") ? value.Substring(1)
                    : "\"" + value.Replace("\"", "\"\"") + "\"";
            }
        }

        /// <summary>The values: a reference (with or without "="), an array constant, or an array.</summary>
        public dynamic Values
        {
            get => values;
            set { values = value; yRef = Reference(value); }
        }

        public dynamic XValues
        {
            get => xValues;
            set { xValues = value; xRef = Reference(value); }
        }

        public dynamic BubbleSizes
        {
            get => bubbleSizes;
            set { bubbleSizes = value; bubbleRef = Reference(value); }
        }

        /// <summary>=SERIES(name,x,y,order[,sizes]); setting it sets the parts and may move the series.</summary>
        public string Formula
        {
            get
            {
                var parts = new List<string> { nameRef, xRef, yRef, PlotOrder.ToString(CultureInfo.InvariantCulture) };
                if (bubbleRef != null) parts.Add(bubbleRef);
                return "=SERIES(" + string.Join(",", parts) + ")";
            }
            set
            {
                if (value == null || !value.StartsWith("=SERIES(", StringComparison.OrdinalIgnoreCase) || !value.EndsWith(")"))
                {
                    throw new ArgumentException("Not a series formula: " + value);
                }
                List<string> parts = SplitArguments(value.Substring(8, value.Length - 9));
                if (parts.Count < 3 || parts.Count > 5) throw new ArgumentException("Not a series formula: " + value);
                nameRef = parts[0];
                values = yRef = parts[2];
                xValues = xRef = parts[1];
                if (parts.Count == 5) bubbleSizes = bubbleRef = parts[4];
                if (parts.Count >= 4 && int.TryParse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out int order))
                {
                    PlotOrder = order;
                }
            }
        }

        /// <summary>1-based place among the series of the same chart group (axis group and chart type).</summary>
        public int PlotOrder
        {
            get => Group().IndexOf(this) + 1;
            set
            {
                List<Series> list = chart.SeriesList;
                list.Remove(this);
                List<Series> group = Group();
                int order = Math.Max(1, Math.Min(value, group.Count + 1));
                int at = order <= group.Count ? list.IndexOf(group[order - 1])
                    : group.Count > 0 ? list.IndexOf(group[group.Count - 1]) + 1 : list.Count;
                list.Insert(at, this);
            }
        }

        public XlChartType ChartType
        {
            get => chartType;
            set => chartType = value;
        }

        public XlAxisGroup AxisGroup
        {
            get => axisGroup;
            set
            {
                axisGroup = value;
                if (value == XlAxisGroup.xlSecondary)
                {
                    chart.AxisAt(XlAxisType.xlValue, XlAxisGroup.xlSecondary).Exists = true;
                }
            }
        }

        public ChartFormat Format { get; } = new ChartFormat();
        public ChartFillFormat Fill { get; }
        public Border Border { get; } = new Border();
        public Interior Interior { get; } = new Interior();
        public XlMarkerStyle MarkerStyle { get; set; } = XlMarkerStyle.xlMarkerStyleNone;
        public int MarkerSize { get; set; } = 5;
        public int MarkerBackgroundColor { get; set; }
        public int MarkerForegroundColor { get; set; }
        public XlColorIndex MarkerForegroundColorIndex { get; set; } = XlColorIndex.xlColorIndexAutomatic;

        public bool HasDataLabels
        {
            get => dataLabels != null;
            set => dataLabels = value ? dataLabels ?? new DataLabels(this) : null;
        }

        public bool HasErrorBars
        {
            get => errorBars != null;
            set => errorBars = value ? errorBars ?? new ErrorBars() : null;
        }

        /// <summary>The error bars; throws when the series has none.</summary>
        public ErrorBars ErrorBars => errorBars ?? throw new InvalidOperationException("The series has no error bars.");

        /// <summary>The data labels, or one label by 1-based index; turns the labels on.</summary>
        public dynamic DataLabels(object Index = null)
        {
            HasDataLabels = true;
            return _Chart.IsMissing(Index) ? dataLabels : (dynamic)dataLabels.Item(Index);
        }

        public dynamic ApplyDataLabels(XlDataLabelsType Type = XlDataLabelsType.xlDataLabelsShowValue, object LegendKey = null,
            object AutoText = null, object HasLeaderLines = null, object ShowSeriesName = null, object ShowCategoryName = null,
            object ShowValue = null, object ShowPercentage = null, object ShowBubbleSize = null, object Separator = null)
        {
            HasDataLabels = true;
            dataLabels.ShowValue = Type == XlDataLabelsType.xlDataLabelsShowValue;
            return true;
        }

        /// <summary>Gives the series error bars; their amounts are not drawn here.</summary>
        public dynamic ErrorBar(XlErrorBarDirection Direction, XlErrorBarInclude Include, XlErrorBarType Type,
            object Amount = null, object MinusValues = null)
        {
            HasErrorBars = true;
            return true;
        }

        /// <summary>The points, or one point by 1-based index.</summary>
        public dynamic Points(object Index = null)
        {
            var collection = new Points(this);
            return _Chart.IsMissing(Index) ? collection : (dynamic)collection.Item(Convert.ToInt32(Index));
        }

        /// <summary>Selects the series: its chart becomes the active chart.</summary>
        public dynamic Select()
        {
            chart.ChartObject.Chart.Activate();
            return true;
        }

        public dynamic Delete()
        {
            chart.SeriesList.Remove(this);
            return true;
        }

        /// <summary>Pastes the clipboard's picture as the series' fill: the picture is not kept, the fill is shown.</summary>
        public dynamic Paste()
        {
            Format.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoTrue;
            return true;
        }

        internal Point PointAt(int index)
        {
            if (index < 1 || index > PointCount) throw new ArgumentOutOfRangeException(nameof(index));
            if (!points.TryGetValue(index, out Point point)) points[index] = point = new Point();
            return point;
        }

        /// <summary>How many values the series has: from an array, an array constant or the referenced range.</summary>
        internal int PointCount
        {
            get
            {
                if (values is Array array) return array.Length;
                string text = yRef;
                if (text.StartsWith("{")) return text.Split(',', ';').Length;
                object found = Resolve(text);
                if (found is Range range) return range.Count;
                if (found is Array items) return items.Length;
                return 1;
            }
        }

        /// <summary>What a reference or name in the formula refers to, through the chart's sheet; null when unknown.</summary>
        private object Resolve(string text)
        {
            try
            {
                return chart.ChartObject.Shape.Owner.Sheet?.Evaluate(text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private List<Series> Group() =>
            chart.SeriesList.Where(s => s.axisGroup == axisGroup && Family(s.chartType) == Family(chartType)).ToList();

        private static string Family(XlChartType type) =>
            type == XlChartType.xlXYScatter || type == XlChartType.xlXYScatterLinesNoMarkers ? "XY"
            : type == XlChartType.xlLine || type == XlChartType.xlLineMarkers ? "Line"
            : type.ToString();

        /// <summary>The formula text of a value set: "=ref" and "ref" give ref, a range its sheet-qualified address, arrays give an array constant.</summary>
        private static string Reference(object value)
        {
            switch (value)
            {
                case null:
                    return string.Empty;
                case string text:
                    return text.StartsWith("=") ? text.Substring(1) : text;
                case Array array:
                    return Microsoft.Office.Interop.Excel.Formula.ArrayConstant(array);
                case Range range:
                    return A1.SheetPrefix(range.Sheet.Name) + "!" + range.get_Address();
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>Splits formula arguments on the commas outside quotes, braces and brackets.</summary>
        private static List<string> SplitArguments(string text)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            bool inDouble = false, inSingle = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"' && !inSingle) inDouble = !inDouble;
                else if (c == '\'' && !inDouble) inSingle = !inSingle;
                else if (inDouble || inSingle) continue;
                else if (c == '(' || c == '{') depth++;
                else if (c == ')' || c == '}') depth--;
                else if (c == ',' && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }
    }

    /// <summary>The points of a series, 1-based.</summary>
    public class Points
    {
        private readonly Series series;

        internal Points(Series series)
        {
            this.series = series;
        }

        public Point Item(int Index) => series.PointAt(Index);
    }

    public class Point
    {
        public ChartFormat Format { get; } = new ChartFormat();
        public XlMarkerStyle MarkerStyle { get; set; } = XlMarkerStyle.xlMarkerStyleNone;
        public int MarkerSize { get; set; } = 5;
        public int MarkerBackgroundColor { get; set; }
        public int MarkerForegroundColor { get; set; }
    }

    /// <summary>
    /// The data labels of a series, one per point. Late-bound callers also read Item[i] and count.
    /// </summary>
    public class DataLabels : DynamicObject, IEnumerable
    {
        private readonly Series series;
        private readonly Dictionary<int, DataLabel> labels = new Dictionary<int, DataLabel>();

        internal DataLabels(Series series)
        {
            this.series = series;
            Fill = new ChartFillFormat(Format.Fill);
        }

        public int Count => series.PointCount;

        public int count => Count;

        public DataLabel Item(object Index)
        {
            int index = Convert.ToInt32(Index);
            if (index < 1 || index > Count) throw new ArgumentOutOfRangeException(nameof(Index));
            if (!labels.TryGetValue(index, out DataLabel label)) labels[index] = label = new DataLabel();
            return label;
        }

        public Font Font { get; } = new Font();
        public ChartFormat Format { get; } = new ChartFormat();
        public ChartFillFormat Fill { get; }
        public dynamic NumberFormat { get; set; } = "General";

        /// <summary>The number format in the user's language: the same format here.</summary>
        public dynamic NumberFormatLocal
        {
            get => NumberFormat;
            set => NumberFormat = value;
        }

        public dynamic Position { get; set; } = XlDataLabelPosition.xlLabelPositionOutsideEnd;
        public dynamic Separator { get; set; } = ",";
        public bool ShowValue { get; set; } = true;
        public bool ShowCategoryName { get; set; }
        public bool ShowSeriesName { get; set; }
        public bool ShowLegendKey { get; set; }

        public IEnumerator GetEnumerator() => Enumerable.Range(1, Count).Select(i => Item(i)).GetEnumerator();

        /// <summary>Item read as an indexed property (Item[i]) through dynamic.</summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = binder.Name == "Item" ? new ItemIndexer(this) : null;
            return result != null;
        }

        public class ItemIndexer
        {
            private readonly DataLabels labels;

            internal ItemIndexer(DataLabels labels)
            {
                this.labels = labels;
            }

            public DataLabel this[object Index] => labels.Item(Index);
        }
    }

    public class DataLabel
    {
        public double Top { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Font Font { get; } = new Font();
    }

    public class ErrorBars
    {
        public XlEndStyleCap EndStyle { get; set; }
        public ChartFormat Format { get; } = new ChartFormat();
    }
}
