using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using MimeRo.DataParsing.VisualizationData.ChartDataHandlers;
using MimeRo.Standards;
using MimeRo.Logging;
using MimeRo.Helpers;

namespace MimeRo.VisualizationLogic
{
    /// <summary>
    /// Base class for charts with variances - delineates common parameters 
    /// </summary>
    public abstract class VarianceChart: Chart
    {
        /// <summary>
        /// Changes chart between absolute and relative variance in PvA charts
        /// </summary>
        public abstract void ToggleRelativeAbsolute();

        /// <summary>
        /// Name of the cell that contains the RalteTra minimum limit function
        /// </summary>
        public string MinLimit
        {
            get
            {
                return name + "MinLimit";
            }
        }

        /// <summary>
        /// Name of the cell that contains the RalteTra maximum limit function
        /// </summary>
        public string MaxLimit
        {
            get
            {
                return name + "MaxLimit";
            }
        }

        /// <summary>
        /// Constructor for a new variance chart, called by child constructors
        /// </summary>
        /// <param name="chartTask">The analytical task for this chart</param>
        /// <param name="chartShape">Shape of the chart</param>
        /// <param name="chartOrientation">Orientation of the chart: horizontal or vertical</param>
        /// <param name="chartOptions">Options for specific charts</param>
        /// <param name="absolute">absolute variances (true) or relative (false)</param>
        /// <param name="data">variance data for the chart</param>
        /// <param name="style">Chart style that governs all visual aspects of chart</param>
        /// <param name="fullSelection">The original user selection</param>
        protected VarianceChart(ChartTask chartTask, ChartShape chartShape, ChartOrientation chartOrientation, ChartOptions chartOptions, bool absolute,
            VisualizationData data, Style style, Excel.Range fullSelection)
            : base(chartTask, chartShape, chartOrientation, chartOptions, absolute, data, style, fullSelection)
        {
        }

        /// <summary>
        /// Constructor for loading from an existing variance chart
        /// </summary>
        /// <param name="properties">The properties of the chart</param>
        /// <param name="dataProperties">properties for the data on the widget</param>
        /// <param name="chart">chart object to set up properties</param>
        /// <param name="id"> numerical ID of the chart</param>
        protected VarianceChart(Dictionary<string, string> properties, Dictionary<string, string> dataProperties, Excel.Chart chart, int id)
            : base(properties, dataProperties, chart, id)
        {
        }

        /// <summary>
        /// Load variance data from properties
        /// </summary>
        /// <param name="dataProperties">data properties</param>
        protected override void LoadChartData(Dictionary<string, string> dataProperties)
        {
            // Contribution charts load segment data unless the option is ContributionDeviation; every
            // other task or option loads variance data, so the loaded type must match what the
            // chart saved.
            if (ChartTask == ChartTask.Contribution && ChartOptions != ChartOptions.ContributionDeviation)
                data = new VisualizationDataSegments(dataProperties);
            else
                data = new VisualizationDataVariance(dataProperties);
        }

