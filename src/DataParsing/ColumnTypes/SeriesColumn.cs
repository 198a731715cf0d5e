/*
 * Describes a data series column: besides the header and values, it records whether the values
 * carry a percentage format, an optional series-class range, and a scenario picked by matching the
 * header against a style's alias lists. Public Range constructors chain to private ones that set
 * these flags, then resolve the scenario. ToString and the string constructor round-trip the
 * header, scenario and the start and end fields, which the other constructors set to -1.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using MimeRo.Constants;
using MimeRo.Standards;
using Style = MimeRo.Standards.Style;

namespace MimeRo.DataParsing.ColumnTypes
{
    public class SeriesColumn : Column
    {
        public Range seriesClassRange;
        public bool HasSeriesClass;
        public ChartConstant.Scenario scenario;
        public readonly int scenarioStart;
        public readonly int scenarioEnd;
        public readonly bool HasPercentageData = false;
        public bool HasAliasHeader = false;

        public SeriesColumn(string header, Range values) : base(header, values)
        {
            HasSeriesClass = false;
            HasPercentageData = SetIsDataInPercent(values);
            scenarioStart = -1;
            scenarioEnd = -1;
        }

        private SeriesColumn(Range header, Range values) : base(header, values)
        {
            HasSeriesClass = false;
            HasPercentageData = SetIsDataInPercent(values);
            scenarioStart = -1;
            scenarioEnd = -1;
        }

        private SeriesColumn(Range header, Range seriesClassRange, Range values) : base(header, values)
        {
            HasPercentageData = SetIsDataInPercent(values);
            this.seriesClassRange = seriesClassRange;

            if (seriesClassRange != null) HasSeriesClass = true;

            scenarioStart = -1;
            scenarioEnd = -1;
        }

        public SeriesColumn(Range header, Range seriesClassRange, Range values, Style style) : this(header, seriesClassRange, values)
        {
            // Matches on the normalised header field, not on the raw cell value.
            scenario = GetScenario(this.header, style);
        }

        public SeriesColumn(Range header, Range values, Style style) : this(header, values)
        {
            scenario = GetScenario(this.header, style);
        }
        private bool SetIsDataInPercent(Range values)
        {
            // Only the first cell's number format decides the flag for the whole column.
            object percentageCellData = ((Range)values.Cells[1, 1]).NumberFormat;

            if (percentageCellData != null)
            {
                // A quoted "%" is literal text in an Excel format, so 0.0% gives true but 0"%"
                // gives false.
                if (percentageCellData.ToString().Contains("%") && !percentageCellData.ToString().Contains("\"%\""))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reverses ToString; HasPercentageData and the series-class fields keep their defaults,
        /// and the header is unescaped but not re-normalised.
        /// </summary>
        public SeriesColumn(string properties)
        {
            string[] parts = properties.Split(';');
            header = Uri.UnescapeDataString(parts[0]);
            scenario = (ChartConstant.Scenario)Enum.Parse(typeof(ChartConstant.Scenario), Uri.UnescapeDataString(parts[1]));
            scenarioStart = int.Parse(parts[2]);
            scenarioEnd = int.Parse(parts[3]);
        }

        /// <summary>
        /// Alias lists are checked in fixed order, so a header listed for both previous year and
        /// target becomes PreviousYear; unmatched headers fall back to Actual.
        /// </summary>
        private static ChartConstant.Scenario GetScenario(string columnHeader, Style style)
        {
            if (ScenarioContainsHeader(columnHeader, style.previousYear.aliases))
                return ChartConstant.Scenario.PreviousYear;

            if (ScenarioContainsHeader(columnHeader, style.target.aliases))
                return ChartConstant.Scenario.Target;

            if (ScenarioContainsHeader(columnHeader, style.forecast.aliases))
                return ChartConstant.Scenario.Forecast;

            return ChartConstant.Scenario.Actual;
        }

        private static bool ScenarioContainsHeader(string columnHeader, System.Collections.Generic.IEnumerable<string> aliases)
        {
            // Both sides are trimmed and compared ignoring case under the current culture.
            return aliases.Any(alias => alias.Trim().Equals(columnHeader.Trim(), StringComparison.CurrentCultureIgnoreCase));
        }

        public override string ToString()
        {
            // Only the header is escaped, so semicolons inside it cannot split the fields when
            // parsed.
            return $"{Uri.EscapeDataString(header)};{scenario};{scenarioStart};{scenarioEnd}";
        }

		public void AddSeriesClassOutsideOfSeries(Range range)
		{
			seriesClassRange = range;
			HasSeriesClass = true;
		}
	}
}
