/*
 * Builds the series of an Excel chart whose data come from named worksheet formulas, one segment,
 * base scenario, label set or helper series at a time. Each step first passes a name suffix, a
 * function identifier and a string argument list to WorksheetHelpers.AddUdfNameOnActiveWorksheet
 * under Name plus that suffix. It then adds a series whose source is chartPrefix plus the same
 * suffix, so every Set method has to run before the Add call that uses its name. The chart shape,
 * orientation and options fixed in the constructor decide chart types, error bars, label positions
 * and which helper series appear. AddSegment is called per segment: segment 1 may add zero and dot
 * Y helpers, and later horizontal segments add a delimiter tied to the previous segment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MimeRo.Helpers;
using MimeRo.Standards;
using Microsoft.Office.Interop.Excel;
using Style = MimeRo.Standards.Style;

namespace MimeRo.VisualizationLogic.SeriesConstructors
{
    /// <summary>
    /// Series builder for the time-and-structure chart layout; the base Constructor supplies Name,
    /// chartPrefix, SeriesCollection and the column and scenario names used in the argument lists.
    /// </summary>
    internal class TimeAndStructureConstructor : Constructor
    {
        /// <summary>
        /// The three layout settings are fixed at construction, and nearly every branch below reads
        /// them instead of taking them as parameters.
        /// </summary>
        private readonly ChartOrientation chartOrientation;
        private readonly ChartShape chartShape;
        private readonly ChartOptions chartOptions;

        public TimeAndStructureConstructor(string name, Microsoft.Office.Interop.Excel.Chart chart, ChartOrientation chartOrientation, ChartShape chartShape, ChartOptions chartOptions)
            : base(name, chart)
        {
            this.chartOrientation = chartOrientation;
            this.chartShape = chartShape;
            this.chartOptions = chartOptions;
        }

        /// <summary>
        /// Adds one segment plus its highlight series and returns the segment series. On segment 1
        /// of a Dot or Line chart it first adds the Zeros helper. It registers the segment names
        /// with start and end both -1, then sets overlap, adds any delimiter and formats by shape.
        /// Example: segment 2 of a horizontal Dot chart adds no Zeros series but does add a
        /// delimiter built from Segment1.
        /// </summary>
        public Series AddSegment(string segmentName, int segmentNumber, LabelDensity labelDensity, Style style)
        {
            // The helper's name says vertical dot, but it is true for Dot or Line shapes on
            // segment 1 in either orientation; only the DotYValues name is limited to vertical.
            if (AddBlankSeriesAndYValuesForVerticalDotChart(segmentNumber))
            {
                AddBlankSeries();    
                if (chartOrientation == ChartOrientation.Vertical)
                {
                    AddDotYValues();
                }
            }

            // Line charts pass 1 as the repeat-point argument and also get an extra Point scatter
            // series below; other shapes pass 0.
            var repeatLinePointFlag = chartShape == ChartShape.Line;
            SetSegmentAndHighlight(segmentName, segmentNumber, -1, -1, repeatLinePointFlag, labelDensity);

            // Error bars in this method show only the minus side.
            const XlErrorBarInclude ERROR_BAR_INCLUDES = XlErrorBarInclude.xlErrorBarIncludeMinusValues;

            // The segment and highlight series read chartPrefix plus the suffixes
            // SetSegmentAndHighlight just registered after Name, so the call order above is
            // required.
            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, segmentName, chartPrefix + segmentName, XlAxisGroup.xlPrimary);
            var highlight = ChartHelpers.AddSeriesUDF(SeriesCollection, "Highlights" + segmentName, chartPrefix + "Highlights" + segmentName, XlAxisGroup.xlPrimary);

            ((ChartGroup)Chart.ChartGroups(1)).Overlap = 100;
            
            // Horizontal charts separate each segment after the first with a delimiter line placed
            // from the previous segment.
            if (ShouldAddDelimiter(segmentNumber))
            {
                AddDelimiter(segmentName, segmentNumber);
            }

            // Dot segments become scatter series with error bars; the orientation decides which
            // axis carries the segment values.
            if (chartShape == ChartShape.Dot)
            {
                SetVerticalDotSegment(segmentName, series, highlight);
            }
            else if (repeatLinePointFlag)
            {
                // Line segments get their label series first, then a marker-only Point series. The
                // segment and highlight series are drawn as lines without markers, and only the
                // highlight gets error bars.
                AddAndFormatLabelsSeries(segmentName, style);
                ChartHelpers.AddSeriesUDF(SeriesCollection, segmentName + "Point", chartPrefix + segmentName + "Point", XlAxisGroup.xlPrimary).ChartType = XlChartType.xlXYScatter;
                series.ChartType = XlChartType.xlXYScatterLinesNoMarkers;
                highlight.ChartType = XlChartType.xlXYScatterLinesNoMarkers;
                ChartHelpers.SetErrorBars(highlight, "Highlights" + segmentName, chartPrefix, chartOrientation, ERROR_BAR_INCLUDES);
            }
            else
            {
                ((ChartGroup)Chart.ChartGroups(1)).GapWidth = 50;
                // Column-style segments get a narrower gap width. Per-segment labels are added
                // here only for the two Multiple options.
                if (chartOptions == ChartOptions.Multiple || chartOptions == ChartOptions.MultiplesWithArrows)
                {
                    AddLabelsMultiple(segmentName, labelDensity, style);
                }
            }

            return series;
        }

        /// <summary>
        /// True only for Dot or Line shapes on segment number 1.
        /// </summary>
        private bool AddBlankSeriesAndYValuesForVerticalDotChart(int segmentNumber)
        {
            return (chartShape == ChartShape.Dot || chartShape == ChartShape.Line) && segmentNumber == 1;
        }

        /// <summary>
        /// Registers the names a segment needs: the series, a Point name for Line charts, the
        /// highlight and the line labels. The argument list is edited in place between calls, so
        /// the order of the removal and insertion steps matters. Example for segment 2 on a line
        /// chart: Segment1..Segment4, "2", "-1", "-1", "1".
        /// </summary>
        private void SetSegmentAndHighlight(string segmentName, int segmentNumber, int segmentStart, int segmentEnd, bool repeatLinePoint, LabelDensity labelDensity)
        {
            var values = new List<string>
                {
                    chartPrefix + "Segment1", 
                    chartPrefix + "Segment2",
                    chartPrefix + "Segment3",
                    chartPrefix + "Segment4",
                    segmentNumber.ToString(CultureInfo.InvariantCulture),
                    segmentStart.ToString(CultureInfo.InvariantCulture),
                    segmentEnd.ToString(CultureInfo.InvariantCulture),
                    Convert.ToInt16(repeatLinePoint).ToString(CultureInfo.InvariantCulture)
                };
            // Convert.ToInt16 of the flag turns it into "1" or "0" in the eighth argument.
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + segmentName, "TimeAndStructureSeries", values);
            // Dropping the repeat flag leaves the seven arguments used by the Point name.
            values.RemoveAt(7);
            if (chartShape == ChartShape.Line)
            {
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + segmentName + "Point", "TimeAndStructurePoint", values);
            }

            // The highlight list becomes nine arguments: the categories column in front, then the
            // four segments, the number, start and end, and the highlights name at the end.
            values.Insert(0, CategoriesColumn);
            values.Add(chartPrefix + "Highlights");
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Highlights" + segmentName, "Highlights", values);

            // Label names are registered here only for Line charts. The Multiple options split
            // them into Upper and Lower names, and the other options use one Labels name per
            // segment.
            if (chartShape == ChartShape.Line)
            {
                if (chartOptions == ChartOptions.Multiple || chartOptions == ChartOptions.MultiplesWithArrows)
                {
                    SetLabelsMultipleLine(segmentName, segmentNumber, segmentStart, segmentEnd, labelDensity);
                }
                else
                {
                    SetLabelsSingleLine(segmentName, segmentNumber, segmentStart, segmentEnd, labelDensity);
                }
            }
        }

        /// <summary>
        /// False for segment 1 and for every vertical chart.
        /// </summary>
        private bool ShouldAddDelimiter(int segmentNumber)
        {
            return segmentNumber != 1 && chartOrientation == ChartOrientation.Horizontal;
        }

        /// <summary>
        /// Despite its name, this handles both orientations. In vertical mode the segment and
        /// highlight values go on the X axis, and both series share the DotYValues name for Y. In
        /// horizontal mode only Values are set.
        /// </summary>
        private void SetVerticalDotSegment(string segmentName, Series series, Series highlight)
        {
            series.ChartType = XlChartType.xlXYScatter;
            highlight.ChartType = XlChartType.xlXYScatter;
            const XlErrorBarInclude ERROR_BAR_INCLUDES = XlErrorBarInclude.xlErrorBarIncludeMinusValues;

            if (chartOrientation == ChartOrientation.Vertical)
            {
                series.XValues = chartPrefix + segmentName;
                series.Values = chartPrefix + "DotYValues";
                highlight.XValues = chartPrefix + "Highlights" + segmentName;
                highlight.Values = chartPrefix + "DotYValues";
                // Passing the literal Vertical here equals chartOrientation, since this branch
                // runs only in vertical mode.
                ChartHelpers.SetErrorBars(series, segmentName, chartPrefix, ChartOrientation.Vertical, ERROR_BAR_INCLUDES);
                ChartHelpers.SetErrorBars(highlight, "Highlights" + segmentName, chartPrefix, ChartOrientation.Vertical, ERROR_BAR_INCLUDES);
            }
            else
            {
                series.Values = chartPrefix + segmentName;
                highlight.Values = chartPrefix + "Highlights" + segmentName;   
                ChartHelpers.SetErrorBars(series, segmentName, chartPrefix, chartOrientation, ERROR_BAR_INCLUDES);
                ChartHelpers.SetErrorBars(highlight, "Highlights" + segmentName, chartPrefix, chartOrientation, ERROR_BAR_INCLUDES);
            }
        }

        /// <summary>
        /// Adds a base scenario series and returns it. Arrow series are treated as lines for the
        /// flag and take their first argument from Segment3 when fourColumns is set, otherwise from
        /// Segment2. Line charts also get a Point series and a base highlight series. Arrow series
        /// end as scatter series positioned by their own X values.
        /// </summary>
        public Series AddBaseSeries(string scenarioName, bool isArrowSeries, bool fourColumns)
        {
            // Becomes the fourth argument, "1" or "0".
            var isLine = chartShape == ChartShape.Line || isArrowSeries;
            var values = new List<string>
                {
                    BaseColumn, 
                    "-1",
                    "-1",
                    Convert.ToInt16(isLine).ToString(CultureInfo.InvariantCulture)
                };

            if (isArrowSeries)
            {
                if (fourColumns)
                {
                    values[0] = chartPrefix + "Segment3";
                }
                else
                {
                    values[0] = chartPrefix + "Segment2";
                }
            }
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + scenarioName, "TimeAndStructureBaseSeries", values);

            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, scenarioName, chartPrefix + scenarioName, XlAxisGroup.xlPrimary);

            if (chartShape == ChartShape.Line)
            {
                series.ChartType = XlChartType.xlXYScatterLinesNoMarkers;
                // Removing from the highest index down keeps the lower indices valid and leaves
                // only the first argument, the base column or the arrow's segment name.
                values.RemoveAt(3);
                values.RemoveAt(2);
                values.RemoveAt(1);
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + scenarioName + "Point", "TimeAndStructurePointBase", values);
                ChartHelpers.AddSeriesUDF(SeriesCollection, scenarioName + "Point", chartPrefix + scenarioName + "Point", XlAxisGroup.xlPrimary).ChartType = XlChartType.xlXYScatter;

                //HighlightBase
                values = new List<string>
                        {
                            CategoriesColumn,
                            BaseColumn,
                            ComparisonColumn1, 
                            ComparisonColumn2, 
                            ComparisonColumn3, 
                            "1",
                            "-1",
                            "-1", 
                            chartPrefix + "Highlights"
                        };
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Highlights" + scenarioName, "Highlights", values);
                var highlightSeries = ChartHelpers.AddSeriesUDF(SeriesCollection, "Highlights" + scenarioName, chartPrefix + "Highlights" + scenarioName
                    , XlAxisGroup.xlPrimary);
                highlightSeries.ChartType = XlChartType.xlXYScatter;
                // The highlight shows only markers and minus-side error bars, with no connecting
                // line.
                highlightSeries.Format.Line.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                ChartHelpers.SetErrorBars(highlightSeries, "Highlights" + scenarioName, chartPrefix, chartOrientation, XlErrorBarInclude.xlErrorBarIncludeMinusValues);
            }

            // Runs after the Line branch, so an arrow series on a line chart has its line chart
            // type replaced by plain scatter.
            if (isArrowSeries)
            {
                //add x values
                values = new List<string> 
                        { 
                            Segment1
                        };
                WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + scenarioName + "XValues", "TimeAndStructureArrowsXPositions", values);

                series.ChartType = XlChartType.xlXYScatter;
                series.XValues = chartPrefix + scenarioName + "XValues";
            }

            return series;
        }

        /// <summary>
        /// Adds a delimiter series with the constant value array {0}. Its X position comes from the
        /// DelimiterXValues name registered just before, and it is drawn as a line without markers.
        /// </summary>
        private void AddDelimiter(string segmentName, int segmentNumber)
        {
            SetDelimiter(segmentName, segmentNumber);
            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, segmentName + "Delimiter", "={0}", XlAxisGroup.xlPrimary);
            series.XValues = chartPrefix + segmentName + "DelimiterXValues";
            series.ChartType = XlChartType.xlXYScatterLinesNoMarkers;
            series.AxisGroup = XlAxisGroup.xlPrimary;
        }

        /// <summary>
        /// Points the delimiter at the previous segment. AddSegment only calls it when
        /// segmentNumber is not 1, so segment 3 refers to chartPrefix + "Segment2".
        /// </summary>
        public void SetDelimiter(string segmentName, int segmentNumber)
        {
            var values = new List<string>
                {
                    chartPrefix + "Segment" + (segmentNumber - 1), 
                };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + segmentName + "DelimiterXValues", "TimeAndStructureDelimiterXValues", values);
        }
        
        /// <summary>
        /// Registers the Max and Min names from the same four-scenario argument list, using
        /// different functions.
        /// </summary>
        public void SetMinAndMax()
        {
            var values = new List<string>
                {
                    PreviousYear, 
                    Actual,
                    Forecast,
                    Target
                };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Max", "MaxFromScenarios", values);
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Min", "MinFromScenarios", values);
        }

        /// <summary>
        /// Adds an invisible MinMax series. The Single/Multiple test uses the options parameter,
        /// while the shape test uses the field. MultiplesWithArrows and Multiple on non-line shapes
        /// keep the default chart type. In vertical mode the X values come from the MinMax name,
        /// and Y is a two-entry constant of 1 for Dot charts or 0 otherwise.
        /// </summary>
        public Series AddMinMaxSeries(ChartOrientation orientation, XlAxisGroup axisGroup = XlAxisGroup.xlPrimary, ChartOptions options = ChartOptions.Single)
        {
            SetMinAndMaxSeries(chartPrefix);

            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, "MinMax", chartPrefix + "MinMax", axisGroup);
            series.Format.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;

            if ((options == ChartOptions.Single) ||
                (options == ChartOptions.Multiple && chartShape == ChartShape.Line))
            {
                series.ChartType = XlChartType.xlXYScatterLinesNoMarkers;
                if (orientation == ChartOrientation.Vertical)
                {
                    series.XValues = "=" + chartPrefix + "MinMax";
                    series.Values = chartShape == ChartShape.Dot ? "={1;1}" : "={0;0}";
                }
            }

            // The line, markers and fill are all hidden, and plot order 1 moves the series to the
            // front of its group.
            series.Format.Line.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
            series.MarkerStyle = XlMarkerStyle.xlMarkerStyleNone;
            series.PlotOrder = 1;
            return series;
        }

        /// <summary>
        /// MinMax is computed from the VisibleMax and VisibleMin names under the given prefix.
        /// </summary>
        private void SetMinAndMaxSeries(string prefix)
        {
            var values = new List<string>
                {
                    prefix + "VisibleMax",
                    prefix + "VisibleMin"
                };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "MinMax", "TimeAndStructureMinMax", values);
        }

        /// <summary>
        /// Registers the chart-wide Labels name, then adds its series with an empty scenario so
        /// both use the suffix "Labels".
        /// </summary>
        public void AddLabelsSingle(LabelDensity labelDensity, Style style)
        {
            SetLabelsSingle(labelDensity);
            AddAndFormatLabelsSeries(string.Empty, style);
        }

        /// <summary>
        /// Five arguments: the four scenario names and the label density as an integer.
        /// </summary>
        public void SetLabelsSingle(LabelDensity labelDensity)
        {
            var values = new List<string>
                {
                    PreviousYear, 
                    Actual,
                    Forecast,
                    Target,
                    ((int)labelDensity).ToString(CultureInfo.InvariantCulture)
                };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Labels", "TimeAndStructureLabels", values);
        }

        /// <summary>
        /// Same segment arguments as the segment series, but the label density's integer value
        /// takes the place of the repeat flag.
        /// </summary>
        public void SetLabelsSingleLine(string segmentName, int segmentNumber, int segmentStart, int segmentEnd, LabelDensity labelDensity)
        {
            var values = new List<string>
                {
                    chartPrefix + "Segment1", 
                    chartPrefix + "Segment2",
                    chartPrefix + "Segment3",
                    chartPrefix + "Segment4",
                    segmentNumber.ToString(CultureInfo.InvariantCulture),
                    segmentStart.ToString(CultureInfo.InvariantCulture),
                    segmentEnd.ToString(CultureInfo.InvariantCulture),
                    ((int)labelDensity).ToString(CultureInfo.InvariantCulture)
                };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Labels" + segmentName, "TimeAndStructureLabelsLine", values);
        }

        /// <summary>
        /// Registers the per-segment label name, then adds and formats the matching series.
        /// </summary>
        public void AddLabelsMultiple(string segmentName, LabelDensity labelDensity, Style style)
        {
            SetLabelsMultiple(labelDensity, segmentName);
            AddAndFormatLabelsSeries(segmentName, style);
        }

        /// <summary>
        /// The label name takes the scenario's suffix, which stays empty by default; the function
        /// receives the scenario's chartPrefix name and the density.
        /// </summary>
        public void SetLabelsMultiple(LabelDensity labelDensity, string scenario = "")
        {
            var values = new List<string>
                {
                    chartPrefix + scenario,
                    ((int)labelDensity).ToString(CultureInfo.InvariantCulture)
                };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Labels" + scenario, "TimeAndStructureLabelsMultiple", values);
        }

        /// <summary>
        /// Registers Upper and Lower label names that differ only in the last argument, "1" and
        /// then "0". Unlike the segment series, the list starts with BaseColumn and stops at
        /// Segment3.
        /// </summary>
        public void SetLabelsMultipleLine(string segmentName, int segmentNumber, int segmentStart, int segmentEnd, LabelDensity labelDensity)
        {
            var values = new List<string>
                {
                    BaseColumn,
                    chartPrefix + "Segment1",
                    chartPrefix + "Segment2",
                    chartPrefix + "Segment3",
                    segmentNumber.ToString(CultureInfo.InvariantCulture),
                    segmentStart.ToString(CultureInfo.InvariantCulture),
                    segmentEnd.ToString(CultureInfo.InvariantCulture),
                    ((int)labelDensity).ToString(CultureInfo.InvariantCulture),
                    "1"
                };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Labels" + segmentName + "Upper", "TimeAndStructureLabelsMultipleLine", values);
            // Index 8 is the final upper/lower flag.
            values[8] = "0";
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Labels" + segmentName + "Lower", "TimeAndStructureLabelsMultipleLine", values);
        }

        /// <summary>
        /// Registers the base scenario's label name, then adds its series; the label series is
        /// named after the base scenario.
        /// </summary>
        public void AddLabelsMultipleBase(string baseScenario, string comparisonScenario1, string comparisonScenario2, LabelDensity labelDensity, Style style)
        {
            SetLabelsMultipleBase(baseScenario, comparisonScenario1, comparisonScenario2, labelDensity);
            AddAndFormatLabelsSeries(baseScenario, style);
        }

        /// <summary>
        /// The argument order puts the two comparison scenarios before the base scenario, followed
        /// by the density.
        /// </summary>
        internal void SetLabelsMultipleBase(string baseScenario, string comparisonScenario1, string comparisonScenario2, LabelDensity labelDensity)
        {
            var values = new List<string>
                {
                    chartPrefix + comparisonScenario1,
                    chartPrefix + comparisonScenario2,
                    chartPrefix + baseScenario,
                    ((int)labelDensity).ToString(CultureInfo.InvariantCulture)
                };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Labels" + baseScenario, "TimeAndStructureLabelsMultipleBase", values);
        }

        /// <summary>
        /// Line-chart form of AddLabelsMultipleBase, with Upper and Lower names behind one call.
        /// </summary>
        public void AddLabelsMultipleBaseLine(string baseScenario, string comparisonScenario1, string comparisonScenario2, LabelDensity labelDensity, Style style)
        {
            SetLabelsMultipleBaseLine(baseScenario, comparisonScenario1, comparisonScenario2, labelDensity);
            AddAndFormatLabelsSeries(baseScenario, style);
        }

        public void SetLabelsMultipleBaseLine(string baseScenario, string comparisonScenario1, string comparisonScenario2, LabelDensity labelDensity)
        {
            var values = new List<string>
                {
                    chartPrefix + comparisonScenario1,
                    chartPrefix + comparisonScenario2,
                    chartPrefix + baseScenario,
                    ((int)labelDensity).ToString(CultureInfo.InvariantCulture),
                    "1"
                };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Labels" + baseScenario + "Upper", "TimeAndStructureLabelsMultipleBaseLine", values);
            // Index 4 is the upper/lower flag, switched to "0" for the Lower name.
            values[4] = "0";
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Labels" + baseScenario + "Lower", "TimeAndStructureLabelsMultipleBaseLine", values);
        }

        /// <summary>
        /// Adds the label series for a scenario or segment and attaches data labels. Column charts
        /// use an invisible line with labels above for the Multiple options, and labels outside the
        /// end otherwise. Line charts use scatter series. Any other shape gets a default-type
        /// series with outside-end labels. The column and other-shape series have fill hidden and
        /// plot order 1.
        /// </summary>
        public void AddAndFormatLabelsSeries(string scenario, Style style)
        {
            Series series = null;
            if (chartShape == ChartShape.Column)
            {
                series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Labels" + scenario, chartPrefix + "Labels" + scenario, XlAxisGroup.xlPrimary);
                if (chartOptions == ChartOptions.Multiple || chartOptions == ChartOptions.MultiplesWithArrows)
                {
                    series.ChartType = XlChartType.xlLine;
                    series.Format.Line.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                    ChartHelpers.ApplyDataLabels(series, style, XlDataLabelPosition.xlLabelPositionAbove);
                }
                else
                {
                    ChartHelpers.ApplyDataLabels(series, style, XlDataLabelPosition.xlLabelPositionOutsideEnd);
                }
                series.Format.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                series.PlotOrder = 1;
            }
            else if (chartShape == ChartShape.Line)
            {
                // Multiple and MultiplesWithArrows split line labels into Upper and Lower, the
                // names SetLabelsMultipleLine registers. Other options use a single Labels series.
                if (chartOptions == ChartOptions.Multiple || chartOptions == ChartOptions.MultiplesWithArrows)
                {
                    series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Labels" + scenario + "Upper", chartPrefix + "Labels" + scenario + "Upper", XlAxisGroup.xlPrimary);
                    series.ChartType = XlChartType.xlXYScatter;
                    ChartHelpers.ApplyDataLabels(series, style, XlDataLabelPosition.xlLabelPositionAbove);
                    series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Labels" + scenario + "Lower", chartPrefix + "Labels" + scenario + "Lower", XlAxisGroup.xlPrimary);
                    series.ChartType = XlChartType.xlXYScatter;
                    ChartHelpers.ApplyDataLabels(series, style, XlDataLabelPosition.xlLabelPositionBelow);
                }
                else
                {
                    series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Labels" + scenario, chartPrefix + "Labels" + scenario, XlAxisGroup.xlPrimary);
                    series.ChartType = XlChartType.xlXYScatter;
                    ChartHelpers.ApplyDataLabels(series, style, XlDataLabelPosition.xlLabelPositionAbove);
                }
            }
            else
            {
                series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Labels" + scenario, chartPrefix + "Labels" + scenario, XlAxisGroup.xlPrimary);
                ChartHelpers.ApplyDataLabels(series, style, XlDataLabelPosition.xlLabelPositionOutsideEnd);
                series.Format.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                series.PlotOrder = 1;
            }
        }

        /// <summary>
        /// Adds the Zeros series from the FixedValueSeries function with Segment1 and "0". Vertical
        /// charts draw it as clustered bars. Horizontal line charts draw it as a line with the line
        /// and fill hidden, and other horizontal charts draw it as clustered columns.
        /// </summary>
        private void AddBlankSeries()
        {
            var values = new List<string>
                {
                    chartPrefix + "Segment1",
                    "0"
                };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "Zeros", "FixedValueSeries", values);

            var series = ChartHelpers.AddSeriesUDF(SeriesCollection, "Zeros", chartPrefix + "Zeros", XlAxisGroup.xlPrimary);                        
            if (chartOrientation == ChartOrientation.Vertical)
            {
                series.ChartType = XlChartType.xlBarClustered;              
            }
            else if (chartShape == ChartShape.Line)
            {
                series.ChartType = XlChartType.xlLine;
                series.Format.Line.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                series.Format.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
            }
            else
            {
                series.ChartType = XlChartType.xlColumnClustered;
            }
        }

        /// <summary>
        /// The DotYValues name is built from Segment1 alone; vertical dot segments and highlights
        /// use it as their Y values.
        /// </summary>
        private void AddDotYValues()
        {
            var values = new List<string>
                    {
                            chartPrefix + "Segment1"
                    };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + "DotYValues", "PlusMinusDotYValues", values);
        }

        /// <summary>
        /// Registers the Y1 and Y2 names of difference highlight number `number` using seven
        /// arguments. The fifth is chartPrefix + "BaseColumn" for multiple charts, otherwise
        /// Segment4. The last is bool.ToString, "True" or "False", not the "1"/"0" used elsewhere.
        /// Example: number 2 writes Difference2Y1, then Difference2Y2 from CalculatedIndex2 and
        /// DataColumn2.
        /// </summary>
        internal void SetDifferenceHighlight(bool multipleChart, int number) 
        {
            var values = new List<string>
                    {
                        chartPrefix + String.Format("Difference{0}CalculatedIndex1", number), 
                        chartPrefix + "Segment1",
                        chartPrefix + "Segment2",
                        chartPrefix + "Segment3",
                    };
            if (multipleChart)
            {
                values.Add(chartPrefix + "BaseColumn");
            }
            else
            {
                values.Add(chartPrefix + "Segment4");
            }
            values.Add(chartPrefix + String.Format("Difference{0}DataColumn1", number));
            values.Add((chartOptions == ChartOptions.MultiplesWithArrows).ToString());
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + String.Format("Difference{0}Y1", number), "TimeAndStructureDifferenceY", values);

            // Only the index and data column differ between Y1 and Y2, so indices 0 and 5 are
            // overwritten in place.
            values[0] = chartPrefix + String.Format("Difference{0}CalculatedIndex2", number);
            values[5] = chartPrefix + String.Format("Difference{0}DataColumn2", number);

            WorksheetHelpers.AddUdfNameOnActiveWorksheet(Name + String.Format("Difference{0}Y2", number), "TimeAndStructureDifferenceY", values);
        }
    }
}
