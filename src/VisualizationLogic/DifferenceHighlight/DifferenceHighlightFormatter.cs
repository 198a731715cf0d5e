/*
 * Formats the helper series that draw a difference highlight on a chart. GetFormatter picks a
 * subclass from the chart style's deviation shape. FormatDifferenceHighlightSeries walks fixed
 * points of the series named Difference plus the highlight number, and leaves the shape-specific
 * drawing of connectors, markers and the variance to that subclass. The static methods lay out the
 * absolute and relative label series of every highlight on the chart and show or hide them,
 * releasing the COM objects they take in finally blocks.
 */
using System.Drawing;
using Microsoft.Office.Interop.Excel;
using MimeRo.Forms;
using MimeRo.Helpers;
using MimeRo.Standards;
using MimeRo.VisualizationLogic.DifferenceHighlight;
using Point = Microsoft.Office.Interop.Excel.Point;
using ShowDifferenceLabel = MimeRo.VisualizationLogic.ShowDifferenceLabel;

namespace MimeRo.src.VisualizationLogic.DifferenceHighlight
{
	internal abstract class DifferenceHighlightFormatter
	{
		protected MimeRo.VisualizationLogic.Chart chart;

		public DifferenceHighlightFormatter(MimeRo.VisualizationLogic.Chart chart)
		{
			this.chart = chart;
		}

		protected abstract void FormatLineConnector(Point point);

		protected abstract void FormatMarker(Point point);

		protected abstract void FormatDifferenceVariance(Point point, Color normalColor, Color invertedColor, bool invertedArrows);

		/// <summary>
		/// Any shape not listed falls back to the open arrow.
		/// </summary>
		public static DifferenceHighlightFormatter GetFormatter(MimeRo.VisualizationLogic.Chart chart)
		{
			switch (chart.Style.differenceDeviationShape)
			{
				case DifferenceDeviationShape.ArrowOpen:
					return new DifferenceHighlightArrowFormatter(chart, Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadOpen);
				case DifferenceDeviationShape.ArrowTriangle:
					return new DifferenceHighlightArrowFormatter(chart, Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadTriangle);
				case DifferenceDeviationShape.Line:
					return new MimeRo.VisualizationLogic.DifferenceHighlight.DifferenceHighlightLineFormatter(chart);
				default:
					return new DifferenceHighlightArrowFormatter(chart, Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadOpen);
			}
		}

		/// <summary>
		/// The series needs at least eight points, and points 1 and 5 are left untouched. Each
		/// point is released before the next is fetched, and the finally block releases the last
		/// point and its parent objects.
		/// </summary>
		public void FormatDifferenceHighlightSeries(bool invertedArrows, int number)
		{
			SeriesCollection seriesCollection = null;
			Series series = null;
			ChartFormat chartFormat = null;
			LineFormat lineFormat = null;
			Points points = null;
			Point point = null;
			try
			{
				seriesCollection = chart.chart.SeriesCollection();
				series = ChartHelpers.GetSeries(seriesCollection, string.Format("Difference{0}", number));
				chartFormat = series.Format;
				lineFormat = chartFormat.Line;
				lineFormat.Weight = 1f;
				// The series line and markers are hidden, so only the points formatted below are
				// drawn.
				lineFormat.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
				series.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
				points = (series.Points() as Points);
				point = points.Item(2);
				FormatLineConnector(point);
				Helpers.Helpers.ReleaseComObject(point);
				point = points.Item(3);
				FormatMarker(point);
				Helpers.Helpers.ReleaseComObject(point);
				point = points.Item(4);
				// Points 4 and 6 receive the negative and positive colours in swapped order, so
				// the two halves of the variance are drawn in opposite colours; invertedArrows is
				// passed through unchanged.
				FormatDifferenceVariance(point, chart.GetNegativeColor(number), chart.GetPositiveColor(number), invertedArrows);
				Helpers.Helpers.ReleaseComObject(point);
				point = points.Item(6);
				FormatDifferenceVariance(point, chart.GetPositiveColor(number), chart.GetNegativeColor(number), invertedArrows);
				Helpers.Helpers.ReleaseComObject(point);
				point = points.Item(7);
				FormatMarker(point);
				Helpers.Helpers.ReleaseComObject(point);
				point = points.Item(8);
				FormatLineConnector(point);
			}
			finally
			{
				Helpers.Helpers.ReleaseComObject(point);
				Helpers.Helpers.ReleaseComObject(points);
				Helpers.Helpers.ReleaseComObject(lineFormat);
				Helpers.Helpers.ReleaseComObject(chartFormat);
				Helpers.Helpers.ReleaseComObject(series);
				Helpers.Helpers.ReleaseComObject(seriesCollection);
			}
		}

