/*
 * Holds the columns one visualization chart is drawn from and moves them between the selection,
 * the chart and the workbook. For a selection, the first constructor runs, then
 * SetCurrentVisualizationData records category columns and calls the virtual SetSeries; the base
 * SetSeries takes columnsPerChart columns, sets the title and gives each column a scenario from
 * its header or its position. SaveData, also called by SetData, writes the columns and flags as
 * one space-separated string into a custom property. The dictionary constructor restores them from
 * the same C1, B, S1 and flag keys. GetSeriesColumns and GetAllDataColumns report the columns
 * under the header names the chart uses.
 */
namespace MimeRo.DataParsing.VisualizationData.ChartDataHandlers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using MimeRo.Constants;
    using MimeRo.DataParsing.ColumnTypes;
    using MimeRo.Helpers;
    using MimeRo.VisualizationLogic;

    using Range = Microsoft.Office.Interop.Excel.Range;

    /// <summary>
    /// Class containing organized data of a visualization chart.
    /// <para> May not contain all data - such as series class if series class was not available in the visualization data.</para>
    /// </summary>
    public class VisualizationData
    {
        /// <summary>
        /// True when data has scenario headers
        /// </summary>
        public bool HasHeaders;

        /// <summary>
        /// Set together with title when a series class range becomes the chart title; restored from
        /// the HasTitle key.
        /// </summary>
        public bool HasTitle;

        public bool HasSeriesClass;
        /// <summary>
        /// Overwritten by every SetCurrentVisualizationData call and not written by ToString.
        /// </summary>
        public bool TitleOutsideSeriesColumn;

        public SeriesColumn BaseColumn { get; protected set; }

        public SeriesColumn ComparisonColumn1 { get; protected set; }

        public SeriesColumn ComparisonColumn2 { get; protected set; }

        public SeriesColumn ComparisonColumn3 { get; protected set; }

        public CategoriesColumn categoryClass1;

        public CategoriesColumn categoryClass2;

        public CategoriesColumn categories;

        /// <summary>
        /// Scenario slots filled by SetSeries; any of them may stay null, which GetNonNullScenario
        /// allows for.
        /// </summary>
        protected SeriesColumn previousYear;
        protected SeriesColumn actual;
        protected SeriesColumn target;
        protected SeriesColumn forecast;

        // used for segments
        public readonly List<SeriesColumn> segments;
        /// <summary>
        /// Series class range taken from the first column; a COM object released by ReleaseObjects.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Range title;
        /// <summary>
        /// GetSeriesColumns reads this list only when segments is null or empty.
        /// </summary>
        public List<SeriesColumn> series;

        public bool HasCategories;
        public bool HasCategoriesClass1;
        public bool HasCategoriesClass2;
        public bool HasFullScenarioHeaders;

        /// <summary>
        /// Number of selection columns one chart consumes; it also picks the positional scenario
        /// layout.
        /// </summary>
        protected readonly int columnsPerChart;
        protected ChartOptions chartOptions;

        public readonly VisualizationDataOrganizer.CategoriesLocation Orientation;

        #region Properties

        /// <summary>
        /// Each of these flags is true only when the matching column is set.
        /// </summary>
        public bool HasBase => BaseColumn != null;
        public bool HasFirstSegment => ComparisonColumn1 != null;
        public bool HasSecondSegment => ComparisonColumn2 != null;
        public bool HasThirdSegment => ComparisonColumn3 != null;

        /// <summary>
        /// Current chart's data
        /// </summary>
        protected List<SeriesColumn> CurrentChartSeries { private get; set; }

        /// <summary>
        /// Taken from the first current column only.
        /// </summary>
        public bool HasDataInPercents { get; private set; }
        /// <summary>
        /// Scenario aliases upper-cased once at construction; left empty when the dictionary
        /// constructor is used.
        /// </summary>
        private readonly List<string> aliases = new List<string>();

        public bool dateCategories;

        #endregion

        #region Constructors

        /// <summary>
        /// AddinModule.CurrentInstance must be set here, since its scenario aliases are copied.
        /// </summary>
        public VisualizationData(int columnsPerChart, VisualizationDataOrganizer.CategoriesLocation orientation, bool dateCategories, ChartOptions chartOptions)
        {
            series = new List<SeriesColumn>();
            segments = new List<SeriesColumn>();

            this.columnsPerChart = columnsPerChart;
            this.dateCategories = dateCategories;
            this.chartOptions = chartOptions;

            Orientation = orientation;

            foreach (string alias in AddinModule.CurrentInstance.scenarioAliases)
            {
                aliases.Add(alias.ToUpper());
            }
        }

        /// <summary>
        /// Restores a saved chart from keys matching those ToString writes; absent keys leave
        /// defaults, and a null dictionary returns early, leaving series and segments null and
        /// every flag false.
        /// </summary>
        public VisualizationData(Dictionary<string, string> properties)
        {
            if (properties == null)
            {
                return;
            }

            properties.TryGetValue("C1", out string c1);
            if (c1 != null)
            {
                ComparisonColumn1 = new SeriesColumn(c1);
            }

            properties.TryGetValue("C2", out string c2);
            if (c2 != null)
            {
                ComparisonColumn2 = new SeriesColumn(c2);
            }

            properties.TryGetValue("C3", out string c3);
            if (c3 != null)
            {
                ComparisonColumn3 = new SeriesColumn(c3);
            }

            properties.TryGetValue("B", out string b);
            if (b != null)
            {
                BaseColumn = new SeriesColumn(b);
            }

            // S2 to S4 are appended to the list S1 creates, so they keep their saved order.
            properties.TryGetValue("S1", out string s1);
            if (s1 != null)
            {
                segments = new List<SeriesColumn> { new SeriesColumn(s1) };
            }

            properties.TryGetValue("S2", out string s2);
            if (s2 != null)
            {
                segments.Add(new SeriesColumn(s2));
            }

            properties.TryGetValue("S3", out string s3);
            if (s3 != null)
            {
                segments.Add(new SeriesColumn(s3));
            }

            properties.TryGetValue("S4", out string s4);
            if (s4 != null)
            {
                segments.Add(new SeriesColumn(s4));
            }

            properties.TryGetValue("HasTitle", out string hasTitle);
            // HasTitle is false when the key is absent; a present value must parse as a boolean or
            // bool.Parse throws.
            HasTitle = hasTitle != null && bool.Parse(hasTitle);

            properties.TryGetValue("HasCategories", out string hasCategories);
            if (hasCategories != null)
            {
                HasCategories = bool.Parse(hasCategories);
            }

            properties.TryGetValue("HasCategoryClass1", out string hasCategoryClass1);
            if (hasCategoryClass1 != null)
            {
                HasCategoriesClass1 = bool.Parse(hasCategoryClass1);
            }

            properties.TryGetValue("HasCategoryClass2", out string hasCategoryClass2);
            if (hasCategoryClass2 != null)
            {
                HasCategoriesClass2 = bool.Parse(hasCategoryClass2);
            }

            properties.TryGetValue("HasFullScenarioHeaders", out string hasFullScenarioHeaders);
            if (hasFullScenarioHeaders != null)
            {
                HasFullScenarioHeaders = bool.Parse(hasFullScenarioHeaders);
            }

            properties.TryGetValue("DataOrientation", out string dataOrientation);
            if (dataOrientation != null)
            {
                // The stored text is the enum member name that ToString wrote, parsed back with
                // Enum.Parse.
                Orientation = (VisualizationDataOrganizer.CategoriesLocation)Enum.Parse(typeof(VisualizationDataOrganizer.CategoriesLocation), dataOrientation);
            }
        }

        #endregion

        /// <summary>
        /// Portfolio data: X, Y, Size and Color in selection order. Size and Color are null when
        /// absent; they are added after saving, since a saved segment must hold a column.
        /// </summary>
        public virtual void SetData(int id)
        {
            // CurrentChartSeries must already be set by SetSeries; its columns become the segments
            // in selection order.
            segments.AddRange(CurrentChartSeries);
            SaveData(id);
            // For example two columns are saved as S1 and S2, and two nulls are appended
            // afterwards.
            while (segments.Count < 4)
            {
                segments.Add(null);
            }
        }

        /// <summary>
        /// Setting vars for current visualization chart
        /// </summary>
        /// <returns>New column index to be used for setting next visualization chart</returns>
        public int SetCurrentVisualizationData(CategoriesColumn categoriesColumn, CategoriesColumn categoriesClass1Column, CategoriesColumn categoriesClass2Column, int nextSeries, List<SeriesColumn> seriesArray, bool titleOutsideOfSeriesColumn)
        {
            // Only non-null columns set their flags; a null leaves any earlier value in place.
            if (categoriesColumn != null)
            {
                categories = categoriesColumn;
                HasCategories = true;
            }

            if (categoriesClass1Column != null)
            {
                categoryClass1 = categoriesClass1Column;
                HasCategoriesClass1 = true;
            }

            if (categoriesClass2Column != null)
            {
                categoryClass2 = categoriesClass2Column;
                HasCategoriesClass2 = true;
            }

            TitleOutsideSeriesColumn = titleOutsideOfSeriesColumn;
            // Category columns are recorded first, then SetSeries, which subclasses override,
            // picks the series.
            return SetSeries(nextSeries, seriesArray);
        }

        /// <summary>
        /// Takes the current chart's columns, sets the title and assigns scenarios, then returns
        /// the next start index; with nextSeries 4 and columnsPerChart 2 it uses columns 4 and 5
        /// and returns 6.
        /// </summary>
        protected virtual int SetSeries(int nextSeries, List<SeriesColumn> seriesColumns)
        {
            CurrentChartSeries = GetCurrentChartSeries(nextSeries, seriesColumns);

            // Marks columns whose header, as stored, equals one of the upper-cased aliases.
            foreach (SeriesColumn seriesColumn in CurrentChartSeries)
            {
                if (aliases.Any(alias => alias.Equals(seriesColumn.header)))
                {
                    seriesColumn.HasAliasHeader = true;
                }
            }

            // First() throws if no columns remain from nextSeries.
            HasDataInPercents = CurrentChartSeries.First().HasPercentageData;

            // default without headers and series class
            if (IsSeriesClassPresent())
            {
                SetTitle();
            }

            // Scenarios come from the headers when all are aliases, mix header and free scenarios
            // when some are, and come from position when none are.
            if (ColumnHeadersContainOnlyScenarios())
            {
                SetScenariosBasedOnColumnHeaders();
            }
            else if (ColumnHeadersContainAnyScenarios())
            {
                SetDefaultScenarios();
            }
            else
            {
                SetDefaultScenariosBasedOnIndex();
            }

            return nextSeries + columnsPerChart;
        }

        /// <summary>
        /// Skip and Take stop at the list end, so near the end fewer columns come back; 5 columns
        /// with nextSeries 4 and columnsPerChart 2 give one column.
        /// </summary>
        protected List<SeriesColumn> GetCurrentChartSeries(int nextSeries, IEnumerable<SeriesColumn> columns) =>
            columns.Skip(nextSeries).Take(columnsPerChart).ToList();

        /// <summary>
        /// Only the first column is checked for a series class.
        /// </summary>
        protected bool IsSeriesClassPresent() => CurrentChartSeries.First().HasSeriesClass;

        protected void SetTitle()
        {
            title = CurrentChartSeries.First().seriesClassRange;
            HasTitle = true;
        }

        /// <summary>
        /// Headers are upper-cased before matching, so this check ignores case.
        /// </summary>
        private bool ColumnHeadersContainOnlyScenarios() => CurrentChartSeries.All(seriesColumn => aliases.Any(alias => alias.Equals(seriesColumn.header.ToUpper())));

        private void SetScenariosBasedOnColumnHeaders()
        {
            // Both flags are set because every header names a scenario.
            HasHeaders = HasFullScenarioHeaders = true;

            // Each slot gets the first column whose scenario matches, or null.
            previousYear = GetScenario(ChartConstant.Scenario.PreviousYear);
            actual = GetScenario(ChartConstant.Scenario.Actual);
            target = GetScenario(ChartConstant.Scenario.Target);
            forecast = GetScenario(ChartConstant.Scenario.Forecast);
        }

        /// <summary>
        /// Headers are compared as stored against the upper-cased aliases.
        /// </summary>
        private bool ColumnHeadersContainAnyScenarios() => CurrentChartSeries.Any(seriesColumn => aliases.Contains(seriesColumn.header));

        /// <summary>
        /// Columns with alias headers keep their scenario; the others take the unused scenarios in
        /// the order previous year, actual, target, forecast, so one actual column and two plain
        /// ones give the plain ones previous year and target. Every column is then stored in its
        /// scenario slot.
        /// </summary>
        private void SetDefaultScenarios()
        {
            IEnumerable<SeriesColumn> seriesColumnsWithScenarios = SeriesColumnsWithScenarios();

            IEnumerable<SeriesColumn> seriesColumnsWithoutScenarios = SeriesColumnsWithoutScenarios();

            List<ChartConstant.Scenario> notTakenScenarios = GetNotTakenScenarios(GetTakenScenarios(seriesColumnsWithScenarios));

            foreach (SeriesColumn column in seriesColumnsWithoutScenarios)
            {
                column.scenario = notTakenScenarios.First();
                notTakenScenarios.RemoveAt(0);
            }

            foreach (SeriesColumn column in CurrentChartSeries)
            {
                switch (column.scenario)
                {
                    case ChartConstant.Scenario.PreviousYear:
                        previousYear = column;
                        break;
                    case ChartConstant.Scenario.Actual:
                        actual = column;
                        break;
                    case ChartConstant.Scenario.Target:
                        target = column;
                        break;
                    case ChartConstant.Scenario.Forecast:
                        forecast = column;
                        break;
                    default:
                        // A scenario outside the four throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private IEnumerable<SeriesColumn> SeriesColumnsWithScenarios() => CurrentChartSeries.Where(s => aliases.Contains(s.header)).ToList();

        private IEnumerable<SeriesColumn> SeriesColumnsWithoutScenarios() => CurrentChartSeries.Where(s => !aliases.Contains(s.header));

        private static List<ChartConstant.Scenario> GetTakenScenarios(IEnumerable<SeriesColumn> columnsWithScenarios) => 
            columnsWithScenarios.Select(c => c.scenario).ToList();

        /// <summary>
        /// The fixed order of this list decides which plain column gets which free scenario.
        /// </summary>
        private static List<ChartConstant.Scenario> GetNotTakenScenarios(List<ChartConstant.Scenario> takenScenarios)
        {
            List<ChartConstant.Scenario> allScenarios = new List<ChartConstant.Scenario>
            {
                ChartConstant.Scenario.PreviousYear,
                ChartConstant.Scenario.Actual,
                ChartConstant.Scenario.Target,
                ChartConstant.Scenario.Forecast
            };

            return allScenarios.Where(s => !takenScenarios.Contains(s)).ToList();
        }

        /// <summary>
        /// Sets scenarios by column position, depending on the number of columns per chart: 
        /// <list type="bullet">
        /// <item>
        /// 1 column: actual.
        /// </item>
        /// <item>
        /// 2 columns: previous year, actual.
        /// </item>
        /// <item>
        /// 3 columns: actual, forecast, target.
        /// </item>
        /// <item>
        /// 4 columns: previous year, actual, forecast, target.
        /// </item>
        /// </list> 
        /// </summary>
        private void SetDefaultScenariosBasedOnIndex()
        {
            // Headers are inferred from whether the first column has a header range.
            HasHeaders = CurrentChartSeries.First().headerRange != null;

            // Any other column count leaves every scenario slot null.
            switch (columnsPerChart)
            {
                case 1:
                    SetDefaultScenariosForOneColumn();
                    break;
                case 2:
                    SetDefaultScenariosForTwoColumns();
                    break;
                case 3:
                    SetDefaultScenariosForThreeColumns();
                    break;
                case 4:
                    SetDefaultScenariosForFourColumns();
                    break;
            }
        }

        private void SetDefaultScenariosForOneColumn()
        {
            actual = CurrentChartSeries[0];
            CurrentChartSeries[0].scenario = ChartConstant.Scenario.Actual;
        }

        private void SetDefaultScenariosForTwoColumns()
        {
            previousYear = CurrentChartSeries[0];
            CurrentChartSeries[0].scenario = ChartConstant.Scenario.PreviousYear;

            actual = CurrentChartSeries[1];
            CurrentChartSeries[1].scenario = ChartConstant.Scenario.Actual;
        }

        private void SetDefaultScenariosForThreeColumns()
        {
            actual = CurrentChartSeries[0];
            CurrentChartSeries[0].scenario = ChartConstant.Scenario.Actual;

            forecast = CurrentChartSeries[1];
            CurrentChartSeries[1].scenario = ChartConstant.Scenario.Forecast;

            target = CurrentChartSeries[2];
            CurrentChartSeries[2].scenario = ChartConstant.Scenario.Target;
        }

        private void SetDefaultScenariosForFourColumns()
        {
            previousYear = CurrentChartSeries[0];
            CurrentChartSeries[0].scenario = ChartConstant.Scenario.PreviousYear;

            actual = CurrentChartSeries[1];
            CurrentChartSeries[1].scenario = ChartConstant.Scenario.Actual;

            forecast = CurrentChartSeries[2];
            CurrentChartSeries[2].scenario = ChartConstant.Scenario.Forecast;

            target = CurrentChartSeries[3];
            CurrentChartSeries[3].scenario = ChartConstant.Scenario.Target;
        }

        /// <summary>
        /// Returns null when no current column has that scenario.
        /// </summary>
        private SeriesColumn GetScenario(ChartConstant.Scenario scenario) => 
            CurrentChartSeries.FirstOrDefault(seriesColumn => seriesColumn.scenario.Equals(scenario));

        /// <summary>
        /// Priority is actual, target, previous year, forecast; null when all four are null.
        /// </summary>
        protected SeriesColumn GetNonNullScenario()
        {
            if (actual != null)
            {
                return actual;
            }

            if (target != null)
            {
                return target;
            }

            if (previousYear != null)
            {
                return previousYear;
            }

            return forecast;
        }

        /// <summary>
        /// Reports columns under chart header names: segments first, else series, else the
        /// comparison columns, with the base column appended whenever set. For example two segments
        /// give Segment1Header and Segment2Header mapped to ComparisonColumn1 and
        /// ComparisonColumn2.
        /// </summary>
        public virtual List<PresentChartData> GetSeriesColumns(Chart chart)
        {
            List<PresentChartData> seriesColumns = new List<PresentChartData>();
            if (segments != null && segments.Count > 0)
            {
                for (int i = 0; i < segments.Count; i++)
                {
                    SeriesColumn column = segments[i];
                    seriesColumns.Add(new PresentChartData(column, $"Segment{i + 1}Header", GetDataColumn(i)));
                }
            }
            else if (series != null && series.Count > 0)
            {
                for (int i = 0; i < series.Count; i++)
                {
                    seriesColumns.Add(new PresentChartData(series[i], $"Series{i + 1}Header", ChartConstant.DataColumn.None));
                }
            }
            else
            {
                // Comparison headers switch to SegmentNHeader names for time-and-structure
                // multiples charts.
                if (ComparisonColumn1 != null)
                {
                    string header1 = GetHeader(chart, "ComparisonColumn1", 1);
                    seriesColumns.Add(new PresentChartData(ComparisonColumn1, header1, ChartConstant.DataColumn.ComparisonColumn1));
                }

                if (ComparisonColumn2 != null)
                {
                    string header2 = GetHeader(chart, "ComparisonColumn2", 2);
                    seriesColumns.Add(new PresentChartData(ComparisonColumn2, header2, ChartConstant.DataColumn.ComparisonColumn2));
                }

                if (ComparisonColumn3 != null)
                {
                    string header3 = GetHeader(chart, "ComparisonColumn3", 3);
                    seriesColumns.Add(new PresentChartData(ComparisonColumn3, header3, ChartConstant.DataColumn.ComparisonColumn3));
                }
            }

            if (HasBase)
            {
                seriesColumns.Add(new PresentChartData(BaseColumn, "BaseColumnHeader", ChartConstant.DataColumn.BaseColumn));
            }

            return seriesColumns;
        }

        /// <summary>
        /// Lists column names only, not whether each is filled: four segment names when segments
        /// exist, otherwise three segment or comparison names plus BaseColumn.
        /// </summary>
        internal List<string> GetAllDataColumns(Chart chart)
        {
            List<string> dataColumns = new List<string>();
            if (segments != null && segments.Count > 0)
            {
                dataColumns.Add("Segment1");
                dataColumns.Add("Segment2");
                dataColumns.Add("Segment3");
                dataColumns.Add("Segment4");
            }
            else
            {
                if (chart is TimeAndStructureChart && (chart.ChartOptions == ChartOptions.Multiple || chart.ChartOptions == ChartOptions.MultiplesWithArrows))
                {
                    dataColumns.Add("Segment1");
                    dataColumns.Add("Segment2");
                    dataColumns.Add("Segment3");
                }
                else
                {
                    dataColumns.Add("ComparisonColumn1");
                    dataColumns.Add("ComparisonColumn2");
                    dataColumns.Add("ComparisonColumn3");
                }
                dataColumns.Add("BaseColumn");
            }
            return dataColumns;
        }

        /// <summary>
        /// The count includes the base column, so one comparison column plus a base counts as two.
        /// </summary>
        internal bool HasAtLeastTwoSegments(Chart chart) => GetSeriesColumns(chart).Count > 1;

        /// <summary>
        /// Maps a segment index to a comparison data column; indexes 3 and above map to
        /// ComparisonColumn1.
        /// </summary>
        private ChartConstant.DataColumn GetDataColumn(int i)
        {
            switch (i)
            {
                case 0:
                    return ChartConstant.DataColumn.ComparisonColumn1;
                case 1:
                    return ChartConstant.DataColumn.ComparisonColumn2;
                case 2:
                    return ChartConstant.DataColumn.ComparisonColumn3;
                default:
                    return ChartConstant.DataColumn.ComparisonColumn1;
            }
        }

        /// <summary>
        /// For example ComparisonColumn2 with index 2 gives ComparisonColumn2Header, or
        /// Segment2Header for a time-and-structure multiples chart.
        /// </summary>
        private string GetHeader(Chart chart, string defaultHeaderName, int index)
        {
            if (IsTimeAndStructureMultipleChart(chart))
            {
                return $"Segment{index}Header";
            }

            return $"{defaultHeaderName}Header";
        }

        private bool IsTimeAndStructureMultipleChart(Chart chart) =>
            chart is TimeAndStructureChart && (chart.ChartOptions == ChartOptions.Multiple || chart.ChartOptions == ChartOptions.MultiplesWithArrows);

        // save and get data from chart sheet

        public override string ToString()
        {
            // Writes key:value pairs joined by spaces under the keys the dictionary constructor
            // reads; column text comes from each SeriesColumn's ToString.
            List<string> dictionary = new List<string>();
            if (ComparisonColumn1 != null)
            {
                dictionary.Add($"C1:{ComparisonColumn1}");
            }

            if (ComparisonColumn2 != null)
            {
                dictionary.Add($"C2:{ComparisonColumn2}");
            }

            if (ComparisonColumn3 != null)
            {
                dictionary.Add($"C3:{ComparisonColumn3}");
            }

            if (BaseColumn != null)
            {
                dictionary.Add($"B:{BaseColumn}");
            }

            if (segments != null)
            {
                for (int i = 0; i < segments.Count; i++)
                {
                    dictionary.Add($"S{i + 1}:{segments[i]}");
                }
            }

            dictionary.Add($"HasTitle:{HasTitle}");
            dictionary.Add($"HasCategories:{HasCategories}");
            dictionary.Add($"HasCategoryClass1:{HasCategoriesClass1}");
            dictionary.Add($"HasCategoryClass2:{HasCategoriesClass2}");
            dictionary.Add($"HasFullScenarioHeaders:{HasFullScenarioHeaders}");
            dictionary.Add($"DataOrientation:{Orientation}");
            return string.Join(" ", dictionary);
        }

        /// <summary>
        /// Stores the string under a custom property named DA plus the id, for example DA5 for id
        /// 5.
        /// </summary>
        public void SaveData(int id) => CustomPropertiesHelpers.AddCustomProperty($"DA{id}", ToString());

        /// <summary>
        /// Releases the title range COM object without clearing the field.
        /// </summary>
        public void ReleaseObjects() => Helpers.ReleaseComObject(title);

        /// <summary>
        /// Pairs a column with the chart header name and the data column slot it fills.
        /// </summary>
        public struct PresentChartData
        {
            public SeriesColumn column;
            public string headerName;
            public ChartConstant.DataColumn dataColumn;

            public PresentChartData(SeriesColumn column, string headerName, ChartConstant.DataColumn dataColumn)
            {
                this.column = column;
                this.headerName = headerName;
                this.dataColumn = dataColumn;
            }
        }
    }
}
