using System.Collections;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.Logging;

namespace MimeRo.ExcelHandlers
{
	internal class ChartCopier
	{
		private readonly Chart chart;

		public ChartCopier(Chart chart)
		{
			this.chart = chart;
		}

		/// <summary>
		/// A chart counts as copied only when the active sheet exists, its id has no "VI" custom
		/// property yet, and no series formula refers to the active sheet.
		/// </summary>
		public bool WasChartCopied()
		{
			var worksheet = WorksheetHelpers.GetActiveWorksheet();
			if (worksheet == null)
			{
				return false; // in some cases the chart was still not completely deleted
				// and we wait for another round of updates
			}
			int chartId = ChartHelpers.GetChartId(chart);

			// check if the id was changed
			string actualIdString = CustomPropertiesHelpers.GetCustomPropertyValue("VI" + chartId);
			if (actualIdString != null)
			{
				return false; // we are not interested in this once, but only in
				// new id taken from chart
			}

			// check if chart was copied somewhere
			SeriesCollection seriesCollection = chart.SeriesCollection();
			// Sheet names with spaces appear quoted in SERIES formulas, so both forms are checked.
			var sheetName1 = "'" + worksheet.Name + "'";
			foreach (Series series in seriesCollection as IEnumerable)
			{
				// Series whose formula is not a SERIES formula are not checked.
				if (series.Formula.StartsWith("=SERIES("))
				{
					if (series.Formula.Contains(worksheet.Name) || series.Formula.Contains(sheetName1))
					{
						// it is a copy but not of a chart which is used in excel
						return false;
					}
				}
			}
			LogHelper.Write(DebugLogger.LogOutput.Events, "Chart copied");

			return true;
		}

		public void UpdateChart()
		{
		}
	}
}