		/// <summary>
		/// With label Both, the absolute label gets offset -6 and the relative one +6 so the two
		/// sit apart. Otherwise both get 0, and the label that is not wanted is hidden by
		/// ShowOrHideDifferenceLabels.
		/// </summary>
		internal static void LayoutDifferenceHighlightLabels(MimeRo.VisualizationLogic.Chart chart)
		{
			//Update format of labels, since they could have moved.
			var seriesLocalization = chart.GetSeries();
			foreach (var diffHighlight in chart.differenceHighlights)
			{
				if (diffHighlight.ShowLabel == ShowDifferenceLabel.Both)
				{
					FormatDifferenceHighlightLabel(seriesLocalization, chart, string.Format("Difference{0}AbsoluteLabel", diffHighlight.index), -6, false);
					FormatDifferenceHighlightLabel(seriesLocalization, chart, string.Format("Difference{0}RelativeLabel", diffHighlight.index), 6, true);
				}
				else
				{
					FormatDifferenceHighlightLabel(seriesLocalization, chart, string.Format("Difference{0}AbsoluteLabel", diffHighlight.index), 0, false);
					FormatDifferenceHighlightLabel(seriesLocalization, chart, string.Format("Difference{0}RelativeLabel", diffHighlight.index), 0, true);
				}
			}
		}

		private static void FormatDifferenceHighlightLabel(System.Collections.Generic.Dictionary<string, Series> sc, MimeRo.VisualizationLogic.Chart chart, string seriesName, int offset, bool relative)
		{
			Series series = null;
			try
			{
				// A name missing from the dictionary is skipped without error.
				if (sc.TryGetValue(seriesName, out series))
				{
					// Data labels are cleared before FormatDifferenceDataLabels builds them again.
					series.HasDataLabels = false;
					chart.differenceHighlightConstructor.FormatDifferenceDataLabels(relative, series, offset, chart.Style);
					// Visibility is reapplied for every highlight of the chart after each label,
					// not only for this series.
					ShowOrHideDifferenceLabels(chart);
				}
			}
			finally
			{
				Helpers.Helpers.ReleaseComObject(series);
				Helpers.Helpers.ReleaseComObject(sc);
			}
		}

		/// <summary>
		/// The absolute label shows for Absolute or Both and the relative label for Relative or
		/// Both; Relative, for example, shows only the relative label series.
		/// </summary>
		public static void ShowOrHideDifferenceLabels(MimeRo.VisualizationLogic.Chart chart)
		{
			foreach (var diffHighlight in chart.differenceHighlights)
			{

				bool showAbsolute = diffHighlight.ShowLabel == ShowDifferenceLabel.Absolute
					|| diffHighlight.ShowLabel == ShowDifferenceLabel.Both;

				bool showRelative = diffHighlight.ShowLabel == ShowDifferenceLabel.Relative
					|| diffHighlight.ShowLabel == ShowDifferenceLabel.Both;

				ShowDifferenceLabels(chart, string.Format("Difference{0}AbsoluteLabel", diffHighlight.index), showAbsolute, false);
				ShowDifferenceLabels(chart, string.Format("Difference{0}RelativeLabel", diffHighlight.index), showRelative, true);
			}
		}

		private static void ShowDifferenceLabels(MimeRo.VisualizationLogic.Chart chart, string seriesName, bool showLabel, bool relative)
		{
			SeriesCollection seriesCollection = null;
			Series series = null;
			DataLabels dataLabels = null;

			try
			{
				seriesCollection = chart.chart.SeriesCollection() as SeriesCollection;
				series = ChartHelpers.GetSeries(seriesCollection, seriesName);

				// Series without data labels are left alone.
				if (series.HasDataLabels)
				{
					dataLabels = series.DataLabels() as DataLabels;
					// Visibility is driven by ShowCategoryName, and font and colours are reapplied
					// only when the label is shown.
					dataLabels.ShowCategoryName = showLabel;

					if (showLabel)
					{
						ChartHelpers.ApplyFontToDataLabels(series, chart.Style, relative, false);
						ChartHelpers.SetDataLabelsColor(series,
							Color.White,
							Standards.Scenario.Pattern.SolidColor,
							chart.Style.labelsFontSettings.Color);
					}
				}

			}
			finally
			{
				Helpers.Helpers.ReleaseComObject(dataLabels);
				Helpers.Helpers.ReleaseComObject(series);
				Helpers.Helpers.ReleaseComObject(seriesCollection);
			}
		}
	}
}
