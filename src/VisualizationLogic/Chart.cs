/*
 * Defines the abstract base for one add-in chart drawn into an Excel worksheet through Office
 * interop. The base keeps the chart's settings in fields and writes them back as one serialized
 * string each time a property changes, but only while saveProperties is true. Per-chart workbook
 * names prefixed "VI{id}_" hold derived values such as Min, Max, label offsets, visible bounds,
 * title and highlights, and the chart's series refer to them by formula. A new chart takes a fresh
 * id and defines its starting names; a reloaded chart parses stored properties and data before
 * saving is switched on. Subclasses supply plotting and styling through abstract members. The base
 * handles title, category axis and legend toggling, report grouping, up to two difference
 * highlights kept in display order, and Excel chart events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using DataTable = System.Data.DataTable;
using SystemApplication = System.Windows.Application;
using MimeRo.Constants;
using MimeRo.ExcelHandlers;
using MimeRo.Forms;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.src.VisualizationLogic.DifferenceHighlight;
using MimeRo.DataParsing.VisualizationData;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.Migration;
using MimeRo.Standards;
using MimeRo.VisualizationLogic.DifferenceHighlight;
using MimeRo.VisualizationLogic.Insertion;
using MimeRo.VisualizationLogic.SeriesConstructors;
using Style = MimeRo.Standards.Style;
using Scenario = MimeRo.Standards.Scenario;

namespace MimeRo.VisualizationLogic
{ public abstract partial class Chart { protected bool saveProperties; public List<DifferenceHighlight.DifferenceHighlight> differenceHighlights; public int id { get; } public DifferenceHighlightConstructor differenceHighlightConstructor; private double categoriesFontSize; protected string ChartMax => name + "Max"; protected string ChartMin => name + "Min"; protected string BaseColumn => name + "BaseColumn"; protected string ComparisonColumn1 => name + "ComparisonColumn1"; protected string ComparisonColumn2 => name + "ComparisonColumn2"; protected string ComparisonColumn3 => name + "ComparisonColumn3"; protected string CategoriesColumn => name + "CategoriesColumn"; protected string CategoriesClass1 => name + "CategoriesClass1"; protected string CategoriesClass2 => name + "CategoriesClass2"; protected string Segment1 => name + "Segment1"; protected string Segment2 => name + "Segment2"; protected string Segment3 => name + "Segment3"; public readonly string name; public Microsoft.Office.Interop.Excel.Chart chart;
        /// <summary>
        /// Cached position and size of the chart's parent object. HasPositionChanged and
        /// HasSizeChanged compare against these and overwrite them, and SetPosition seeds left and
        /// top after placing the chart.
        /// </summary>
        private double left, top, width, height;
        /// <summary>
        /// Cleared by ChartEventsDeactivate once the deactivation gets past its early returns.
        /// </summary>
        private bool groupped; 
        public VisualizationData data;
        private Style style;
        /// <summary>
        /// Index (1 or 2) of the difference highlight acted on last. AddDifferenceHighlight sets
        /// it, and deletion resets it to the first remaining highlight's index, or to 1 when none
        /// remain.
        /// </summary>
        public int lastSelectedHighlight;
        protected bool absolute;
        public bool hasHighlight;
        public bool hasDifferenceHighlight;
        protected bool shouldOffsetDifferenceHighlight;
        private ChartOrientation chartOrientation;
        protected ChartShape chartShape;
        protected ChartOptions chartOptions;
        private ChartTask chartTask;
        protected LabelDensity labelDensityBaseSeries;
        private LabelDensity labelDensityComparisonSeries;
        public KpiMeaning kpiMeaning;
        private LegendType legendType;
        private int reportId;
        private bool isLegendVisible;
        private string absoluteFormat;
        private string relativeFormat;
        private string version;
        /// <summary>
        /// Every property setter follows one pattern: store the field, then re-serialize through
        /// SaveCustomProperties only when saveProperties is true. The Style setter also reapplies
        /// the style first. Both constructors clear saveProperties while they assign properties, so
        /// setup never writes a half-filled string.
        /// </summary>
        public Style Style { get => style; set { style = value; if(saveProperties) { ApplyStyle(); SaveCustomProperties(); } } }
        public bool Absolute { get => absolute; protected set { absolute = value; if(saveProperties) { SaveCustomProperties(); } } }
        protected bool HasHighlight { get => hasHighlight; set { hasHighlight = value; if(saveProperties) { SaveCustomProperties(); } } }
        protected bool HasDifferenceHighlight {
            get => hasDifferenceHighlight;
            set {
                hasDifferenceHighlight = value; if (saveProperties) { SaveCustomProperties(); } } }

        public bool ShouldOffsetDifferenceHighlight {
            get => shouldOffsetDifferenceHighlight;
            set { shouldOffsetDifferenceHighlight = value; if (saveProperties) { SaveCustomProperties(); } } }

        public ChartOrientation ChartOrientation {
            get => chartOrientation;
            private set { chartOrientation = value; if (saveProperties) { SaveCustomProperties(); } } }

        public ChartShape ChartShape {
            get => chartShape;
            private set { chartShape = value; if (saveProperties) { SaveCustomProperties(); } } }

        public ChartOptions ChartOptions {
            get => chartOptions;
            private set { chartOptions = value; if (saveProperties) { SaveCustomProperties(); } } }

        public ChartTask ChartTask {
            get => chartTask;
            private set { chartTask = value; if (saveProperties) { SaveCustomProperties(); } } }

        public LabelDensity LabelDensityBaseSeries {
            get => labelDensityBaseSeries;
            // Besides saving, a density change re-runs ChangeLabelDensity and
            // SetLabelOffsetCalculation. When ParseProperties assigns this during loading,
            // saveProperties is false, so only the field changes.
            set { labelDensityBaseSeries = value; if (saveProperties) { ChangeLabelDensity(); SetLabelOffsetCalculation(); SaveCustomProperties(); } } }

        public LabelDensity LabelDensityComparisonSeries {
            get => labelDensityComparisonSeries;
            set { labelDensityComparisonSeries = value; if (saveProperties) { ChangeLabelDensity(); SetLabelOffsetCalculation(); SaveCustomProperties(); } } }

        public KpiMeaning KpiMeaning {
            get => kpiMeaning;
            set { kpiMeaning = value; if (saveProperties) { SaveCustomProperties(); } } }

        /// <summary>
        /// UnhookEvents and the COM release need a live chart reference, so both sit inside the
        /// null check. The data object is released whether or not a chart exists.
        /// </summary>
        internal virtual void ReleaseObjects()
        {
            if (chart != null)
            {
                UnhookEvents();
                Helpers.Helpers.ReleaseComObject(chart);
                if (differenceHighlightConstructor != null)
                {
                    differenceHighlightConstructor.ReleaseObjects();
                }
            }

            data?.ReleaseObjects();
        }

        public LegendType LegendType {
            get => legendType;
            set { legendType = value; if (saveProperties) { SaveCustomProperties(); } } }

        public int ReportId {
            get => reportId;
            protected set { reportId = value; if (saveProperties) { SaveCustomProperties(); } } }

        /// <summary>
        /// The getter is private; subclasses can set visibility, but only this class reads it, in
        /// the legend methods and ToString.
        /// </summary>
        protected bool IsLegendVisible { private get => isLegendVisible; set { isLegendVisible = value; if (saveProperties) { SaveCustomProperties(); } } }

        /// <summary>
        /// A reportId of -1 marks a chart outside any report. Both constructors start from -1, and
        /// RemoveFromGroup returns to it.
        /// </summary>
        public bool IsStandaloneChart => reportId == -1;

        public bool IsInReport => reportId != -1;

        private bool IsChartNull => chart == null;

        public bool IsChartNotNull => chart != null;

        /// <summary>
        /// Sheet-qualified prefix for this chart's names. For example, on a sheet named Sales with
        /// id 3 it is "'Sales'!VI3_", whereas name is the bare "VI3_" used when defining names on
        /// the active sheet.
        /// </summary>
        public string chartPrefix { get => "'" + WorksheetHelpers.GetActiveWorksheetName() + "'!VI" + id + "_"; }
        public bool HasLastPointLegend { get => legendType == LegendType.LastPoint; }
        public bool HasFirstPointLegend { get => legendType == LegendType.FirstPoint; }
        public bool HasNoLegend { get => legendType == LegendType.None; }
        public string AbsoluteFormat { get => absoluteFormat; set { absoluteFormat = value; if (saveProperties) SaveCustomProperties(); } }
        public string RelativeFormat { get => relativeFormat; set { relativeFormat = value; if (saveProperties) SaveCustomProperties(); } }
        public string Version { get => version; set { version = value; if (saveProperties) SaveCustomProperties(); } }
        public bool HasCategories => data.HasCategories;

        /// <summary>
        /// Category strings currently highlighted. ParseProperties fills the set from the sheet's
        /// Highlights name, and DeleteHighlight removes from it and rewrites that name.
        /// </summary>
        public HashSet<string> highlights = new HashSet<string>();

        public abstract bool ParseData();
        protected abstract void LoadChartData(Dictionary<string, string> dataProperties);

        /// <summary>
        /// Assigned only by the new-chart constructor and null on a reloaded chart. GetNumberOfRows
        /// reads it, so InitializeChart needs a chart built from a selection.
        /// </summary>
        private readonly Range fullSelection;

        public abstract void Plot();
 
        public abstract void SetAxisAndCategories();        
        public abstract void ShowFirstPointLegend();
        public abstract void HideFirstPointLegend();
        public abstract void ShowLastPointLegend();
        public abstract void HideLastPointLegend();
        public abstract void AddHighlight(String category);
        public abstract void DeleteHighlight();

        public abstract IDictionary<string, string> GetLocalizedColumns();
        public abstract double GetSortValue(string column, Helpers.Sorters.Sorter sorter);
        public abstract bool ShouldUseLabelOffset();

        /// <summary>
        /// Builds a brand-new chart. It takes the next id from the workbook counter, turns saving
        /// off while properties are set, and defines the per-chart names. It then turns saving on
        /// and writes the properties once. data is assigned before the default formats are
        /// computed, because GetDefaultAbsoluteFormat reads data.HasDataInPercents.
        /// </summary>
        protected Chart(
            ChartTask chartTask, ChartShape chartShape, ChartOrientation chartOrientation, ChartOptions chartOptions, bool absolute,
            VisualizationData data, Style style, Range fullSelection)
        {
            // The id is the counter value before the increment. A counter of 4 gives id 4 and
            // leaves the counter at 5, so the next chart gets 5.
            id = CustomPropertiesHelpers.GetVizualizationsCount();
            CustomPropertiesHelpers.IncreaseVisualizationsCount();
            saveProperties = false;
            ChartOrientation = chartOrientation;
            ChartShape = chartShape;
            ChartTask = chartTask;
            ChartOptions = chartOptions;
            labelDensityBaseSeries = LabelDensity.Full;
            labelDensityComparisonSeries = LabelDensity.Full;

            version = Helpers.Helpers.GetVersion();
            kpiMeaning = KpiMeaning.PositiveIsGood;

            this.style = style;

            this.data = data;

            this.absolute = absolute;
            this.fullSelection = fullSelection;
            differenceHighlights = new List<DifferenceHighlight.DifferenceHighlight>();
            name = "VI" + id + "_";
            // This runs while saveProperties is still false, so it only sets the field.
            ReportId = -1;

            absoluteFormat = GetDefaultAbsoluteFormat();
            relativeFormat = GetDefaultRelativeFormat();

            // Placeholder names are defined up front so that formulas referring to them resolve at
            // once. The offsets start as 0, and the highlights list starts with a single "-1"
            // entry. SetLabelOffsetCalculation later replaces the offsets.
            WorksheetHelpers.AddNameToActiveWorksheet(name + "LabelOffsetMax", "0", true);
            WorksheetHelpers.AddNameToActiveWorksheet(name + "LabelOffsetMin", "0", true);
            WorksheetHelpers.AddNameToActiveWorksheet(name + "Highlights", "{\"-1\"}", true);

            WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "InputData", fullSelection);
           
            categoriesFontSize = -1;
            lastSelectedHighlight = 1;
            // Saving is switched on last, so this single call writes the complete property string.
            saveProperties = true;
            SaveCustomProperties();
        }

        /// <summary>
        /// Percent data gets a percent pattern; any other data gets a thousands-separated integer
        /// pattern.
        /// </summary>
        private string GetDefaultAbsoluteFormat()
        {
            if (data.HasDataInPercents) { return "#,##0%"; }
            return "#,##0";
        }

        private static string GetDefaultRelativeFormat()
        {
            return "0.0";
        }

        /// <summary>
        /// Rebuilds a chart that already exists in the workbook from its stored property and data
        /// dictionaries. ParseProperties runs before LoadChartData, and the format defaults are
        /// applied only after the data is loaded, because the absolute default depends on data.
        /// LoadTitle also needs data. Saving is switched on only after all of this, and this
        /// constructor does not write the properties back itself.
        /// </summary>
        protected Chart(Dictionary<string, string> properties, Dictionary<string, string> dataProperties, Microsoft.Office.Interop.Excel.Chart chart, int id)
        {
            saveProperties = false;
            this.chart = chart;
            this.id = id;
            categoriesFontSize = -1;
            name = "VI" + id + "_";
            differenceHighlights = new List<DifferenceHighlight.DifferenceHighlight>();
            ParseProperties(properties);
            LoadChartData(dataProperties);
            absoluteFormat = absoluteFormat ?? GetDefaultAbsoluteFormat();
            relativeFormat = relativeFormat ?? GetDefaultRelativeFormat();
            LoadTitle();
            saveProperties = true;
            lastSelectedHighlight = 1;
            // The difference-highlight helper is created here for reloaded charts.
            // AddDifferenceHighlight creates it lazily on new charts.
            differenceHighlightConstructor = new DifferenceHighlightConstructor(name, chart, this);
        }

        /// <summary>
        /// Reads the stored key/value pairs produced by ToString. Each enum key is optional, so an
        /// absent key leaves the current value in place. Enum.Parse throws on text that names no
        /// member. Booleans are matched against the literal "True" that bool.ToString writes.
        /// </summary>
        private void ParseProperties(Dictionary<string, string> properties)
        {
            properties.TryGetValue("ChartOrientation", out var orientation);
            if (orientation != null) ChartOrientation = (ChartOrientation)Enum.Parse(typeof(ChartOrientation), orientation);

            properties.TryGetValue("ChartShape", out var shape);
            if (shape != null) ChartShape = (ChartShape)Enum.Parse(typeof(ChartShape), shape);

            properties.TryGetValue("ChartTask", out var task);
            if (task != null) ChartTask = (ChartTask)Enum.Parse(typeof(ChartTask), task);

            properties.TryGetValue("ChartOptions", out var options);
            if (options != null) ChartOptions = (ChartOptions)Enum.Parse(typeof(ChartOptions), options);

            properties.TryGetValue("LegendType", out var legendAppearance);
            if (legendAppearance != null) LegendType = (LegendType)Enum.Parse(typeof(LegendType), legendAppearance);
            KpiMeaning = MigrationHelpers.MigrateKpiMeaning(properties);
            properties.TryGetValue("IsLegendVisible", out var legendVisible);
            // An absent or empty value counts as visible; otherwise only "True" does. For example,
            // "False" gives a hidden legend, and a missing key gives a visible one.
            IsLegendVisible = legendVisible == "True" || String.IsNullOrEmpty(legendVisible);

            properties.TryGetValue("Absolute", out var abs);
            // An absent Absolute key yields false, which is the relative mode.
            Absolute = (abs == "True");

            properties.TryGetValue("HasHighlight", out var highlight);
            if (highlight != null)
            {
                HasHighlight = highlight == "True";

                if (HasHighlight)
                {
                    // The highlight names are read through the sheet-qualified prefix. When the
                    // named value is not an array, the set keeps its earlier contents.
                    var highlightNames = WorksheetHelpers.GetValuesFromNamedRange(chartPrefix + "Highlights", true);
                    if (highlightNames is Array namesArray)
                    {
                        // Blank cells become null entries in the set.
                        highlights = new HashSet<string>(namesArray.Cast<Object>().Select(h => h?.ToString()));
                    }
                }
            }

            // Restores up to two difference highlights, so that list order equals display
            // Position. Highlight 1 is placed first when its Position is 0; otherwise highlight 2
            // goes first and highlight 1 is appended after it. For example, highlight 1 at
            // Position 1 with highlight 2 stored gives [2, 1]. When no properties are stored for
            // highlight 1, neither highlight is loaded.
            properties.TryGetValue("HasDifferenceHighlight", out var hasDH);
            if (hasDH == null)
            {
                HasDifferenceHighlight = false;
            } else
            {
                HasDifferenceHighlight = hasDH == "True";

                // The Count check keeps highlights from being added twice if this code runs on a
                // list that is already filled.
                if (HasDifferenceHighlight && differenceHighlights.Count == 0) {
                    properties.TryGetValue("ShouldOffsetDifferenceHighlight", out var shouldOffset);
                    ShouldOffsetDifferenceHighlight = shouldOffset == "True";

                    var differenceProperties = CustomPropertiesHelpers.ParseDifferenceHighlightProperties(id, 1);
                    if (differenceProperties != null) {
                        var dh = new DifferenceHighlight.DifferenceHighlight(this, true,  1, null, differenceProperties);
                        if (dh.Position == 0) {
                            differenceHighlights.Add(dh);
                        }
                        var differenceProperties2 = CustomPropertiesHelpers.ParseDifferenceHighlightProperties(id, 2);
                        if (differenceProperties2 != null) {
                            differenceHighlights.Add(new DifferenceHighlight.DifferenceHighlight(this, true, 2, null, differenceProperties2));
                        }
                        if (dh.Position != 0) {
                            differenceHighlights.Add(dh);
                        }
                    }
                }
            }

            properties.TryGetValue("ReportId", out var reportId);
            if (reportId != null)
            {
                // int.Parse throws when the stored id is not an integer.
                ReportId = int.Parse(reportId);
            } else
            {
                ReportId = -1;
            }

            // The presence of this key alone forces a last-point legend. It overrides any
            // LegendType parsed above, and it writes the field directly, without saving.
            properties.TryGetValue("RightLegendWidth", out var rightLegendWidth);
            if (rightLegendWidth != null)
            {
                legendType = LegendType.LastPoint;
            }

            // ToString stores the style name URI-escaped, so it is unescaped here before lookup.
            // An unknown name falls back to the default style, and the warning box appears only
            // once per name, because the name is recorded in the add-in's MissingStyles set.
            properties.TryGetValue("Style", out var styleName);
            style = null;
            if (styleName != null)
            {
                var decodedStyleName = Uri.UnescapeDataString(styleName);
                var foundStyle = StyleHelpers.GetStyleByName(decodedStyleName);
                if (foundStyle == null)
                {
                    if (!AddinModule.CurrentInstance.MissingStyles.Contains(decodedStyleName))
                    {
                        new MessageBox(string.Format(Localizations.Notifications.StyleNotFound, decodedStyleName), null).ShowDialog();
                        AddinModule.CurrentInstance.MissingStyles.Add(decodedStyleName);
                    }

                    style = AddinModule.CurrentInstance.DefaultStyle;
                }
                else
                {
                    style = foundStyle;
                }
            }
            else
            {
                style = AddinModule.CurrentInstance.DefaultStyle;
            }

            // TryGetValue sets the out field to null when the key is absent; the constructor puts
            // the default format in its place after LoadChartData.
            properties.TryGetValue("AbsoluteFormat", out absoluteFormat);
            properties.TryGetValue("RelativeFormat", out relativeFormat);

            // The density setters run here with saveProperties false, so they store the value
            // without re-running the label logic.
            properties.TryGetValue("LabelDensityBaseSeries", out var labelDensityBase);
            if (labelDensityBase != null)
            {
                LabelDensityBaseSeries = (LabelDensity)Enum.Parse(typeof(LabelDensity), labelDensityBase);
            }

            properties.TryGetValue("Version", out var chartVersion);
            version = chartVersion ?? "1.1.0";

            properties.TryGetValue("LabelDensityComparisonSeries", out var labelDensityComparison);
            if (labelDensityComparison != null)
            {
                LabelDensityComparisonSeries = (LabelDensity)Enum.Parse(typeof(LabelDensity), labelDensityComparison);
            }
        }
        /// <summary>
        /// Rebinds data.title to the active sheet's "{name}Title" range. Any failure is swallowed
        /// and leaves data.title as it was. The worksheet COM reference is released in every case.
        /// </summary>
        private void LoadTitle()
        {
            Worksheet activeWorksheet = null;

            try
            {
                if (data.HasTitle)
                {
                    activeWorksheet = WorksheetHelpers.GetActiveWorksheet();
                    if (activeWorksheet != null)
                    {
                        data.title = activeWorksheet.Range[name + "Title"];
                    }
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(activeWorksheet);
            }
        }

        public virtual void UpdateWhenCopyingOrMoving()
        {
        }

        /// <summary>
        /// The row count is taken before the insert call, because ChartInserter.AddChart receives
        /// it to size the new chart.
        /// </summary>
        protected void InitializeChart()
        {
            int rows = GetNumberOfRows();
            Helpers.Helpers.JumpOutsideOfPivotTableIfNeeded();
            chart = ChartInserter.AddChart(ChartShape, ChartTask, ChartOrientation, id, rows);
        }

        protected int GetNumberOfRows()
        {
            // The count runs along the categories: selection rows when the categories run down a
            // column, otherwise columns. Header and in-column title lines are then subtracted. For
            // example, 12 rows with headers and a title in the column give 10.
            int rowsCount = data.Orientation == VisualizationDataOrganizer.CategoriesLocation.Columns ? fullSelection.Rows.Count : fullSelection.Columns.Count;
            if (data.HasHeaders)
            {
               rowsCount--;
            }
            if (data.HasTitle && !data.TitleOutsideSeriesColumn)
            {
                rowsCount--;
            }
            return rowsCount;
        }

        /// <summary>
        /// Completes a freshly plotted chart. The plot area is laid out before the axes, the
        /// min/max series and the title. Formats come before the style, and events are hooked last,
        /// so that setup does not trigger the resize handler. The title is added only when the data
        /// carries one.
        /// </summary>
        protected void FinalizeChart()
        {
            SetPlotArea();
            SetAxisAndCategories();
            AddMinAndMax();
            if (data.HasTitle)
            {
                AddTitle();
            }
            SetFormat();
            ApplyStyle();
            HookEvents();
            chart.PlotVisibleOnly = true;
            chart.PlotVisibleOnly = false;
        }

        /// <summary>
        /// Stretches the plot area 4 points past the chart area on every side. For example, a chart
        /// area 300 wide and 200 high gives a plot area at -4,-4 that is 308 wide and 208 high.
        /// </summary>
        private void SetPlotArea()
        {
            var plotArea = chart.PlotArea;
            var chartArea = chart.ChartArea;

            plotArea.Left = -4;
            plotArea.Top = -4;
            plotArea.Width = chartArea.Width + 8;
            plotArea.Height = chartArea.Height + 8;

            chart.PlotVisibleOnly = true;
            chart.PlotVisibleOnly = false;
            
            Helpers.Helpers.ReleaseComObject(plotArea);
            Helpers.Helpers.ReleaseComObject(chartArea);
        }

        /// <summary>
        /// Adds the two hidden series that bind the visible bounds. Subclasses may override this
        /// with another set.
        /// </summary>
        protected virtual void AddMinAndMax()
        {
            AddHiddenSeries("Max");
            AddHiddenSeries("Min");
        }

        /// <summary>
        /// Saves the flag first, then re-lays out the second highlight so that its space, X values
        /// and labels match the new setting.
        /// </summary>
        internal virtual void ChangeShouldOffsetDifferenceHighlight(bool shouldOffsetDifferenceHighlight) {
            ShouldOffsetDifferenceHighlight = shouldOffsetDifferenceHighlight;
            SetDifferenceHighlightOffset();
        }

        /// <summary>
        /// Acts only when two highlights exist, and always on the one in list slot 1 (the second in
        /// display order). It adds or removes chart width, resets that highlight's X values, and
        /// redefines its label formulas and label values.
        /// </summary>
        private void SetDifferenceHighlightOffset() {
            if (differenceHighlights.Count < 2) return;
            DifferenceHighlight.DifferenceHighlight differenceHighlight = differenceHighlights[1];
            if (shouldOffsetDifferenceHighlight) {

                AddSpaceForDifferenceHighlight();
            } else {
                RemoveSpaceFromDifferenceHighlight();
            }
            differenceHighlightConstructor.SetDifferenceXValues(differenceHighlight.index, shouldOffsetDifferenceHighlight);
            SetDifferenceHighlightLabel(differenceHighlight.index);
            SetDifferenceHighlightLabelValues(differenceHighlight.index);
        }

        /// <summary>
        /// Both checks compare against list slots, not against the index numbers. Highlight 2 is
        /// "first" when it sits in slot 0.
        /// </summary>
        public bool IsFirstDifferenceHighlight(int index) {
            return differenceHighlights.Count > 0 && differenceHighlights[0].index == index;
        }

        public bool IsSecondDifferenceHighlight(int index) {
            return differenceHighlights.Count > 1 && differenceHighlights[1].index == index;
        }

        public bool IsSecondDifferenceHighlightSelected() {
            return IsSecondDifferenceHighlight(lastSelectedHighlight);
        }

        /// <summary>
        /// Re-runs the subclass format, then the label offsets. When difference highlights are
        /// active, it also redefines each highlight's label formulas.
        /// </summary>
        public void SetFormat()
        {
            SetChartFormat();
            SetMinimumAndMaximumOffset();

            if (hasDifferenceHighlight)
            {
                foreach(DifferenceHighlight.DifferenceHighlight dh in differenceHighlights) { 
                    SetDifferenceHighlightLabel(dh.index);
                }
            }
        }

        /// <summary>
        /// All highlight series are formatted before any label font is applied, and the subclass
        /// style is applied last.
        /// </summary>
        public void ApplyStyle()
        {
            if (HasDifferenceHighlight)
            {
                foreach (DifferenceHighlight.DifferenceHighlight dh in differenceHighlights)
                {
                    FormatDifferenceHighlight(dh.index);
                }
                foreach (DifferenceHighlight.DifferenceHighlight dh in differenceHighlights)
                {
                    ApplyFontToDifferenceHighlightLabels(dh.index);
                }
            }
            ApplyChartStyle();
        }

        /// <summary>
        /// Styles the absolute and relative label series of highlight number. Relative labels are
        /// italic when either the label font is italic or the style asks for italic relative
        /// labels.
        /// </summary>
        private void ApplyFontToDifferenceHighlightLabels(int number) {
            var series = GetSeries();
            ChartHelpers.ApplyFontToDataLabels(series, $"Difference{number}AbsoluteLabel", style, style.labelsFontSettings.IsItalic, style.labelsFontSettings.IsBold);
            ChartHelpers.SetDataLabelsColor(series, $"Difference{number}AbsoluteLabel", Color.White, Scenario.Pattern.SolidColor, style.labelsFontSettings.Color);
            ChartHelpers.ApplyFontToDataLabels(series, $"Difference{number}RelativeLabel", style, style.labelsFontSettings.IsItalic || style.italicRelativeLabels, style.labelsFontSettings.IsBold);
            ChartHelpers.SetDataLabelsColor(series, $"Difference{number}RelativeLabel", Color.White, Scenario.Pattern.SolidColor, style.labelsFontSettings.Color);
        }

        /// <summary>
        /// dataPointNumber is 1-based. The method returns null when it is below 1, past the end, or
        /// when the categories name does not hold an array. A DateTime cell is returned as its OLE
        /// Automation serial number, formatted with the invariant culture. Any other value is
        /// returned through ToString.
        /// </summary>
        public string GetCategory(int dataPointNumber)
        {
            if (!(WorksheetHelpers.GetValuesFromNamedRange(name, "CategoriesColumn") is Array categoriesArray) || (categoriesArray.Length < dataPointNumber) || dataPointNumber < 1)
            {
                return null;
            }
            var interestingCategory = categoriesArray.Cast<Object>().ToArray()[dataPointNumber - 1];
            if (interestingCategory is DateTime) {
                return ((DateTime)interestingCategory).ToOADate().ToString(CultureInfo.InvariantCulture);
            }
            return interestingCategory?.ToString();
        }

        /// <summary>
        /// Picks the title by priority: the title cell's value, then the Excel chart title caption,
        /// then the name without its trailing underscore (for example "VI3").
        /// </summary>
        public string GetTitle()
        {
            if (data.HasTitle && data.title?.Value2 != null)
            {
                return data.title.Value2.ToString();
            }
            if (chart.HasTitle)
            {
                return chart.ChartTitle.Caption;
            }

            return name.Substring(0, name.Length-1);
	    }

        /// <summary>
        /// When fromUserInput is true, value must be non-null, because Contains is called on it.
        /// The caption is set to a formula on the sheet-qualified Title name, so the title follows
        /// the cell. Space for the title is font size + 2. For size 14, the chart area grows by 16
        /// points, the plot area moves to top 16, and it becomes 5 points shorter than before.
        /// </summary>
        public void AddTitle(bool fromUserInput = false, string value = null)
        {
            if(fromUserInput) {
                // if input is "['Sheet1']!Name155" then value is only "Name155" so that expanding the charts
                // when it is needed won't work, so if value contains '!' 
                // we create name to the active sheet possibly losing the ability to expand (adding new points) to 
                // the charts.
                Worksheet ws = WorksheetHelpers.GetActiveWorksheet();
                if ( value.Contains("!")) {
                    value = "="+ value.Split('!')[1];
                }
                // The name is first created with a "=1" placeholder, and RefersTo is then replaced
                // with the user's reference.
                ws.Names.Add(name + "Title", "=1", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing).RefersTo = value;
            } else {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(name + "Title", data.title);
            }
            
            chart.SetElement( MsoChartElementType.msoElementChartTitleCenteredOverlay);

            var plotArea = chart.PlotArea;
            var chartArea = chart.ChartArea;

            var height = plotArea.Height;
            
            chart.HasTitle = true;
            var chartTitle = chart.ChartTitle;
            chartTitle.Top = -4;
            chartTitle.Caption = "=" + chartPrefix + "Title";
            chartTitle.Left = -4;
         
            ChartFormat chartFormat = chartTitle.Format;
            dynamic textFrame2 = chartFormat.TextFrame2;
            dynamic textRange = textFrame2.TextRange;
            dynamic font = textRange.Font;
            font.Bold = style.chartTitleFontSettings.IsBold ? MsoTriState.msoTrue : MsoTriState.msoFalse;
            font.Italic = style.chartTitleFontSettings.IsItalic ? MsoTriState.msoTrue : MsoTriState.msoFalse;
            font.Size = style.chartTitleFontSettings.Size;
            font.Name = style.chartTitleFontSettings.Font?.Name ?? "Calibri";
            font.Fill.ForeColor.RGB = style.chartTitleFontSettings.Color.ToArgb();

            chartTitle.HorizontalAlignment = Microsoft.Office.Core.XlHAlign.xlHAlignLeft;

            var difference = style.chartTitleFontSettings.Size + 2;
            chartArea.Height = chartArea.Height + difference;
            plotArea.Height = height-5;
            plotArea.Top = difference;

            Helpers.Helpers.ReleaseComObject(plotArea);
            Helpers.Helpers.ReleaseComObject(chartArea);

            Helpers.Helpers.ReleaseComObject(font);
            Helpers.Helpers.ReleaseComObject(textRange);
            Helpers.Helpers.ReleaseComObject(textFrame2);
            Helpers.Helpers.ReleaseComObject(chartFormat);
            Helpers.Helpers.ReleaseComObject(chartTitle);
        }

        /// <summary>
        /// Reverses AddTitle's geometry using the current title font size. The restore is exact
        /// only if that size has not changed since the title was added.
        /// </summary>
        public void RemoveTitle()
        {
            chart.ChartTitle.Delete();
            chart.HasTitle = false;
            WorksheetHelpers.DeleteNameFromActiveWorksheet(name + "Title");

            var plotArea = chart.PlotArea;
            var chartArea = chart.ChartArea;

            var height = plotArea.Height;

            var difference = style.chartTitleFontSettings.Size + 2;
            plotArea.Top -= difference;
            plotArea.Height = height + difference;
            chartArea.Height -= difference;

            Helpers.Helpers.ReleaseComObject(plotArea);
            Helpers.Helpers.ReleaseComObject(chartArea);
        }

        /// <summary>
        /// Re-derives the plot area from the current chart height. With a chart area 200 high and a
        /// title size of 14, the plot area ends at top 16 and height 184. The method does nothing
        /// without a title.
        /// </summary>
        private void UpdateChartTitleSize()
        {
            if (!chart.HasTitle) return;
            var height = chart.ChartArea.Height;

            var difference = style.chartTitleFontSettings.Size + 2;

            chart.PlotArea.Top = -4;
            chart.PlotArea.Height = height;
            chart.PlotArea.Height -= difference;
            chart.PlotArea.Top = difference;
        }

        /// <summary>
        /// Acts only on vertical charts. The chart is widened only when the axis is currently
        /// hidden, so repeated calls do not widen it twice. With the default width of 0, only the
        /// labels are shown again.
        /// </summary>
        public void ShowCategories(double categoryWidth = 0)
        {
            if (IsVerticalChart())
            {
                var categoryAxis = GetCategoryAxis();
                double width = 0;
                if (AxisHidden(categoryAxis))
                {
                    width = categoryWidth;
                }

                chart.ChartArea.Width += width;
                chart.PlotArea.Width += width;
                ShowAxisTickLabels(categoryAxis);
                AdjustChartTitleWhenShowingCategories(categoryAxis);
                ApplyStyleToAxis();
            }
        }

        /// <summary>
        /// Narrows the chart area only when the axis labels are currently shown, which mirrors
        /// ShowCategories. The plot area width is not changed here.
        /// </summary>
        public void HideCategories(double categoryWidth = 0)
        {
            if (IsVerticalChart())
            {
                var categoryAxis = GetCategoryAxis();
                double width = 0;
                if (AxisShown(categoryAxis))
                {
                    width = categoryWidth;
                }

                chart.ChartArea.Width -= width;
                AdjustChartTitleWhenHidingCategories();
                HideAxisTickLabels(categoryAxis);
            }
        }

        /// <summary>
        /// An axis counts as hidden when it has no tick label position or when its label font size
        /// is 1, the marker HideAxisTickLabels uses. On any interop error, AxisShown reports false
        /// and AxisHidden reports true.
        /// </summary>
        private bool AxisShown(Axis axis)
        {
            try
            {
                return axis.TickLabelPosition != XlTickLabelPosition.xlTickLabelPositionNone && axis.TickLabels.Font.Size != 1;
            }
            catch
            {
                return false;
            }
        }

        private bool AxisHidden(Axis axis)
        {
            try
            {
                return axis.TickLabelPosition == XlTickLabelPosition.xlTickLabelPositionNone || axis.TickLabels.Font.Size == 1;
            }
            catch
            {
                return true;
            }
        }

        private void AdjustChartTitleWhenShowingCategories(Axis axis)
        {
            if (chart.HasTitle && chart.ChartTitle.Left <= 0)
            {
                chart.ChartTitle.Left = axis.Width - 5;
            }
        }

        private void AdjustChartTitleWhenHidingCategories()
        {
            if (chart.HasTitle && chart.ChartTitle.Left > 0)
            {
                chart.ChartTitle.Left = -4;
            }
        }
        
        /// <summary>
        /// Restores the font size saved by HideAxisTickLabels. If none was saved (the field is
        /// still -1), it uses 10.
        /// </summary>
        protected virtual void ShowAxisTickLabels(Axis axis)
        {
            if (axis.TickLabels.Font.Size == 1)
            {
                axis.TickLabels.Font.Size = categoriesFontSize >= 1 ? categoriesFontSize : 10;
            }
            
            axis.TickLabels.Font.Color = style.axisFontSettings?.Color.ToArgb() ?? Color.Black.ToArgb();
            axis.TickLabelPosition = AxisLabelPosition();
        }

        /// <summary>
        /// Labels are hidden by shrinking them to size 1 with no colour rather than removing them.
        /// The real size is saved first, unless the labels are already at the marker size.
        /// </summary>
        protected virtual void HideAxisTickLabels(Axis axis)
        {
            if (axis.TickLabels.Font.Size != 1)
            {
                categoriesFontSize = axis.TickLabels.Font.Size;
            }

            axis.TickLabels.Font.Size = 1;
            axis.TickLabels.Font.ColorIndex = XlColorIndex.xlColorIndexNone;
            axis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNextToAxis;
        }

        protected virtual XlTickLabelPosition AxisLabelPosition()
        {
            return XlTickLabelPosition.xlTickLabelPositionLow;
        }

        /// <summary>
        /// ReportId is set first, so that GetPrefix and ReportShowsGridlines use the report's id.
        /// The visible bounds are then pointed at the report's "RE{id}_" names. While the chart is
        /// in a report, label offsets become constant zeros.
        /// </summary>
        public virtual void AddToGroup(int reportIdentifier, string reportPrefix)
        {
            ReportId = reportIdentifier;
            SetChartVisibleMinAndMax(true);
            SetLabelOffsetCalculation();
        }

        /// <summary>
        /// The bounds are switched back before ReportId is reset, because SetChartVisibleMinAndMax
        /// looks up the report by the current id to decide on gridlines. After leaving the report,
        /// categories and the chosen legend are shown again.
        /// </summary>
        public virtual void RemoveFromGroup()
        {
            SetChartVisibleMinAndMax(false);
            ReportId = -1;
            SetLabelOffsetCalculation();
            if (data.HasCategories)
            {
                ShowCategories();
            }

            if (HasLastPointLegend)
            {
                AddLastPointLegend();
            } else if (HasFirstPointLegend)
            {
                AddFirstPointLegend();
            }
        }

        /// <summary>
        /// Structure charts compute their bounds through a TimeAndStructureMinMax name. Other
        /// charts, except VarianceACTHorizontalChart, rebind their Max and Min series to the chosen
        /// prefix. On vertical charts whose report enables gridlines, gridlines are shown inside
        /// the report and hidden outside it.
        /// </summary>
        private void SetChartVisibleMinAndMax(bool useReportPrefix)
        {
            var prefix = GetPrefix(useReportPrefix);
            if (chartTask == ChartTask.Structure)
            {
                List<string> timeParams = new List<string> {prefix + "VisibleMax", prefix + "VisibleMin"};
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(name + "MinMax", "TimeAndStructureMinMax", timeParams, "");
            }
            else if (!(this is VarianceACTHorizontalChart))
            {
                var series = GetSeries();
                if (series.TryGetValue("Max", out var serie))
                {
                    SetVisibleSeries(serie, prefix, "VisibleMax");
                }
                Helpers.Helpers.ReleaseComObject(serie);
                if (series.TryGetValue("Min", out serie))
                {
                    SetVisibleSeries(serie, prefix, "VisibleMin");
                }
                Helpers.Helpers.ReleaseComObject(serie);
            }

            if (IsVerticalChart() && ReportShowsGridlines())
            {
                if (useReportPrefix)
                {
                    ChartHelpers.ShowMajorGridlines(chart);
                }
                else
                {
                    ChartHelpers.HideMajorGridlines(chart);
                }
            }
        }

        /// <summary>
        /// For report 2 on sheet Sales, the report prefix is "'Sales'!RE2_". Without the report
        /// flag, it is chartPrefix.
        /// </summary>
        public string GetPrefix(bool useReportPrefix)
        {
            return useReportPrefix ? "'" + WorksheetHelpers.GetActiveWorksheetName() + "'!RE" + reportId + "_" : chartPrefix;
        }

        /// <summary>
        /// Three layouts are possible. Bar-type min/max series take the bound as Values. Vertical
        /// scatter series take it as XValues with a constant Y of 1 or 0, depending on
        /// ShouldUseLogarithmicAxis. Horizontal series take it as Values with a constant X of 1.
        /// </summary>
        private void SetVisibleSeries(Series series, string prefix, string seriesValues)
        {
            if (ShouldntUseScatterChartForMinMax()) {
                series.Values = "=" + prefix + seriesValues;
                return;
            }
            if (chartOrientation == ChartOrientation.Vertical)
            {
                if (series != null) {
                    if (series.ChartType != XlChartType.xlXYScatterLinesNoMarkers) {
                        series.ChartType = XlChartType.xlXYScatterLinesNoMarkers;
                    }
                }
                series.XValues = "=" + prefix + seriesValues;
                series.Values = (ShouldUseLogarithmicAxis() ? "={1}" : "={0}");
            }
            else
            {
                series.Values = "=" + prefix + seriesValues;
                series.XValues = "={1}";
            }
        }

        /// <summary>
        /// Both read the evaluated value of this chart's Max or Min name.
        /// </summary>
        public double GetMax()
        {
            return WorksheetHelpers.GetValueFromNamedRange(name, "Max");
        }

        public double GetMin()
        {
            return WorksheetHelpers.GetValueFromNamedRange(name, "Min");
        }

        private bool ShouldUseLogarithmicAxis()
        {
            return chartTask == ChartTask.PlusMinusDot || chartTask == ChartTask.PartToWhole;
        }
        protected abstract void SetChartFormat();
        protected abstract void ApplyChartStyle();
        public abstract void ApplyStyleToAxis();
        protected abstract void ChangeLabelDensity();
        public abstract void AddMissingNamesForSharePoint(Worksheet worksheet);
        public abstract void SetDifferenceHighlightValues(int number);
        public abstract double GetDifferenceConnectorColumnWidth();
        public abstract string GetValuesColumn();
        public abstract void AddScatterAxis();
        public abstract bool SupportsDifferenceHighlightOnScenarios();

        /// <summary>
        /// Bar, Row, and Dot with vertical orientation count as vertical. Every other shape and
        /// orientation pair, such as Dot with horizontal orientation, is horizontal.
        /// </summary>
        public bool IsVerticalChart()
        {
            return chartShape == ChartShape.Bar || chartShape == ChartShape.Row ||
                   (chartShape == ChartShape.Dot && chartOrientation == ChartOrientation.Vertical);
        }

        public bool IsHorizontalChart()
        {
            return !IsVerticalChart();
        }

        /// <summary>
        /// Looks up the report by reportId and calls it directly, so it needs a report that exists
        /// for the current id.
        /// </summary>
        protected bool ReportShowsGridlines()
        {
            return ReportHelpers.GetReportFromId(reportId).ShowGridlinesOnVerticalCharts();
        }

        public void SetMinimumAndMaximumOffset()
        {
            SetLabelOffsetCalculation();
        }

        /// <summary>
        /// When the subclass wants label offsets and the chart is standalone, the two offset names
        /// are defined as LabelOffset UDF calls. The arguments are the Min and Max names, the plot
        /// extent minus the category axis (width for vertical orientation, height otherwise), 10,
        /// the quoted number format, a max/min flag, a vertical flag, and the subclass factor. In
        /// any other case, the offsets are set to 0.
        /// </summary>
        public void SetLabelOffsetCalculation()
        {
            if (ShouldUseLabelOffset() && !IsInReport)
            {
                var minFactor = GetMinLabelOffsetFactor();
                var maxFactor = GetMaxLabelOffsetFactor();
                Axis categoryAxis = (Axis) chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
                var width = chartOrientation == ChartOrientation.Vertical
                    ? chart.PlotArea.Width - categoryAxis.Width
                    : chart.PlotArea.Height - categoryAxis.Height;
                // The format is embedded in a formula string, so inner quotes become "|". For
                // example, a relative format of 0.0 is passed as "0.0" in quotes.
                var format = (Absolute ? absoluteFormat : relativeFormat).Replace("\"", "|");
                format = "\"" + format + "\"";
                var maxParams = new List<string> { chartPrefix + "Min", chartPrefix + "Max",
                ((int)width).ToString(CultureInfo.InvariantCulture),
                10.ToString(CultureInfo.InvariantCulture),
                format,
                Convert.ToInt16(true).ToString(CultureInfo.InvariantCulture),
                Convert.ToInt16(IsVerticalChart()).ToString(CultureInfo.InvariantCulture),
                maxFactor.ToString(CultureInfo.InvariantCulture)
                };
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(name + "LabelOffsetMax", "LabelOffset", maxParams, "");

                var minParams = new List<string>  { chartPrefix + "Min", chartPrefix + "Max", ((int)width).ToString(CultureInfo.InvariantCulture),
                    10.ToString(CultureInfo.InvariantCulture),
                    format, Convert.ToInt16(false).ToString(CultureInfo.InvariantCulture), Convert.ToInt16(IsVerticalChart()).ToString(CultureInfo.InvariantCulture), minFactor.ToString(CultureInfo.InvariantCulture) };  
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(name + "LabelOffsetMin", "LabelOffset", minParams, "");
                // The visible bounds are rebuilt so that they include the new offsets. Structure
                // charts use their MinMax name instead.
                if (chartTask != ChartTask.Structure)
                {
                    SetVisibleMinOrMax("Max");
                    SetVisibleMinOrMax("Min");
                }
            }
            else
            {
                WorksheetHelpers.AddNameToActiveWorksheet(name + "LabelOffsetMax", "0", true);
                WorksheetHelpers.AddNameToActiveWorksheet(name + "LabelOffsetMin", "0", true);

                if (chartTask != ChartTask.Structure)
                {
                    WorksheetHelpers.AddNameToActiveWorksheet(name + "VisibleMax", "0", true);
                    WorksheetHelpers.AddNameToActiveWorksheet(name + "VisibleMin", "0", true);
                }
            }
        }

        /// <summary>
        /// Both factors are 0 in the base class, and subclasses override them.
        /// </summary>
        public virtual double GetMaxLabelOffsetFactor()
        {
            return 0;
        }

        public virtual double GetMinLabelOffsetFactor()
        {
            return 0;
        }

        /// <summary>
        /// Adds an invisible series that spans the visible bound. Bar-type charts get a clustered
        /// bar with its fill hidden. Other charts get a markerless scatter series laid out like
        /// SetVisibleSeries. VarianceACTHorizontalChart binds both series to SeriesMax. Overlap 100
        /// is set on the first chart group.
        /// </summary>
        protected void AddHiddenSeries(string minOrMax)
        {
            Series series = AddSeries(minOrMax);

            if(ShouldntUseScatterChartForMinMax()) {
                series.ChartType = XlChartType.xlBarClustered;
                series.Values = "=" + chartPrefix + "Visible" + minOrMax;
                var fill = series.Fill;
                fill.Visible = MsoTriState.msoFalse;
                Helpers.Helpers.ReleaseComObject(fill);
            }
            else {
                series.ChartType = XlChartType.xlXYScatter;
                series.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
                if (chartOrientation == ChartOrientation.Vertical) {
                    series.XValues = "=" + chartPrefix + "Visible" + minOrMax;
                    series.Values = (ShouldUseLogarithmicAxis() ? "={1}" : "={0}");
                }
                else if (!(this is VarianceACTHorizontalChart)) {
                    series.Values = "=" + chartPrefix + "Visible" + minOrMax;
                } else {
                    series.Values = "=" + chartPrefix + "SeriesMax";
                }
            }
            dynamic chartGroup = chart.ChartGroups(1);
            chartGroup.Overlap = 100;
            Helpers.Helpers.ReleaseComObject(chartGroup);
            Helpers.Helpers.ReleaseComObject(series);
        }

        /// <summary>
        /// The Visible name is defined before the series is created, so the formulas that follow
        /// can resolve. The series is moved to plot order 1 except in PartToWhole charts.
        /// </summary>
        private Series AddSeries(string minOrMax)
        {
            SetVisibleMinOrMax(minOrMax);

            Series newSeries = chart.SeriesCollection().NewSeries();

            newSeries.Name = minOrMax;
            newSeries.AxisGroup = XlAxisGroup.xlPrimary;
            if (chartTask != ChartTask.PartToWhole)
                newSeries.PlotOrder = 1;

            return newSeries;
        }

        /// <summary>
        /// Widens each bound by its label offset. For VI3_, Max gives "VI3_Max+VI3_LabelOffsetMax",
        /// and Min gives "VI3_Min-VI3_LabelOffsetMin".
        /// </summary>
        protected void SetVisibleMinOrMax(string minOrMax)
        {
            string curveShift = minOrMax == "Min" ? "-" : "+";

            var val = name + minOrMax + curveShift + name + "LabelOffset" + minOrMax;
            
            WorksheetHelpers.AddNameToActiveWorksheet(name + "Visible" + minOrMax, val, true);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||. So the condition covers VarianceACT charts with
        /// vertical orientation, and Contribution charts in any orientation.
        /// </summary>
        private bool ShouldntUseScatterChartForMinMax() {
            return (chartTask == ChartTask.VarianceACT && chartOrientation == ChartOrientation.Vertical ||
                    chartTask == ChartTask.Contribution);
        }

        /// <summary>
        /// Chart events are switched off around the restyle, so that the handlers in this class
        /// return without acting while the colours change.
        /// </summary>
        public virtual void SetKpiMeaning(KpiMeaning kpiMeaning)
        {
            AddinModule.CurrentInstance.triggerChartEvents = false;
            KpiMeaning = kpiMeaning;
            ApplyChartStyle();
            AddinModule.CurrentInstance.triggerChartEvents = true;
        }

        /// <summary>
        /// Returns null when no highlight has that index.
        /// </summary>
        public DifferenceHighlight.DifferenceHighlight GetDifferenceHighlight(int index) {
            return differenceHighlights.Find(dh => dh.index == index);
        }

        public DifferenceHighlight.DifferenceHighlight GetDifferenceHighlightFromPosition(int position) {
            if (position < 0 || differenceHighlights.Count <= position) {
                return null;
            }
            return differenceHighlights[position];
        }

        /// <summary>
        /// Returns the list slot of the highlight with that index, or -1 when it is absent.
        /// </summary>
        public int GetDifferenceHighlightPositionFromIndex(int index) {
            for (int i = 0; i < differenceHighlights.Count; i++) {
                if (differenceHighlights[i].index == index) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Picks the index for a new highlight: 1 when the list is empty, 2 when the first slot
        /// holds index 1, and 1 otherwise. For example, [2] gives 1.
        /// </summary>
        public int GetDifferenceNumber() {
            if (differenceHighlights.Count == 0) {
                return 1;
            }
            return differenceHighlights.First().index == 1 ? 2 : 1;
        }

        /// <summary>
        /// The position for a new highlight is the current count, so the highlight is appended
        /// after the existing ones.
        /// </summary>
        public int GetDifferencePosition() {
            return differenceHighlights.Count;
        }

        /// <summary>
        /// List.Remove with a null argument, when the index is not found, leaves the list
        /// unchanged.
        /// </summary>
        protected void RemoveDifferenceHighlight(int index) {
            DifferenceHighlight.DifferenceHighlight differenceHighlight = GetDifferenceHighlight(index);
            differenceHighlights.Remove(differenceHighlight);
        }

        /// <summary>
        /// The highlight's own KPI meaning is changed, and it is reformatted only when difference
        /// highlights are active. An unknown number does nothing.
        /// </summary>
        public virtual void SetDifferenceHighlightKpiMeaning(KpiMeaning kpiMeaning, int number) {
            DifferenceHighlight.DifferenceHighlight dh = GetDifferenceHighlight(number);
            if (dh == null) { return; }
            dh.KpiMeaning = kpiMeaning;
            if (HasDifferenceHighlight) {
                FormatDifferenceHighlight(number);
                ApplyFontToDifferenceHighlightLabels(number);
            }
        }

        /// <summary>
        /// Stores ToString under the name without its trailing underscore, for example "VI3".
        /// ParseProperties reads the same key/value pairs back.
        /// </summary>
        public void SaveCustomProperties()
        {
            CustomPropertiesHelpers.AddCustomProperty(name.Substring(0, name.Length - 1), ToString());
        }

        /// <summary>
        /// Reading Name serves as a liveness probe. If it throws, the Excel chart is treated as
        /// deleted. The stored data is then cleared with recalculation and screen updating
        /// suspended, and restored even if clean-up fails.
        /// </summary>
        protected void TryToDeleteChart()
        {
            try
            {
                var v = chart.Name;
            }
            catch (Exception)
            {
                LogHelper.Write(DebugLogger.LogOutput.Other, "Try to delete chart.");
                
                ExcelState state = new ExcelState();
                try
                {
                    state.DisableCalulationsAndScreenUpdating();
                    DeleteVisualization();
                    ReleaseObjects();
                }
                catch (Exception e)
                {
                    LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(e));
                }
                finally
                {
                    state.RestoreCalculationsAndScreenUpdating();
                }
            }
        }

        /// <summary>
        /// Detaches the chart from its report when it is in one, then clears its stored data and
        /// releases the COM objects.
        /// </summary>
        public void DeleteVisualization()
        {
            if (IsInReport)
            {
                var report = ReportHelpers.GetReportFromId(reportId);
                report?.RemoveChartFromReport(id);
            }

            ChartHelpers.ClearChartData(id);
            ReleaseObjects();
        }

        /// <summary>
        /// Performs the same clean-up as DeleteVisualization, minus the call that removes the chart
        /// from its report.
        /// </summary>
        public void DeleteVisualizationFromReport()
        {
            ChartHelpers.ClearChartData(id);
            ReleaseObjects();
        }
        
        /// <summary>
        /// Updates the cached position as a side effect, so a second call right after a move
        /// returns false.
        /// </summary>
        private bool HasPositionChanged()
        {
            if (chart != null)
            {
                var excelChart = chart.Parent;
                try
                {
                    if (left != excelChart.Left || top != excelChart.Top)
                    {
                        left = excelChart.Left;
                        top = excelChart.Top;

                        return true;
                    }
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(excelChart);
                }
            }
            return false;
        }

        /// <summary>
        /// The last seen zoom is kept on the shared add-in instance. After a zoom change, only the
        /// first chart that checks sees true.
        /// </summary>
        private bool HasZoomRatioChanged()
        {
            if (AddinModule.CurrentInstance.CurrentZoomRatio != AddinModule.CurrentInstance.ExcelApp.ActiveWindow.Zoom)
            {
                AddinModule.CurrentInstance.CurrentZoomRatio = AddinModule.CurrentInstance.ExcelApp.ActiveWindow.Zoom;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Like HasPositionChanged, this overwrites the cached size when it reports a change.
        /// </summary>
        public bool HasSizeChanged()
        {
            if (chart != null)
            {
                var excelChart = chart.Parent;
                if (width != excelChart.Width || height != excelChart.Height)
                {
                    width = excelChart.Width;
                    height = excelChart.Height;

                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Runs only while chart events are enabled. The label offsets are recomputed because they
        /// depend on the plot extent. PartToWhole charts also re-run the full format, and highlight
        /// labels are laid out again.
        /// </summary>
        public virtual void ChartOnResize()
        {
            if (AddinModule.CurrentInstance.triggerChartEvents)
            {
                LogHelper.Write(DebugLogger.LogOutput.Events, "Chart resize");

                SetMinimumAndMaximumOffset();
                UpdateChartTitleSize();
                if (chartTask == ChartTask.PartToWhole)
                {
                    SetFormat();
                }
                if (hasDifferenceHighlight)
                {
                    LayoutDifferenceHighlightLabels();
                }
            }
        }

        /// <summary>
        /// The remaining categories are joined with quote, row separator, quote between them. With
        /// A and B and a ";" separator, the result is A";"B. An empty set gives an empty string and
        /// clears HasHighlight.
        /// </summary>
        public virtual void DeleteHighlight(String category)
        {
            highlights.Remove(category);
            HasHighlight = (highlights.Count > 0);
            string highlightsString = String.Join("\"" + Helpers.Helpers.GetExcelRowSeparator() + "\"", highlights);
            ChartHelpers.SetHighlights(name, highlightsString);
        }
        /// <summary>
        /// Only logs the event, and any logging failure is caught and logged as an exception.
        /// </summary>
        private void ChartOnMouseDown(int button, int shift, int x, int y)
        {
            try
            {
                LogHelper.Write(DebugLogger.LogOutput.Events, "Chart mouse down");
            }
            catch (Exception e)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, "ChartOnMouseDown " + Helpers.Helpers.FormatExceptionMessage(e));
            }
        }

        private DateTime lastMouseMoveTrigger;

        /// <summary>
        /// Returns early while events are suppressed, when the selection is a Chart, or when there
        /// is no active sheet. Otherwise it checks through TryToDeleteChart whether the Excel chart
        /// still exists.
        /// </summary>
        public void ChartEventsDeactivate()
        {
            if (!AddinModule.CurrentInstance.triggerChartEvents)
            {
                return;
            }

            LogHelper.Write(DebugLogger.LogOutput.Events, "Chart deactivate");
            // The add-in's record of the last chart that was not deactivated is cleared before the
            // early returns below.
            AddinModule.CurrentInstance.lastNonDeactivatedChart = null;
            
            if (AddinModule.CurrentInstance.ExcelApp.Selection is Chart)
            {
                return;
            }

            if (groupped)
            {
                groupped = false;
            }

            if (WorksheetHelpers.GetActiveWorksheet() == null)
            {
                return;
            }
            TryToDeleteChart();
        }

        /// <summary>
        /// Subscribes the resize, mouse-down and deactivate handlers to the Excel chart's events.
        /// </summary>
        public void HookEvents()
        {
            chart.Resize += ChartOnResize;
            chart.MouseDown += ChartOnMouseDown;
            chart.Deactivate += ChartEventsDeactivate;
        }

        /// <summary>
        /// Removes the handlers that HookEvents subscribed.
        /// </summary>
        public void UnhookEvents()
        {
            chart.Resize -= ChartOnResize;
            chart.MouseDown -= ChartOnMouseDown;
            chart.Deactivate -= ChartEventsDeactivate;
        }

        /// <summary>
        /// Base charts report no highlight support, and subclasses override this.
        /// </summary>
        protected virtual bool SupportsHighlights
        {
            get { return false; }
        }

        /// <summary>
        /// Writes space-separated Key:Value pairs that ParseProperties reads back. The style name
        /// is URI-escaped, so spaces in it stay encoded, and ParseProperties unescapes it.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("ChartOrientation:" + ChartOrientation.ToString());
            sb.Append(" ChartShape:" + ChartShape);
            sb.Append(" ChartTask:" + ChartTask);
            sb.Append(" ChartOptions:" + ChartOptions);
            sb.Append(" LegendType:" + LegendType);
            sb.Append(" KpiMeaning:" + KpiMeaning);
            sb.Append(" IsLegendVisible:" + IsLegendVisible.ToString());
            sb.Append(" LabelDensityBaseSeries:" + LabelDensityBaseSeries);
            sb.Append(" LabelDensityComparisonSeries:" + LabelDensityComparisonSeries);
            sb.Append(" Absolute:" + Absolute.ToString());
            sb.Append(" HasHighlight:" + HasHighlight.ToString());
            sb.Append(" HasDifferenceHighlight:" + HasDifferenceHighlight.ToString());
            sb.Append(" ShouldOffsetDifferenceHighlight:" + shouldOffsetDifferenceHighlight.ToString());
            sb.Append(" ReportId:" + ReportId);
            sb.Append(" Style:" + Uri.EscapeUriString(style.Name));
            sb.Append(" AbsoluteFormat:" + absoluteFormat);
            sb.Append(" RelativeFormat:" + relativeFormat);
            sb.Append(" Version:" + version);

            return sb.ToString();
        }

        /// <summary>
        /// Reports false instead of failing if reading data.HasTitle throws.
        /// </summary>
        public bool ShouldUpdateTitle() {
            {
                try {
                    return data.HasTitle;
                }
                catch (Exception){
                    return false;}
}
        }

        /// <summary>
        /// Copies the Title name's current value into the caption, changing it only when the text
        /// differs. A missing or blank value becomes a single space. Any error is swallowed, and
        /// both COM references are released in every case.
        /// </summary>
        public void UpdateTitle()
        {
            Worksheet activeWorksheet = WorksheetHelpers.GetActiveWorksheet();
            ChartTitle chartTitle = null;

            try
            {
                if (IsChartNull || !chart.HasTitle || activeWorksheet == null)
                {
                    return;
                }

                chartTitle = chart.ChartTitle;
                var title = chartTitle.Caption;
               
                var titleRange = WorksheetHelpers.GetValuesFromNamedRange(name+"Title", true);
                if (titleRange == null || titleRange.ToString().Trim().Equals(string.Empty))
                {
                    chartTitle.Caption = " ";
                }
                else if (titleRange.ToString() != title)
                {
                    chartTitle.Caption = titleRange.ToString();
                }
            }
            catch
            {
                // ignored;
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(activeWorksheet);
                Helpers.Helpers.ReleaseComObject(chartTitle);
            }
        }

        /// <summary>
        /// Applies the same title font settings as AddTitle, again with Calibri when the style
        /// names no font. It does nothing when the chart has no title.
        /// </summary>
        protected void ChangeTitleFont()
        {
            if (chart.HasTitle)
            {
                chart.ChartTitle.Format.TextFrame2.TextRange.Font.Size = style.chartTitleFontSettings.Size;
                chart.ChartTitle.Format.TextFrame2.TextRange.Font.Name = style.chartTitleFontSettings.Font?.Name ?? "Calibri";
                chart.ChartTitle.Format.TextFrame2.TextRange.Font.Bold = style.chartTitleFontSettings.IsBold ? MsoTriState.msoTrue : MsoTriState.msoFalse;
                chart.ChartTitle.Format.TextFrame2.TextRange.Font.Italic = style.chartTitleFontSettings.IsItalic
                    ? MsoTriState.msoTrue
                    : MsoTriState.msoFalse;
                chart.ChartTitle.Format.TextFrame2.TextRange.Font.Fill.ForeColor.RGB = style.chartTitleFontSettings.Color.ToArgb();
            }
        }

        /// <summary>
        /// Each coordinate of the parent object is truncated to an int, and the parent reference is
        /// released after it is read.
        /// </summary>
        public BoundingBox GetBoundingBox()
        {
            ChartObject chartObject = chart.Parent;
            try
            {
                return new BoundingBox
                {
                    Left = (int)chartObject.Left,
                    Top = (int)chartObject.Top,
                    Width = (int)chartObject.Width,
                    Height = (int)chartObject.Height
                };
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(chartObject);
            }
        }

        /// <summary>
        /// Places the chart 20 points right of the selection, aligned with its top. A selection at
        /// left 100 and width 200 gives left 320. A top of 0 becomes 10, and a chart landing
        /// exactly on the last inserted one is shifted 50 points right and down. left and top are
        /// cached so the first HasPositionChanged reports no change.
        /// </summary>
        public void SetPosition(dynamic selection)
        {
            var chartArea = chart.ChartArea;
            chartArea.Left = selection.Left + selection.Width + 20;
            chartArea.Top = selection.Top;

            if (chart.ChartArea.Top == 0)
            {
                chart.ChartArea.Top = 10;
            }

            if (LastInsertedChartIsOnTheSamePosition())
            {
                chart.ChartArea.Left += 50;
                chart.ChartArea.Top += 50;
            }

            left = chart.Parent.Left;
            top = chart.Parent.Top;
        }

        private bool LastInsertedChartIsOnTheSamePosition()
        {
            // With no last inserted chart, or one without an Excel chart, no cascade offset is
            // applied.
            var lastInsertedChart = ChartHelpers.GetLastInsertedChart();
            if (lastInsertedChart?.chart == null)
            {
                return false;
            }

            return SamePosition(lastInsertedChart);
        }

        private bool SamePosition(Chart lastInsertedChart)
        {
            try
            {
                // Any interop failure while comparing positions is logged and treated as a
                // different position.
                return chart.ChartArea.Left == lastInsertedChart.chart.ChartArea.Left
                       && chart.ChartArea.Top == lastInsertedChart.chart.ChartArea.Top;
            }
            catch (Exception e)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, "Problem with positioning the chart " + Helpers.Helpers.FormatExceptionMessage(e));
                return false;
            }
        }
        
        public bool HasCategoriesAxisShown()
        {
            if (AxisShown(GetCategoryAxis()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Subclasses may override which axis serves as the category axis.
        /// </summary>
        public virtual Axis GetCategoryAxis()
        {
            return (Axis) (chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary));
        }

        /// <summary>
        /// Setting -1 makes the next HasPositionChanged report a change, unless the chart really
        /// sits at -1,-1.
        /// </summary>
        public void ResetPosition()
        {
            left = -1;
            top = -1;
        }

        /// <summary>
        /// Does nothing when a first-point legend is already visible. A visible last-point legend
        /// is hidden first. The legend type is then saved and the legend drawn, whether or not
        /// IsLegendVisible was set.
        /// </summary>
        public void AddFirstPointLegend()
        {
            if (HasFirstPointLegend && IsLegendVisible )
            {
                return;
            }

            if (IsLegendVisible && HasLastPointLegend)
            {
                HideLastPointLegend();
            }
            LegendType = LegendType.FirstPoint;

            ShowFirstPointLegend();
        }

        /// <summary>
        /// Mirrors AddFirstPointLegend with the two legend kinds swapped.
        /// </summary>
        public void AddLastPointLegend()
        {
            if (HasLastPointLegend && IsLegendVisible)
            {
                return;
            }

            if (HasFirstPointLegend && IsLegendVisible)
            {
                HideFirstPointLegend();
            }

            LegendType = LegendType.LastPoint;
            ShowLastPointLegend();
        }

        /// <summary>
        /// Hides the legend only when it is visible and of the matching kind. LegendType is left
        /// unchanged.
        /// </summary>
        public void RemoveFirstPointLegend()
        {
            if (IsLegendVisible && HasFirstPointLegend)
            {
                HideFirstPointLegend();
            } 
        }

        public void RemoveLastPointLegend()
        {
            if (IsLegendVisible && HasLastPointLegend)
            {
                HideLastPointLegend();
            }
        }

        internal virtual string GetDifferenceHighlightValuesColumn() {
            return GetValuesColumn();
        }

        /// <summary>
        /// The highlight must already be in the list, created through CreateDifferenceHighlight,
        /// and must pass IsValid. Vertical charts are skipped. The work runs with calculation,
        /// screen updating and chart events suspended. Chart space is added only when this
        /// highlight is in slot 0. Then its names, bar and label series, label visibility, colours
        /// and fonts are set. On an error, it is removed from the list and the flag is cleared.
        /// </summary>
        internal void AddDifferenceHighlight(int index) {

            var excelState = new ExcelState();
            var dhToReplace = GetDifferenceHighlight(index);
            try {
                if (ShouldntAddDifferenceHighlight(index)) {
                    return;
                }
                lastSelectedHighlight = index;
                excelState.DisableCalulationsAndScreenUpdating();
                AddinModule.CurrentInstance.triggerChartEvents = false;
                
                HasDifferenceHighlight = true;
                if(differenceHighlightConstructor == null)
                     differenceHighlightConstructor = new DifferenceHighlightConstructor(name, chart, this); 
                if (IsFirstDifferenceHighlight(index)) {
                    AddSpaceForDifferenceHighlight();
                }
                differenceHighlightConstructor.SetDifferenceHighlightNames(dhToReplace.ShowLabel, index, false);
                differenceHighlightConstructor.AddDifferenceHighlightSeries(index);
                differenceHighlightConstructor.AddDifferenceLabelsSeries(index, style);
                DifferenceHighlightFormatter.ShowOrHideDifferenceLabels(this);
                FormatDifferenceHighlight(index);
                ApplyFontToDifferenceHighlightLabels(index);
                Helpers.Helpers.SafelyTogglePlotVisibleOnly(chart);
            }
            catch (Exception e) {
                HasDifferenceHighlight = false;
                dhToReplace = null;
                this.RemoveDifferenceHighlight(index);
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, e.Message + " " + e.StackTrace);
                return;
            } finally {
                excelState.RestoreCalculationsAndScreenUpdating();
                AddinModule.CurrentInstance.triggerChartEvents = true;
            }
        }

        private bool ShouldntAddDifferenceHighlight(int number) {
            DifferenceHighlight.DifferenceHighlight differenceHighlight = GetDifferenceHighlight(number);
            return IsVerticalChart() || differenceHighlight == null || !differenceHighlight.IsValid();
        }
        
        /// <summary>
        /// Uses the label font size, or 11 when the style has none. With size 11 and one highlight,
        /// the chart grows by 58.3 points and the plot shrinks by 33. With two highlights, the
        /// chart grows by 44 and the plot grows by 9.9.
        /// </summary>
        protected virtual void AddSpaceForDifferenceHighlight() {
            ChartArea chartArea = chart.ChartArea;
            PlotArea plotArea = chart.PlotArea;
            if (differenceHighlights.Count == 1) {
                chartArea.Width = chartArea.Width + (style.labelsFontSettings?.Size ?? 11) * 5.3;
                plotArea.Width = plotArea.Width - (3 * (style.labelsFontSettings?.Size ?? 11));
            } else {
                chartArea.Width = chartArea.Width + (style.labelsFontSettings?.Size ?? 11) * 4;
                plotArea.Width = plotArea.Width + 0.9 * (style.labelsFontSettings?.Size ?? 11);
            }
        }

        /// <summary>
        /// Defines the absolute and relative label names as DifferenceLabel UDF calls. The
        /// arguments are the values column, the Y1 and Y2 names, an absolute flag, the format, an
        /// invert flag, and an offset flag, which is set only for the second highlight when
        /// offsetting is on. The relative call reuses the list with flag 0 and the relative format.
        /// A highlight with this number must exist.
        /// </summary>
        public virtual void SetDifferenceHighlightLabel(int number) {
            DifferenceHighlight.DifferenceHighlight differenceHighlight = GetDifferenceHighlight(number);
            List<string> absoluteLabelParams = new List<string> { GetValuesColumn(), chartPrefix + "Difference" + number + "Y1", chartPrefix + "Difference" + number + "Y2", "1",
            "\"" + ChartHelpers.GetUdfLabelFormat(absoluteFormat).Replace("\"","|") + "\"",
            differenceHighlight.ShouldInvertDifferenceCalculation() ? "1" : "0",
            (shouldOffsetDifferenceHighlight && IsSecondDifferenceHighlight(number)) ? "1" : "0" };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(name + "Difference" + number + "AbsoluteLabel", "DifferenceLabel", absoluteLabelParams, "");
            absoluteLabelParams[3] = "0";
            absoluteLabelParams[4] = FormatHelpers.GetDiffereceHighlightRelativeFormat(relativeFormat);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(name + "Difference" + number + "RelativeLabel", "DifferenceLabel", absoluteLabelParams, "");
        }

        /// <summary>
        /// Does nothing until the highlight helper exists.
        /// </summary>
        public void SetDifferenceHighlightParameters(int number) {
            if (differenceHighlightConstructor != null) {
                differenceHighlightConstructor.AddOrSetDifferenceHighlightParameters(number);
                FormatDifferenceHighlight(number);
                SetDifferenceHighlightLabel(number);
            }
        }

        /// <summary>
        /// The offset applies only to the second highlight and only while offsetting is on.
        /// </summary>
        public void SetDifferenceHighlightLabelValues(int number) {
            bool shouldOffset = shouldOffsetDifferenceHighlight && IsSecondDifferenceHighlight(number);
            differenceHighlightConstructor.SetDifferenceHighlightLabelValues(number, shouldOffset);
        }

        public void UpdateDifferenceLabels(int number) {
            SetDifferenceHighlightLabelValues(number);
            DifferenceHighlightFormatter.ShowOrHideDifferenceLabels(this);
            LayoutDifferenceHighlightLabels();
        }

        /// <summary>
        /// Colours the highlight's series according to its invert setting, then re-lays out all
        /// highlight labels. It does nothing while highlights are off.
        /// </summary>
        protected void FormatDifferenceHighlight(int number) {
            if (!hasDifferenceHighlight) return;

            var formatter = DifferenceHighlightFormatter.GetFormatter(this);
            DifferenceHighlight.DifferenceHighlight differenceHighlight = GetDifferenceHighlight(number);
            formatter.FormatDifferenceHighlightSeries(differenceHighlight.ShouldInvertDifferenceCalculation(), number);
            LayoutDifferenceHighlightLabels();
        }

        private void LayoutDifferenceHighlightLabels() {
            DifferenceHighlightFormatter.LayoutDifferenceHighlightLabels(this);
        }

        public virtual void DeleteDifferenceHighlight (int index) {
            if (!HasDifferenceHighlight) {
                return;
            }
            DifferenceHighlight.DifferenceHighlight differenceHighlight = GetDifferenceHighlight(index);
            DeleteDifferenceHighlight(differenceHighlight);
        }

        /// <summary>
        /// Positions outside the list are ignored, as is the whole call when highlights are off.
        /// </summary>
        public void DeleteDifferenceHighlightAtPosition(int position) {
            if (!HasDifferenceHighlight || differenceHighlights.Count <= position || position < 0) {
                return;
            }
            DifferenceHighlight.DifferenceHighlight differenceHighlight = differenceHighlights[position];
            DeleteDifferenceHighlight(differenceHighlight);
        }

        /// <summary>
        /// Clears the highlight's data, deletes its bar and two label series, and releases every
        /// series reference. It then deletes all of its named formulas before adjusting layout. The
        /// layout checks read the list count before removal, so a count of 1 means the last
        /// highlight is going.
        /// </summary>
        public virtual void DeleteDifferenceHighlight(DifferenceHighlight.DifferenceHighlight highlight) {
            var excelState = new ExcelState();
            int index = highlight.index;
            try
            {
                excelState.DisableCalulationsAndScreenUpdating();
                AddinModule.CurrentInstance.triggerChartEvents = false;
                highlight.ClearData();
                var series = this.GetSeries(); 
                string[] differenceHighlightKeys = new string[] { $"Difference{index}", $"Difference{index}AbsoluteLabel", $"Difference{index}RelativeLabel" };
                foreach (var serie in series) {
                    if (differenceHighlightKeys.Contains(serie.Key)) {
                        var seriesItem = serie.Value;
                        if (seriesItem != null)
                            seriesItem.Delete();
                    }
                    Helpers.Helpers.ReleaseComObject(serie.Value);
                }
                string[] udfKeys = new string[] { "Difference{0}AbsoluteLabel", "Difference{0}RelativeLabel", "Difference{0}X", "Difference{0}Y1",
                "Difference{0}Y2", "Difference{0}Y", "Difference{0}LabelY", "Difference{0}LabelY1", "Difference{0}LabelY2",
                "Difference{0}Category1", "Difference{0}Category2", "Difference{0}Index1", "Difference{0}Index2", "Difference{0}CalculatedIndex1",
                "Difference{0}CalculatedIndex2", "Difference{0}Type1", "Difference{0}Type2", "Difference{0}DataColumn1", "Difference{0}DataColumn2"};
                foreach(string s in udfKeys) {
                    WorksheetHelpers.DeleteNameFromActiveWorksheet(name + String.Format(s, index));
                } 

                highlight = null; 
                // For example, deleting the only highlight runs the one-highlight branch of
                // RemoveSpaceFromDifferenceHighlight. Deleting the offset second highlight of two
                // runs the two-highlight branch.
                if (RemovingOffsetHighlight(index) || RemovingLastDifferenceHighlight()) {
                    RemoveSpaceFromDifferenceHighlight();
                    ShouldOffsetDifferenceHighlight = false;
                }

                // Deleting the first of two highlights while offsetting is on switches offsetting
                // off. It then re-lays out whatever sits in slot 1.
                if (ShouldRemoveOffsetOnSecondHighlight(index)) {
                    ShouldOffsetDifferenceHighlight = false;
                    SetDifferenceHighlightOffset();
                }

                // When highlight index 1 is deleted while two exist, the highlight in slot 1 is
                // given Position 0.
                if (ShouldMoveSecondHighlightsPosition(index)) {
                    differenceHighlights[1].Position = 0;
                }
                differenceHighlights.Remove(highlight);
                RemoveDifferenceHighlight(index);     
                HasDifferenceHighlight = differenceHighlights.Count > 0;
                // Highlights stay on only while any remain, and the selection falls back to the
                // first remaining index, or 1.
                lastSelectedHighlight = differenceHighlights.Count > 0 ? differenceHighlights[0].index : 1;
            }
            finally
            {
                AddinModule.CurrentInstance.triggerChartEvents = true;
                excelState.RestoreCalculationsAndScreenUpdating();
            }
        }

        private bool ShouldMoveSecondHighlightsPosition(int index) {
            return index == 1 && differenceHighlights.Count == 2;
        }

        private bool RemovingOffsetHighlight(int index) {
            return IsSecondDifferenceHighlight(index) && ShouldOffsetDifferenceHighlight;
        }

        private bool RemovingLastDifferenceHighlight() {
            return differenceHighlights.Count == 1;
        }

        private bool ShouldRemoveOffsetOnSecondHighlight(int index) {
            return IsFirstDifferenceHighlight(index) && differenceHighlights.Count == 2 && shouldOffsetDifferenceHighlight;
        }

        /// <summary>
        /// Resets the plot area to left -4 and uses the label size, or 11 when unset. With size 11
        /// and one highlight, the chart shrinks by 58.3 and the plot becomes chart width + 8. With
        /// two highlights, the chart shrinks by 44 and the plot becomes chart width - 29.7.
        /// </summary>
        protected virtual void RemoveSpaceFromDifferenceHighlight() {
            ChartArea chartArea = null;
            PlotArea plotArea = null;
            try
            {
                plotArea = chart.PlotArea;
                chartArea = chart.ChartArea;
                plotArea.Left = -4;
                if (differenceHighlights.Count == 1) {
                    chartArea.Width = chartArea.Width - (style.labelsFontSettings?.Size ?? 11) * 5.3;
                    plotArea.Width = chartArea.Width + 8;
                }
                else {
                    chartArea.Width = chartArea.Width - (style.labelsFontSettings?.Size ?? 11) * 4;
                    plotArea.Width = chartArea.Width - 0.9 * (style.labelsFontSettings?.Size ?? 11) * 3;
                }
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(plotArea);
                Helpers.Helpers.ReleaseComObject(chartArea);
            }
        }

        /// <summary>
        /// The new highlight is appended at the end of the list with the given number and position.
        /// It has no stored properties, since it is not being restored from the workbook.
        /// </summary>
        public virtual void CreateDifferenceHighlight(int number, int position) {
            differenceHighlights.Add(new DifferenceHighlight.DifferenceHighlight(this, false, number, position, null));
        }
        
        /// <summary>
        /// A highlight's own KPI meaning takes precedence over the chart's. PositiveIsGood maps to
        /// the positive colour, NegativeIsGood swaps in the negative colour, and Neutral uses the
        /// highlight colour.
        /// </summary>
        public virtual Color GetPositiveColor(int number) {

            DifferenceHighlight.DifferenceHighlight differenceHighlight = GetDifferenceHighlight(number);
            if (differenceHighlight != null) {
                switch (differenceHighlight.KpiMeaning) {
                    case KpiMeaning.PositiveIsGood:
                        return style.positive;
                    case KpiMeaning.NegativeIsGood:
                        return style.negative;
                    case KpiMeaning.Neutral:
                        return style.highlight;
                    default:
                        return style.positive;
                }
            }
            switch (kpiMeaning) {
                case KpiMeaning.PositiveIsGood:
                    return style.positive;
                case KpiMeaning.NegativeIsGood:
                    return style.negative;
                case KpiMeaning.Neutral:
                    return style.highlight;
                default:
                    return style.positive;
            }
        }

        /// <summary>
        /// Mirror of GetPositiveColor, with positive and negative swapped, and Neutral again using
        /// the highlight colour.
        /// </summary>
        public virtual Color GetNegativeColor(int number) {

            DifferenceHighlight.DifferenceHighlight differenceHighlight = GetDifferenceHighlight(number);
            if (differenceHighlight != null) {
                switch (differenceHighlight.KpiMeaning) {
                    case KpiMeaning.PositiveIsGood:
                        return style.negative;
                    case KpiMeaning.NegativeIsGood:
                        return style.positive;
                    case KpiMeaning.Neutral:
                        return style.highlight;
                    default:
                        return style.negative;
                }
            }
            switch (kpiMeaning) {
                case KpiMeaning.PositiveIsGood:
                    return style.negative;
                case KpiMeaning.NegativeIsGood:
                    return style.positive;
                case KpiMeaning.Neutral:
                    return style.highlight;
                default:
                    return style.negative;
            }
        }

        /// <summary>
        /// Maps series names to series, walking the 1-based COM collection. When Add throws, for
        /// instance on a repeated name, that series is released and skipped, so the first one with
        /// a name wins. The caller owns the returned references.
        /// </summary>
        public Dictionary<String, Series> GetSeries() {

            dynamic seriesCollection = chart.SeriesCollection();
            Dictionary<String, Series> seriesDict = new Dictionary<string, Series>();
            for (int i = 1; i <= seriesCollection.Count; i++) {
                Series series = null;
                try {
                    series = seriesCollection.Item(i);
                    seriesDict.Add(series.Name, series);
                } catch (Exception) {
                    Helpers.Helpers.ReleaseComObject(series);
                }
            }
            Helpers.Helpers.ReleaseComObject(seriesCollection);
            return seriesDict;
        }

        /// <summary>
        /// Header names are the series name plus "Header", whatever the scenario. Subclasses may
        /// override this.
        /// </summary>
        public virtual string GetSeriesHeaderName(string seriesName, ChartConstant.Scenario? scenario = null)
        {
            return seriesName + "Header";
        }

        /// <summary>
        /// Only for date categories: the axis is forced to a category scale and shows labels as
        /// m/d/yyyy.
        /// </summary>
        protected void IfNeededSetDateAxis(Axis axis)
        {
            if (data.dateCategories)
            {
                axis.CategoryType = XlCategoryType.xlCategoryScale;
                axis.TickLabels.NumberFormat = "m/d/yyyy";
            }
        }
    }
}
