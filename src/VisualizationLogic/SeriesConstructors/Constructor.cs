using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using System.Globalization;
using MimeRo.Helpers;

namespace MimeRo.VisualizationLogic.SeriesConstructors
{
    /// <summary>
    /// Common interface for all helper classes that add series to charts
    /// </summary>
    public abstract class Constructor
    {
        #region Properties
        /// <summary>
        /// Chart that connects to the UDFs
        /// </summary>
        public Excel.Chart Chart { get; private set; }

        /// <summary>
        /// Series collection for the chart
        /// </summary>
        public Excel.SeriesCollection SeriesCollection { get; private set; }

        /// <summary>
        /// friendly name of the chart (used for Excel names on the worksheet)
        /// </summary>
        protected string Name { get; }

        /// <summary>
        /// name prefix to specify names on the given worksheet
        /// </summary>
        protected string chartPrefix
        {
            // Read on every call, so the prefix follows whichever worksheet is active at that
            // moment, not the one active when the constructor was made.
            get
            {
                // The sheet name is quoted so names on sheets with spaces or special characters
                // still resolve, e.g. sheet "Q1 Data" and chart "VI3_" give "'Q1 Data'!VI3_".
                return "'" + WorksheetHelpers.GetActiveWorksheetName() + "'!" + Name;
            }
        }

        /// <summary>
        /// Name of the Actual column
        /// </summary>
        protected string Actual
        {
            get
            {
                return chartPrefix + "Actual";
            }
        }

        /// <summary>
        /// Name of the Forecast column
        /// </summary>
        protected string Forecast
        {
            get
            {
                return chartPrefix + "Forecast";
            }
        }

        /// <summary>
        /// Name of the Target series
        /// </summary>
        protected string Target
        {
            get
            {
                return chartPrefix + "Target";
            }
        }

        /// <summary>
        /// Name of the Previous Year Column
        /// </summary>
        protected string PreviousYear
        {
            get
            {
                return chartPrefix + "PreviousYear";
            }
        }

        /// <summary>
        /// Name of the Categories Column
        /// </summary>
        protected string CategoriesColumn
        {
            get
            {
                return chartPrefix + "CategoriesColumn";
            }
        }

        /// <summary>
        /// Name of the CategoryClass 1 Column
        /// </summary>
        protected string CategoriesClass1
        {
            get
            {
                return chartPrefix + "CategoriesClass1";
            }
        }

        /// <summary>
        /// Name of the Difference Caterogies Column
        /// </summary>
        protected string DifferenceCategories
        {
            get
            {
                return chartPrefix + "DifferenceCategories";
            }
        }        
        
        /// <summary>
        /// Name of the Base Column
        /// </summary>
        protected string BaseColumn
        {
            get
            {
                return chartPrefix + "BaseColumn";
            }
        }

        /// <summary>
        /// Name of the first Comparison Column (or the Actuals Column)
        /// </summary>
        protected string ComparisonColumn1
        {
            get
            {
                return chartPrefix + "ComparisonColumn1";
            }
        }

        /// <summary>
        /// Name of the second Comparison Column, Forecast Column
        /// </summary>
        protected string ComparisonColumn2
        {
            get
            {
                return chartPrefix + "ComparisonColumn2";
            }
        }

        /// <summary>
        /// Name of the third Comparison Column, Target Column
        /// </summary>
        protected string ComparisonColumn3
        {
            get
            {
                return chartPrefix + "ComparisonColumn3";
            }
        }

        /// <summary>
        /// Name of the cell that contains the RalteTra minimum limit function
        /// </summary>
        protected string MinLimit
        {
            get
            {
                return chartPrefix + "MinLimit";
            }
        }

        /// <summary>
        /// Name of the cell that contains the RalteTra maximum limit function
        /// </summary>
        protected string MaxLimit
        {
            get
            {
                return chartPrefix + "MaxLimit";
            }
        }

        /// <summary>
        /// Name for the segment1 series (left series)
        /// </summary>
        protected string Segment1
        {
            get
            {
                return chartPrefix + "Segment1";
            }
        }

