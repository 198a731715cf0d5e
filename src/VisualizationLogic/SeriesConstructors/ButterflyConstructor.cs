using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using System.Globalization;
using MimeRo.Helpers;
using System.Reflection;

namespace MimeRo.VisualizationLogic.SeriesConstructors
{
    /// <summary>
    /// Builds the series, labels and legend of a butterfly chart from names defined on the active
    /// worksheet.
    /// </summary>
    internal class ButterflyConstructor: Constructor
    {
        private const string BUTTERFLY_LEGEND_UDF = "ButterflyLegend";

        #region Constructor
        /// <summary>
        /// set up the constructor for a butterfly chart
        /// </summary>
        /// <param name="name">name the chart will use within the worksheet</param>
        /// <param name="chart">pointer to the chart object</param>
        public ButterflyConstructor(string name, Excel.Chart chart)
            : base(name, chart)
        {
        }
        #endregion

        /// <summary>
        /// add a new series to the chart based on defined name on the worksheet
        /// </summary>
        /// <param name="seriesName">name of the series that will refer to cell on worksheet with data series values for chart</param>
        public void AddSeries(string seriesName)
        {
            Excel.Series series = null;
            Excel.DataLabels dataLabels = null;
            
            try
            {
                // The series values point at the worksheet name chartPrefix + seriesName, which
                // must exist before the chart can show data.
                series = ChartHelpers.AddSeriesUDF(SeriesCollection, seriesName, chartPrefix + seriesName, Excel.XlAxisGroup.xlPrimary);
                series.ApplyDataLabels(Excel.XlDataLabelsType.xlDataLabelsShowValue,
                                                  Type.Missing, Type.Missing, Type.Missing,
                                                  Type.Missing, Type.Missing, Type.Missing,
                                                  Type.Missing, Type.Missing, Type.Missing);

                dataLabels = series.DataLabels(Type.Missing) as Excel.DataLabels;
                // Outside-end labels keep the value clear of the bar on both wings.
                dataLabels.Position = Excel.XlDataLabelPosition.xlLabelPositionOutsideEnd;
                // On Excel 2013 word wrap is turned off through late binding; the object is
                // released even when setting it throws.
                if (Helpers.Helpers.IsExcel2013())
                {
                    dynamic dynamicElement = null;
                    try
                    {
                        dynamicElement = series.DataLabels(Type.Missing);
                        dynamicElement.Format.TextFrame2.WordWrap = Microsoft.Office.Core.MsoTriState.msoFalse;
                    }
                    finally
                    {

                        Helpers.Helpers.ReleaseComObject(dynamicElement);
                    }
                }

            }
            finally
            {

                // Labels are released before the series they come from; both are null-safe here
                // because the release runs even when adding the series failed.
                Helpers.Helpers.ReleaseComObject(dataLabels);
                Helpers.Helpers.ReleaseComObject(series);
            }
        }
        
        /// <summary>
        /// add a legend for one side of the chart through a UDF on the worksheet and a dummy series
        /// </summary>
        /// <param name="seriesName">name of the series that will refer to cell on worksheet with data series values for chart</param>
        /// <param name="headerRange">header range used for the legend series</param>
        public void AddLegend(string seriesName, Excel.Range headerRange)
        {
            //request legend to be drawn through UDF on worsheet 
            bool leftSide = seriesName.Contains("LeftSeries");
            // The left side reads the chart's Min name and passes 1, the right side reads Max and
            // passes 0, e.g. "LeftSeries" gives the parameters [prefix+"Min", "1"].
            string udfName = leftSide ? "LeftLegend" : "RightLegend";
            List<string> parameters = new List<string>() { chartPrefix + (leftSide ? "Min" : "Max"), Convert.ToInt16(leftSide).ToString(CultureInfo.InvariantCulture) };
            // The legend name must be defined before the dummy series refers to it through
            // XValues.
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + udfName, BUTTERFLY_LEGEND_UDF, parameters);

            Excel.Series series = null;
            Excel.DataLabels dataLabels = null;
            try
            {
                // The dummy scatter series carries only the header text, so it is shown by its
                // series name below an invisible marker.
                series = ChartHelpers.AddSeriesUDFFormula(SeriesCollection, headerRange, "={0}", Excel.XlAxisGroup.xlPrimary);    //add a dummy series to display legend
                series.ChartType = Excel.XlChartType.xlXYScatter;
                series.XValues = chartPrefix + udfName;
                series.ApplyDataLabels(Excel.XlDataLabelsType.xlDataLabelsShowValue,
                                                  Type.Missing, Type.Missing, Type.Missing,
                                                  Type.Missing, Type.Missing, Type.Missing,
                                                  Type.Missing, Type.Missing, Type.Missing);
               
                series.MarkerStyle = Excel.XlMarkerStyle.xlMarkerStyleNone;

                dataLabels = series.DataLabels(Type.Missing);
                // Showing the series name and hiding the value makes the label show the header
                // text as the legend.
                dataLabels.ShowSeriesName = true;
                dataLabels.ShowValue = false;
                dataLabels.Position = Excel.XlDataLabelPosition.xlLabelPositionBelow;

            }

            finally
            {

                Helpers.Helpers.ReleaseComObject(dataLabels);
                Helpers.Helpers.ReleaseComObject(series);
            }
        }
    }
}
