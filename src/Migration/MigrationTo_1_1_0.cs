/*
 * Upgrades stored charts to version 1.1.0 in one pass. Execute loads the chart dictionary once and
 * hands it, in order, to four steps. The first rewrites number formats and stamps each chart's
 * version. The second rebuilds part-to-whole series and their UDF names. The third adjusts
 * vertical structure dot charts. The last recalculates label offsets, first for reports and then
 * for charts. Format conversion reads separator characters at fixed positions and maps them to a
 * US comma and period.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.Reporting;
using MimeRo.VisualizationLogic;
using Chart = MimeRo.VisualizationLogic.Chart;

namespace MimeRo.Migration
{
	public class MigrationTo_1_1_0 : Migration
	{
		private const char ThousandsSeparatorUS = ',';
		private const char DecimalSeparatorUS = '.';
		/// <summary>
		/// Only these characters (comma, period, space, apostrophe) are accepted as a thousands
		/// separator at index 1 of a format.
		/// </summary>
		private const string PossibleSeparators = ",. '";

		public MigrationTo_1_1_0() : base("1.1.0") { }

		public override void Execute()
		{
			Dictionary<int, Chart> visualizations = ChartHelpers.LoadCharts(false, false);

			UpdateFormats(visualizations);
			UpdatePartToWholeCharts(visualizations);
			UpdateStructureDotCharts(visualizations);
			UpdateLabelOffset(visualizations);
		}

		/// <summary>
		/// Each chart is caught and logged on its own, so an exception on one part-to-whole chart
		/// leaves the remaining charts to be migrated.
		/// </summary>
		private void UpdatePartToWholeCharts(Dictionary<int, Chart> charts)
		{
			Dictionary<int, Microsoft.Office.Interop.Excel.Chart> partWholeCharts = MigrationHelpers.GetExcelChartsForCondition(charts, ChartHelpers.IsPartWholeChart);
			foreach (int idVisual in partWholeCharts.Keys)
			{
				var chart = partWholeCharts[idVisual];
				try
				{
					UpdateSeries(chart, (PartToWholeChart)ChartHelpers.LoadChart(idVisual, chart, false));
				}
				catch (Exception ex)
				{
					LogHelper.Write(Logging.DebugLogger.LogOutput.Exceptions, "Problem with converting current chart" + idVisual);
					LogHelper.Write(Logging.DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
				}
			}
		}

		/// <summary>
		/// Rebuilds the chart's "&lt;name&gt;Sum" UDF name under its old function name with revised
		/// parameters. Vertical charts also get their Min, Max and Sum series turned into
		/// marker-less XY scatters and their axes reset.
		/// </summary>
		private static void UpdateSeries(Microsoft.Office.Interop.Excel.Chart chart, PartToWholeChart partWholeChart)
		{
			SeriesCollection seriesCollection = chart.SeriesCollection();
			Worksheet ws = WorksheetHelpers.GetActiveWorksheet();
			// Sheet-qualified prefix such as 'Sheet1'!RE. ReportId is appended to it to reach the
			// visible min and max names of charts inside a report.
			string refPath = "'" + WorksheetHelpers.GetActiveWorksheetName() + "'!RE";

			Name name = ws.Names.Item(partWholeChart.name + "Sum");
			Series seriesSum = ChartHelpers.GetSeries(seriesCollection, "Sum");
			bool isVerticalContainer = partWholeChart.IsVerticalChart();

			List<string> udfParams = MigrationHelpers.GetUdfParamaters(name.Value);
			// The first parameter becomes the quoted absolute format with inner double quotes
			// turned into pipes; for example #,##0 "k" becomes "#,##0 |k|".
			udfParams[0] = "\"" + partWholeChart.AbsoluteFormat.Replace("\"", "|") + "\"";
			// Converts the orientation flag to a digit, so true becomes "1" and false "0".
			// Inserting it at index 1 shifts every later parameter one place right.
			udfParams.Insert(1, Convert.ToInt16(isVerticalContainer).ToString(CultureInfo.InvariantCulture));
			string oldFunctionName = MigrationHelpers.GetUdfFunctionName(name.Value);

			WorksheetHelpers.AddUdfNameOnActiveWorksheet(partWholeChart.name + "Sum", oldFunctionName, udfParams);
			
			if (isVerticalContainer)
			{
				chart.Parent.Select();
				Series seriesMin = ChartHelpers.GetSeries(seriesCollection, "Min");
				seriesMin.ChartType = XlChartType.xlBarStacked;
				seriesMin.AxisGroup = XlAxisGroup.xlPrimary;//bottom - x
				seriesMin.ChartType = XlChartType.xlBarStacked;

				Series seriesMax = ChartHelpers.GetSeries(seriesCollection, "Max");
				seriesMax.AxisGroup = XlAxisGroup.xlPrimary;//bottom - x
				seriesMax.ChartType = XlChartType.xlBarStacked;

				//YValues
				List<string> udfParamsYValues = new List<string> { udfParams[2] };

				WorksheetHelpers.AddUdfNameOnActiveWorksheet(partWholeChart.name + "SumYValues", "PartWholeYValues", udfParamsYValues);

				seriesSum.ChartType = XlChartType.xlXYScatter;
				seriesSum.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
				// Sum is plotted as a scatter, taking X from the Sum name and Y from the
				// SumYValues name built above.
				seriesSum.Values = partWholeChart.chartPrefix + "SumYValues";
				seriesSum.XValues = partWholeChart.chartPrefix + "Sum";

				//VisibleMin
				seriesMin.ChartType = XlChartType.xlXYScatter;
				seriesMin.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
				// Charts inside a report reference the report-level name built from refPath and
				// ReportId; other charts use their own prefixed name.
				seriesMin.XValues = partWholeChart.IsInReport ? refPath + partWholeChart.ReportId + "_VisibleMin" : partWholeChart.chartPrefix + "VisibleMin";
				// Each boundary point gets a single Y value of 1.
				seriesMin.Values = new object[] { 1 };

				//VisibleMax
				seriesMax.ChartType = XlChartType.xlXYScatter;
				seriesMax.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
				seriesMax.XValues = partWholeChart.IsInReport ? refPath + partWholeChart.ReportId + "_VisibleMax" : partWholeChart.chartPrefix + "VisibleMax";
				seriesMax.Values = new object[] { 1 };
			}

			if (seriesSum.HasDataLabels)
			{
				// Vertical charts put labels to the right and the rest above. The labels then show
				// the category name rather than the value.
				seriesSum.DataLabels(Type.Missing).Position = isVerticalContainer ? Microsoft.Office.Core.XlDataLabelPosition.xlLabelPositionRight : Microsoft.Office.Core.XlDataLabelPosition.xlLabelPositionAbove;
				((DataLabels)seriesSum.DataLabels(Type.Missing)).ShowValue = false;
				((DataLabels)seriesSum.DataLabels(Type.Missing)).ShowCategoryName = true;
				seriesSum.FormatDataLabels("#,##0", true, false, false, false, false);
			}

			if (isVerticalContainer)
				SetAxis(chart, partWholeChart);
		}

		/// <summary>
		/// Lays out a vertical part-to-whole chart. The bottom category axis is reversed with
		/// labels at the low end, or hidden when the data has no categories. A reversed secondary
		/// category axis is added, its group overlapped at 100, and then deleted. A secondary value
		/// axis is enabled, reversed, set to log base 2, then deleted.
		/// </summary>
		private static void SetAxis(Microsoft.Office.Interop.Excel.Chart chart, PartToWholeChart partWholeChart)
		{
			Axis bottomAxis = chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
			Axis topAxis = chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlSecondary);

			bottomAxis.ReversePlotOrder = true;
			bottomAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionLow;
			chart.SetElement(Microsoft.Office.Core.MsoChartElementType.msoElementSecondaryCategoryAxisReverse);
			((ChartGroup)((Microsoft.Office.Interop.Excel._Chart)chart).ChartGroups(2)).Overlap = 100;
			if (!partWholeChart.data.HasCategories)
				bottomAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNone;

			topAxis.ReversePlotOrder = false;
			topAxis.Delete(); // no need for top axis

			//value axes
			chart[XlAxisType.xlValue, XlAxisGroup.xlSecondary] = true;
			Axis secondaryValueAxis = chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlSecondary);
			secondaryValueAxis.ReversePlotOrder = true;
			secondaryValueAxis.ScaleType = XlScaleType.xlScaleLogarithmic;
			secondaryValueAxis.LogBase = 2;
			secondaryValueAxis.Delete(); // no need for secondaryValueAxis
		}

		/// <summary>
		/// Only charts that are vertical, have the Structure task and the Dot shape are changed.
		/// </summary>
		private void UpdateStructureDotCharts(Dictionary<int, Chart> charts)
		{
			foreach (var chart in charts.Values.Where((chart) => chart.IsVerticalChart() &&
				chart.ChartTask == ChartTask.Structure && chart.ChartShape == ChartShape.Dot))
			{
				Update(chart);
			}
		}

		/// <summary>
		/// Sets the MinMax series to the array constant {1;1}. It then re-adds the
		/// "&lt;name&gt;DotYValues" name with TimeAndStructureDotYValues replaced by
		/// PlusMinusDotYValues in its formula. Finally the secondary value axis is pinned to a
		/// minimum of 0 with log base 2.
		/// </summary>
		private void Update(Chart structureChart)
		{
			SeriesCollection seriesCollection = structureChart.chart.SeriesCollection();
			Series seriesMinMax = ChartHelpers.GetSeries(seriesCollection, "MinMax");
			seriesMinMax.Values = "={1;1}";

			//huge change in chart mode - name swap - need to be updated
			string yValuesFormulaValue = WorksheetHelpers.GetActiveWorksheet().Names.Item(structureChart.name + "DotYValues").Value;
			yValuesFormulaValue = yValuesFormulaValue.Replace("TimeAndStructureDotYValues", "PlusMinusDotYValues");
			WorksheetHelpers.AddNameToActiveWorksheet(structureChart.name + "DotYValues", yValuesFormulaValue, true);

			Axis dottedValueAxis = structureChart.chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlSecondary);
			dottedValueAxis.MinimumScale = 0;
			dottedValueAxis.LogBase = 2;
		}

		private void UpdateFormats(Dictionary<int, Chart> charts)
		{
			foreach (var chart in charts.Values)
			{
                UpdateAbsoluteFormat(chart);
                UpdateRelativeFormat(chart);

				// Part-to-whole charts skip SetFormat; their absolute format is written into the
				// Sum UDF parameters by UpdateSeries instead.
				if (chart.ChartTask != ChartTask.PartToWhole)
					chart.SetFormat();

				chart.Version = "1.1.0";
			}
		}

        /// <summary>
        /// Migrates format of relative values on given chart to 1.1.0 version format.
        /// </summary>
        private void UpdateRelativeFormat(Chart chart)
        {
            // Separators are read from the full string, but the first four characters are dropped
            // before mapping. For example, #.##0,0 yields '.' and ',', leaves "0,0" after
            // Substring(4), and becomes "0.0".
            string formatV1_0_x = chart.RelativeFormat;
            var thousandsSeparator = GetThousandsSeparator(formatV1_0_x);
            var decimalSeparator = GetDecimalSeparator(formatV1_0_x);

            if (thousandsSeparator != null && formatV1_0_x.Length > 4)
            {
                chart.RelativeFormat = ReplaceSeparatorsInFormat(formatV1_0_x.Substring(4), thousandsSeparator, decimalSeparator);
            }
            else
            {
                // Falls back to "0.0" when no thousands separator is found at index 1 or the
                // format has four characters or fewer.
                chart.RelativeFormat = "0.0";
            }
        }

        /// <summary>
        /// Migrates format of absolute values on given chart to 1.1.0 version format.
        /// </summary>
        private void UpdateAbsoluteFormat(Chart chart)
        {
            string formatV1_0_x = chart.AbsoluteFormat;
            var thousandsSeparator = GetThousandsSeparator(formatV1_0_x);
            var decimalSeparator = GetDecimalSeparator(formatV1_0_x);
			
            if (thousandsSeparator != null)
            {
                // For example, "# ##0,00" has ' ' at index 1 and ',' at index 5, and becomes
                // "#,##0.00".
                chart.AbsoluteFormat = ReplaceSeparatorsInFormat(formatV1_0_x, thousandsSeparator, decimalSeparator);
            }
            else
            {
                // Falls back to "#,##0" when index 1 holds no recognised separator.
                chart.AbsoluteFormat = "#,##0";
            }
        }

        /// <summary>
        /// Because RalteTraViewr forces user to enter separators in a specific format, we use
        /// very simple algorithm to convert non-technical formats (e.g. 0.0) to US formats 
        /// (i.e #,##0).
        /// </summary>
        private static string ReplaceSeparatorsInFormat(string format, char? thousandsSeparator, char? decimalSeparator)
        {
            StringBuilder returnBuilder = new StringBuilder();

            foreach (char c in format)
            {
                // A null separator never equals a char, so characters are then copied unchanged.
                // If both separators are the same character, the thousands mapping wins.
                if (c == thousandsSeparator)
                {
                    returnBuilder.Append(ThousandsSeparatorUS);
                }
                else if (c == decimalSeparator)
                {
                    returnBuilder.Append(DecimalSeparatorUS);
                }
                else
                {
                    returnBuilder.Append(c);
                }
            }

            return returnBuilder.ToString();
        }

        /// <summary>
        /// Decimal separator is the value on the fifth position in format string 
        /// (after "#,##0", or after 4 symbols for relative values) if it exists. Otherwise null is returned.
        /// </summary>
        private Char? GetDecimalSeparator(string format)
        {
            // Formats shorter than six characters have no index 5 and so no decimal part.
            if (format.Length < 6)
            {
                return null;
            }

            char separatorMaybe = format[5];

            // a percent sign or a quote at this position is not a separator
            if (separatorMaybe == '%' || separatorMaybe == '"')
            {
                return null;
            }

            return separatorMaybe;
        }

        /// <summary>
        /// Thousands separator is the value on the second position in format string (after "#",
        /// or after 3 symbols for relative values). Otherwise null is returned.
        /// </summary>
        private Char? GetThousandsSeparator(string format)
        {
            if (format.Length < 2)
            {
                return null;
            }

            // Index 1 is the character after the leading "#". For example, "#,##0" gives ',' and
            // "0.0" gives '.'.
            char separatorMaybe = format[1];

            if (PossibleSeparators.Contains(separatorMaybe.ToString(CultureInfo.InvariantCulture)))
            {
                return separatorMaybe;
            }

            return null;
        }

        private void UpdateLabelOffset(Dictionary<int, Chart> charts)
        {
            // The migrated charts are stored on the add-in instance before reports are loaded, and
            // report offsets are set before those of the individual charts.
            AddinModule.CurrentInstance.visualizations = charts;
            var reports = ReportHelpers.LoadReports(false);
            foreach (Report mainReport in reports.Values)
            {
                mainReport.SetReportLabelOffset();
            }

            foreach (Chart chart in charts.Values)
            {
                chart.SetLabelOffsetCalculation();
            }
        }
	}
}
