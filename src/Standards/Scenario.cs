using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using MimeRo.Helpers;
using MimeRo.Standards.Pattern;

namespace MimeRo.Standards
{    
    /// <summary>
    /// Represents styling for actual, forecast and quote scenario data
    /// </summary>
    public class Scenario
    {
        /// <summary>
        /// Possible fill patterns
        /// </summary>
        public enum Pattern
        {
            /// <summary>
            /// With None at -1, SolidColor is 0, so an unset pattern field defaults to SolidColor.
            /// </summary>
            None = -1,

            SolidColor,

            LightUpwardDiagonal,

            DarkUpwardDiagonal,

            WideUpwardDiagonal,

            Empty,

            SolidColorLighter
        }

        /// <summary>
        /// Possible marker shapes
        /// </summary>
        public enum Shape
        {
            Circle,

            Rhombus,

            Square,

            TriangleUp,

            Dash
        }

        /// <summary>
        /// Possible line patterns
        /// </summary>
        public enum LinePattern
        {
            SolidLine,

            DoubleLine,

            RoundDot,

            SquareDot,

            DashLine
        }

        /// <summary>
        /// Internal XML tags
        /// </summary>
        private const string COLOR = "Color";
        private const string PATTERN = "Pattern";
        private const string BORDER = "Border";
        private const string SHAPE = "Shape";
        private const string LIGHTER = "Lighter";
        private const string ALIASES = "Aliases";
        private const string ALIAS = "Alias";
        private const string LINE_PATTERN = "LinePattern";
        private const string LINE_WEIGHT = "LineWeight";
        private const string SEMANTIC_AXIS_PATTERN = "SemanticAxisPattern";
        private const string SEMANTIC_AXIS_WEIGHT = "SemanticAxisWeight";

        /// <summary>
        /// Scenario name (scenario key from the properties file)
        /// </summary>
        public string name;
        /// <summary>
        /// Pattern used to fill data for this scenario
        /// </summary>
        public Pattern pattern;
        /// <summary>
        /// Helper class for applying patterns
        /// </summary>
        public StyleApplicator StyleApplicator;
        /// <summary>
        /// Border for filled shapes, 0 - not set
        /// </summary>
        public float border;
        /// <summary>
        /// Scenario color scheme
        /// </summary>
        public Color color;
        /// <summary>
        /// Possible column aliases for scenario
        /// </summary>
        public List<string> aliases;
        /// <summary>
        /// Marker shape for line charts
        /// </summary>
        public Shape markerShape;
        /// <summary>
        /// Line pattern for line charts
        /// </summary>
        public LinePattern linePattern;
        /// <summary>
        /// Line weight
        /// </summary>
        public float lineWeight;
        /// <summary>
        /// Lighten color flag, ie. actual = dark => forecast = light
        /// </summary>
        public bool lighter;
        /// <summary>
        /// Pattern for Semantic Axis lines
        /// </summary>
        public LinePattern semanticAxisPattern;
        /// <summary>
        /// Weight for Semantic Axis lines
        /// </summary>
        public float semanticAxisWeight;

        /// <summary>
        /// Creates empty scenario
        /// </summary>
        public Scenario()
        {
        }

