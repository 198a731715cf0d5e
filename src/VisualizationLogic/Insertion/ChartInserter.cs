/*
 * Creates an Excel chart on the active worksheet and turns it into a bare, tagged canvas for later
 * series. AddChart runs four steps in a fixed order: size and place the chart object, attach a
 * text box carrying the numeric id, set the chart type from the shape and task, then hide area
 * borders, fills and the legend. The steps share the static chart field, which only AddChartObject
 * assigns, so every later step works on whatever chart that call created and must run after it.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System.Globalization;
using MimeRo.Helpers;

namespace MimeRo.VisualizationLogic.Insertion
{
    class ChartInserter
    {
        /// <summary>
        /// Points of chart length given to each category; the horizontal value scales the width,
        /// the vertical value scales the height.
        /// </summary>
        public const int POINTS_PER_CATEGORY_HORIZONTAL = 25;
        public const int POINTS_PER_CATEGORY_VERTICAL = 15;
        private const int HORIZONTAL_CHART_HEIGHT = 188;
        private const int VERTICAL_CHART_WIDTH = 270;
        /// <summary>
        /// Fixed number of points added on top of the per-category width of horizontal charts.
        /// </summary>
        private const double HORIZONTAL_CATEGORY_FIX = 3.72;      
        private const string ID = "ID";
        /// <summary>
        /// Holds the chart most recently created by AddChartObject; each static step reads it, and
        /// a second AddChart call replaces it.
        /// </summary>
        private static Microsoft.Office.Interop.Excel.Chart chart;

        /// <summary>
        /// rowNumber is used as the number of categories when sizing the chart.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.Chart AddChart(ChartShape chartShape, ChartTask chartTask, ChartOrientation chartOrientation, int id, int rowNumber)
        {
            AddChartObject(rowNumber, chartOrientation);
            AddIdTextBoxToChart(id);
            SetChartType(chartShape, chartTask);
            ClearChartAndPlotAreasAndRemoveLegend();

            return chart;
        }

        private static void AddChartObject(int numberOfCategories, ChartOrientation chartOrientation)
        {
            // Vertical with 10 categories: width 270, height 10 * 15 = 150. Horizontal with 10:
            // width 10 * 25 + 3.72 = 253.72, height 188. Zero categories gives zero length along
            // the scaled side.
            double height, width;
            if (chartOrientation == ChartOrientation.Vertical)
            {
                width = VERTICAL_CHART_WIDTH;
                height = numberOfCategories * POINTS_PER_CATEGORY_VERTICAL;
            }
            else
            {
                width = numberOfCategories * POINTS_PER_CATEGORY_HORIZONTAL + HORIZONTAL_CATEGORY_FIX;
                height = HORIZONTAL_CHART_HEIGHT;
            }

            var worksheet = WorksheetHelpers.GetActiveWorksheet();
            var chartObjects = (ChartObjects)worksheet.ChartObjects();
            // Placed at the worksheet's top-left corner.
            var chartObject = chartObjects.Add(0, 0, width, height);
            chart = chartObject.Chart;
            // The collection and container wrappers are released once the Chart reference has been
            // taken; the chart itself stays in the field.
            Helpers.Helpers.ReleaseComObject(chartObjects);
            Helpers.Helpers.ReleaseComObject(chartObject);
        }

        private static void AddIdTextBoxToChart(int id)
        {
            // Zero-size box, so it is not seen; it is found by the name "ID", and the id is kept
            // in AlternativeText in invariant format so the digits do not depend on the user's
            // locale.
            var textBox = chart.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, 0, 0, 0, 0);
            textBox.Name = ID;
            textBox.AlternativeText = id.ToString(CultureInfo.InvariantCulture);
        }

        private static void SetChartType(ChartShape chartShape, ChartTask chartTask)
        {
            chart.ChartType = GetChartType(chartShape, chartTask);
        }

        /// <summary>
        /// Column is clustered for Structure and VarianceACT, Row only for Structure, Bar only for
        /// Butterfly; all three are stacked for other tasks, and any unlisted shape falls back to
        /// stacked columns.
        /// </summary>
        private static XlChartType GetChartType(ChartShape chartShape, ChartTask chartTask)
        {
            switch (chartShape)
            {
                case ChartShape.Area:
                    return XlChartType.xlAreaStacked;
                case ChartShape.Bubble:
                    return XlChartType.xlBubble;
                case ChartShape.Column:
                    switch (chartTask)
                    {
                        case ChartTask.Structure:
                        case ChartTask.VarianceACT:
                            return XlChartType.xlColumnClustered;
                        default:
                            return XlChartType.xlColumnStacked;
                    }
                case ChartShape.Dot:
                    return XlChartType.xlXYScatter;
                case ChartShape.Line:
                    return XlChartType.xlLine;
                case ChartShape.Row:
                    switch (chartTask)
                    {
                        case ChartTask.Structure:
                            return XlChartType.xlBarClustered;
                        default:
                            return XlChartType.xlBarStacked;
                    }
                case ChartShape.Pie:
                    return XlChartType.xlPie;
                case ChartShape.Bar:
                    switch (chartTask)
                    {
                        case ChartTask.Butterfly:
                            return XlChartType.xlBarClustered;
                        default:
                            return XlChartType.xlBarStacked;
                    }
                default:
                    return XlChartType.xlColumnStacked;
            }
        }

        /// <summary>
        /// Turns off borders and fills of both areas and the legend, so only the series added later
        /// are drawn.
        /// </summary>
        private static void ClearChartAndPlotAreasAndRemoveLegend()
        {
            chart.PlotArea.Format.Line.Visible = MsoTriState.msoFalse;
            chart.PlotArea.Format.Fill.Visible = MsoTriState.msoFalse;
            chart.ChartArea.Format.Line.Visible = MsoTriState.msoFalse;
            chart.ChartArea.Format.Fill.Visible = MsoTriState.msoFalse;
            chart.HasLegend = false;
        }
    }
}
