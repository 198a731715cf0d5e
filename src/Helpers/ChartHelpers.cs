/*
 * Connects Excel interop charts to the add-in's own Chart objects, then styles their series, data
 * labels, gridlines and error bars. A chart is identified by a shape named "ID" inside it, whose
 * alternative text holds an integer id. Under that id, the worksheet keeps custom properties "VI"
 * (settings) and "DA" (data). LoadCharts unhooks chart events and releases the currently loaded
 * charts. It then pairs each identified Excel chart with its properties and builds the matching
 * Chart subclass from the stored ChartTask. Loaded charts live in
 * AddinModule.CurrentInstance.visualizations, which GetChart and ClearChartData read and change.
 * Most interop objects fetched here are released through Helpers.ReleaseComObject once they are
 * used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using MimeRo.ExcelHandlers.EventHandlers;
using MimeRo.Logging;
using MimeRo.Standards;
using MimeRo.VisualizationLogic;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using Chart = MimeRo.VisualizationLogic.Chart;
using Style = MimeRo.Standards.Style;
using Scenario = MimeRo.Standards.Scenario;
using Shape = Microsoft.Office.Interop.Excel.Shape;
using Shapes = Microsoft.Office.Interop.Excel.Shapes;
using LineFormat = Microsoft.Office.Interop.Excel.LineFormat;
using ColorFormat = Microsoft.Office.Interop.Excel.ColorFormat;
using FillFormat = Microsoft.Office.Core.FillFormat;
using GlowFormat = Microsoft.Office.Core.GlowFormat;
using XlDataLabelPosition = Microsoft.Office.Interop.Excel.XlDataLabelPosition;

namespace MimeRo.Helpers
{
    public static partial class ChartHelpers
    {
        /// <summary>
        /// Predicates for filtering collections of add-in charts; each one tests a property of the
        /// chart it receives.
        /// </summary>
        public static Func<Chart, bool> IsNotNull = chart => chart.IsChartNotNull;
        /// <summary>
        /// Accepts every chart, for callers that must pass a filter but want no filtering.
        /// </summary>
        public static Func<Chart, bool> AllCharts = chart => true;
        public static Func<Chart, bool> HasDifferenceHighlight = chart => chart.hasDifferenceHighlight;
        public static Func<Chart, bool> IsPlusMinusChart = chart => chart.ChartTask == ChartTask.PlusMinus;
        public static Func<Chart, bool> IsPlusMinusDotChart = chart => chart.ChartTask == ChartTask.PlusMinusDot;
        public static Func<Chart, bool> IsContributionChart = chart => chart.ChartTask == ChartTask.Contribution;
        public static Func<Chart, bool> IsPartWholeChart = chart => chart.ChartTask == ChartTask.PartToWhole;
        public static Func<Chart, bool> IsStructureChart = chart => chart.ChartTask == ChartTask.Structure;
        public static Func<Chart, bool> IsVarianceACTChart = chart => chart.ChartTask == ChartTask.VarianceACT;
        public static Func<Chart, bool> IsVarianceAreaChart = chart => chart.ChartTask == ChartTask.VarianceArea;

        /// <summary>
        /// True only for a Variance Area chart that uses the PlusMinus option; other Variance Area
        /// charts fail.
        /// </summary>
        public static Func<Chart, bool> IsVarianceAreaPlusMinusChart =
            chart => chart.ChartTask == ChartTask.VarianceArea &&
                     chart.ChartOptions == ChartOptions.PlusMinus;

        /// <summary>
        /// Reuses IsStructureChart, so it is true only for Structure charts that use the Multiple
        /// option.
        /// </summary>
        public static Func<Chart, bool> IsTimeAndStructureMultipleChart =
            chart => IsStructureChart(chart) && chart.ChartOptions == ChartOptions.Multiple;

            /// <summary>
            /// True for a horizontal Variance ACT chart (checked by runtime type, not by task), for
            /// any Variance Area chart, or for a multiple Time and Structure chart.
            /// </summary>
            public static Func<Chart, bool> IsUsingBaseAndComparisonColumns =
    chart => chart is VarianceACTHorizontalChart || IsVarianceAreaChart(chart) || IsTimeAndStructureMultipleChart(chart);



        #region Retrieving existing chart

        /// <summary>
        /// Returns -1 when Excel has no active chart, or when the active chart carries no readable
        /// "ID" shape.
        /// </summary>
        private static int GetChartId()
        {
            Excel.Chart activeChart = null;

            try
            {
                // The finally block releases this reference even when the id is returned from
                // inside the try.
                activeChart = AddinModule.CurrentInstance.ExcelApp.ActiveChart;

                if (activeChart != null)
                {
                    return GetChartId(activeChart);
                }
            }
            finally
            {
                Helpers.ReleaseComObject(activeChart);
            }

            return -1;
        }

        /// <summary>
        /// Reads the "ID" shape and parses its alternative text as an int; text "7" gives 7. Any
        /// exception is swallowed and -1 returned, including a non-numeric text or a failed COM
        /// call. -1 also comes back when no "ID" shape exists.
        /// </summary>
        public static int GetChartId(Excel.Chart chart)
        {
            Shape shape = null;
            try
            {
                shape = GetChartIdShape(chart);
                if (shape != null)
                {
                    return int.Parse(shape.AlternativeText);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Helpers.ReleaseComObject(shape);
            }

            return -1;
        }

        /// <summary>
        /// TryGetValue leaves chart null when no visualization is stored under chartId, so the
        /// result is null in that case.
        /// </summary>
        public static Chart GetChart(int chartId)
        {
            Chart chart;
            AddinModule.CurrentInstance.visualizations.TryGetValue(chartId, out chart);
            return chart;
        }

        /// <summary>
        /// Yields null both when there is no active chart and when its id has no loaded Chart.
        /// </summary>
        public static Chart GetActiveChart()
        {
            var chartId = GetChartId();
            if (chartId != -1)
            {
                return GetChart(chartId);
            }

            return null;
        }

        /// <summary>
        /// Returns null on any exception, such as reading Chart from a shape that holds no chart.
        /// The Excel chart reference is released in finally after the lookup has run.
        /// </summary>
        public static Chart GetChartFromChartObject(Shape shape)
        {
            Excel.Chart chart = null;

            try
            {
                chart = shape.Chart;
                // An id of -1 from GetChartId goes through the same dictionary lookup.
                return GetChart(GetChartId(chart));
            }
            catch
            {
                return null;
            }
            finally
            {
                Helpers.ReleaseComObject(chart);
            }
        }

        /// <summary>
        /// Scans the chart's embedded shapes with 1-based indexing and returns the first one named
        /// exactly "ID". The returned shape is not released here, so the caller owns it. Every
        /// other shape inspected is released before moving on.
        /// </summary>
        private static Shape GetChartIdShape(Excel.Chart excelChart)
        {
            Shapes shapes = null;
            try
            {
                shapes = excelChart.Shapes;

                for (int i = 1; i <= shapes.Count; i++)
                {
                    Shape shape = null;
                    try
                    {
                        shape = shapes.Item(i);
                    }
                    catch (Exception)
                    {
                        // A shape that cannot be fetched is skipped, and the scan continues with
                        // the next index.
                        Helpers.ReleaseComObject(shape);
                        continue;
                    }
                    
                    if (shape.Name == "ID")
                    {
                        return shape;
                    }

                    Helpers.ReleaseComObject(shape);
                }
            }
            finally
            {
                Helpers.ReleaseComObject(shapes);
            }

            return null;
        }

        /// <summary>
        /// UDF to fix the problem with AddSeries(Values) not working in Excel 2016.
        /// AddSeries works fine and sets the Values property to the empty string. We then need to set the values property.
        /// </summary>
        public static Series AddSeriesUDF(this SeriesCollection SeriesCollection, string header, string values,
            XlAxisGroup axisGroup = XlAxisGroup.xlPrimary)
        {
            Series series = SeriesCollection.NewSeries();
            series.Name = header;
            series.Values = values;
            // The axis group is written only when it differs from the group the new series already
            // has.
            if (series.AxisGroup != axisGroup)
            {
                series.AxisGroup = axisGroup;
            }

            return series;
        }

        /// <summary>
        /// With a header cell, the series name becomes a formula pointing at that cell on the
        /// active worksheet. Without one, the series gets the literal name "Series".
        /// </summary>
        public static Series AddSeriesUDFFormula(SeriesCollection SeriesCollection, Range header, string values,
            XlAxisGroup axisGroup = XlAxisGroup.xlPrimary)
        {
            if (header != null)
            {
                // Sheet "Data" and cell B2 give "='Data'!$B$2". The sheet name is quoted so names
                // with spaces still resolve.
                var headerFormula = "='" + WorksheetHelpers.GetActiveWorksheetName() + "'!" +
                                    header.get_Address(ReferenceStyle: XlReferenceStyle.xlA1);
                return AddSeriesUDF(SeriesCollection, headerFormula, values, axisGroup);
            }
            else
            {
                return AddSeriesUDF(SeriesCollection, "Series", values, axisGroup);
            }
        }

        /// <summary>
        /// Turns labels on, always sets their position, and applies the number format only when it
        /// is a non-empty string. Font settings follow only when a style is given; a null style
        /// leaves the font as Excel set it.
        /// </summary>
        public static void ApplyDataLabels(this Series series, Style style, XlDataLabelPosition DataLabelPosition = XlDataLabelPosition.xlLabelPositionCenter, string DataLabelFormat = "")
        {
            series.ApplyDataLabels();
            // The label collection is handled late-bound, so Position, NumberFormat and Format are
            // resolved at run time.
            dynamic format = series.DataLabels();
            format.Position = DataLabelPosition;
            if (DataLabelFormat != string.Empty)
                format.NumberFormat = DataLabelFormat;


            if (style != null)
            {
                dynamic labelsFormat = format.Format;
                dynamic textFrame = labelsFormat.TextFrame2;
                var range = textFrame.TextRange;
               
                var font = range.Font as Office.Font2;
                // Falls back to Calibri 11, not bold and not italic, when the style has no label
                // font settings.
                font.Name = style.labelsFontSettings?.Font?.Name ?? "Calibri";
                font.Size = style.labelsFontSettings?.Size ?? 11;

                // The two helper label series named in ShouldApplyStyleBoldToLabels keep their
                // existing bold setting.
                if (ShouldApplyStyleBoldToLabels(series.Name))
                    font.Bold = style.labelsFontSettings?.IsBold == true ? MsoTriState.msoTrue : MsoTriState.msoFalse;

                font.Italic = style.labelsFontSettings?.IsItalic == true ? MsoTriState.msoTrue : MsoTriState.msoFalse;
                // The text objects are released from the innermost outwards, then the label
                // collection after the if.
                Helpers.ReleaseComObject(font);
                Helpers.ReleaseComObject(range);
                Helpers.ReleaseComObject(textFrame);
                Helpers.ReleaseComObject(labelsFormat);
            }

            Helpers.ReleaseComObject(format);
        }

        #endregion

        #region Creating new Chart

        /// <summary>
        /// Order matters: events are unhooked and the old charts released before anything is read.
        /// visualizations is therefore already empty when the early return happens. A missing
        /// active worksheet or workbook, or a workbook in Excel 8 compatibility mode, yields an
        /// empty dictionary. Setting cleanMissingCharts also deletes stored data for ids that have
        /// no chart object on the sheet.
        /// </summary>
        public static Dictionary<int, Chart> LoadCharts(bool cleanMissingCharts = false, bool hookEvents = false)
        {
            EventHandlerHelpers.UnhookChartEvents();

            ReleaseCurrentlyLoadedCharts();

            var worksheet = WorksheetHelpers.GetActiveWorksheet();
            Workbook workbook = WorkbookHelpers.GetActiveWorkbook();

            if (worksheet == null || workbook == null || workbook.Excel8CompatibilityMode)
            {
                return new Dictionary<int, Chart>();
            }

            // Only Excel charts carrying an "ID" shape reach LoadChartData. Of those, only charts
            // with both VI and DA properties become Chart objects.
            var chartDictionary = LoadChartData(LoadExcelCharts(worksheet), hookEvents: hookEvents);

            if (cleanMissingCharts)
            {
                // Runs after loading, so the dictionary lists exactly the ids that still have a
                // chart object.
                ClearTheDeletedChartData(worksheet, chartDictionary);
            }

            return chartDictionary;
        }

        /// <summary>
        /// Clears the stored settings, data and names of every chart whose properties are still on
        /// the worksheet but which was not loaded from it, because its chart object is gone.
        /// </summary>
        private static void ClearTheDeletedChartData(Excel.Worksheet worksheet, Dictionary<int, Chart> charts)
        {
            // Keys are "VI" or "DA" followed by the chart id, e.g. "DA3" gives 3.
            var storedIds = CustomPropertiesHelpers.GetAllChartCustomPropertiesAndData(worksheet).Keys
                .Select(key => int.Parse(key.Substring(2), CultureInfo.InvariantCulture)).Distinct().ToList();

            // VI3 and DA3 both map to id 3, and Distinct keeps a single 3, so each orphaned id is
            // cleared once.
            foreach (var id in storedIds)
            {
                if (!charts.ContainsKey(id))
                {
                    ClearChartData(id);
                }
            }
        }

        /// <summary>
        /// Each chart releases its own objects first; then the dictionary is replaced, and GetChart
        /// returns null until charts are loaded again.
        /// </summary>
        public static void ReleaseCurrentlyLoadedCharts()
        {
            ReleaseCharts(AddinModule.CurrentInstance.visualizations.Values);
            AddinModule.CurrentInstance.visualizations = new Dictionary<int, Chart>();
        }

        public static void ReleaseCharts(IEnumerable<Chart> charts)
        {
            foreach (Chart chart in charts)
            {
                chart.ReleaseObjects();
            }
        }

        /// <summary>
        /// Maps each identified chart id to its Excel.Chart. The Excel.Chart references are kept,
        /// not released, because the Chart objects built from them go on using them. Charts without
        /// an "ID" shape are left out. When two charts carry the same id, the first one found is
        /// kept and the later ones skipped.
        /// </summary>
        public static Dictionary<int, Excel.Chart> LoadExcelCharts(Excel.Worksheet worksheet)
        {
            var chartDictionary = new Dictionary<int, Excel.Chart>();
            object item = worksheet.ChartObjects(Type.Missing);
            Excel.ChartObjects charts = item as Excel.ChartObjects;

            for(var i = 1; i<=charts.Count; i++) 
            {
                object chartItem = charts.Item(i);
                Excel.ChartObject chartObject = chartItem as Excel.ChartObject;
                Excel.Chart excelChart = chartObject.Chart;

                int chartId = GetChartId(excelChart);

                if (chartId != -1)
                {
                    if (chartDictionary.ContainsKey(chartId))
                    {
                        continue;
                    }

                    chartDictionary.Add(chartId, excelChart);
                }

                Helpers.ReleaseComObject(chartItem);
                Helpers.ReleaseComObject(chartObject);
            }

            Helpers.ReleaseComObject(item);
            Helpers.ReleaseComObject(charts);

            return chartDictionary;
        }

        /// <summary>
        /// Reads all chart custom properties once and looks up "VI"+id and "DA"+id for each Excel
        /// chart. A chart missing either entry is skipped. LoadChart may also return null, and
        /// those charts are dropped. Results are keyed by the id the Chart object reports.
        /// </summary>
        private static Dictionary<int, Chart> LoadChartData(Dictionary<int, Excel.Chart> excelCharts, bool hookEvents)
        {
            var chartDictionary = new Dictionary<int, Chart>();
            var propertiesAndData = CustomPropertiesHelpers.GetAllChartCustomPropertiesAndData();

            foreach (var chart in excelCharts)
            {
                propertiesAndData.TryGetValue("VI" + chart.Key, out string properties);
                propertiesAndData.TryGetValue("DA" + chart.Key, out string data);

                if (!chartDictionary.ContainsKey(chart.Key) && properties != null && data != null)
                {
                    var loadedChart = LoadChart(chart.Key, chart.Value,
                        CustomPropertiesHelpers.CreateDictionaryFromProperties(properties),
                        CustomPropertiesHelpers.CreateDictionaryFromProperties(data), hookEvents);

                    if (loadedChart != null)
                    {
                        chartDictionary.Add(loadedChart.id, loadedChart);
                    }
                }
            }

            return chartDictionary;
        }

        /// <summary>
        /// Parses the properties and data stored for one id from chartWorksheet. It returns null
        /// when no properties exist; the data, even if null, is passed on to the dispatching
        /// overload.
        /// </summary>
        public static Chart LoadChart(int id, Excel.Chart chart, bool hookEvents, Excel.Worksheet chartWorksheet = null)
        {
            var properties =
                CustomPropertiesHelpers.ParseChartProperties(id.ToString(CultureInfo.InvariantCulture), chartWorksheet);
            var data = CustomPropertiesHelpers.ParseChartData(id, chartWorksheet);

            if (properties == null)
            {
                return null;
            }

            return LoadChart(id, chart, properties, data, hookEvents);
        }

        /// <summary>
        /// Chooses the Chart subclass from the stored "ChartTask" name. A missing entry or an
        /// unhandled task returns null. A name that is not a ChartTask member makes Enum.Parse
        /// throw.
        /// </summary>
        public static Chart LoadChart(int id, Excel.Chart chart, Dictionary<string, string> properties,
            Dictionary<string, string> data, bool hookEvents)
        {
            properties.TryGetValue("ChartTask", out string chartTask);

            if (chartTask == null)
            {
                return null;
            }

            var task = (ChartTask)Enum.Parse(typeof(ChartTask), chartTask);

            switch (task)
            {
                // Variance ACT defaults to horizontal. It becomes vertical only when a stored
                // ChartOrientation parses to a value other than Horizontal.
                case ChartTask.VarianceACT:
                    var chartOrientation = ChartOrientation.Horizontal;
                    properties.TryGetValue("ChartOrientation", out string chartOrientationString);

                    if (chartOrientationString != null)
                    {
                        chartOrientation =
                            (ChartOrientation)Enum.Parse(typeof(ChartOrientation), chartOrientationString);
                    }

                    if (chartOrientation == ChartOrientation.Horizontal)
                    {
                        return new VarianceACTHorizontalChart(properties, data, chart, id, hookEvents);
                    }

                    return new VarianceACTVerticalChart(properties, data, chart, id, hookEvents);
                // The Variance and timeline tasks reuse the vertical and horizontal Variance ACT
                // classes.
                case ChartTask.Variance:
                    return new VarianceACTVerticalChart(properties, data, chart, id, hookEvents);
                case ChartTask.CreateTimelineChart:
                    return new VarianceACTHorizontalChart(properties, data, chart, id, hookEvents);
                case ChartTask.PlusMinusDot:
                    return new PlusMinusDotChart(properties, data, chart, id, hookEvents);
                case ChartTask.VarianceArea:
                    return new VarianceAreaChart(properties, data, chart, id, hookEvents);
                case ChartTask.PlusMinus:
                    return new PlusMinusChart(properties, data, chart, id, hookEvents);
                // Correlation, Distribution and Portfolio all load as PortfolioChart.
                case ChartTask.Correlation:
                case ChartTask.Distribution:
                case ChartTask.Portfolio:
                    return new PortfolioChart(properties, data, chart, id, hookEvents);
                case ChartTask.Contribution:
                    return new ContributionChart(properties, data, chart, id, hookEvents);
                case ChartTask.Structure:
                    return new TimeAndStructureChart(properties, data, chart, id, hookEvents);
                case ChartTask.PartToWhole:
                    return new PartToWholeChart(properties, data, chart, id, hookEvents);
                case ChartTask.Butterfly:
                    return new ButterflyChart(properties, data, chart, id, hookEvents);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Deletes everything stored for one id: the VI and DA properties, the two DH properties
        /// and all names with the chart prefix. It then drops the id from visualizations. For id 3
        /// that means VI3, DA3, DH3_1, DH3_2 and names starting "VI3_". Exceptions are logged and
        /// not rethrown, so steps after a failing one do not run.
        /// </summary>
        public static void ClearChartData(int id)
        {
            try
            {
                LogHelper.Write(DebugLogger.LogOutput.Other, "Deleting chart data");
                // Chart events are turned off during the deletion and turned back on afterwards.
                // The finally block turns them back on even if a delete throws.
                AddinModule.CurrentInstance.triggerChartEvents = false;
                CustomPropertiesHelpers.DeleteCustomProperty("VI" + id);
                CustomPropertiesHelpers.DeleteCustomProperty("DA" + id);
                CustomPropertiesHelpers.DeleteCustomProperty("DH" + id + "_1");
                CustomPropertiesHelpers.DeleteCustomProperty("DH" + id + "_2");
                // The trailing underscore keeps names of chart 31 ("VI31_...") from matching chart
                // 3's prefix "VI3_".
                WorksheetHelpers.DeleteAllNamesStartingWith("VI" + id + "_");

                AddinModule.CurrentInstance.visualizations.Remove(id);

                AddinModule.CurrentInstance.triggerChartEvents = true;
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));
            }
            finally
            {
                AddinModule.CurrentInstance.triggerChartEvents = true;
            }
        }

        /// <summary>
        /// Returns the first series whose name matches exactly; the caller owns it and should
        /// release it. Non-matching series and series that throw while being read are released and
        /// skipped. Null comes back when nothing matches.
        /// </summary>
        public static Series GetSeries(this SeriesCollection seriesCollection, string seriesName)
        {
            for (int i = 1; i <= seriesCollection.Count; i++)
            {
                Series series = null;
                try
                {
                    series = seriesCollection.Item(i);

                    if (series.Name == seriesName)
                    {
                        return series;
                    }

                    Helpers.ReleaseComObject(series);

                }
                catch
                {
                    Helpers.ReleaseComObject(series);
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the series by name and formats its labels; when the name is absent, nothing
        /// happens.
        /// </summary>
        public static void FormatDataLabels(Dictionary<string, Series> seriesToStyle, string seriesName, string format,
            bool boldFont = false, bool plusMinus = false, bool onlyMinus = false,
            bool useSupliedFormat = false, bool italicFont = false, float spaceBefore = 0f, float spaceAfter = 0f,
            bool disableLeftAndRightMargins = false)
        {
            if (seriesToStyle.TryGetValue(seriesName, out Series series))
            {
                FormatDataLabels(series, format, boldFont, plusMinus, onlyMinus, useSupliedFormat, italicFont,
                    spaceBefore, spaceAfter, disableLeftAndRightMargins);
            }
        }

        /// <summary>
        /// Labels in a format that carries its own negative section: negativeEnabled adds the minus
        /// sign to negative values instead, as the only-minus labels do.
        /// </summary>
        public static void FormatDataLabels(Dictionary<string, Series> seriesToStyle, string seriesName, string format,
            bool boldFont, bool negativeEnabled, bool italic, float spaceBefore = 0f, float spaceAfter = 0f,
            bool disableLeftAndRightMargins = false)
        {
            // plusMinus stays false. Either the minus-only format is built, or the supplied format
            // is used as it stands.
            FormatDataLabels(seriesToStyle, seriesName, format, boldFont, onlyMinus: negativeEnabled, useSupliedFormat: !negativeEnabled,
                italicFont: italic, spaceBefore: spaceBefore, spaceAfter: spaceAfter, disableLeftAndRightMargins: disableLeftAndRightMargins);
        }

        /// <summary>
        /// Labels of a Time and Structure scenario series in the absolute format, formatted as the
        /// chart formats them (only negatives signed), without side margins when shown vertically.
        /// No current label format puts a sign before every value or scales to thousands, so
        /// educateBefore and asThousands, which the only caller passes as false, switch nothing.
        /// </summary>
        public static void FormatDataLabels(Dictionary<string, Series> series, string dataLabelsSerieName, string absoluteFormat,
            bool educateBefore, bool asThousands, bool showVertically)
        {
            FormatDataLabels(series, dataLabelsSerieName, absoluteFormat, onlyMinus: true, disableLeftAndRightMargins: showVertically);
        }

        /// <summary>
        /// Skips a null series or one without labels. Otherwise it sets bold and italic, converts
        /// the format to local form, and picks one number format in priority order: plusMinus,
        /// onlyMinus, useSuppliedFormat, else positives only. If the converted format is "0", the
        /// results are "+0;-0;;", "0;-0;;", "0" and "0;;;". Both of the last two sections are empty
        /// in "0;;;", so negatives, zeros and text show nothing.
        /// </summary>
        public static void FormatDataLabels(this Series series, string format, bool boldFont = false, bool plusMinus = false, bool onlyMinus = false, bool useSuppliedFormat = false, bool italicFont = false,
            float spaceBefore = 0f, float spaceAfter = 0f, bool disableLeftAndRightMargins = false)
        {
            if (series != null && series.HasDataLabels)
            {
                var dataLabels = (DataLabels)series.DataLabels();
                dataLabels.Font.Bold = boldFont;
                dataLabels.Font.Italic = italicFont;

                format = FormatHelpers.ConvertToLocalFormatForChart(format);

                if (plusMinus)
                {
                    // NumberFormatLocal is set late-bound through SetProperty, so the local-format
                    // string is passed to Excel as it is.
                    SetProperty(dataLabels, "NumberFormatLocal", GetUdfLabelFormat(format));
                }
                else if (onlyMinus)
                {
                    // Replace removes every plus sign, including any the format itself contains.
                    SetProperty(dataLabels, "NumberFormatLocal", GetUdfLabelFormat(format).Replace("+", string.Empty));
                }
                else if (useSuppliedFormat)
                {
                    SetProperty(dataLabels, "NumberFormatLocal", format);
                }
                else
                {
                    SetProperty(dataLabels, "NumberFormatLocal", format + ";;;");
                }

                // Has an effect only on Excel 2013 and 2016; on other versions wrapping and
                // margins are untouched.
                series.DisableWordWrapAndMarginsForExcel2013And2016(disableLeftAndRightMargins);

                // Spacing is written only when at least one value is non-zero.
                dataLabels.SetDataLabelSpacings(spaceBefore, spaceAfter);
                
            }
        }

        /// <summary>
        /// Font-only variant: looks up the series by name, and `vertical` becomes the flag that
        /// removes left and right label margins.
        /// </summary>
        public static void FormatDataLabels(Dictionary<string, Series> seriesToStyle, string seriesName, bool italicFont,
            bool boldFont, float spaceBefore = 0f, float spaceAfter = 0f, bool vertical = false)
        {
            if (seriesToStyle.TryGetValue(seriesName, out Series series))
            {
                FormatDataLabels(series, italicFont, boldFont, spaceBefore, spaceAfter, vertical);
            }
        }

        /// <summary>
        /// Sets italic and bold, then wrapping, margins and spacing, without touching the number
        /// format.
        /// </summary>
        public static void FormatDataLabels(this Series series, bool italicFont, bool boldFont,
            float spaceBefore = 0f, float spaceAfter = 0f, bool disableLeftAndRightMargins = false)
        {
            if (series != null && series.HasDataLabels)
            {
                var dataLabels = (DataLabels)series.DataLabels();
                dataLabels.Font.Italic = italicFont;
                dataLabels.Font.Bold = boldFont;

                series.DisableWordWrapAndMarginsForExcel2013And2016(disableLeftAndRightMargins);

                dataLabels.SetDataLabelSpacings(spaceBefore, spaceAfter);
            }
        }

        /// <summary>
        /// On Excel 2013 and 2016, turns off word wrap and zeroes the top and bottom label margins.
        /// It zeroes the left and right margins only on request, then sizes the label box to fit
        /// its text. Other versions are left as they are.
        /// </summary>
        private static void DisableWordWrapAndMarginsForExcel2013And2016(this Series series, bool disableLeftAndRightMargins)
        {
            var version = Helpers.IsExcel2013() || Helpers.IsExcel2016();
            if (version)
            {
                dynamic dataLabels = series.DataLabels();
                dataLabels.Format.TextFrame2.WordWrap = MsoTriState.msoFalse;
                dataLabels.Format.TextFrame2.MarginTop = 0;
                dataLabels.Format.TextFrame2.MarginBottom = 0;

                if (disableLeftAndRightMargins)
                {
                    dataLabels.Format.TextFrame2.MarginLeft = 0;
                    dataLabels.Format.TextFrame2.MarginRight = 0;
                }
                dataLabels.Format.TextFrame2.AutoSize = MsoAutoSize.msoAutoSizeShapeToFitText;
            }
            
        }

        /// <summary>
        /// Looks up the series by name; a missing name does nothing.
        /// </summary>
        internal static void ApplyFontToDataLabels(Dictionary<string, Series> seriesToStyle, string seriesName, Style style)
        {
            if (seriesToStyle.TryGetValue(seriesName, out Series series))
            {
                ApplyFontToDataLabels(series, style);
            }
        }

        internal static void ApplyFontToDataLabels(Dictionary<string, Series> seriesToStyle, string seriesName, Style style, bool italic, bool bold)
        {
            if (seriesToStyle.TryGetValue(seriesName, out Series series))
            {
                ApplyFontToDataLabels(series, style, italic, bold);
            }
        }

        /// <summary>
        /// Takes italic and bold from the style's label font settings; missing settings count as
        /// false.
        /// </summary>
        public static void ApplyFontToDataLabels(Series series, Style style)
        {
            ApplyFontToDataLabels(series, style, style.labelsFontSettings?.IsItalic == true, style.labelsFontSettings?.IsBold == true);
        }

        /// <summary>
        /// Requires a series, a style and visible labels. The font falls back to Calibri 11 when
        /// the style gives no name or size. Bold is not written for the two helper label series.
        /// </summary>
        public static void ApplyFontToDataLabels(Series series, Style style, bool italic, bool bold)
        {
            if (series != null && style != null && series.HasDataLabels)
            {
                dynamic dataLabels = series.DataLabels();

                if (dataLabels != null)
                {
                    dataLabels.Format.TextFrame2.TextRange.Font.Name = style.labelsFontSettings?.Font?.Name ?? "Calibri";
                    dataLabels.Format.TextFrame2.TextRange.Font.Size = style.labelsFontSettings?.Size ?? 11;

                    if (ShouldApplyStyleBoldToLabels(series.Name))
                        dataLabels.Format.TextFrame2.TextRange.Font.Bold = bold ? MsoTriState.msoTrue : MsoTriState.msoFalse;

                    dataLabels.Format.TextFrame2.TextRange.Font.Italic = italic ? MsoTriState.msoTrue : MsoTriState.msoFalse;
                }
            }
        }

        /// <summary>
        /// Only the series named "LabelsFixPositive" and "LabelsFixNegative" are excluded from the
        /// style's bold.
        /// </summary>
        private static bool ShouldApplyStyleBoldToLabels(string seriesName)
        {
            return seriesName != "LabelsFixPositive" && seriesName != "LabelsFixNegative";
        }

        /// <summary>
        /// When both spacings are 0, the paragraph format is left exactly as it was, including its
        /// alignment.
        /// </summary>
        private static void SetDataLabelSpacings(this DataLabels dataLabels, float spaceBefore, float spaceAfter)
        {
            if (spaceBefore != 0 || spaceAfter != 0)
            {
                // not having line spar options activated causes spacings to be ignored
                dataLabels.Format.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignCenter;
                dataLabels.Format.TextFrame2.TextRange.ParagraphFormat.LineRuleBefore = MsoTriState.msoTrue;
                dataLabels.Format.TextFrame2.TextRange.ParagraphFormat.LineRuleAfter = MsoTriState.msoTrue;
                dataLabels.Format.TextFrame2.TextRange.ParagraphFormat.LineRuleWithin = MsoTriState.msoTrue;

                // Spacing is applied after the line rules are switched on, in the order the
                // comment above requires.
                dataLabels.Format.TextFrame2.TextRange.ParagraphFormat.SpaceBefore = spaceBefore;
                dataLabels.Format.TextFrame2.TextRange.ParagraphFormat.SpaceAfter = spaceAfter;
            }
        }

        /// <summary>
        /// Sets a public instance property by late-bound reflection. The call is made under LCID
        /// 1033 (English, United States), so the binder's conversions do not depend on the user's
        /// culture.
        /// </summary>
        private static void SetProperty(object obj, string property, string value)
        {
            obj.GetType().InvokeMember(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty,
                null, obj, new object[] { value }, CultureInfo.GetCultureInfo(1033));
        }

        /// <summary>
        /// +#,##0;-#,##0;;
        /// </summary>
        public static string GetUdfLabelFormat(string format)
        {
            // Builds a four-section format of positive, negative, zero and text. The zero and text
            // sections are empty, so zero values get no label.
            return "+" + format + ";-" + format + ";;";
        }

        #endregion

        #region Formatting

        /// <summary>
        /// Looks up the series by name and colours its labels; an unknown name does nothing.
        /// </summary>
        public static void SetDataLabelsColor(Dictionary<string, Series> seriesToStyle, string seriesName, Color backgroundColor,
            Scenario.Pattern pattern, Color labelColor)
        {
            if (seriesToStyle.TryGetValue(seriesName, out Series series))
            {
                SetDataLabelsColor(series, backgroundColor, pattern, labelColor);
            }
        }

        /// <summary>
        /// With a solid or no pattern and a background brightness below 129, labels become white
        /// with a glow in the background colour. A brightness of 80 takes that branch; 200 takes
        /// the other. Brighter solid backgrounds get the label colour without glow. Every other
        /// pattern gets the label colour with a white glow, so the text stays readable over the
        /// pattern.
        /// </summary>
        public static void SetDataLabelsColor(this Series series, Color backgroundColor, Scenario.Pattern pattern,
            Color labelColor)
        {
            if (!series.HasDataLabels)
            {
                return;
            }

            int brightness = StyleHelpers.Brightness(backgroundColor);

            switch (pattern)
            {
                case Scenario.Pattern.SolidColor:
                case Scenario.Pattern.SolidColorLighter:
                case Scenario.Pattern.None:
                    if (brightness < 129)
                    {
                        ApplyWhiteLabels(series.DataLabels(), backgroundColor);
                    }
                    else
                    {
                        ApplyLabelsColor(series.DataLabels(), labelColor, withWhiteGlow: false);
                    }
                    break;
                default:
                    ApplyLabelsColor(series.DataLabels(), labelColor, withWhiteGlow: true);
                    break;
            }
        }

        /// <summary>
        /// Sets the text fill first. The white glow, at transparency 0.1, is added only when
        /// requested.
        /// </summary>
        private static void ApplyLabelsColor(this DataLabels dataLabels, Color labelColor, bool withWhiteGlow)
        {
            SetDataLabelsFill(dataLabels, labelColor);

            if (withWhiteGlow)
            {
                SetDataLabelsGlow(dataLabels, Color.White, 0.1);
            }
            else
            {
                //To prevent previous glow to be left
                dataLabels.Format.TextFrame2.TextRange.Font.Glow.Radius = 0;
            }
        }

        /// <summary>
        /// The glow uses the background colour at the default transparency 0.4, behind opaque white
        /// text.
        /// </summary>
        private static void ApplyWhiteLabels(this DataLabels dataLabels, Color color)
        {
            SetDataLabelsGlow(dataLabels, color);
            SetDataLabelsFill(dataLabels, Color.White);
        }

        internal static void ApplyWhiteGlow(Dictionary<string, Series> seriesToStyle, string seriesName, Color color)
        {
            if (seriesToStyle.TryGetValue(seriesName, out Series series))
            {
                ApplyWhiteGlow(series, color);
            }
        }

        /// <summary>
        /// Applies the given colour as the label text fill with a white glow. Null series or hidden
        /// labels are ignored.
        /// </summary>
        public static void ApplyWhiteGlow(Series series, Color color)
        {
            if (series != null && series.HasDataLabels)
            {
                ApplyLabelsColor((DataLabels)series.DataLabels(), color, true);
            }
        }

        /// <summary>
        /// Makes the label text fill visible, fully opaque and solid in the given colour.
        /// </summary>
        private static void SetDataLabelsFill(this DataLabels dataLabels, Color color)
        {
            FillFormat fillFormat = dataLabels.Format.TextFrame2.TextRange.Font.Fill;

            fillFormat.Visible = MsoTriState.msoTrue;
            fillFormat.ForeColor.RGB = color.ToArgb();
            fillFormat.Transparency = 0;
            fillFormat.Solid();
        }

        /// <summary>
        /// Sets the glow colour, then the transparency, and finally a fixed radius of 15.
        /// Transparency is set late-bound and only when ExcelVersion is 14 or higher.
        /// </summary>
        private static void SetDataLabelsGlow(this DataLabels dataLabels, Color color, double transparency = 0.4)
        {
            GlowFormat glowFormat = dataLabels.Format.TextFrame2.TextRange.Font.Glow;
            glowFormat.Color.RGB = color.ToArgb();
            if (AddinModule.CurrentInstance.ExcelVersion >= 14)
            {
                dynamic dataLabelsTextFrame = dataLabels.Format.TextFrame2.TextRange.Font.Glow;
                dataLabelsTextFrame.Transparency = transparency;
            }
            glowFormat.Radius = 15;
        }

        /// <summary>
        /// Major Gridlines of the first Category Axis will be shown.
        /// </summary>
        public static void ShowMajorGridlines(this Excel.Chart chart)
        {
            // SetElement runs before MajorGridlines is read, so the gridlines exist when they are
            // coloured light grey. Every intermediate object is released in finally, even if a
            // step throws.
            dynamic coreAxis = chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
            Axis axis = null;
            Gridlines gridlines = null;
            ChartFormat gridLInesFormat = null;
            LineFormat lineFormat = null;
            ColorFormat colorFormat = null;

            try
            {
                axis = coreAxis as Axis;

                chart.SetElement(MsoChartElementType.msoElementPrimaryCategoryGridLinesMajor);
                gridlines = axis.MajorGridlines;
                gridLInesFormat = gridlines.Format;
                lineFormat = gridLInesFormat.Line;
                colorFormat = lineFormat.ForeColor;
                colorFormat.RGB = Color.LightGray.ToArgb();
            }
            finally
            {
                Helpers.ReleaseComObject(colorFormat);
                Helpers.ReleaseComObject(lineFormat);
                Helpers.ReleaseComObject(gridLInesFormat);
                Helpers.ReleaseComObject(gridlines);
                Helpers.ReleaseComObject(axis);
            }
        }

        /// <summary>
        /// Major Gridlines of the first Category Axis will be removed.
        /// </summary>
        public static void HideMajorGridlines(this Excel.Chart chart)
        {
            // Gridlines are deleted only when the axis has them, so calling this on a chart
            // without gridlines does nothing.
            dynamic coreAxis = chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
            Axis axis = null;
            Gridlines gridlines = null;

            try
            {
                axis = coreAxis as Axis;

                if (axis.HasMajorGridlines)
                {
                    gridlines = axis.MajorGridlines;
                    gridlines.Delete();
                }
            }
            finally
            {
                Helpers.ReleaseComObject(gridlines);
                Helpers.ReleaseComObject(axis);
            }
        }

        /// <summary>
        /// Stores the highlight as a one-item array constant under a worksheet name. Chart "Sales"
        /// and category "Jan" define "SalesHighlights" as {"Jan"}.
        /// </summary>
        public static void SetHighlights(string chartName, string highlightCategory)
        {
            WorksheetHelpers.AddNameToActiveWorksheet(chartName + "Highlights", "{\"" + highlightCategory + "\"}", true);
        }

        /// <summary>
        /// Highlights are cleared by storing the category "-1" rather than deleting the name.
        /// </summary>
        public static void DeleteHighlights(string chartName)
        {
            SetHighlights(chartName, "-1");
        }

        /// <summary>
        /// Hides the series line, so only the custom error bars show. Their values come from
        /// chartPrefix + valuesNamedRange. Horizontal charts get Y-direction bars, and vertical
        /// charts get X-direction bars.
        /// </summary>
        public static void SetErrorBars(this Series series, string valuesNamedRange, string chartPrefix,
            ChartOrientation orientation = ChartOrientation.Vertical, XlErrorBarInclude errorbars = XlErrorBarInclude.xlErrorBarIncludeMinusValues)
        {
            XlErrorBarDirection barDirection =
                orientation == ChartOrientation.Horizontal ? XlErrorBarDirection.xlY : XlErrorBarDirection.xlX;

            ChartFormat seriesFormat =  series.Format;
            LineFormat seriesLineFormat = seriesFormat.Line;
            seriesLineFormat.Visible = MsoTriState.msoFalse;

            Helpers.ReleaseComObject(seriesLineFormat);
            Helpers.ReleaseComObject(seriesFormat);

            // In minus-only mode the range feeds the minus amount and the plus amount is 0. For
            // any other include mode, the range feeds the plus amount and the minus amount is 0.
            if (errorbars == XlErrorBarInclude.xlErrorBarIncludeMinusValues)
            {
                series.ErrorBar(barDirection, errorbars, XlErrorBarType.xlErrorBarTypeCustom, 0,
                    chartPrefix + valuesNamedRange);
            }
            else
            {
                series.ErrorBar(barDirection, errorbars, XlErrorBarType.xlErrorBarTypeCustom,
                    chartPrefix + valuesNamedRange, 0);
            }

            ErrorBars errorBars = series.ErrorBars;
            errorBars.EndStyle = XlEndStyleCap.xlNoCap; // remove error bar header
            Helpers.ReleaseComObject(errorBars);
        }

        /// <summary>
        /// Builds an array constant of upper-cased, quoted aliases separated by semicolons: "a" and
        /// "b" give {"A";"B"}. The last character appended, the final semicolon, is removed before
        /// the closing brace is added.
        /// </summary>
        public static string GetAliasesString(IEnumerable<string> aliases)
        {
            StringBuilder result = new StringBuilder("{");

            foreach (string alias in aliases)
            {
                result.Append("\"" + alias.ToUpper() + "\";");
            }

            result.Remove(result.Length - 1, 1);
            result.Append("}");

            return result.ToString();
        }

        /// <summary>
        /// Returns highlightColor as it is; chartName does not affect the result.
        /// </summary>
        public static Color GetHighlightColor(string chartName, Color highlightColor)
        {
            return highlightColor;
        }

        /// <summary>
        /// Odd series counts give 1 column and even counts give 2 for the alternating tasks, the
        /// PlusMinus Variance Area and the default case. Three series give 1, four give 2. Variance
        /// ACT and other Variance Area options always give 2, Portfolio gives 4, and PartToWhole
        /// gives one column per series.
        /// </summary>
        public static int GetDefaultNumberOfColumns(ChartTask chartTask, ChartOptions chartOptions, int seriesCount)
        {
            switch (chartTask)
            {
                case ChartTask.VarianceACT:
                    return 2;
                case ChartTask.Contribution:
                case ChartTask.PlusMinusDot:
                case ChartTask.PlusMinus:
                    if ((seriesCount % 2) != 0)
                    {
                        return 1;
                    }
                    else
                    {
                        return 2;
                    }
                case ChartTask.VarianceArea:
                    if (chartOptions == ChartOptions.PlusMinus)
                    {
                        if ((seriesCount % 2) != 0)
                        {
                            return 1;
                        }
                        else
                        {
                            return 2;
                        }
                    }
                    else
                    {
                        return 2;
                    }
                case ChartTask.Portfolio:
                    return 4;
                case ChartTask.PartToWhole:
                    return seriesCount;
                default:
                    if ((seriesCount % 2) != 0)
                    {
                        return 1;
                    }
                    else
                    {
                        return 2;
                    }
            }
        }

        /// <summary>
        /// Plus-minus, plus-minus dot and Variance ACT are always variance charts. Variance Area
        /// counts only with PlusMinus, and Contribution only with its deviation or bridge option.
        /// </summary>
        public static bool IsVarianceChart(ChartTask chartTask, ChartOptions chartOptions)
        {
            if (chartTask == ChartTask.PlusMinus ||
                chartTask == ChartTask.PlusMinusDot ||
                chartTask == ChartTask.VarianceACT ||
                (chartTask == ChartTask.VarianceArea && chartOptions == ChartOptions.PlusMinus) ||
                (chartTask == ChartTask.Contribution && chartOptions == ChartOptions.ContributionDeviation) ||
                (chartTask == ChartTask.Contribution && chartOptions == ChartOptions.ContributionBridge))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the entry second from last in the dictionary's key order, not the last one. With
        /// keys 1, 2 and 5 it returns chart 2. Fewer than two charts gives null.
        /// </summary>
        public static Chart GetLastInsertedChart()
        {
            var charts = AddinModule.CurrentInstance.visualizations;
            var chartCount = charts.Count;
            if (chartCount > 1)
            {
                var secondToLastKey = charts.Keys.ToList()[chartCount - 2];
                return charts[secondToLastKey];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first chart on the sheet that carries an "ID" shape, and the caller owns
        /// that reference. An error on one chart object is logged and the scan moves to the next.
        /// An error reading the collection is logged and null returned.
        /// </summary>
        public static Excel.Chart GetZebraChartFromWorksheet(Excel.Worksheet ws)
        {
            Excel.ChartObjects co = null;
            try
            {
                co = ws.ChartObjects(Type.Missing) as Excel.ChartObjects;

                for (int i = 1; i <= co.Count; i++)
                {
                    Excel.ChartObject item = null;
                    Excel.Chart chart = null;
                    Excel.Shape shape = null;
                    try
                    {
                        item = co.Item(i) as Excel.ChartObject;

                        chart = item.Chart;
                        shape = GetChartIdShape(chart);
                        if (shape != null)
                        {
                            return chart; //the chart carries the add-in's ID shape
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));
                    }
                    finally
                    {
                        Helpers.ReleaseComObject(shape);
                        Helpers.ReleaseComObject(item);
                    }
                }
            }
            catch(Exception e )
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(e));
            }
            finally
            {
                Helpers.ReleaseComObject(co);
            }
            return null;
        }
        /// <summary>
        /// True only when the chart has an id and the worksheet holds a "VI" property for that id.
        /// A chart without an "ID" shape is never counted as belonging to the sheet.
        /// </summary>
        public static bool IsChartFromWorksheet(Excel.Chart chart, Excel.Worksheet ws)
        {
            var chartId = GetChartId(chart);
            if (chartId != -1)
            {
                var viName = "VI" + chartId;
                var viNameChart = CustomPropertiesHelpers.GetCustomPropertyValue(viName, ws);
                return ws.CustomProperties.Count > 0 && viNameChart != null;
            }
            return false;
        }

        /// <summary>
        /// Looks up the series by name; a missing name leaves all labels unchanged.
        /// </summary>
        public static void ShowOrHideLabels(Dictionary<string, Series> seriesToStyle, string seriesName, bool showLabels, LabelType type)
        {
            if (seriesToStyle.TryGetValue(seriesName, out Series series))
            {
                ShowOrHideLabels(series, showLabels, type);
            }
        }

        /// <summary>
        /// Toggles one label part (value, category name or series name) and leaves the other parts
        /// as they are. A null series is ignored.
        /// </summary>
        public static void ShowOrHideLabels(Series series, bool showLabels, LabelType type)
        {
            if (series != null)
            {
                var seriesLabels = series.DataLabels() as DataLabels;

                switch (type)
                {
                    case LabelType.Values:
                        seriesLabels.ShowValue = showLabels;
                        break;
                    case LabelType.Categories:
                        seriesLabels.ShowCategoryName = showLabels;
                        break;
                    case LabelType.SeriesName:
                        seriesLabels.ShowSeriesName = showLabels;
                        break;
                }
            }
        }

        /// <summary>
        /// Without a categories column, categories are numbered from the values column: three
        /// values give 1, 2 and 3. With one, each category is converted to text, and a null cell
        /// becomes " ". Any result that is not an array gives an empty list.
        /// </summary>
        internal static IEnumerable<object> GetChartCategoriesList(Chart chart)
        {
            if (WorksheetHelpers.IsNameMissingOnActiveWorksheet(chart.name + "CategoriesColumn"))
            {
                //this following will return a 2D array
                //if the named range only contains one category, it will return an object instead
                var value = WorksheetHelpers.GetValuesFromNamedRange(chart.name, chart.GetValuesColumn());
                var array = value as Array;
                if (array != null)
                {
                    return Enumerable.Range(1, array.Length).Cast<object>();
                }
            }
            else
            {
                var value = WorksheetHelpers.GetValuesFromNamedRange(chart.name, "CategoriesColumn");
                var array = value as Array;
                if (array != null)
                {
                    return from object c in array.Cast<object>()
                           select c?.ToString() ?? " ";
                }
            }
            return new List<string>();
        }

        #endregion

        /// <summary>
        /// Selects which part of a data label ShowOrHideLabels switches.
        /// </summary>
        public enum LabelType
        {
            Values,
            Categories,
            SeriesName
        }
    }
}