        /// <summary>
        /// Sets the category columns and the variance headers for the chart
        /// </summary>
        protected bool SetPlusMinusData()
        {
            // The limit names are created before SetData so they already exist on the sheet when
            // the data step runs.
            AddMinAndMaxLimit();
            data.SetData(this.id);

            if (data.HasBase)
            {
                // A range is named only when the data reports that part; a missing base or segment
                // leaves its name undefined on the sheet.
                WorksheetHelpers.AddRangeNameToActiveWorksheet(BaseColumn, data.BaseColumn.columnRange);
                // The header gets its own name with a "Header" suffix, and only when a header
                // range exists, so single-row selections without headers still work.
                if (data.BaseColumn.headerRange != null)
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(BaseColumn + "Header", data.BaseColumn.headerRange);
            }

            if (data.HasFirstSegment)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn1, data.ComparisonColumn1.columnRange);
                if (data.ComparisonColumn1.headerRange != null)
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn1 + "Header", data.ComparisonColumn1.headerRange);
            }
            if (data.HasSecondSegment)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn2, data.ComparisonColumn2.columnRange);
                if (data.ComparisonColumn2.headerRange != null)
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn2 + "Header", data.ComparisonColumn2.headerRange);
            }
            if (data.HasThirdSegment)
            {
                WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn3, data.ComparisonColumn3.columnRange);
                if (data.ComparisonColumn3.headerRange != null)
                    WorksheetHelpers.AddRangeNameToActiveWorksheet(ComparisonColumn3 + "Header", data.ComparisonColumn3.headerRange);
            }
            // Categories and both category classes are named only when present; charts that use
            // them must check the same flags.
            if (data.HasCategories)
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesColumn, data.categories.columnRange);

            if (data.HasCategoriesClass1)
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesClass1, data.categoryClass1.columnRange);

            if (data.HasCategoriesClass2)
                WorksheetHelpers.AddRangeNameToActiveWorksheet(CategoriesClass2, data.categoryClass2.columnRange);

            // Always returns true; failures inside the helpers are not reported through this
            // value.
            return true;
        }

        /// <summary>
        /// Adds minimum and maximum limits for semantic coloring of bars in charts
        /// </summary>
        public void AddMinAndMaxLimit()
        {
            //add the min and max functions to the worksheet so that they can be referenced by charts
            WorksheetHelpers.AddNameToActiveWorksheet(MinLimit, "0", false);
            // Both limits start at "0"; the final argument is false for both names.
            WorksheetHelpers.AddNameToActiveWorksheet(MaxLimit, "0", false);
        }
        #region useful virtuals
        /// <summary>
        /// Get the formatting for the chart
        /// </summary>
        /// <returns>number format to use based on the absolute variance state</returns>
        public string GetFormat()
        {
            // Relative format is used whenever Absolute is false, so toggling the mode changes the
            // number format too.
            if (Absolute == false)
                return this.RelativeFormat;
            else
                return this.AbsoluteFormat;
        }

        #endregion

        /// <summary>
        /// add any missing names required for a chart to be used as part of a composite chart (RalteTra for SharePoint)
        /// </summary>
        /// <param name="worksheet">Excel worksheet that contains the chart</param>
        public override void AddMissingNamesForSharePoint(Excel.Worksheet worksheet)
        {
            // Names follow the pattern "VI" + id + "_", e.g. id 3 gives "VI3_BaseColumn".
            string chartName = "VI" + this.id + "_";

            // Placeholders hold the text "xlErrorName" rather than a real range so a composite
            // chart can still resolve every expected name; existing names are not replaced.
            WorksheetHelpers.AddNameIfMissing(worksheet, chartName + "BaseColumn", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, chartName + "CategoriesClass1", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, chartName + "ComparisonColumn1", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, chartName + "ComparisonColumn2", "\"xlErrorName\"");
            WorksheetHelpers.AddNameIfMissing(worksheet, chartName + "ComparisonColumn3", "\"xlErrorName\"");
        }

        /// <summary>
        /// Should the Semantic Axis be used
        /// </summary>
        /// <returns>bool indicating whether to use the semantic axis</returns>
        public virtual bool UseSemanticAxis()
        {
            // Only variance data can enable the semantic axis, and it also needs a base column;
            // segment data always returns false.
            if (data is VisualizationDataVariance variance)
                return data.HasBase && variance.UseSemanticAxis;

            return false;         // default
        }

        /// <summary>
        /// Handles italic variance labels options
        /// </summary>
        /// <returns>boolean indicating whether to italicize the labels for variances or not</returns>
        protected bool UseItalicLabelsForVariances()
        {

            // A globally italic label font wins over the relative/absolute rule.
            if (Style.labelsFontSettings.IsItalic)
                return true;
            
            // Absolute labels are never italic on their own; relative labels follow the style
            // setting.
            if (Absolute == true)
                return false;
            else
                return Style.italicRelativeLabels;
        }



    }
}
