/*
 * Applies scenario-based colors, fills, markers, line patterns and fonts to Excel chart series,
 * axes, shapes and cells through Office interop. The static entry points usually look up a series
 * by name and, when a Scenario is given, hand the work to that scenario's own StyleApplicator
 * instance, whose subclass supplies the abstract fill, marker, shape and range hooks. Without a
 * scenario, they fall back to plain solid colors and lines. Enum scenarios are turned into
 * Scenario styles by GetScenarioStyleFromScenario, which throws for values it does not map.
 * UpdateChartsStyle reassigns a Style to the loaded chart objects with Excel events switched off,
 * then restores the selection and the active sheet.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AddinExpress.MSO;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using MimeRo.Constants;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.Standards.Shapes;
using MimeRo.VisualizationLogic;
using DataLabel = Microsoft.Office.Interop.Excel.DataLabel;
using Chart = Microsoft.Office.Interop.Excel.Chart;
using Shape = Microsoft.Office.Interop.Excel.Shape;
using XlDataLabelPosition = Microsoft.Office.Interop.Excel.XlDataLabelPosition;

namespace MimeRo.Standards
{
	/// <summary>
	/// Subclasses decide how a scenario looks on a series, marker, shape or cell. This base class
	/// provides the shared line, axis, delimiter and error-bar formatting, plus the static
	/// dispatchers that reach a subclass through scenario.StyleApplicator.
	/// </summary>
	public abstract class StyleApplicator
	{
		/// <summary>
		/// Fill hook for a scenario. The base semantic-axis path calls it with applyToFillBorder
		/// set to false.
		/// </summary>
		protected abstract void ApplyToSeries(Series series, Color color, Scenario scenario, bool applyToFillBorder);

		public abstract void ApplyToShape(Shape shape, Color color, float border);

		protected abstract void ApplyToMarkers(Series series, Color color, Scenario scenario);

		public abstract void ApplyToRange(Range range, Scenario scenario);

		/// <summary>
		/// Turns the line on, then sets color and weight, then applies the dash/style pattern
		/// through ApplyLineFormatToSeries. Both the scenario line path of ApplyColorToSeries and
		/// ApplyLineColorToSemanticAxis reach this method.
		/// </summary>
		protected virtual void ApplyToLine(Series series, Color color, float lineWeight, Scenario.LinePattern linePattern)
		{
			series.Format.Line.Visible = MsoTriState.msoTrue;
			series.Format.Line.ForeColor.RGB = color.ToArgb();
			series.Format.Line.Weight = lineWeight;
			ApplyLineFormatToSeries(series, linePattern);
		}

		/// <summary>
		/// A call with exactly these four arguments binds here rather than to the public overload
		/// with optional parameters. The result is the same: fill and border on, no line. A name
		/// missing from the dictionary is silently ignored.
		/// </summary>
		internal static void ApplyColorToSeries(Dictionary<string, Series> seriesToStyle, string seriesName, Color color, Scenario scenario)
		{
			Series series;
			if (seriesToStyle.TryGetValue(seriesName, out series))
			{
				ApplyColorToSeries(series, color, scenario);
			}
		}

		public static void ApplyColorToSeries(Dictionary<string, Series> seriesToStyle, string seriesName, Color color, Scenario scenario = null, bool applyToFill = true, bool applyToFillBorder = true, bool applyToLine = false, float lineWeight = 1f, bool applyToPattern = false, Style style = null)
		{
			Series series;
			if (seriesToStyle.TryGetValue(seriesName, out series))
			{
				ApplyColorToSeries(series, color, scenario, applyToFill, applyToFillBorder, applyToLine, lineWeight, applyToPattern, style);
			}
		}

		/// <summary>
		/// A null series is a no-op. The line step runs before the fill step, so anything the
		/// scenario's ApplyToSeries later does to the line takes precedence.
		/// </summary>
		public static void ApplyColorToSeries(Series series, Color color, Scenario scenario = null, bool applyToFill = true, bool applyToFillBorder = true, bool applyToLine = false, float lineWeight = 1f, bool applyToPattern = false, Style style = null)
		{
			if (series == null)
			{
				return;
			}

			// The line is changed only when it is requested and its weight is nonzero. For
			// example, applyToLine true with lineWeight 0 leaves the line as it was.
			if (applyToLine && lineWeight!=0f)
			{
				if (scenario == null)
				{
					ApplyFixedLineColor(series, color, lineWeight);
				}
				else
				{
					// This goes through the instance stored on the scenario, so a subclass
					// override of ApplyToLine is what actually runs.
					scenario.StyleApplicator.ApplyToLine(series, color, lineWeight, scenario.linePattern);
				}
			}

			// With a scenario, fill and pattern both go through the scenario's ApplyToSeries;
			// without one, a plain solid fill is applied. Uses | so both flags are evaluated.
			if (applyToFill | applyToPattern)
			{
				if (scenario == null)
				{
					ApplyColorToFill(series, color);
				}
				else
				{
					scenario.StyleApplicator.ApplyToSeries(series, color, scenario, applyToFillBorder);
				}
			}
		}

		/// <summary>
		/// The outline is drawn only when the scenario border is positive and the caller asked for
		/// it; otherwise the line is hidden. The scenario must not be null, because its border is
		/// read without a check.
		/// </summary>
		protected static void ApplyColorToBorder(Series series, Color color, Scenario scenario, bool applyToFillBorder)
		{
			if (scenario.border > 0f & applyToFillBorder)
			{
				series.Format.Line.Visible = MsoTriState.msoFalse;
				series.Format.Line.Visible = MsoTriState.msoTrue;
				var brightness = StyleHelpers.Brightness(color);
				series.Format.Line.Weight = scenario.border;
				// A color whose Brightness exceeds 230 gets its outline from GetDarkerColor, so a
				// near-white fill still ends up with a line that differs from it.
				if (brightness > 230)
				{
					series.Format.Line.ForeColor.RGB = StyleHelpers.GetDarkerColor(color).ToArgb();
				}
				else
				{
					series.Format.Line.ForeColor.RGB = color.ToArgb();
				}
			}
			else
			{
				series.Format.Line.Visible = MsoTriState.msoFalse;
			}
		}

		/// <summary>
		/// Takes the marker color from the style for this scenario, then uses the same path as an
		/// explicitly given color.
		/// </summary>
		public static void ApplyToMarkersWithScenarioColor(Dictionary<string, Series> seriesToStyle, string seriesName, Scenario scenario, Style style, int markerSize)
		{
			var color = style.GetScenarioMarkerColor(scenario);
			ApplyToMarkersWithSpecifiedColor(seriesToStyle, seriesName, scenario, style, markerSize, color);
		}

		/// <summary>
		/// Nothing happens unless style is non-null and the name is in the dictionary. In the
		/// marker-drawing branch, scenario is dereferenced, so it must be non-null there.
		/// </summary>
		public static void ApplyToMarkersWithSpecifiedColor(Dictionary<string, Series> seriesToStyle, string seriesName, Scenario scenario, Style style, int markerSize, Color color)
		{

			Series series;

			if (style != null)
			{
				// painting markers


			if (seriesToStyle.TryGetValue(seriesName, out series))
			{
				// A requested size of 0 or 1 removes the markers instead of drawing them.
				if (markerSize < 2)
				{
					series.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
				}
				else
				{
					var shapeType = style.GetScenarioMarkerShape(scenario);
					series.MarkerStyle = StyleHelpers.GetMarkerStyle(shapeType);

					var size = style.adjustMarkerSize
						   ? StyleHelpers.GetAdjustedMarkerSize(shapeType, markerSize)
						   : markerSize;
					// The scenario border is truncated to int and subtracted. For example,
					// markerSize 7 with border 1.5 gives 7 - 1 = 6; if adjustMarkerSize is on,
					// GetAdjustedMarkerSize's result is used instead of 7.
					series.MarkerSize = size-(int)scenario.border;

					scenario.StyleApplicator.ApplyToMarkers(series, color, scenario);

				}
			}
			}
		}

		/// <summary>
		/// Style is written only for non-single line styles, while DashStyle is always written
		/// last. Any interop exception is swallowed, so a failure leaves the axis formatted only up
		/// to the failing step.
		/// </summary>
		public static void ApplyColorToAxis(Axis axis, Color color, float weight = 1f,
			MsoLineStyle lineStyle = MsoLineStyle.msoLineSingle,
			MsoLineDashStyle dashStyle = MsoLineDashStyle.msoLineSolid)
		{
			try
			{
				axis.Format.Line.Visible = MsoTriState.msoTrue;
				axis.Format.Line.ForeColor.RGB = color.ToArgb();
				axis.Format.Line.Weight = weight;
				if (lineStyle != MsoLineStyle.msoLineSingle)
				{
					axis.Format.Line.Style = lineStyle;
				}
				axis.Format.Line.DashStyle = dashStyle; 
			}
			catch (Exception) { }
		}

		public static void ApplyColorToFill(Series series, Color color)
		{
			series.Format.Fill.Visible = MsoTriState.msoTrue;
			series.Format.Fill.ForeColor.RGB = color.ToArgb();
			// Solid() is called after the color is set, which switches the fill to a solid fill in
			// that color.
			series.Format.Fill.Solid();
		}

		/// <summary>
		/// Used when there is no scenario. It leaves the existing dash style and line style
		/// unchanged.
		/// </summary>
		private static void ApplyFixedLineColor(Series series, Color color, float lineWeight)
		{
			series.Format.Line.Visible = MsoTriState.msoTrue;
			series.Format.Line.ForeColor.RGB = color.ToArgb();
			series.Format.Line.Weight = lineWeight;
		}

		public static void ApplyColorToDelimiters(Dictionary<string, Series> seriesToStyle, string seriesName, Color color)
		{
			Series series;
			if (seriesToStyle.TryGetValue(seriesName, out series))
			{
				ApplyColorToDelimiters(series, color);
			}
		}

		/// <summary>
		/// Delimiter lines are always shown with weight 1, whatever weight they had before.
		/// </summary>
		private static void ApplyColorToDelimiters(Series series, Color color)
		{
			if (series != null)
			{
				series.Format.Line.Visible = MsoTriState.msoFalse;
				series.Format.Line.Visible = MsoTriState.msoTrue;
				series.Format.Line.Weight = 1f;
				series.Format.Line.ForeColor.RGB = color.ToArgb();
			}
		}

		public static void ApplyStyleToDelimiter(Dictionary<string, Series> sc, string seriesName, Style style)
		{
			Series series;
			if (sc.TryGetValue(seriesName, out series))
			{
				ApplyStyleToDelimiter(series, style);
			}
		}

		/// <summary>
		/// Turns a delimiter series' data labels into centered marks. It adds value labels if none
		/// exist, and returns quietly if the labels collection cannot be cast.
		/// </summary>
		private static void ApplyStyleToDelimiter(Series delimiterSeries, Style style)
		{
			if (!delimiterSeries.HasDataLabels)
			{
				delimiterSeries.ApplyDataLabels(XlDataLabelsType.xlDataLabelsShowValue);
			}

			var dataLabels = delimiterSeries.DataLabels() as Microsoft.Office.Interop.Excel.DataLabels;
			if (dataLabels == null)
			{
				return;
			}

			// A number format of a single space makes each label display a space instead of its
			// value, so only the label's fill is visible.
			dataLabels.NumberFormat = " ";
			dataLabels.Position = XlDataLabelPosition.xlLabelPositionCenter;
			// The 2.4 factor enlarges the label box relative to the style's label font. For
			// example, an 8 pt setting gives 19.2 pt.
			dataLabels.Font.Size = style.labelsFontSettings.Size * 2.4;
			dataLabels.Font.Name = style.labelsFontSettings.Font.Name;

			var delimitorLableFillColor = Color.White.ToArgb();
			var delimitorLableFontColor = style.axisColor;

			dataLabels.Fill.Visible = MsoTriState.msoTrue;
			// The gradient stops are ordered by position. White stops with transparency 1 run from
			// 0 to 0.47 and from 0.58 to 1, and an opaque band in the axis color runs from 0.48 to
			// 0.57. The result is a thin line across the middle of each label.
			dataLabels.Fill.TwoColorGradient(MsoGradientStyle.msoGradientVertical, 1);
			var delimiterLabelFillGradient = dataLabels.Format.Fill.GradientStops;
			for (int i = 0; i < delimiterLabelFillGradient.Count - 2; i++)
			{
				delimiterLabelFillGradient.Delete(1);
			}
			// Stops are appended with index -1. The two Delete(1) calls afterwards remove whatever
			// two stops are first in the collection.
			delimiterLabelFillGradient.Insert(delimitorLableFillColor, 0, 1, -1);
			delimiterLabelFillGradient.Insert(delimitorLableFillColor, 0.47f, 1, -1);
			delimiterLabelFillGradient.Insert(delimitorLableFontColor.ToArgb(), 0.48f, 0, -1);
			delimiterLabelFillGradient.Insert(delimitorLableFontColor.ToArgb(), 0.57f, 0, -1);
			delimiterLabelFillGradient.Insert(delimitorLableFillColor, 0.58f, 1, -1);
			delimiterLabelFillGradient.Insert(delimitorLableFillColor, 1, 1, -1);
			delimiterLabelFillGradient.Delete(1);
			delimiterLabelFillGradient.Delete(1);

		}

        public static void ApplyToErrorBars(Dictionary<string, Series> seriesToStyle, string seriesName, Color color, float lineWeight = 3f)
        {
            Series series;
            if (seriesToStyle.TryGetValue(seriesName, out series))
            {
                ApplyToErrorBars(series, color, lineWeight);
            }

        }

        public static void ApplyToErrorBars (Series series, Color color, float lineWeight = 3f)
        {
            if (series != null)
            {
                ApplyColorToErrorLines(color, series, lineWeight);
            }
        }

        /// <summary>
        /// Series without error bars are left untouched. Only the color and weight of the existing
        /// error bars change.
        /// </summary>
        private static void ApplyColorToErrorLines(Color colorToApply, Series series, float lineWeight = 3f)
        {
            if (series.HasErrorBars)
            {
                var errorBar = series.ErrorBars;
                errorBar.Format.Line.ForeColor.RGB = colorToApply.ToArgb();
                errorBar.Format.Line.Weight = lineWeight;
            }
        }

		/// <summary>
		/// Resolves the enum scenario to its style, reads the semantic-axis color, weight and
		/// pattern from the style, and formats the chart's primary category axis through that
		/// scenario's applicator.
		/// </summary>
		public static void ApplyColorToSemanticAxis(ChartConstant.Scenario scenario, Chart chart, Style style)
		{
			Scenario scenarioStyle = GetScenarioStyleFromScenario(scenario, style);
			Color color = style.GetScenarioSemanticAxisColor(scenarioStyle);
			scenarioStyle.StyleApplicator.ApplyToSemanticAxis(color, chart, style.GetSemanticAxisWeight(scenarioStyle), style.GetSemanticAxisPattern(scenarioStyle));
		}

		/// <summary>
		/// Only PreviousYear, Actual, Target and Forecast are mapped. Any other value throws
		/// ArgumentOutOfRangeException, which propagates out of all three semantic-axis entry
		/// points.
		/// </summary>
		public static Scenario GetScenarioStyleFromScenario(ChartConstant.Scenario scenario, Style style)
		{
			switch (scenario)
			{
				case ChartConstant.Scenario.PreviousYear:
					return style.previousYear;

				case ChartConstant.Scenario.Actual:
					return style.actual;

				case ChartConstant.Scenario.Target:
					return style.target;

				case ChartConstant.Scenario.Forecast:
					return style.forecast;
			}

			throw new ArgumentOutOfRangeException("scenario");
		}

		/// <summary>
		/// Builds a deviation shape, copies it as a picture and pastes it onto the series. If the
		/// copy or paste throws, the series gets the scenario's ordinary color styling instead.
		/// </summary>
		public static void CopyPasteTheShapeOnSeries(Series series, DeviationShapes shapeType, int shapeOrientation, Color color,
													 Scenario scenario)
		{
			Shape shape1 = null;
			try
			{
				shape1 = ShapeFactory.GetShape(shapeType, shapeOrientation, color, scenario);

				if (shape1 != null)
				{
					try
					{
						shape1.CopyPicture();
						series.Select();
						series.Paste();
					}
					catch
					{
                        ApplyColorToSeries(series, color, scenario);
					}
				}
			}
			catch (Exception ex)
			{
				StyleHelpers.TryToDeleteShape(shape1);
				LogHelper.Write(DebugLogger.LogOutput.Exceptions, "Problem with pasting shapes " + ex.FormatExceptionMessage());
				return;
			}
			finally
			{
				StyleHelpers.TryToDeleteShape(shape1);
			}
		}

		public static void ApplyColorToSemanticAxis(Series axis, ChartConstant.Scenario scenario, Style style, ChartOrientation orientation)
		{
			Scenario scenarioStyle = GetScenarioStyleFromScenario(scenario, style);
			Color color = style.GetScenarioSemanticAxisColor(scenarioStyle);
			scenarioStyle.StyleApplicator.ApplyColorToSemanticAxis(axis, scenarioStyle, orientation, color);
		}

		/// <summary>
		/// The base version ignores orientation and styles the series like a fill with no border.
		/// Subclasses can override it.
		/// </summary>
		protected virtual void ApplyColorToSemanticAxis(Series series, Scenario scenario, ChartOrientation orientation, Color color)
		{
			if (series != null)
			{
				ApplyToSeries(series, color, scenario, false);
			}
		}

		public static void ApplyLineColorToSemanticAxis(Series series, ChartConstant.Scenario scenario, Style style)
		{
			Scenario scenarioStyle = GetScenarioStyleFromScenario(scenario, style);
			Color color = style.GetScenarioSemanticAxisColor(scenarioStyle);
			 scenarioStyle.StyleApplicator.ApplyToLine(series, color, style.GetSemanticAxisWeight(scenarioStyle), style.GetSemanticAxisPattern(scenarioStyle));
		}

		/// <summary>
		/// An axis whose tick-label font size is exactly 1 is left as it is. Any other size is
		/// replaced by the style's axis font settings, and exceptions are only written to the
		/// console.
		/// </summary>
		public static void ApplyFontToAxis(Axis axes, Style style)
		{
			try
			{
				if (axes.TickLabels.Font.Size != 1)
				{
					axes.TickLabels.Font.Size = style.axisFontSettings.Size;
					axes.TickLabels.Font.Name = style.axisFontSettings.Font.Name;
					axes.TickLabels.Font.Bold = style.axisFontSettings.IsBold ? MsoTriState.msoTrue : MsoTriState.msoFalse;
					axes.TickLabels.Font.Italic = style.axisFontSettings.IsItalic ? MsoTriState.msoTrue : MsoTriState.msoFalse;
					axes.TickLabels.Font.Color = style.axisFontSettings.Color.ToArgb();
				}

			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}
		}

		/// <summary>
		/// The cell holds the scenario's short label, but the ";;;" number format displays nothing
		/// for any value, text included.
		/// </summary>
		protected static void SetScenarioText(Range range, Scenario scenario)
		{
			range.Value2 = StyleHelpers.ScenarioToShortLabelConverter(scenario);

			range.NumberFormat = ";;;";
		}
		#region Apply Style To Whole Spreadsheet
		/// <summary>
		/// Excel events are off during the update so that sheet activation and chart edits do not
		/// trigger the add-in's handlers. The finally block turns them back on even when an
		/// exception was logged.
		/// </summary>
		public static void UpdateChartsStyle(bool applyToActiveWorksheetOnly, bool applyToAllCharts, Style style)
		{
			object selection = AddinModule.CurrentInstance.ExcelApp.Selection; // to restore selection
			Worksheet selectedWorsheet = WorksheetHelpers.GetActiveWorksheet();

			try
			{
				AddinModule.CurrentInstance.ExcelEvents.Enabled = false;

				if (applyToActiveWorksheetOnly)
				{
					// The active-sheet path uses the charts already held in AddinModule's
					// visualizations and does not reload them.
					UpdateChartsStyle(applyToAllCharts, style, AddinModule.CurrentInstance.visualizations.Values.ToList());
				}
				else
				{
                    Workbook workbook = WorkbookHelpers.GetActiveWorkbook();
					// Sheets is 1-based. Sheets that are not worksheets fail the cast and are
					// skipped.
					for (int i = 1; i <= workbook.Sheets.Count; i++)
					{
						Worksheet worksheet = workbook.Sheets[i] as Worksheet;
						if (worksheet != null) 
						{
                            // Each worksheet is activated before LoadCharts, so the load runs with
                            // that sheet active.
                            worksheet.Activate();
                            // If Values is null, the list is null, and the private overload treats
                            // that as nothing to update.
                            var visualizations = ChartHelpers.LoadCharts(false, false).Values?.ToList();
                            List<VisualizationLogic.Chart> shapes = visualizations;
                            UpdateChartsStyle(applyToAllCharts, style, shapes);
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Write(DebugLogger.LogOutput.Exceptions, ex.FormatExceptionMessage());
			}
			finally
			{
				// Only the all-sheets path changed the active sheet. It reactivates the sheet that
				// was active at the start and reloads the visualizations for it.
				if (!applyToActiveWorksheetOnly)
				{
					if (selectedWorsheet != null)
					{
						selectedWorsheet.Activate();
					}
					AddinModule.CurrentInstance.visualizations = ChartHelpers.LoadCharts(false, true);
				}
				
				if (selection != null)
				{
					((dynamic)selection).Select();
				}

				AddinModule.CurrentInstance.ExcelEvents.Enabled = true;
			}
		}

		/// <summary>
		/// The only action here is assigning Style to each selected chart. With applyToAllCharts
		/// false and a style named "A", only charts whose current style is also named "A" receive
		/// the new instance.
		/// </summary>
		private static void UpdateChartsStyle(bool applyToAllCharts, Style style, List<VisualizationLogic.Chart> chartsToUpdate)
		{
			if (chartsToUpdate == null || chartsToUpdate.Count == 0)
			{
				return;
			}

			if (!applyToAllCharts)
			{
				chartsToUpdate = chartsToUpdate.Where(c => c.Style.Name == style.Name).ToList();
			}

			foreach (var chart in chartsToUpdate)
			{
				chart.Style = style;
			}
		}

		#endregion

		/// <summary>
		/// Maps a LinePattern to an Office line style plus dash style, and unknown values fall back
		/// to solid single. RoundDot and SquareDot both end on msoLineSysDot as their final dash
		/// style.
		/// </summary>
		protected void ApplyLineFormatToSeries(Series series, Scenario.LinePattern lineFormat)
		{
			switch (lineFormat)
			{
				case Scenario.LinePattern.SolidLine:
					series.Format.Line.DashStyle = MsoLineDashStyle.msoLineSolid;
					series.Format.Line.Style = MsoLineStyle.msoLineSingle;
					break;
				case Scenario.LinePattern.DoubleLine:
					series.Format.Line.DashStyle = MsoLineDashStyle.msoLineSolid;
					series.Format.Line.Style = MsoLineStyle.msoLineThinThin;
					break;
				case Scenario.LinePattern.RoundDot:
					series.Format.Line.Style = MsoLineStyle.msoLineSingle;
					series.Format.Line.DashStyle = MsoLineDashStyle.msoLineRoundDot; // one is not enough
					series.Format.Line.DashStyle = MsoLineDashStyle.msoLineSysDot;
					break;
				case Scenario.LinePattern.SquareDot:
					series.Format.Line.Style = MsoLineStyle.msoLineSingle;
					series.Format.Line.DashStyle = MsoLineDashStyle.msoLineSquareDot; // one is not enough
					series.Format.Line.DashStyle = MsoLineDashStyle.msoLineSysDot;
					break;
				case Scenario.LinePattern.DashLine:
					series.Format.Line.Style = MsoLineStyle.msoLineSingle;
					series.Format.Line.DashStyle = MsoLineDashStyle.msoLineSysDash;
					break;
				default:
					series.Format.Line.DashStyle = MsoLineDashStyle.msoLineSolid;
					series.Format.Line.Style = MsoLineStyle.msoLineSingle;
					break;
			}
		}

		/// <summary>
		/// Same mapping as ApplyLineFormatToSeries, but for axes. Keep the two switches in step
		/// when a pattern changes.
		/// </summary>
		protected void ApplyLineFormatToAxis(Axis axis, Scenario.LinePattern lineFormat)
		{
			switch (lineFormat)
			{
				case Scenario.LinePattern.SolidLine:
					axis.Format.Line.DashStyle = MsoLineDashStyle.msoLineSolid;
					axis.Format.Line.Style = MsoLineStyle.msoLineSingle;
					break;
				case Scenario.LinePattern.DoubleLine:
					axis.Format.Line.DashStyle = MsoLineDashStyle.msoLineSolid;
					axis.Format.Line.Style = MsoLineStyle.msoLineThinThin;
					break;
				case Scenario.LinePattern.RoundDot:
					axis.Format.Line.Style = MsoLineStyle.msoLineSingle;
					axis.Format.Line.DashStyle = MsoLineDashStyle.msoLineRoundDot; // one is not enough
					axis.Format.Line.DashStyle = MsoLineDashStyle.msoLineSysDot;
					break;
				case Scenario.LinePattern.SquareDot:
					axis.Format.Line.Style = MsoLineStyle.msoLineSingle;
					axis.Format.Line.DashStyle = MsoLineDashStyle.msoLineSquareDot; // one is not enough
					axis.Format.Line.DashStyle = MsoLineDashStyle.msoLineSysDot;
					break;
				case Scenario.LinePattern.DashLine:
					axis.Format.Line.Style = MsoLineStyle.msoLineSingle;
					axis.Format.Line.DashStyle = MsoLineDashStyle.msoLineSysDash;
					break;
				default:
					axis.Format.Line.DashStyle = MsoLineDashStyle.msoLineSolid;
					axis.Format.Line.Style = MsoLineStyle.msoLineSingle;
					break;
			}
		}

		/// <summary>
		/// Formats only the primary category axis, setting visibility, color and weight before the
		/// pattern. Any interop failure is swallowed, leaving the axis formatted only up to that
		/// point.
		/// </summary>
		public void ApplyToSemanticAxis(Color color, Chart chart, float weight, Scenario.LinePattern lineFormat)
		{
			try
			{
				Axis axis = (Axis)chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
				axis.Format.Line.Visible = MsoTriState.msoTrue;
				axis.Format.Line.ForeColor.RGB = color.ToArgb();
				axis.Format.Line.Weight = weight;
				ApplyLineFormatToAxis(axis, lineFormat);
			}
			catch (Exception) { }
		}

	}
}
