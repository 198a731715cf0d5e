/*
 * Holds a chart style: variance and format colors, per-role font settings, four scenario formats
 * (actual, target, forecast, previous year) and flags that decide where colors and shapes apply.
 * The XElement constructor reads each setting with defaults, loads fonts through LoadFonts, builds
 * the scenarios, resolves line, axis and marker colors that may fall back to the actual scenario's
 * color, and then runs MigrateStyle to adjust values when the stored Version is below 1.8.0 or
 * 2.0.0. ToXML writes the same settings back, always in the Fonts layout and stamped with what
 * Helpers.GetVersion returns, so a reloaded element takes the per-role font path. CopyStyle makes
 * an independent copy with fresh scenarios and font settings. The color getters resolve a
 * scenario's fill, line, axis and marker color from a style-wide color, the scenario's own color
 * and its lighter flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Linq;
using System.Xml.Linq;
using MimeRo.Helpers;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using MimeRo.Migration;
using MimeRo.Standards.Pattern;

namespace MimeRo.Standards
{
    public class Style
    {
        // property consts
        private const string NAME = "Name";
        /// <summary>
        /// The value read under this key decides which steps MigrateStyle applies; a missing
        /// element is treated as 1.0.0, so every migration step runs.
        /// </summary>
        private const string VERSION = "Version";
        private const string NEUTRALCOLOR = "NeutralColor";
        private const string GOODCOLOR = "GoodColor";
        private const string BADCOLOR = "BadColor";
        private const string HIGHLIGHT = "Highlight";
        private const string SCENARIOS = "Scenarios";
        private const string FONT = "Font";
        private const string REPORTTITLEFONTSIZE = "ReportTitleFontSize";
        private const string SECTIONTITLEFONTSIZE = "SectionTitleFontSize";
        private const string SECTIONTITLEFONTBOLD = "SectionTitleFontBold";
        private const string SECTIONTITLEFONTITALIC = "SectionTitleFontItalic";
        private const string LABELSFONTSIZE = "LabelsFontSize";
        private const string APPLYTOSEMANTICAXIS = "ApplyToSemanticAxis"; // approach 1
        private const string APPLYTOCHARTSERIES = "ApplyToChartSeries"; // approach 2
        private const string USEVARIANCECOLORFORMARKERS = "UseVarianceColorForMarkers";
        private const string DEVIATIONSHAPE = "DeviationShape"; // new in 1.3.7
        private const string BLACKANDWHITEDEVIATIONS = "BlackAndWhiteDeviations"; // new in 1.3.7
        private const string DIFFERENCEDEVIATIONSHAPE = "DifferenceDeviationShape"; // new in 1.3.8        

        // new in 1.4.1
        private const string STYLE = "Style";
        private const string LINECOLOR = "LineColor";
        private const string AXISCOLOR = "AxisColor";
        private const string MARKERCOLOR = "MarkerColor";
        private const string MARKERSIZE = "MarkerSize";
        private const string INNER_MARKER_SIZE = "InnerMarkerSize";
        private const string ADJUSTMARKERSIZE = "AdjustMarkerSize";
        private const string AXIS_WEIGHT = "AxisWeight";

        // new in 2.0.0
        private const string SEMANTIC_AXIS_WEIGHT = "SemanticAxisWeight";
        private const string USE_CUSTOM_SEMANTIC_AXIS_STYLE = "UseCustomSemanticAxisStyle";
        private const string ITALIC_RELATIVE_LABELS = "ItalicRelativeLabels";
        private const string USE_SCENARIOS_FILL_COLOR = "UseScenariosFillColor";
        private const string USE_SCENARIOS_LINE_COLOR = "UseScenariosLineColor";
        private const string USE_SCENARIOS_AXIS_COLOR = "UseScenariosAxisColor";
        private const string USE_SCENARIOS_MARKER_COLOR = "UseScenariosMarkerColor";
        /// <summary>
        /// When a style element has a child with this name, LoadFonts reads the six font settings
        /// from it; otherwise it builds them from the single Font string and the three size values.
        /// </summary>
        private const string FONTS = "Fonts";
        private const string CHARTTITLEFONT = "ChartTitleFont";
        private const string LABELSFONT = "LabelsFont";
        private const string AXISFONT = "AxisFont";
        private const string COMMENTSFONT = "CommentsFont";
        private const string REPORTTITLEFONT = "ReportTitleFont";
        private const string REPORTMESSAGEFONT = "ReportMessageFont";

        /// <summary>
        /// Backing field for Name; MigrateStyle compares Name against two built-in style names, so
        /// renaming a style changes which difference shape it receives during migration.
        /// </summary>
        private string name;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
                

        // Variance colors
        public Color neutralColor;
        public Color goodColor;
        public Color badColor;

        // Format colors
        public Color positive;
        public Color negative;

        // Chart fonts
        public const int DEFAULT_REPORT_TITLE_FONT_SIZE = 16;
        /// <summary>
        /// LoadFonts uses this as the fallback for the SectionTitleFontSize element when there is
        /// no Fonts element.
        /// </summary>
        public const int DEFAULT_CHART_TITLE_FONT_SIZE = 11;
        public const int DEFAULT_LABELS_FONT_SIZE = 11;
        public const string DEFAULT_FONT_NAME = "Calibri";


        // highlight color
        public Color highlight;

        // Default Axis Line Color
        public Color lineColor;
        // Axis Color
        public Color axisColor;
        // Marker Color
        public Color markerColor;

        /// <summary>
        /// The six font settings are set only by LoadFonts; the parameterless constructor leaves
        /// them null, so they must be assigned before CopyStyle or ToXML, which call Copy and ToXML
        /// on each.
        /// </summary>
        public FontSettings chartTitleFontSettings;
        public FontSettings labelsFontSettings;
        public FontSettings axisFontSettings;
        public FontSettings commentsFontSettings;
        public FontSettings reportTitleFontSettings;
        public FontSettings reportMessageFontSettings;


        // new in 1.3.1
        // Formatting
        public Scenario actual;
        public Scenario target;
        public Scenario forecast;
        public Scenario previousYear;

        // How to apply variance colors
        public MimeRo.Standards.ApplyToSemanticAxis applyToSemanticAxis;
        /// <summary>
        /// This class only loads, copies and saves this flag; it is written as a true/false
        /// element.
        /// </summary>
        public bool applyToChartSeries = false;
        public bool useVarianceColorsForMarkers = false;

        // new in 1.3.7
        // Semantic axis
        public DeviationShapes deviationShape;
        public bool blackAndWhiteDeviations = false;        

        // new in 1.3.8
        public DifferenceDeviationShape differenceDeviationShape;

        // new in 1.4.1
        // Axis line
        public float axisWeight;

        // Markers
        public int markerSize;
        /// <summary>
        /// The initializer matters only for the parameterless constructor; the XML constructor
        /// reads InnerMarkerSize with a default of 0 and MarkerSize with a default of 7.
        /// </summary>
        public int innerMarkerSize = 0;
        public bool adjustMarkerSize;

        // Labels
        public bool italicRelativeLabels;

        //new in 2.0.0

        public bool useScenariosForFillColor = false;
        /// <summary>
        /// Each of these four flags makes the matching color getter return the scenario's own color
        /// and ignore both the style-wide color and the scenario's lighter flag.
        /// </summary>
        public bool useScenariosForLineColor = false;
        public bool useScenariosForAxisColor = false;
        public bool useScenariosForMarkerColor = false;

        /// <summary>
        /// Chooses, in GetSemanticAxisWeight and GetSemanticAxisPattern, between each scenario's
        /// dedicated semantic axis settings and its series line settings.
        /// </summary>
        public bool useCustomSemanticAxisStyle = false;
    
        /// <summary>
        /// Compares the other three scenarios to actual; because equality is transitive, true means
        /// all four scenarios share one marker shape.
        /// </summary>
        public bool AllScenariosUseSameMarker
        {
            get
            {
                return (actual.markerShape == previousYear.markerShape) && (actual.markerShape == forecast.markerShape) && (actual.markerShape == target.markerShape);
            }
                
        } 

        /// <summary>
        /// Creates the four scenarios with default formats; colors, fonts and flags keep their
        /// field defaults, which is the starting point CopyStyle overwrites in its initializer.
        /// </summary>
        public Style()
        {
            this.actual = new Scenario("Actual");
            this.target = new Scenario("Target");
            this.previousYear = new Scenario("PreviousYear");
            this.forecast = new Scenario("Forecast");
        }

        /// <summary>
        /// Reads a style element such as the one ToXML produces. Name and Scenarios are required:
        /// Element returns null when either is missing, and reading Value or a child of it then
        /// throws NullReferenceException.
        /// </summary>
        public Style(XElement styleXElement)
        {
            // Style constructor
            name = styleXElement.Element(NAME).Value;
            // A missing Version means 1.0.0, which later makes MigrateStyle run every adjustment
            // step.
            string styleVersion = XMLHelpers.GetStringValue(styleXElement, VERSION, "1.0.0");

            // Style color
            neutralColor = Color.FromArgb(XMLHelpers.GetIntValue(styleXElement, NEUTRALCOLOR));
            goodColor = Color.FromArgb(XMLHelpers.GetIntValue(styleXElement, GOODCOLOR));
            badColor = Color.FromArgb(XMLHelpers.GetIntValue(styleXElement, BADCOLOR));
            positive = Color.FromArgb(XMLHelpers.GetIntValue(styleXElement, "Positive"));
            negative = Color.FromArgb(XMLHelpers.GetIntValue(styleXElement, "Negative"));            
            highlight = Color.FromArgb(XMLHelpers.GetIntValue(styleXElement, HIGHLIGHT));

            this.LoadFonts(styleXElement);

            // How to apply variance colors            
            this.applyToSemanticAxis = (ApplyToSemanticAxis)XMLHelpers.GetIntValue(styleXElement, APPLYTOSEMANTICAXIS);
            // Boolean settings are read through XMLHelpers.GetBoolValue; the calls below pass an
            // explicit default for when the element is absent.
            this.applyToChartSeries = XMLHelpers.GetBoolValue(styleXElement, APPLYTOCHARTSERIES);
            this.useVarianceColorsForMarkers = XMLHelpers.GetBoolValue(styleXElement, USEVARIANCECOLORFORMARKERS);
            this.deviationShape = (DeviationShapes)XMLHelpers.GetIntValue(styleXElement, DEVIATIONSHAPE);
            this.blackAndWhiteDeviations = XMLHelpers.GetBoolValue(styleXElement, BLACKANDWHITEDEVIATIONS);

            // Formatting
            actual = new Scenario("Actual", styleXElement.Element(SCENARIOS).Element("Actual"));
            // Like actual above, each scenario is looked up by element name under Scenarios, so
            // the child order that ToXML writes does not matter.
            target = new Scenario("Target", styleXElement.Element(SCENARIOS).Element("Target"));
            previousYear = new Scenario("PreviousYear", styleXElement.Element(SCENARIOS).Element("PreviousYear"));
            forecast = new Scenario("Forecast", styleXElement.Element(SCENARIOS).Element("Forecast"));

            // Read before MigrateStyle, which overwrites it when the stored Version is below
            // 1.8.0; otherwise a missing element gives the value cast from 1.
            this.differenceDeviationShape = (DifferenceDeviationShape)XMLHelpers.GetIntValue(styleXElement, DIFFERENCEDEVIATIONSHAPE, 1);

            // A missing AxisWeight element gives a weight of 1.
            this.axisWeight = XMLHelpers.GetFloatValue(styleXElement, AXIS_WEIGHT, 1f); 

            // Default Axis Line Color
            int _lineColor = XMLHelpers.GetIntValue(styleXElement, LINECOLOR);
            // A stored -1 selects the actual scenario's color instead of a literal ARGB value, so
            // these three lines must stay after the scenarios are built; earlier, actual would
            // still be null here.
            this.lineColor = (_lineColor == -1) ? this.actual.color : Color.FromArgb(_lineColor);
            // Axis Color
            int _axisColor = XMLHelpers.GetIntValue(styleXElement, AXISCOLOR);
            this.axisColor = (_axisColor == -1) ? this.actual.color : Color.FromArgb(_axisColor);
            // Marker Color
            int _markerColor = XMLHelpers.GetIntValue(styleXElement, MARKERCOLOR);
            this.markerColor = (_markerColor == -1) ? this.actual.color : Color.FromArgb(_markerColor);

            // Markers
            this.markerSize = XMLHelpers.GetIntValue(styleXElement, MARKERSIZE, 7);
            this.innerMarkerSize = XMLHelpers.GetIntValue(styleXElement, INNER_MARKER_SIZE, 0);
            // Marker size adjustment is on unless the element says otherwise.
            this.adjustMarkerSize = XMLHelpers.GetBoolValue(styleXElement, ADJUSTMARKERSIZE, true);

            // Elements missing from the file read as false, so such styles keep the style-wide
            // fill, line, axis and marker colors.
            this.useScenariosForFillColor = XMLHelpers.GetBoolValue(styleXElement, USE_SCENARIOS_FILL_COLOR, false);
            this.useScenariosForLineColor = XMLHelpers.GetBoolValue(styleXElement, USE_SCENARIOS_LINE_COLOR, false);
            this.useScenariosForAxisColor = XMLHelpers.GetBoolValue(styleXElement, USE_SCENARIOS_AXIS_COLOR, false);
            this.useScenariosForMarkerColor = XMLHelpers.GetBoolValue(styleXElement, USE_SCENARIOS_MARKER_COLOR, false);

            this.useCustomSemanticAxisStyle = XMLHelpers.GetBoolValue(styleXElement, USE_CUSTOM_SEMANTIC_AXIS_STYLE, false);

            // Relative labels are italic unless the element says otherwise.
            this.italicRelativeLabels = XMLHelpers.GetBoolValue(styleXElement, ITALIC_RELATIVE_LABELS, true);

            // Migrate from previous versions
            MigrateStyle(styleVersion);
        }


        /// <summary>
        /// Picks one of two layouts. With a Fonts child, each of the six roles is read from its own
        /// element. Without one, a font is parsed from the Font string, or a 10-point font with the
        /// default name is used when that string is missing or empty, and it is passed with the
        /// report title, section title and labels sizes (defaults 16, 11 and 11) to
        /// StyleHelpers.SetDefaultFontSettings.
        /// </summary>
        private void LoadFonts(XElement styleXElement)
        {
            var fontsXElement = styleXElement.Element(FONTS);
            if (fontsXElement == null)
            {
                Font defaultFont;
                var defaultFontElement = XMLHelpers.GetStringValue(styleXElement, FONT, "");
                if (string.IsNullOrEmpty(defaultFontElement))
                {
                    defaultFont = new Font(Style.DEFAULT_FONT_NAME, 10.0f);
                }
                else
                {
                    // Parsed with the invariant-culture Font converter, the same format that
                    // ConvertFontToString produces.
                    defaultFont = Style.ConvertStringToFont(defaultFontElement);
                }                
                var reportTitleFontSize = XMLHelpers.GetIntValue(styleXElement, REPORTTITLEFONTSIZE, Style.DEFAULT_REPORT_TITLE_FONT_SIZE);
                var sectionTitleFontSize = XMLHelpers.GetIntValue(styleXElement, SECTIONTITLEFONTSIZE, Style.DEFAULT_CHART_TITLE_FONT_SIZE);
                var labelsFontSize = XMLHelpers.GetIntValue(styleXElement, LABELSFONTSIZE, Style.DEFAULT_LABELS_FONT_SIZE);
                
                StyleHelpers.SetDefaultFontSettings(this, defaultFont, sectionTitleFontSize, labelsFontSize, reportTitleFontSize);
            }
            else
            { 
                // Each role expects its own child element; Element returns null for a missing one,
                // and that null is what FontSettings receives.
                this.chartTitleFontSettings = new FontSettings(fontsXElement.Element(CHARTTITLEFONT));
                this.labelsFontSettings = new FontSettings(fontsXElement.Element(LABELSFONT));
                this.axisFontSettings = new FontSettings(fontsXElement.Element(AXISFONT));
                this.commentsFontSettings = new FontSettings(fontsXElement.Element(COMMENTSFONT));
                this.reportTitleFontSettings = new FontSettings(fontsXElement.Element(REPORTTITLEFONT));
                this.reportMessageFontSettings = new FontSettings(fontsXElement.Element(REPORTMESSAGEFONT));
            }
        }

        /// <summary>
        /// Adjusts settings when the stored Version is below 1.8.0 and again when it is below
        /// 2.0.0; CompareTo returning -1 means the stored version is lower. Example: a Version of
        /// 1.4.1 is below both, so it gets the difference shape reset and the 2.0.0 scenario
        /// changes, while 1.9.0 gets only the 2.0.0 changes. It runs last in the XML constructor,
        /// so it overrides values just read.
        /// </summary>
        private void MigrateStyle(string version)
        {
            var styleVersion = new Migration.Version(version);
            var shape1Version = new Migration.Version("1.8.0");

            if (styleVersion.CompareTo(shape1Version) == -1)
            {
                // The two named built-in styles get the Line difference shape; every other style
                // gets ArrowOpen, whatever value the element held.
                if (this.Name == "IBCS" || this.Name == "IBCS Light")
                {
                    this.differenceDeviationShape = DifferenceDeviationShape.Line;
                }
                else
                {
                    this.differenceDeviationShape = DifferenceDeviationShape.ArrowOpen;
                }
            }

            var version2 = new Migration.Version("2.0.0");
            if (styleVersion.CompareTo(version2) == -1)
            {
                // Line patterns are set to fixed values per scenario, replacing the stored ones.
                this.actual.linePattern = Scenario.LinePattern.SolidLine;
                this.target.linePattern = Scenario.LinePattern.DoubleLine;
                this.previousYear.linePattern = Scenario.LinePattern.SolidLine;
                this.forecast.linePattern = Scenario.LinePattern.RoundDot;

                // Dash markers become TriangleUp; other shapes are kept.
                if (this.actual.markerShape == Scenario.Shape.Dash) this.actual.markerShape = Scenario.Shape.TriangleUp;
                if (this.target.markerShape == Scenario.Shape.Dash) this.target.markerShape = Scenario.Shape.TriangleUp;
                if (this.forecast.markerShape == Scenario.Shape.Dash) this.forecast.markerShape = Scenario.Shape.TriangleUp;
                if (this.previousYear.markerShape == Scenario.Shape.Dash) this.previousYear.markerShape = Scenario.Shape.TriangleUp;

                // Previous year ends up lighter after this block, because MigratePattern can set
                // lighter but never clears it.
                this.previousYear.lighter = true;

                // Every scenario's fill pattern is remapped once per load, since the 2.0.0 check
                // guards this block.
                MigratePattern(this.actual);
                MigratePattern(this.previousYear);
                MigratePattern(this.forecast);
                MigratePattern(this.target);

            }                        
        }


        /// <summary>
        /// Moves each stored fill pattern one step: Empty becomes WideUpwardDiagonal,
        /// WideUpwardDiagonal becomes DarkUpwardDiagonal, DarkUpwardDiagonal becomes
        /// LightUpwardDiagonal, LightUpwardDiagonal becomes SolidColor, SolidColor stays solid but
        /// is marked lighter, SolidColorLighter becomes Empty, and None is left alone. Example: a
        /// target stored as Empty ends as WideUpwardDiagonal.
        /// </summary>
        private void MigratePattern(Scenario scenario)
        {
            switch(scenario.pattern)
            { 
                case Scenario.Pattern.SolidColor:
                    scenario.SetPattern( Scenario.Pattern.SolidColor);
                    scenario.lighter = true;
                    break;
                case Scenario.Pattern.LightUpwardDiagonal:
                    scenario.SetPattern(Scenario.Pattern.SolidColor);
                    break;
                case Scenario.Pattern.DarkUpwardDiagonal:
                    scenario.SetPattern(Scenario.Pattern.LightUpwardDiagonal);
                    break;
                case Scenario.Pattern.WideUpwardDiagonal:
                    scenario.SetPattern(Scenario.Pattern.DarkUpwardDiagonal);
                    break;
                case Scenario.Pattern.Empty:
                    scenario.SetPattern(Scenario.Pattern.WideUpwardDiagonal);
                    break;
                case Scenario.Pattern.SolidColorLighter:
                    scenario.pattern = Scenario.Pattern.Empty;
                    break;
                case Scenario.Pattern.None:
                    break;
                    
            }
                        
        }

        /// <summary>
        /// Builds an independent style: colors and the listed settings are value copies, each
        /// scenario is rebuilt by CopyScenario, and each font setting goes through its Copy method,
        /// so editing the copy does not change this style. A blank or whitespace argument yields
        /// the current name plus " Copy", so "Corporate" becomes "Corporate Copy"; any other
        /// argument is used as given.
        /// </summary>
        public Style CopyStyle(string newstyleName = "")
        {
            var style = new Style()
            {
                name = string.IsNullOrWhiteSpace(newstyleName) ? this.name + " Copy" : newstyleName,
                neutralColor = this.neutralColor,
                goodColor = this.goodColor,
                badColor = this.badColor,
                positive = this.positive,
                negative = this.negative,
                highlight = this.highlight,
                lineColor = this.lineColor,
                axisColor = this.axisColor,
                markerColor = this.markerColor,
                actual = CopyScenario(this.actual),
                target = CopyScenario(this.target),
                forecast = CopyScenario(this.forecast),
                previousYear = CopyScenario(this.previousYear),
                useVarianceColorsForMarkers = this.useVarianceColorsForMarkers,
                applyToSemanticAxis = this.applyToSemanticAxis,
                applyToChartSeries = this.applyToChartSeries,
                deviationShape = this.deviationShape,
                blackAndWhiteDeviations = this.blackAndWhiteDeviations,
                differenceDeviationShape = this.differenceDeviationShape,
                chartTitleFontSettings = this.chartTitleFontSettings.Copy(),
                reportTitleFontSettings = this.reportTitleFontSettings.Copy(),
                labelsFontSettings = this.labelsFontSettings.Copy(),
                axisFontSettings = this.axisFontSettings.Copy(),
                reportMessageFontSettings = this.reportMessageFontSettings.Copy(),
                commentsFontSettings = this.commentsFontSettings.Copy(),                
                axisWeight = this.axisWeight,                
                markerSize = this.markerSize,
                innerMarkerSize = this.innerMarkerSize,
                adjustMarkerSize = this.adjustMarkerSize,
                useScenariosForFillColor = this.useScenariosForFillColor,
                useScenariosForLineColor = this.useScenariosForLineColor,
                useScenariosForAxisColor = this.useScenariosForAxisColor,
                useScenariosForMarkerColor = this.useScenariosForMarkerColor,
                useCustomSemanticAxisStyle = this.useCustomSemanticAxisStyle,
                italicRelativeLabels = this.italicRelativeLabels
            };

            return style;
        }

        /// <summary>
        /// Makes a fresh Scenario with the same name, color, pattern, border, marker, line and
        /// semantic axis settings and lighter flag. StyleApplicator is rebuilt by PatternFactory
        /// for the source scenario instead of being shared, and aliases gets a new list, so adding
        /// or removing an alias on the copy leaves the original untouched.
        /// </summary>
        private Scenario CopyScenario(Scenario scenario)
        {            
            return new Scenario()
            {
                name = scenario.name,
                color = scenario.color,
                pattern = scenario.pattern,
                StyleApplicator = PatternFactory.GetPattern(scenario),
                border = scenario.border,
                
                markerShape = scenario.markerShape,                

                linePattern = scenario.linePattern,
                lineWeight = scenario.lineWeight,                

                semanticAxisPattern = scenario.semanticAxisPattern,
                semanticAxisWeight = scenario.semanticAxisWeight,
                
                lighter = scenario.lighter,

                aliases = new List<string>(scenario.aliases.ToArray()),
                
            };
        }

        /// <summary>
        /// Writes every setting the XML constructor reads, always including the Fonts element so a
        /// reload takes the per-role font path. Version is what Helpers.GetVersion returns, and on
        /// reload MigrateStyle compares it against 1.8.0 and 2.0.0. Colors are written as ARGB
        /// integers that Color.FromArgb turns back into the same ARGB value, and axisWeight uses
        /// the invariant culture, so 1.5 is written as 1.5 in any locale.
        /// </summary>
        public XElement ToXML()
        {
            return new XElement(STYLE,
                new XElement(NAME, name),
                new XElement(VERSION, Helpers.Helpers.GetVersion()),
                new XElement(NEUTRALCOLOR, neutralColor.ToArgb()),
                new XElement(GOODCOLOR, goodColor.ToArgb()),
                new XElement(BADCOLOR, badColor.ToArgb()), 
                new XElement("Positive", positive.ToArgb()),
                new XElement("Negative", negative.ToArgb()),
                new XElement(HIGHLIGHT, highlight.ToArgb()),
                new XElement(LINECOLOR, lineColor.ToArgb()),
                new XElement(AXISCOLOR, axisColor.ToArgb()),
                new XElement(MARKERCOLOR, markerColor.ToArgb()),                
                new XElement(FONTS,
                    chartTitleFontSettings.ToXML(CHARTTITLEFONT),
                    labelsFontSettings.ToXML(LABELSFONT),
                    axisFontSettings.ToXML(AXISFONT),
                    commentsFontSettings.ToXML(COMMENTSFONT),
                    reportTitleFontSettings.ToXML(REPORTTITLEFONT),
                    reportMessageFontSettings.ToXML(REPORTMESSAGEFONT)
                ),                                   
                new XElement(SCENARIOS,
                    this.actual.ToXML(),
                    this.target.ToXML(),
                    this.forecast.ToXML(),
                    this.previousYear.ToXML()
                ),
                new XElement(APPLYTOSEMANTICAXIS, (int)this.applyToSemanticAxis), // approach 1
                new XElement(APPLYTOCHARTSERIES, this.applyToChartSeries), // approach 2
                new XElement(USEVARIANCECOLORFORMARKERS, this.useVarianceColorsForMarkers),
                new XElement(DEVIATIONSHAPE, (int)this.deviationShape),
                new XElement(BLACKANDWHITEDEVIATIONS, this.blackAndWhiteDeviations),
                new XElement(DIFFERENCEDEVIATIONSHAPE, (int)this.differenceDeviationShape), //new in 1.3.8
                new XElement(AXIS_WEIGHT, this.axisWeight.ToString(CultureInfo.InvariantCulture)), //new in 1.4.1

                new XElement(MARKERSIZE, this.markerSize),
                new XElement(INNER_MARKER_SIZE, this.innerMarkerSize),
                new XElement(ADJUSTMARKERSIZE, this.adjustMarkerSize),
                new XElement(USE_SCENARIOS_FILL_COLOR, this.useScenariosForFillColor),
                new XElement(USE_SCENARIOS_LINE_COLOR, this.useScenariosForLineColor),
                new XElement(USE_SCENARIOS_AXIS_COLOR, this.useScenariosForAxisColor),
                new XElement(USE_SCENARIOS_MARKER_COLOR, this.useScenariosForMarkerColor),
                new XElement(USE_CUSTOM_SEMANTIC_AXIS_STYLE, this.useCustomSemanticAxisStyle),
                new XElement(ITALIC_RELATIVE_LABELS, this.italicRelativeLabels));
        }

        /// <summary>
        /// Uses the Font type converter with the invariant culture, so the text does not depend on
        /// the current locale and ConvertStringToFont can read it back.
        /// </summary>
        public static string ConvertFontToString(Font font)
        {
            var fc = TypeDescriptor.GetConverter(typeof(Font));
            return fc.ConvertToString(null, CultureInfo.InvariantCulture, font);
        }

        /// <summary>
        /// Reverse of ConvertFontToString; LoadFonts uses it for the single Font element when there
        /// is no Fonts element.
        /// </summary>
        public static Font ConvertStringToFont(string fontString)
        {
            var fc = TypeDescriptor.GetConverter(typeof(Font));
            return (Font)fc.ConvertFromString(null, CultureInfo.InvariantCulture, fontString);
        }

        /// <summary>
        /// Resolves a scenario's semantic axis color. With useScenariosForAxisColor set, the
        /// scenario's own color wins and lighter is ignored; otherwise axisColor is used, passed
        /// through StyleHelpers.GetLighterColor when the scenario is lighter. Example: after
        /// migration below 2.0.0, previousYear is lighter, so PreviousYearSemanticAxisColor is the
        /// lightened axisColor, while ActualSemanticAxisColor is axisColor itself unless actual is
        /// also lighter.
        /// </summary>
        public Color GetScenarioSemanticAxisColor(Scenario scenario)
        {
            if (this.useScenariosForAxisColor) return scenario.color;
            else
            {
                if (!scenario.lighter) return axisColor;
                else
                {
                    return StyleHelpers.GetLighterColor(axisColor);
                }
            }
        }

        /// <summary>
        /// Shortcuts that resolve the color for each of the four scenarios held by this style.
        /// </summary>
        public Color ActualSemanticAxisColor => GetScenarioSemanticAxisColor(this.actual);
        public Color PreviousYearSemanticAxisColor => GetScenarioSemanticAxisColor(this.previousYear);
        public Color ForecastSemanticAxisColor => GetScenarioSemanticAxisColor(this.forecast);
        public Color TargetSemanticAxisColor => GetScenarioSemanticAxisColor(this.target);

        /// <summary>
        /// Same rule as the semantic axis color, but based on lineColor and
        /// useScenariosForLineColor.
        /// </summary>
        private Color GetScenarioLineColor(Scenario scenario)
        {
            if (this.useScenariosForLineColor) return scenario.color;
            else
            {
                if (false == scenario.lighter) return lineColor;
                else
                {
                    return StyleHelpers.GetLighterColor(lineColor);
                }
            }
        }

        public Color ActualLineColor => GetScenarioLineColor(this.actual);
        public Color PreviousYearLineColor => GetScenarioLineColor(this.previousYear);
        public Color TargetLineColor => GetScenarioLineColor(this.target);
        public Color ForecastLineColor => GetScenarioLineColor(this.forecast);

        /// <summary>
        /// Same rule, based on neutralColor and useScenariosForFillColor, so without the flag every
        /// scenario's fill is neutralColor or its lighter form, and goodColor and badColor play no
        /// part here.
        /// </summary>
        public Color GetScenarioFillColor(Scenario scenario)
        {
            if (this.useScenariosForFillColor) return scenario.color;
            else
            {
                if (false == scenario.lighter) return neutralColor;
                else
                {
                    return StyleHelpers.GetLighterColor(neutralColor);
                }
            }
        }

        public Color ActualFillColor => GetScenarioFillColor(this.actual);
        public Color PreviousYearFillColor => GetScenarioFillColor(this.previousYear);
        public Color TargetFillColor => GetScenarioFillColor(this.target);
        public Color ForecastFillColor => GetScenarioFillColor(this.forecast);

        /// <summary>
        /// Returns the scenario's own shape; no style-wide setting overrides it.
        /// </summary>
        public Scenario.Shape GetScenarioMarkerShape(Scenario scenario)
        {
            return scenario.markerShape;
        }

        /// <summary>
        /// Same rule, based on markerColor and useScenariosForMarkerColor.
        /// </summary>
        public Color GetScenarioMarkerColor(Scenario scenario)
        {
            if (this.useScenariosForMarkerColor) return scenario.color;
            else
            {
                if (false == scenario.lighter) return this.markerColor;
                else
                {
                    return StyleHelpers.GetLighterColor(this.markerColor);
                }
            }
        }

        public Color ActualMarkerColor => GetScenarioMarkerColor(this.actual);
        public Color PreviousYearMarkerColor => GetScenarioMarkerColor(this.previousYear);
        public Color TargetMarkerColor => GetScenarioMarkerColor(this.target);
        public Color ForecastMarkerColor => GetScenarioMarkerColor(this.forecast);

        /// <summary>
        /// With useCustomSemanticAxisStyle off, the axis reuses the scenario's series lineWeight,
        /// so changing that weight also changes the axis; with it on, semanticAxisWeight is used.
        /// </summary>
        public float GetSemanticAxisWeight(Scenario scenario)
        {
            if (this.useCustomSemanticAxisStyle)
            {
                return scenario.semanticAxisWeight;
            }
            else
            {
                return scenario.lineWeight;
            }
        }

        /// <summary>
        /// Pattern counterpart of GetSemanticAxisWeight, choosing between semanticAxisPattern and
        /// linePattern by the same flag.
        /// </summary>
        public Scenario.LinePattern GetSemanticAxisPattern(Scenario scenario)
        {
            if (this.useCustomSemanticAxisStyle)
            {
                return scenario.semanticAxisPattern; 
            }
            else
            {
                return scenario.linePattern;
            }
        }
    }
}
