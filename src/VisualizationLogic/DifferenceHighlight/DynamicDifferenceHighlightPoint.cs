/*
 * Defines a difference-highlight endpoint whose position is picked by a difference type, not by a
 * fixed category. SetDefaultValues fills the scenario, data column and type from the chart's
 * series, based on three things: whether the chart supports scenario highlights, whether this is
 * the chart's first highlight, and whether this is the "from" end. AddNames writes the type and
 * data column as worksheet names. It then registers a name whose formula calls a UDF to compute
 * the index. For the "to" end, that formula also takes the name
 * Difference{number}CalculatedIndex1.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using MimeRo.Constants;

namespace MimeRo.VisualizationLogic.DifferenceHighlight
{
    class DynamicDifferenceHighlightPoint : DifferenceHighlightPoint
    {
        public DynamicDifferenceHighlightPoint(bool isFrom, int number) : base(isFrom, number)
        {
        }
        public DynamicDifferenceHighlightPoint(bool isFrom, Constants.ChartConstant.DifferenceType type, int number) : this(isFrom, number)
        {
            this.type = type;
        }
        internal override void AddNames(Chart chart, int number)
        {
            // Enum values are stored as their integer text, so the worksheet names hold numbers
            // rather than enum labels.
            Helpers.WorksheetHelpers.AddNameToActiveWorksheet(chart.name + TypeName, ((int)type).ToString(), false);
            Helpers.WorksheetHelpers.AddNameToActiveWorksheet(chart.name + DataColumnName, ((int)dataColumn).ToString(), false);
            // The calculated-index formula refers to the TypeName name added just above.
            SetCalculatedIndexNames(chart, number);
        }

        private void SetCalculatedIndexNames(Chart chart, int number)
        {
            if (!chart.SupportsDifferenceHighlightOnScenarios())
                SetCalculatedIndex(chart, number);
            else
                SetCalculatedIndexWithSegments(chart, number);
        }
        private void SetCalculatedIndexWithSegments(Chart chart, int number)
        {
            var dataColumns = chart.data.GetAllDataColumns(chart);
            var series = chart.data.GetSeriesColumns(chart);

            // Counts the 1-based position of the series whose scenario equals differenceScenario.
            // If the third series matches, the loop adds 1 twice and breaks, giving 3. If none
            // match, the result is series.Count + 1.
            var seriesToRead = 1;
            if (dataColumn != ChartConstant.DataColumn.None)
            {
                foreach (var serie in series)
                {
                    if (serie.column.scenario == differenceScenario)
                        break;
                    seriesToRead = seriesToRead + 1;
                }
            }
            else
            {
                // With no data column selected, a fixed count of 4 is passed instead of the
                // scenario position.
                seriesToRead = 4;
            }


            // The parameters are, in order: one prefixed name per data column, the series
            // position, the prefixed type name, and "True" or "False" for the
            // multiples-with-arrows option.
            var formulaParameter = dataColumns.Select(dataColumn => chart.chartPrefix + dataColumn).ToList();
            formulaParameter.Add(seriesToRead.ToString(CultureInfo.InvariantCulture));
            formulaParameter.Add(chart.chartPrefix + TypeName);
            formulaParameter.Add((chart.ChartOptions == ChartOptions.MultiplesWithArrows).ToString());
            // Only the "to" end appends this name, so its result is computed from
            // Difference{number}CalculatedIndex1.
            if (!isFrom) //Arrow is shared, Type doesn't matter
                formulaParameter.Add(chart.chartPrefix +
                    $"Difference{number}CalculatedIndex1");
            Helpers.WorksheetHelpers.AddUdfNameOnActiveWorksheet(chart.name + CalculatedIndexName,
                "DifferenceCalculatedDynamicIndexSegments", formulaParameter, "");
        }

        private void SetCalculatedIndex(Chart chart, int number)
        {

            // Without scenario support, the formula gets only the chart's values column and the
            // type name.
            var formulaParameter = new List<string>
            {
                chart.GetDifferenceHighlightValuesColumn(),
                chart.chartPrefix + TypeName
			};
            if (!isFrom) //Arrow is shared, Type doesn't matter
                formulaParameter.Add(chart.chartPrefix +
                    $"Difference{number}CalculatedIndex1");
            Helpers.WorksheetHelpers.AddUdfNameOnActiveWorksheet(chart.name + CalculatedIndexName,
                "DifferenceCalculatedDynamicIndex", formulaParameter, "");
        }

        internal void SetDefaultValues(Chart chart)
        {
            var series = chart.data.GetSeriesColumns(chart);
            // A highlight counts as the first only when the chart has none yet. Both branches read
            // series.Last() or series.First(), so the series list must not be empty.
            bool first = chart.differenceHighlights.Count == 0;

            DataParsing.VisualizationData.ChartDataHandlers.VisualizationData.PresentChartData current;
            if (chart.SupportsDifferenceHighlightOnScenarios())
            {
                if (isFrom)
                {
                    // Takes the second-to-last series, or the single series when only one exists.
                    current = series.Count > 1 ? series[series.Count - 2] : series.Last();
                    dataColumn = current.dataColumn;
                    type = first ? ChartConstant.DifferenceType.Last : ChartConstant.DifferenceType.First;
                }
                else
                {
                    if (first)
                        current = series.Last();
                    else
                        current = series.Count > 1 ? series[series.Count - 2] : series.Last();

                    // Charts matching ShouldCompareLastScenarios always get Last for the "to" end.
                    // Other charts get Corresponding for the first highlight and Last after that.
                    if (ShouldCompareLastScenarios(chart))
                        type = ChartConstant.DifferenceType.Last;
                    else if (first)
                        type = ChartConstant.DifferenceType.Corresponding;
                    else
                        type = ChartConstant.DifferenceType.Last;

                    dataColumn = current.dataColumn;
                }
                differenceScenario = current.column.scenario;
            }
            else
            {
                var first1 = series.First();
                differenceScenario = first1.column.scenario;
                // Without scenario support, the first highlight pairs CorrespondingFirst (from)
                // with Corresponding (to). Later highlights pair First with Corresponding. Both
                // ends use the first series.
                type = first
                    ? isFrom
                        ? ChartConstant.DifferenceType.CorrespondingFirst
                        : ChartConstant.DifferenceType.Corresponding
                    : isFrom
                        ? ChartConstant.DifferenceType.First
                        : ChartConstant.DifferenceType.Corresponding;
                dataColumn = first1.dataColumn;
            }
        }

        private static bool ShouldCompareLastScenarios(Chart chart)
        {
            return SingleTimeChart(chart) || chart is VarianceACTHorizontalChart/*is variance chart with act data! */
                || IntegratedAreaChart(chart);
        }

        private static bool SingleTimeChart(Chart chart)
        {
            // A time-and-structure chart counts as single only when it is in neither of the
            // multiples options.
            return chart is TimeAndStructureChart
                && chart.ChartOptions != ChartOptions.Multiple
                && chart.ChartOptions != ChartOptions.MultiplesWithArrows;
        }
        private static bool IntegratedAreaChart(Chart chart)
        {
            return chart is VarianceAreaChart && chart.ChartOptions != ChartOptions.PlusMinus;
        }

        internal override void HandleCategoryComboChange(DifferenceComboEntry selectedEntry, IEnumerable<DifferenceComboEntry> items)
        {
            // Only the type changes; the other entries in items are ignored.
            type = selectedEntry.differenceType;
        }

        internal DifferenceHighlightPoint CreateCategoryDifferenceHighlightPoint(bool isFromCombo, DifferenceComboEntry entry, int number)
        {
            // The new point takes its from/to flag from isFromCombo, not from this point. Its
            // category is the entry's value as text, its index is fixed at 1, and it keeps the
            // current scenario and data column.
            return new CategoryDifferencePoint(isFromCombo, number)
            {
                differenceScenario = this.differenceScenario,
                category = entry.value.ToString(),
                index = 1,
                dataColumn = this.dataColumn,
            };
        }

        internal override int GetSelectedIndex(List<DifferenceComboEntry> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Null entries never match. The first entry whose type equals this point's type
                // wins.
                if (items[i]?.differenceType == this.type)
                    return i;
            }
            // Falls back to the first item when no entry matches.
            return 0;
        }

        internal override DifferenceHighlightPoint Copy(int number)
        {
            // The copy gets the new number but keeps every setting of this point.
            return new DynamicDifferenceHighlightPoint(isFrom, number)
            {
                category = this.category,
                index = this.index,
                type = this.type,
                differenceScenario = this.differenceScenario,
                dataColumn = this.dataColumn
            };
        }
        internal override bool IsValid()
        {
            // No check applies; a dynamic point is always reported as valid.
            return true;
        }

        public override string ToString()
        {
            // Adds nothing beyond the base class text.
            var sb = new StringBuilder();
            sb.Append(base.ToString());
            return sb.ToString();
        }
    }
}