        /// <summary>
        /// Loads or creates pattern for datasheet formatting
        /// </summary>
        /// <param name="name">Scenario name</param>
        /// <param name="scenario">element with required settings</param>
        public Scenario(string name, XElement scenario)
        {
            this.name = name;

            // When the element is missing, -1 is used, which as ARGB 0xFFFFFFFF is opaque white.
            color = Color.FromArgb(XMLHelpers.GetIntValue(scenario, COLOR, -1));

            this.lighter = XMLHelpers.GetBoolValue(scenario, LIGHTER, false);

            // GetPatternFromIndex also builds StyleApplicator from this object. At that moment
            // color and lighter already hold loaded values, but border, markerShape, the line
            // settings and aliases still hold their defaults.
            GetPatternFromIndex(XMLHelpers.GetIntValue(scenario, PATTERN, (int)Standards.Scenario.Pattern.None));

            border = XMLHelpers.GetFloatValue(scenario, BORDER, 0f);
            // The cast does not check the range. A missing Shape leaves markerShape at -1, which
            // matches no Shape member, and ToXML writes -1 back.
            markerShape = (Standards.Scenario.Shape)XMLHelpers.GetIntValue(scenario, SHAPE, -1);

            // The Aliases element must be present, because Element returns null when it is absent.
            // Blank aliases are dropped and duplicates are kept.
            var settings = scenario.Element(ALIASES).Elements();
            aliases = new List<string>();
            foreach (var alias in settings)
            {
                if (!string.IsNullOrWhiteSpace(alias.Value))
                {
                    this.aliases.Add(alias.Value);
                }
            }

            // Unlike the fill pattern, any integer is accepted here without checking.
            linePattern = (Standards.Scenario.LinePattern)XMLHelpers.GetIntValue(scenario, LINE_PATTERN, (int)Standards.Scenario.LinePattern.SolidLine);
            lineWeight = XMLHelpers.GetFloatValue(scenario, LINE_WEIGHT, 2.5f);

            semanticAxisPattern = (Standards.Scenario.LinePattern)XMLHelpers.GetIntValue(scenario, SEMANTIC_AXIS_PATTERN, (int)Standards.Scenario.LinePattern.SolidLine);
            semanticAxisWeight = XMLHelpers.GetFloatValue(scenario, SEMANTIC_AXIS_WEIGHT, 3f);

        }
        /// <summary>
        /// Creates plain pattern
        /// </summary>
        /// <param name="name">Pattern name</param>
        public Scenario(string name)
        {
            // Only the name is set here. The aliases list stays null and StyleApplicator is not
            // built, so ToXML fails until aliases is assigned.
            this.name = name;
        }

        /// <summary>
        /// Outputs pattern for store in the properties file
        /// </summary>
        /// <returns>XML for pattern</returns>
        public XElement ToXML()
        {
 
            // The scenario name becomes the element name, so it must be a valid XML name, or XName
            // conversion throws.
            var xml = new XElement(name,
                                  new XElement(COLOR, color.ToArgb()),
                                  new XElement(PATTERN, (int) pattern),
                                  new XElement(BORDER, border.ToString(CultureInfo.InvariantCulture)),
                                  new XElement(SHAPE, (int) markerShape),
                                  new XElement(LIGHTER, lighter),
                                  new XElement(LINE_PATTERN, (int)linePattern),
                                  new XElement(LINE_WEIGHT, lineWeight.ToString(CultureInfo.InvariantCulture)),
                                  new XElement(SEMANTIC_AXIS_PATTERN, (int)semanticAxisPattern),
                                  new XElement(SEMANTIC_AXIS_WEIGHT, semanticAxisWeight.ToString(CultureInfo.InvariantCulture)),
                                  GetAliasesXML());
            return xml;
        }
        
        /// <summary>
        /// Blank aliases are skipped here as well, matching what the loading constructor keeps.
        /// </summary>
        private XElement GetAliasesXML()
        {
            var xml = new XElement(ALIASES);
            foreach (var alias in aliases)
            {
                if (!string.IsNullOrWhiteSpace(alias))
                {
                    xml.Add(new XElement(ALIAS, alias));
                }
            }
            return xml;
        }

        /// <summary>
        /// Sets pattern and pattern applicator
        /// </summary>
        /// <param name="newPattern">new pattern</param>
        public void SetPattern(Pattern newPattern)
        {
            pattern = newPattern;
            // The applicator is rebuilt on every pattern change. Assigning the pattern field
            // directly leaves StyleApplicator matching the previous pattern.
            StyleApplicator = PatternFactory.GetPattern(this);
        }

        /// <summary>
        /// Sets pattern from numeric int value representation
        /// </summary>
        /// <param name="newPatternIndex">index of new pattern</param>
        public void GetPatternFromIndex(int newPatternIndex)
        {
            // An index that is not a defined Pattern falls back to Empty, not None. For example, 7
            // gives Empty and -1 gives None.
            Pattern pat = Pattern.Empty;
            if (Enum.IsDefined(typeof(Pattern), newPatternIndex))
            {
                pat = (Pattern)newPatternIndex;
            }
            SetPattern(pat);
        }
    }
}
