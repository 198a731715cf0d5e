/*
 * Base for variance charts that set a base column against up to three comparison columns, one per
 * scenario. ParseData loads the data for this chart's id and publishes each column, header,
 * category and category-class range as a worksheet name, using the name strings held on the chart.
 * Highlights build up in a list that is joined into one formula string and handed to ChartHelpers.
 * DrawShapes paints deviation shapes onto the series named "Positive" or "Negative" plus the
 * scenario, with colours chosen by the KPI meaning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRo.DataParsing.VisualizationData;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using Excel = Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.Standards;
using MimeRo.Forms;
using MimeRo.Localizations;
using MimeRo.Constants;
using Microsoft.Office.Interop.Excel;
using MimeRo.VisualizationLogic.DifferenceHighlight;
using MimeRo.DataParsing.ColumnTypes;

namespace MimeRo.VisualizationLogic
{
    public abstract class VarianceACTChart : VarianceChart
    {
        protected VarianceACTChart(ChartTask chartTask, ChartShape chartShape, 
            ChartOrientation chartOrientation, ChartOptions chartOptions, bool absolute,
            VisualizationData data, Standards.Style style, Excel.Range fullSelection)
            : base(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection)
        {
        }

        /// <summary>
        /// The base constructor is not told about hookEvents; hooking happens here instead.
        /// saveProperties is false while HookEvents runs and is set to true afterwards, whether or
        /// not hooking took place.
        /// </summary>
        protected VarianceACTChart(Dictionary<String, String> properties, Dictionary<String, String> dataProperties, Excel.Chart chart, int id, bool hookEvents)
            : base(properties, dataProperties, chart, id)
        {
            this.saveProperties = false;
            if (hookEvents)
            {
                this.HookEvents();
            }
            this.saveProperties = true;
        }

        protected override bool SupportsHighlights
        {
            get
            {
                return true;
            }
        }

        public override bool ParseData()
        {
            this.data.SetData(this.id);
            // Both the base column and the first comparison column are required. Without them the
            // user sees a prompt, and false is returned before any worksheet name is created.
            if (this.data.BaseColumn == null || this.data.ComparisonColumn1 == null)
            {
                new MessageBox(Notifications.SelectTwoColumns, null).ShowDialog();
                return false;
            }

            // this.BaseColumn is the name string and data.BaseColumn is the parsed column. Each
            // header range, when present, gets the same name with "Header" appended.
            WorksheetHelpers.AddRangeNameToActiveWorksheet(this.BaseColumn, this.data.BaseColumn.columnRange);
            if (this.data.BaseColumn.headerRange != null)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(this.BaseColumn + "Header", this.data.BaseColumn.headerRange);
            }
            WorksheetHelpers.AddRangeNameToActiveWorksheet(this.ComparisonColumn1, this.data.ComparisonColumn1.columnRange);
            if (this.data.ComparisonColumn1.headerRange != null)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(this.ComparisonColumn1 + "Header", this.data.ComparisonColumn1.headerRange);
            }
            // The second and third comparison columns are named only when their segment flags are
            // set, so their names may not exist on the sheet.
            if (this.data.HasSecondSegment)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(this.ComparisonColumn2, this.data.ComparisonColumn2.columnRange);
                if (this.data.ComparisonColumn2.headerRange != null)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(this.ComparisonColumn2 + "Header", this.data.ComparisonColumn2.headerRange);
                }
            }
            if (this.data.HasThirdSegment)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(this.ComparisonColumn3, this.data.ComparisonColumn3.columnRange);
                if (this.data.ComparisonColumn3.headerRange != null)
                {
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(this.ComparisonColumn3 + "Header", this.data.ComparisonColumn3.headerRange);
                }
            }

            if (this.data.HasCategories)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(this.CategoriesColumn, this.data.categories.columnRange);
            }
            else
            {
                // With no category column, the categories become the numbers 1..n. n is counted
                // across the first comparison range: columns when categories lie in rows, rows
                // otherwise. For example, a 12-row, 1-column range in column orientation yields
                // "1" through "12".
                int categoryCount = this.data.Orientation == VisualizationDataOrganizer.CategoriesLocation.Rows ? data.ComparisonColumn1.columnRange.Columns.Count : data.ComparisonColumn1.columnRange.Rows.Count;
                List<string> titles = new List<string>();
                for (int i = 1; i <= categoryCount; i++)
                {
                    titles.Add(string.Empty + i);
                }

                WorksheetHelpers.AddArrayNameOnActiveWorksheet(this.CategoriesColumn, titles);
            }

            if (this.data.HasCategoriesClass1)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(this.CategoriesClass1, this.data.categoryClass1.columnRange);
            }
            else
            {
                // Without a first category class, the name is still defined with the text "#NA".
                // The second class below gets no such fallback.
                WorksheetHelpers.AddNameToActiveWorksheet(this.CategoriesClass1, "#NA", false);
            }

            if (this.data.HasCategoriesClass2)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(this.CategoriesClass2, this.data.categoryClass2.columnRange);
            }

            return true;
        }

        public override void ShowFirstPointLegend()
        {
            
        }

        public override void HideFirstPointLegend()
        {

        }

        public override void ShowLastPointLegend()
        {
            
        }

        public override void HideLastPointLegend()
        {
            
        }

        public override void AddHighlight(string category)
        {
            this.HasHighlight = true;
            this.highlights.Add(category);
            // Only the separators are quoted: each item boundary gets quote, row separator, quote.
            // With highlights A and B and separator ";", the result is A";"B. A category that is
            // added twice appears twice.
            string categoriesFormula = String.Join("\"" + Helpers.Helpers.GetExcelRowSeparator() + "\"", this.highlights);

            ChartHelpers.SetHighlights(this.name, categoriesFormula);
        }

        public override void DeleteHighlight()
        {
            // Does nothing unless a highlight is active, so calling it twice is harmless. The list
            // is cleared only after the chart-side highlights are removed.
            if (this.HasHighlight)
            {
                this.HasHighlight = false;

                ChartHelpers.DeleteHighlights(this.name);
                this.highlights.Clear();
            }
        }

        public override IDictionary<string, string> GetLocalizedColumns()
        {
            var localized = new Dictionary<string, string>();
            var scenarios = new Dictionary<string, string>() 
            {
                { ChartConstant.Scenario.PreviousYear.ToString(), ReportSettings.PreviousYear },
                { ChartConstant.Scenario.Actual.ToString(), ReportSettings.Actual },
                { ChartConstant.Scenario.Target.ToString(), ReportSettings.Target },
                { ChartConstant.Scenario.Forecast.ToString(), ReportSettings.Forecast },
                { ChartConstant.Scenario.None.ToString(), ReportSettings.None }
            };

            var columns = new List<SeriesColumn>();
            columns.Add(this.data.ComparisonColumn1);
            columns.Add(this.data.ComparisonColumn2);
            columns.Add(this.data.ComparisonColumn3);
            columns.Add(this.data.BaseColumn);
            // Null columns are skipped, and the order is comparison 1 to 3, then base. Two columns
            // that share a scenario make Add throw. A scenario outside the five keys makes the
            // lookup throw.
            foreach (var comparisonColumn in columns.Where(c => c != null))
            {
                localized.Add(comparisonColumn.scenario.ToString(), scenarios[comparisonColumn.scenario.ToString()]);
            }

            return localized;
        }

        public override bool ShouldUseLabelOffset()
        {
            // Label offset is needed whenever the comparison series show labels at any density.
            return LabelDensityComparisonSeries != LabelDensity.None;
        }

        public override void ToggleRelativeAbsolute()
        {
            // The flag flips before SetFormat, so formatting reflects the new mode. Difference
            // highlight values are recomputed only for non-vertical charts.
            this.Absolute = !Absolute;
            SetFormat();

            if (!IsVerticalChart())
            {
                foreach (var differenceHighlight in differenceHighlights)
                {
                    SetDifferenceHighlightValues(differenceHighlight.index);
                }
            }
        }

        protected void DrawShapes()
        {
            Excel.SeriesCollection mySeries = null;
            Excel.Series series = null;
            try 
            {
                mySeries = this.chart.SeriesCollection(Type.Missing);
                // The base offset passed to the shape painter is 1 for column charts and 2 for any
                // other shape.
                int shift = this.ChartShape == ChartShape.Column ? 1 : 2;

                List<SeriesColumn> columns = new List<SeriesColumn>();
                columns.Add(this.data.ComparisonColumn1);
                columns.Add(this.data.ComparisonColumn2);
                columns.Add(this.data.ComparisonColumn3);

                // The offset is added only for the negative series. With triangles on a column
                // chart, positive shapes use offset 1 and negative shapes use 3; other deviation
                // shapes use the same offset for both.
                int devShapePosition = (this.Style.deviationShape == DeviationShapes.Triangle) ? 2 : 0; 

                foreach (var comparisonColumn in columns)
                {
                    if (comparisonColumn == null)
                    {
                        continue;
                    }

                    // When the KPI meaning is not PositiveIsGood, the positive and negative style
                    // colours swap. A rise is then painted in the negative colour.
                    var devColorPositive = (kpiMeaning == KpiMeaning.PositiveIsGood) ? Style.positive : Style.negative;
                    var devColorNegative = (kpiMeaning == KpiMeaning.PositiveIsGood) ? Style.negative : Style.positive;

                    var scenario = comparisonColumn.scenario;
                    var scenarioStyle = StyleApplicator.GetScenarioStyleFromScenario(scenario, Style);

                    try
                    {
                        // The lookup depends on the series being named exactly "Positive" or
                        // "Negative" followed by the scenario's string form. Each series is
                        // released right after it is styled.
                        series = mySeries.Item("Positive" + scenario);
                        StyleApplicator.CopyPasteTheShapeOnSeries(series, Style.deviationShape, shift, devColorPositive, scenarioStyle);
                    }
                    finally
                    {
                        series.ReleaseComObject();
                    }

                    try
                    {
                        series = mySeries.Item("Negative" + scenario);
                        StyleApplicator.CopyPasteTheShapeOnSeries(series, Style.deviationShape, shift + devShapePosition, devColorNegative, scenarioStyle);
                    }
                    finally
                    {
                        series.ReleaseComObject();
                    }
                }
            }
            finally 
            {
                series.ReleaseComObject();
                mySeries.ReleaseComObject();
            }
            
            
        }
    }
}