        #endregion
        #region Constructor
        /// <summary>
        /// Create the constructor to work a specific Excel chart 
        /// </summary>
        /// <param name="name">Name of the chart </param>
        /// <param name="chart">Excel Chart instance</param>
        protected Constructor(string name, Excel.Chart chart)
        {
            Name = name;
            Chart = chart;
            // The collection is fetched once and kept; ReleaseObjects must be called to free it.
            SeriesCollection = chart.SeriesCollection(Type.Missing);
        }
        #endregion

        #region Common For All
        /// <summary>
        /// Adds categories from a range of cells
        /// </summary>
        /// <param name="multiLevelCategories">true, if multilevel categories are needed, otherwise its false</param>
        /// <param name="chartOrientation">orientation of the chart; vertical charts get inverted categories</param>
        public void AddCategories(bool multiLevelCategories, ChartOrientation chartOrientation)
        {
            // Multilevel categories combine the category column and class 1; vertical charts pass
            // 1 to invert their order, horizontal charts pass 0.
            if (multiLevelCategories)
            {
                bool inverted = chartOrientation == ChartOrientation.Vertical;
                List<string> parameters = new List<string> { CategoriesColumn, CategoriesClass1, Convert.ToInt16(inverted).ToString(CultureInfo.InvariantCulture) };
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Categories", "MultilevelCategories", parameters);
            }
            else
            {
                // Single-level categories come from the Categories worksheet function over the
                // category column.
                WorksheetHelpers.AddNameToActiveWorksheet(Name + "Categories", 
                    "Categories(" + CategoriesColumn + ")");
            }
        }

        /// <summary>
        /// used for sceatter charts, stores X/Y values for axis on the chart
        /// </summary>
        public void AddScatterAxis(string valuesColumn)
        {
            //add zero line to the chart using scatter axis
            List<string> parameters = new List<string>() { valuesColumn };
            // The Axis function supplies the X values of the zero line derived from the values
            // column.
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Axis", "Axis", parameters);

            // add array {0,0} for Axis values
            string zeros = string.Format("{0}0{1}0{2}", 
                Helpers.Helpers.GetExcelInternationaSettingsProperty(Excel.XlApplicationInternational.xlLeftBrace), 
                Helpers.Helpers.GetExcelRowSeparator(), 
                Helpers.Helpers.GetExcelInternationaSettingsProperty(Excel.XlApplicationInternational.xlRightBrace));
            WorksheetHelpers.AddNameToActiveWorksheet(Name + "AxisValues", zeros);
            Excel.Series series = null;
            Excel.ChartFormat chartFormat = null;
            Excel.LineFormat lineFormat = null;
            Excel.ColorFormat colorFormat = null;
            //set zero line properties
            try
            {
                // The zero line is drawn as a scatter line at Y = 0 across the X extent returned
                // by Axis.
                series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Axis", chartPrefix + "Axis", Excel.XlAxisGroup.xlPrimary);
                series.Values = chartPrefix + "AxisValues";
                series.ChartType = Excel.XlChartType.xlXYScatterLinesNoMarkers;
                series.XValues = chartPrefix + "Axis";
                chartFormat = series.Format;
                lineFormat = chartFormat.Line;
                colorFormat = lineFormat.ForeColor;
                colorFormat.RGB = System.Drawing.Color.Black.ToArgb();
                lineFormat.Weight = 1f;
            }
            catch (Exception ex)
            {
                // Any failure while drawing the zero line is only logged; the chart is still
                // produced without the line.
                LogHelper.Write(Logging.DebugLogger.LogOutput.Exceptions, ex.FormatExceptionMessage());
            }
            finally
            {

                // COM objects are released child first, from the colour format down to the series.
                Helpers.Helpers.ReleaseComObject(colorFormat);
                Helpers.Helpers.ReleaseComObject(lineFormat);
                Helpers.Helpers.ReleaseComObject(chartFormat);
                Helpers.Helpers.ReleaseComObject(series);
            }
        }
        #endregion

        /// <summary>
        /// Releases the COM objects held by the constructor
        /// </summary>
        public virtual void  ReleaseObjects()
        {
            // Only the series collection is released; the chart itself is left to its owner.
            if (SeriesCollection != null)
                Helpers.Helpers.ReleaseComObject(SeriesCollection);
        }
    }
}
