/*
 * Persists, loads and builds the add-in's chart styles, and supplies the WPF swatches, colour
 * arithmetic and Excel enum mappings used to show and apply them. LoadStyleFile picks the styles
 * file, preferring the install folder copy when present. It imports that file only if its Version
 * passes the check against 1.0.5, and otherwise falls back to the built-in presets from
 * GenerateDefaultStyles, where IBCS is built first and every other preset is a CopyStyle of it
 * with overrides. SaveStyles writes AddinModule.CurrentInstance.Styles to the local application
 * data folder, then removes an install folder copy if both exist, so the next load reads the saved
 * file. SaveStyles and TryToDeleteShape log any exception they catch instead of rethrowing, and
 * LoadStyleFile does the same for failures while reading the file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using MimeRo.Logging;
using MimeRo.Migration;
using MimeRo.Standards;
using MimeRo.Standards.Pattern;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;
using Font = System.Drawing.Font;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Scenario = MimeRo.Standards.Scenario;
using Shape = MimeRo.Standards.Scenario.Shape;
using Style = MimeRo.Standards.Style;
using Version = MimeRo.Migration.Version;

namespace MimeRo.Helpers
{
    /// <summary>
    /// Static helpers only; the only shared in-memory state they read is
    /// AddinModule.CurrentInstance, through its Styles list and its DefaultStyle.
    /// </summary>
    internal class StyleHelpers
    {
        /// <summary>
        /// One file name shared by the install folder copy and the local application data copy;
        /// GetStyleFileLocation, SaveStyles and DeleteStylesInInstallFolder each combine it with
        /// those folders, so changing it moves both locations at once.
        /// </summary>
        private const string stylesFileName = "Styles.xml";

        /// <summary>
        /// Builds a WPF brush from a System.Drawing colour with red and blue exchanged: the brush's
        /// red comes from color.B and its blue from color.R, while alpha and green stay in place.
        /// For example (A 255, R 0, G 0, B 255) gives a brush colour of R 255, G 0, B 0.
        /// ConvertBrushToColor applies the same exchange back, so the pair round-trips except for
        /// alpha.
        /// </summary>
        public static System.Windows.Media.Brush ConvertColorToBrush(System.Drawing.Color color)
        {
            return new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.B, color.G, color.R));
        }


        /// <summary>
        /// Reverses the exchange made by ConvertColorToBrush: the result's red is the brush's blue
        /// and its blue is the brush's red. The three-argument FromArgb sets alpha to 255, so any
        /// transparency in the brush is dropped. The brush must be a SolidColorBrush; any other
        /// brush type makes the cast throw, and a null brush fails when its Color is read.
        /// </summary>
        public static System.Drawing.Color ConvertBrushToColor(System.Windows.Media.Brush brush)
        {
            return System.Drawing.Color.FromArgb(((SolidColorBrush)brush).Color.B, ((SolidColorBrush)brush).Color.G,
                ((SolidColorBrush)brush).Color.R);
        }

        /// <summary>
        /// Unlike ConvertBrushToColor, keeps every channel in its own place, keeps alpha and does
        /// not throw for other brushes: gradients, image brushes and null all fall through to
        /// black.
        /// </summary>
        public static System.Drawing.Color ConvertBrushToColor2(System.Windows.Media.Brush brush)
        {
            if (brush is SolidColorBrush)
            {
                SolidColorBrush solidBrush = (SolidColorBrush)brush;
                return System.Drawing.Color.FromArgb(solidBrush.Color.A, solidBrush.Color.R, solidBrush.Color.G, solidBrush.Color.B);
            }

            return System.Drawing.Color.Black;
        }

        /// <summary>
        /// Writes the in-memory style list to Styles.xml in the local application data folder. The
        /// document is a Styles root holding a Version element with the add-in version, followed by
        /// one element per style from Style.ToXML. Any exception, from the folder lookup through
        /// the final move, is logged and swallowed, so callers get no signal that the save failed.
        /// </summary>
        public static void SaveStyles()
        {
            try
            {

                string localAppDataFolder = FilesystemHelpers.GetLocalAppDataFolderForAddin();
          
                string stylesFilepath = Path.Combine(localAppDataFolder, stylesFileName);

                // The folder may not exist yet on a first save, and the temporary file below
                // cannot be created without it.
                if (!Directory.Exists(localAppDataFolder))
                {
                    Directory.CreateDirectory(localAppDataFolder);
                }

                XElement stylesList = new XElement("Styles");
                // The version goes first; on the next load ShouldImportStyles reads it back to
                // decide whether the saved styles are used at all.
                XElement versionElement = new XElement("Version") { Value = Helpers.GetVersion() };
                stylesList.Add(versionElement);
                // The order of the in-memory list is the order on disk and, through LoadStyleFile,
                // the order after the next load.
                foreach (Style style in AddinModule.CurrentInstance.Styles)
                    stylesList.Add(style.ToXML());
                string tempStylesFilepath = stylesFilepath + ".tmp";
                // UTF8Encoding(false) writes UTF-8 without a byte order mark. The using block
                // closes the writer, releasing the temporary file before it is moved below.
                using (XmlTextWriter writer = new XmlTextWriter(tempStylesFilepath, new System.Text.UTF8Encoding(false)))
                {
                    stylesList.Save(writer);
                }

                // The old file is removed only after the new one has been written in full, so a
                // failed write leaves the previous styles file in place.
                if (File.Exists(stylesFilepath))
                {
                    File.Delete(stylesFilepath);
                }
                // File.Move throws when the destination already exists, which is why the old file
                // is deleted just above.
                File.Move(tempStylesFilepath, stylesFilepath);
                // Runs only after the move has succeeded, so the install folder copy is removed
                // only once a local copy is in place.
                DeleteStylesInInstallFolder();
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));
            }
        }

        /// <summary>
        /// GetStyleFileLocation prefers the install folder copy whenever it exists, so that copy
        /// would shadow a saved local file on every later load; deleting it here lets the saved
        /// file be found. The path comparison stops the method from deleting the one file when both
        /// folders resolve to the same place. The check on the local file stops it from deleting
        /// the only copy on disk.
        /// </summary>
        private static void DeleteStylesInInstallFolder()
        {
            string installDirectoryStylesFile = Path.Combine(
                            FilesystemHelpers.GetInstallDirectoryPath(),
                            stylesFileName);
            string localAppDataStylesFile = Path.Combine(
                FilesystemHelpers.GetLocalAppDataFolderForAddin(),
                stylesFileName);
            if (installDirectoryStylesFile != localAppDataStylesFile && File.Exists(installDirectoryStylesFile) && File.Exists(localAppDataStylesFile))
            {
                File.Delete(installDirectoryStylesFile);
            }
        }

        /// <summary>
        /// Returns the styles to use at start-up. If ShouldImportStyles accepts the file, every
        /// Style element anywhere under the root (Descendants, not only direct children) becomes a
        /// Style; otherwise the seven built-in presets are returned. A file that exists but fails
        /// the OverwriteOlderVersion check is not read at all, and the defaults take its place.
        /// </summary>
        public static ObservableCollection<Style> LoadStyleFile()
        {
            ObservableCollection<Style> styles = new ObservableCollection<Style>();
            // Resolved outside the try, so an exception from the folder lookups reaches the caller
            // instead of being logged.
            string stylesFileLocation = GetStyleFileLocation();
            try
            {
                if (ShouldImportStyles(stylesFileLocation))
                {
                    XElement stylesXml = XElement.Load(stylesFileLocation);
                    // Each Style is built by its XML constructor; if one throws, the styles
                    // already added stay in the list and the catch below decides whether defaults
                    // are needed.
                    foreach (XElement styleElement in stylesXml.Descendants("Style"))
                        styles.Add(new Style(styleElement));
                }
                else
                    GenerateDefaultStyles(styles);
            }
            catch (Exception ex)
            {
                // A failure part-way through keeps the styles already parsed and adds no defaults
                // on top of them. The list falls back to the presets only when nothing was read,
                // so a caught exception cannot leave it empty.
                if(styles.Count == 0)
                    GenerateDefaultStyles(styles);
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));
            }

            return styles;
        }

        /// <summary>
        /// Looks the name up among freshly built presets, not the user's current list, so it
        /// returns the original preset even after the user has edited a style of that name. Each
        /// call rebuilds all seven presets. The match is exact and case-sensitive; null, empty or
        /// unknown names return null.
        /// </summary>
        public static Style GetDefaultStyleByName(string styleName)
        {
            if (!string.IsNullOrEmpty(styleName))
            {
                ObservableCollection<Style> styles = new ObservableCollection<Style>();
                GenerateDefaultStyles(styles);
                return styles.FirstOrDefault(style => style.Name == styleName);
            }

            return null;
        }

        /// <summary>
        /// Uses the same freshly built preset list as GetDefaultStyleByName, so only the seven
        /// names made by GenerateDefaultStyles count: for example "Eco" is true while "eco" is
        /// false.
        /// </summary>
        public static bool IsDefaultStyle(string styleName)
        {
            if (!string.IsNullOrEmpty(styleName))
            {
                ObservableCollection<Style> styles = new ObservableCollection<Style>();
                GenerateDefaultStyles(styles);
                return styles.Any(style => style.Name == styleName);
            }

            return false;
        }
        
        /// <summary>
        /// The install folder copy wins whenever it exists. Otherwise the local application data
        /// path is returned whether or not a file is there, and ShouldImportStyles handles the
        /// missing case.
        /// </summary>
        private static string GetStyleFileLocation()
        {

            string styleLocationInInstall = Path.Combine(
                            FilesystemHelpers.GetInstallDirectoryPath(),
                            stylesFileName);

            if (File.Exists(styleLocationInInstall))
            {
                return styleLocationInInstall;
            }

            return Path.Combine(
                            FilesystemHelpers.GetLocalAppDataFolderForAddin(),
                            stylesFileName);

        }


        /// <summary>
        /// Builds the IBCS preset first because each of the other six presets is created from it
        /// with CopyStyle. The presets are added in this order: Zebra, Zebra Dark, IBCS, IBCS
        /// Light, Eco, B&amp;W Printer, Colorblind-safe. The same ibcsStyle object is passed to
        /// each Create method and is itself placed in the list.
        /// </summary>
        private static void GenerateDefaultStyles(ObservableCollection<Style> styles)
        {
            Style ibcsStyle = CreateIBCSStyle();
            styles.Add(CreateZebraStyle(ibcsStyle));
            styles.Add(CreateZebraDarkStyle(ibcsStyle));
            styles.Add(ibcsStyle);
            styles.Add(CreateIBCSLightStyle(ibcsStyle));
            styles.Add(CreateEcoStyle(ibcsStyle));
            styles.Add(CreateBWStyle(ibcsStyle));
            styles.Add(CreateColorblindStyle(ibcsStyle));
        }

        /// <summary>
        /// Returns true only when the file exists and OverwriteOlderVersion reports false for its
        /// Version value. Exceptions while building or comparing that version are logged and turn
        /// into false, so LoadStyleFile uses the defaults.
        /// </summary>
        private static bool ShouldImportStyles(string stylesFileLocation)
        {
            if (File.Exists(stylesFileLocation))
            {
                // Loaded outside the inner try, so malformed XML is not logged here. It propagates
                // instead to LoadStyleFile, which logs it and, with nothing parsed yet, falls back
                // to the defaults.
                XElement stylesXml = XElement.Load(stylesFileLocation);
                try
                {
                    if (!OverwriteOlderVersion(new Version(XMLHelpers.GetStringValue(stylesXml, "Version", ""))))
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));
                    return false;
                }
            }
            return false;

        }

        /// <summary>
        /// Compares the file's version with the fixed threshold 1.0.5 through Version.NewerThan; a
        /// true result makes ShouldImportStyles reject the file so the built-in presets replace it.
        /// Changing this threshold changes which saved style files are discarded on load.
        /// </summary>
        private static bool OverwriteOlderVersion(Version styleVersion)
        {
            Version zebraVersion = new Version("1.0.5");
            
            return zebraVersion.NewerThan(styleVersion);
        }

        /// <summary>
        /// Builds the base preset that every other default preset copies. Fields that depend on
        /// other fields of the same object, such as lineColor and markerColor taken from
        /// actual.color, are set after the object initializer because an initializer cannot read
        /// the object it is building.
        /// </summary>
        private static Style CreateIBCSStyle()
        {
            Style ibcsTemplate = new Style
            {
                Name = "IBCS",
                neutralColor = System.Drawing.Color.Black,   // Black
                goodColor = System.Drawing.Color.FromArgb(191, 191, 191),   // 25% Gray
                badColor = System.Drawing.Color.FromArgb(156, 156, 156),
                positive = System.Drawing.Color.FromArgb(0, 180, 140),
                negative = System.Drawing.Color.FromArgb(0, 0, 255),
                highlight = System.Drawing.Color.FromArgb(255, 100, 0),    // Orange
                actual = new Scenario
                {
                    name = "Actual",
                    color = System.Drawing.Color.FromArgb(0, 0, 0),   // Black
                    pattern = Scenario.Pattern.SolidColor,
                    border = 0.00f,
                    aliases = new List<string> { "AC", "ACT", "ACTUAL", "IST" },
                    markerShape = Shape.Square,
                    lighter = false,
                    linePattern = Scenario.LinePattern.SolidLine,
                    lineWeight = 2.5f,
                    semanticAxisWeight = 3f,
                    semanticAxisPattern = Scenario.LinePattern.SolidLine
                },
                target = new Scenario
                {
                    name = "Target",
                    color = System.Drawing.Color.FromArgb(0, 0, 0),
                    pattern = Scenario.Pattern.Empty,
                    border = 1.00f,
                    aliases = new List<string> { "BU", "BUD", "TGT", "PLAN", "PL", "BP", "BUDGET" },
                    markerShape = Shape.Square,
                    lighter = false,
                    linePattern = Scenario.LinePattern.SolidLine,
                    lineWeight = 2.5f,
                    semanticAxisWeight = 3f,
                    semanticAxisPattern = Scenario.LinePattern.DoubleLine
                },
                forecast = new Scenario
                {
                    name = "Forecast",
                    color = System.Drawing.Color.FromArgb(0, 0, 0),   // Black
                    pattern = Scenario.Pattern.WideUpwardDiagonal,
                    border = 0.25f,
                    aliases = new List<string> { "FC", "LE", "RE" },
                    markerShape = Shape.Square,
                    lighter = false,
                    linePattern = Scenario.LinePattern.SolidLine,
                    lineWeight = 2.5f,
                    semanticAxisWeight = 3f,
                    semanticAxisPattern = Scenario.LinePattern.SquareDot
                },
                previousYear = new Scenario
                {
                    name = "PreviousYear",
                    color = System.Drawing.Color.FromArgb(128, 128, 128),    // Gray
                    pattern = Scenario.Pattern.SolidColor,
                    border = 0.00f,
                    aliases = new List<string> { "PY", "LY", "VJ" },
                    markerShape = Shape.Square,
                    lighter = true,
                    linePattern = Scenario.LinePattern.SolidLine,
                    lineWeight = 2.5f,
                    semanticAxisWeight = 3f,
                    semanticAxisPattern = Scenario.LinePattern.SolidLine
                },
                applyToSemanticAxis = ApplyToSemanticAxis.Color,
                useVarianceColorsForMarkers = false,
                applyToChartSeries = true,
                deviationShape = DeviationShapes.HalfBlock,
                blackAndWhiteDeviations = false,
                differenceDeviationShape = DifferenceDeviationShape.Line,
                markerSize = 7,
                innerMarkerSize = 7,
                axisWeight = 1,
                adjustMarkerSize = true,
                useCustomSemanticAxisStyle = true,
                italicRelativeLabels = true,
            };
            // Line and marker colours follow the actual scenario's colour, which is black in this
            // preset.
            ibcsTemplate.lineColor = ibcsTemplate.actual.color;
            ibcsTemplate.axisColor = System.Drawing.Color.FromArgb(30, 30, 30);    // Dark Gray
            ibcsTemplate.markerColor = ibcsTemplate.actual.color;
            // PatternFactory.GetPattern receives each scenario only after its pattern, colour and
            // border are set in the initializer, so these assignments must stay below it.
            ibcsTemplate.previousYear.StyleApplicator =
                PatternFactory.GetPattern(ibcsTemplate.previousYear);
            ibcsTemplate.actual.StyleApplicator =
                PatternFactory.GetPattern(ibcsTemplate.actual);
            ibcsTemplate.forecast.StyleApplicator =
                PatternFactory.GetPattern(ibcsTemplate.forecast);
            ibcsTemplate.target.StyleApplicator =
                PatternFactory.GetPattern(ibcsTemplate.target);
            // IBCS names Arial directly, while the presets that call SetDefaultFontSettings again
            // pass Style.DEFAULT_FONT_NAME; all of them build the Font at size 10 and pass the
            // Style default section sizes.
            SetDefaultFontSettings(ibcsTemplate,new Font("Arial", 10), Style.DEFAULT_CHART_TITLE_FONT_SIZE, Style.DEFAULT_LABELS_FONT_SIZE, Style.DEFAULT_REPORT_TITLE_FONT_SIZE);
            return ibcsTemplate;
        }

        /// <summary>
        /// Replaces all six font settings of the style with black settings built from one Font. The
        /// chart title uses sectionTitleFontSize; labels, axis and comments share labelsFontSize;
        /// report title and report message share reportTitleFontSize. Each size is passed to
        /// FontSettings alongside the Font, whose own size is set by the caller.
        /// </summary>
        public static void SetDefaultFontSettings(Style style, Font font, int sectionTitleFontSize, int labelsFontSize, int reportTitleFontSize)
        {
            style.chartTitleFontSettings = new FontSettings(font, sectionTitleFontSize, false, false, System.Drawing.Color.Black);
            style.labelsFontSettings = new FontSettings(font, labelsFontSize, false, false, System.Drawing.Color.Black);
            style.axisFontSettings = new FontSettings(font, labelsFontSize, false, false, System.Drawing.Color.Black);
            style.commentsFontSettings = new FontSettings(font, labelsFontSize, false, false, System.Drawing.Color.Black);
            style.reportTitleFontSettings = new FontSettings(font, reportTitleFontSize, false, false, System.Drawing.Color.Black);
            style.reportMessageFontSettings = new FontSettings(font, reportTitleFontSize, false, false, System.Drawing.Color.Black);
        }

        /// <summary>
        /// Copies the IBCS preset and changes its name and its neutral, good and bad colours.
        /// Actual stays black, so the line and marker colours reassigned here come out black as in
        /// the base.
        /// </summary>
        private static Style CreateIBCSLightStyle(Style style)
        {
            Style ibcsLightTemplate = style.CopyStyle("");
            ibcsLightTemplate.Name = "IBCS Light";
            ibcsLightTemplate.goodColor = System.Drawing.Color.FromArgb(191, 191, 191);
            ibcsLightTemplate.badColor = System.Drawing.Color.FromArgb(64, 64, 64);
            ibcsLightTemplate.neutralColor = System.Drawing.Color.FromArgb(128, 128, 128);
            ibcsLightTemplate.lineColor = ibcsLightTemplate.actual.color;
            ibcsLightTemplate.markerColor = ibcsLightTemplate.actual.color;
            ibcsLightTemplate.target.border = 1;
            return ibcsLightTemplate;
        }

        /// <summary>
        /// Same overrides as CreateZebraStyle with (64, 64, 64) scenario colours and its own
        /// variance colours. Every scenario marker becomes a circle, deviations use arrows, inner
        /// markers shrink to 5, forecasts are dotted and targets double-lined.
        /// </summary>
        private static Style CreateZebraDarkStyle(Style style)
        {
            Style zebraDarkTemplate = style.CopyStyle("");
            zebraDarkTemplate.Name = "Zebra Dark";
            zebraDarkTemplate.neutralColor = System.Drawing.Color.FromArgb(64, 64, 64);
            zebraDarkTemplate.goodColor = System.Drawing.Color.FromArgb(200, 221, 222);
            zebraDarkTemplate.badColor = System.Drawing.Color.FromArgb(156, 156, 156);
            zebraDarkTemplate.positive = System.Drawing.Color.FromArgb(0, 218, 156);
            zebraDarkTemplate.negative = System.Drawing.Color.FromArgb(0, 0, 255);
            zebraDarkTemplate.highlight = System.Drawing.Color.FromArgb(192, 112, 0);
            zebraDarkTemplate.actual.color = System.Drawing.Color.FromArgb(64, 64, 64);
            zebraDarkTemplate.actual.markerShape = Shape.Circle;
            zebraDarkTemplate.target.color = System.Drawing.Color.FromArgb(64, 64, 64);
            zebraDarkTemplate.target.markerShape = Shape.Circle;
            zebraDarkTemplate.target.border = 1.0f;
            zebraDarkTemplate.forecast.color = System.Drawing.Color.FromArgb(64, 64, 64);
            zebraDarkTemplate.forecast.markerShape = Shape.Circle;
            zebraDarkTemplate.previousYear.color = System.Drawing.Color.FromArgb(166, 166, 166);    // Gray
            zebraDarkTemplate.previousYear.markerShape = Shape.Circle;
            zebraDarkTemplate.deviationShape = DeviationShapes.PentagonArrow;
            zebraDarkTemplate.differenceDeviationShape = DifferenceDeviationShape.ArrowOpen;
            SetDefaultFontSettings(zebraDarkTemplate,new Font(Style.DEFAULT_FONT_NAME, 10), Style.DEFAULT_CHART_TITLE_FONT_SIZE, Style.DEFAULT_LABELS_FONT_SIZE, Style.DEFAULT_REPORT_TITLE_FONT_SIZE);
            // Set after actual.color changes above, so lines and markers take the new (64, 64,
            // 64). Moving these two lines earlier would leave them at the value carried over from
            // the copied style.
            zebraDarkTemplate.lineColor = zebraDarkTemplate.actual.color;
            zebraDarkTemplate.markerColor = zebraDarkTemplate.actual.color;
            zebraDarkTemplate.innerMarkerSize = 5;
            // Turns off the custom semantic axis style that the IBCS base turns on.
            zebraDarkTemplate.useCustomSemanticAxisStyle = false;
            zebraDarkTemplate.forecast.linePattern = Scenario.LinePattern.RoundDot;
            zebraDarkTemplate.target.linePattern = Scenario.LinePattern.DoubleLine;
            zebraDarkTemplate.forecast.semanticAxisPattern = Scenario.LinePattern.RoundDot;
            return zebraDarkTemplate;
        }

        /// <summary>
        /// Zebra preset, first in the default list. It uses (200, 221, 222) for neutral and good,
        /// (30, 30, 30) for every scenario except previous year, circle markers, pentagon arrows
        /// for deviations and open arrows for difference deviations.
        /// </summary>
        private static Style CreateZebraStyle(Style style)
        {
            Style zebraTemplate = style.CopyStyle("");
            zebraTemplate.Name = "Zebra";
            zebraTemplate.neutralColor = System.Drawing.Color.FromArgb(200, 221, 222);
            zebraTemplate.goodColor = System.Drawing.Color.FromArgb(200, 221, 222);
            zebraTemplate.badColor = System.Drawing.Color.FromArgb(78, 91, 92);
            zebraTemplate.positive = System.Drawing.Color.FromArgb(0, 202, 122);
            zebraTemplate.negative = System.Drawing.Color.FromArgb(0, 0, 255);
            zebraTemplate.highlight = System.Drawing.Color.FromArgb(0, 0, 0);
            zebraTemplate.actual.color = System.Drawing.Color.FromArgb(30, 30, 30);
            zebraTemplate.actual.markerShape = Shape.Circle;
            zebraTemplate.target.color = System.Drawing.Color.FromArgb(30, 30, 30);
            zebraTemplate.target.markerShape = Shape.Circle;
            // Zebra, Eco, Colorblind-safe and B&W Printer use a 1.5 target border, against 1 in
            // IBCS.
            zebraTemplate.target.border = 1.5f;
            zebraTemplate.forecast.color = System.Drawing.Color.FromArgb(30, 30, 30);
            zebraTemplate.forecast.markerShape = Shape.Circle;
            zebraTemplate.previousYear.color = System.Drawing.Color.FromArgb(166, 166, 166);    // Gray
            zebraTemplate.previousYear.markerShape = Shape.Circle;
            zebraTemplate.deviationShape = DeviationShapes.PentagonArrow;
            zebraTemplate.differenceDeviationShape = DifferenceDeviationShape.ArrowOpen;
            SetDefaultFontSettings(zebraTemplate,new Font(Style.DEFAULT_FONT_NAME, 10), Style.DEFAULT_CHART_TITLE_FONT_SIZE, Style.DEFAULT_LABELS_FONT_SIZE, Style.DEFAULT_REPORT_TITLE_FONT_SIZE);
            // Must follow the actual.color assignment so line and marker colours match the (30,
            // 30, 30) actual colour.
            zebraTemplate.lineColor = zebraTemplate.actual.color;
            zebraTemplate.markerColor = zebraTemplate.actual.color;
            zebraTemplate.innerMarkerSize = 5;
            zebraTemplate.useCustomSemanticAxisStyle = false;
            zebraTemplate.forecast.linePattern = Scenario.LinePattern.RoundDot;
            zebraTemplate.target.linePattern = Scenario.LinePattern.DoubleLine;
            zebraTemplate.forecast.semanticAxisPattern = Scenario.LinePattern.RoundDot;
            return zebraTemplate;
        }

        /// <summary>
        /// Eco preset with Zebra's shapes and line patterns. It uses (64, 64, 64) scenario colours,
        /// its own variance colours, and adds a 0.25 border to the actual and previous-year
        /// scenarios.
        /// </summary>
        private static Style CreateEcoStyle(Style style)
        {
            Style ecoTemplate = style.CopyStyle("");
            ecoTemplate.Name = "Eco";
            ecoTemplate.neutralColor = System.Drawing.Color.FromArgb(242, 242, 242);
            ecoTemplate.goodColor = System.Drawing.Color.FromArgb(217, 217, 217);
            ecoTemplate.badColor = System.Drawing.Color.FromArgb(89, 89, 89);
            ecoTemplate.positive = System.Drawing.Color.FromArgb(104, 214, 162);
            ecoTemplate.negative = System.Drawing.Color.FromArgb(93, 149, 241);
            ecoTemplate.highlight = System.Drawing.Color.FromArgb(64, 64, 64);
            ecoTemplate.actual.color = System.Drawing.Color.FromArgb(64, 64, 64);
            ecoTemplate.actual.markerShape = Shape.Circle;
            ecoTemplate.actual.border = 0.25f;
            ecoTemplate.target.color = System.Drawing.Color.FromArgb(64, 64, 64);
            ecoTemplate.target.markerShape = Shape.Circle;
            ecoTemplate.target.border = 1.5f;
            ecoTemplate.forecast.color = System.Drawing.Color.FromArgb(64, 64, 64);
            ecoTemplate.forecast.markerShape = Shape.Circle;
            ecoTemplate.previousYear.color = System.Drawing.Color.FromArgb(166, 166, 166);    // Gray
            ecoTemplate.previousYear.markerShape = Shape.Circle;
            ecoTemplate.previousYear.border = 0.25f;
            ecoTemplate.deviationShape = DeviationShapes.PentagonArrow;
            ecoTemplate.differenceDeviationShape = DifferenceDeviationShape.ArrowOpen;
            SetDefaultFontSettings(ecoTemplate,new Font(Style.DEFAULT_FONT_NAME, 10), Style.DEFAULT_CHART_TITLE_FONT_SIZE, Style.DEFAULT_LABELS_FONT_SIZE, Style.DEFAULT_REPORT_TITLE_FONT_SIZE);
            ecoTemplate.lineColor = ecoTemplate.actual.color;
            ecoTemplate.markerColor = ecoTemplate.actual.color;
            ecoTemplate.innerMarkerSize = 5;
            ecoTemplate.useCustomSemanticAxisStyle = false;
            ecoTemplate.forecast.linePattern = Scenario.LinePattern.RoundDot;
            ecoTemplate.target.linePattern = Scenario.LinePattern.DoubleLine;
            ecoTemplate.forecast.semanticAxisPattern = Scenario.LinePattern.RoundDot;
            return ecoTemplate;
        }

        /// <summary>
        /// Colorblind-safe preset with Zebra's shapes, borders and line patterns; only the name and
        /// the six variance and highlight colours differ from the Zebra overrides.
        /// </summary>
        private static Style CreateColorblindStyle(Style style)
        {
            Style colorblindTemplate = style.CopyStyle("");
            colorblindTemplate.Name = "Colorblind-safe";
            colorblindTemplate.neutralColor = System.Drawing.Color.FromArgb(209, 221, 222);
            colorblindTemplate.goodColor = System.Drawing.Color.FromArgb(240, 240, 240);
            colorblindTemplate.badColor = System.Drawing.Color.FromArgb(156, 156, 156);
            colorblindTemplate.positive = System.Drawing.Color.FromArgb(0, 187, 235);
            colorblindTemplate.negative = System.Drawing.Color.FromArgb(32, 32, 32);
            colorblindTemplate.highlight = System.Drawing.Color.FromArgb(255, 102, 102);
            colorblindTemplate.actual.color = System.Drawing.Color.FromArgb(30, 30, 30);
            colorblindTemplate.actual.markerShape = Shape.Circle;
            colorblindTemplate.target.color = System.Drawing.Color.FromArgb(30, 30, 30);
            colorblindTemplate.target.markerShape = Shape.Circle;
            colorblindTemplate.target.border = 1.5f;
            colorblindTemplate.forecast.color = System.Drawing.Color.FromArgb(30, 30, 30);
            colorblindTemplate.forecast.markerShape = Shape.Circle;
            colorblindTemplate.previousYear.color = System.Drawing.Color.FromArgb(166, 166, 166);    // Gray
            colorblindTemplate.previousYear.markerShape = Shape.Circle;
            colorblindTemplate.deviationShape = DeviationShapes.PentagonArrow;
            colorblindTemplate.differenceDeviationShape = DifferenceDeviationShape.ArrowOpen;
            SetDefaultFontSettings(colorblindTemplate,new Font(Style.DEFAULT_FONT_NAME, 10), Style.DEFAULT_CHART_TITLE_FONT_SIZE, Style.DEFAULT_LABELS_FONT_SIZE, Style.DEFAULT_REPORT_TITLE_FONT_SIZE);
            colorblindTemplate.lineColor = colorblindTemplate.actual.color;
            colorblindTemplate.markerColor = colorblindTemplate.actual.color;
            colorblindTemplate.innerMarkerSize = 5;
            colorblindTemplate.useCustomSemanticAxisStyle = false;
            colorblindTemplate.forecast.linePattern = Scenario.LinePattern.RoundDot;
            colorblindTemplate.target.linePattern = Scenario.LinePattern.DoubleLine;
            colorblindTemplate.forecast.semanticAxisPattern = Scenario.LinePattern.RoundDot;
            return colorblindTemplate;
        }

        /// <summary>
        /// B&amp;W Printer preset: every variance and highlight colour is a grey, with (191, 191,
        /// 191) for positive and (32, 32, 32) for negative. It adds the same 0.25 actual and
        /// previous-year borders as Eco.
        /// </summary>
        private static Style CreateBWStyle(Style style)
        {
            Style bwTemplate = style.CopyStyle("");
            bwTemplate.Name = "B&W Printer";
            bwTemplate.neutralColor = System.Drawing.Color.FromArgb(242, 242, 242);
            bwTemplate.goodColor = System.Drawing.Color.FromArgb(240, 240, 240);
            bwTemplate.badColor = System.Drawing.Color.FromArgb(156, 156, 156);
            bwTemplate.positive = System.Drawing.Color.FromArgb(191, 191, 191);
            bwTemplate.negative = System.Drawing.Color.FromArgb(32, 32, 32);
            bwTemplate.highlight = System.Drawing.Color.FromArgb(128, 128, 128);
            bwTemplate.actual.color = System.Drawing.Color.FromArgb(30, 30, 30);
            bwTemplate.actual.markerShape = Shape.Circle;
            bwTemplate.actual.border = 0.25f;
            bwTemplate.target.color = System.Drawing.Color.FromArgb(30, 30, 30);
            bwTemplate.target.markerShape = Shape.Circle;
            bwTemplate.target.border = 1.5f;
            bwTemplate.forecast.color = System.Drawing.Color.FromArgb(30, 30, 30);
            bwTemplate.forecast.markerShape = Shape.Circle;
            bwTemplate.previousYear.color = System.Drawing.Color.FromArgb(166, 166, 166);    // Gray
            bwTemplate.previousYear.markerShape = Shape.Circle;
            bwTemplate.previousYear.border = 0.25f;
            bwTemplate.deviationShape = DeviationShapes.PentagonArrow;
            bwTemplate.differenceDeviationShape = DifferenceDeviationShape.ArrowOpen;
            SetDefaultFontSettings(bwTemplate,new Font(Style.DEFAULT_FONT_NAME, 10), Style.DEFAULT_CHART_TITLE_FONT_SIZE, Style.DEFAULT_LABELS_FONT_SIZE, Style.DEFAULT_REPORT_TITLE_FONT_SIZE);
            bwTemplate.lineColor = bwTemplate.actual.color;
            bwTemplate.markerColor = bwTemplate.actual.color;
            bwTemplate.innerMarkerSize = 5;
            bwTemplate.useCustomSemanticAxisStyle = false;
            bwTemplate.forecast.linePattern = Scenario.LinePattern.RoundDot;
            bwTemplate.target.linePattern = Scenario.LinePattern.DoubleLine;
            bwTemplate.forecast.semanticAxisPattern = Scenario.LinePattern.RoundDot;
            return bwTemplate;
        }

        /// <summary>
        /// Sets only colours, marker shapes and deviation shapes. Every other setting, including
        /// lineColor, markerColor, innerMarkerSize and the line patterns, stays as carried over by
        /// CopyStyle. The HalfBlock deviation shape matches the IBCS base.
        /// </summary>
        private static Style CreateOrangeBlueStyle(Style style)
        {
            Style orangeBlueTemplate = style.CopyStyle("");
            orangeBlueTemplate.Name = "Orange-Blue";
            orangeBlueTemplate.neutralColor = System.Drawing.Color.FromArgb(200, 221, 222);
            orangeBlueTemplate.goodColor = System.Drawing.Color.FromArgb(240, 240, 240);
            orangeBlueTemplate.badColor = System.Drawing.Color.FromArgb(156, 156, 156);
            orangeBlueTemplate.positive = System.Drawing.Color.FromArgb(233, 209, 65);
            orangeBlueTemplate.negative = System.Drawing.Color.FromArgb(49, 125, 237);
            orangeBlueTemplate.highlight = System.Drawing.Color.FromArgb(64, 64, 64);
            orangeBlueTemplate.actual.color = System.Drawing.Color.FromArgb(30, 30, 30);
            orangeBlueTemplate.actual.markerShape = Shape.Circle;
            orangeBlueTemplate.target.color = System.Drawing.Color.FromArgb(30, 30, 30);
            orangeBlueTemplate.target.markerShape = Shape.Circle;
            orangeBlueTemplate.forecast.color = System.Drawing.Color.FromArgb(30, 30, 30);
            orangeBlueTemplate.forecast.markerShape = Shape.Circle;
            orangeBlueTemplate.previousYear.color = System.Drawing.Color.FromArgb(166, 166, 166);    // Gray
            orangeBlueTemplate.previousYear.markerShape = Shape.Circle;
            orangeBlueTemplate.deviationShape = DeviationShapes.HalfBlock;
            orangeBlueTemplate.differenceDeviationShape = DifferenceDeviationShape.ArrowOpen;
            SetDefaultFontSettings(orangeBlueTemplate,new Font(Style.DEFAULT_FONT_NAME, 10), Style.DEFAULT_CHART_TITLE_FONT_SIZE, Style.DEFAULT_LABELS_FONT_SIZE, Style.DEFAULT_REPORT_TITLE_FONT_SIZE);
            return orangeBlueTemplate;
        }

        /// <summary>
        /// Warm preset, built the same way as Orange-Blue but with the PentagonArrow deviation
        /// shape.
        /// </summary>
        private static Style CreateWarmStyle(Style style)
        {
            Style warmTemplate = style.CopyStyle("");
            warmTemplate.Name = "Warm";
            warmTemplate.neutralColor = System.Drawing.Color.FromArgb(177, 190, 198);
            warmTemplate.goodColor = System.Drawing.Color.FromArgb(203, 211, 218);
            warmTemplate.badColor = System.Drawing.Color.FromArgb(150, 169, 177);
            warmTemplate.positive = System.Drawing.Color.FromArgb(1, 235, 225);
            warmTemplate.negative = System.Drawing.Color.FromArgb(37, 55, 170);
            warmTemplate.highlight = System.Drawing.Color.FromArgb(42, 44, 92);
            warmTemplate.actual.color = System.Drawing.Color.FromArgb(30, 30, 30);
            warmTemplate.actual.markerShape = Shape.Circle;
            warmTemplate.target.color = System.Drawing.Color.FromArgb(30, 30, 30);
            warmTemplate.target.markerShape = Shape.Circle;
            warmTemplate.forecast.color = System.Drawing.Color.FromArgb(30, 30, 30);
            warmTemplate.forecast.markerShape = Shape.Circle;
            warmTemplate.previousYear.color = System.Drawing.Color.FromArgb(166, 166, 166);    // Gray
            warmTemplate.previousYear.markerShape = Shape.Circle;
            warmTemplate.deviationShape = DeviationShapes.PentagonArrow;
            warmTemplate.differenceDeviationShape = DifferenceDeviationShape.ArrowOpen;
            SetDefaultFontSettings(warmTemplate,new Font(Style.DEFAULT_FONT_NAME, 10), Style.DEFAULT_CHART_TITLE_FONT_SIZE, Style.DEFAULT_LABELS_FONT_SIZE, Style.DEFAULT_REPORT_TITLE_FONT_SIZE);
            return warmTemplate;
        }

        /// <summary>
        /// Cool preset with the same structure as Warm and its own colour set.
        /// </summary>
        private static Style CreateCoolStyle(Style style)
        {
            Style coolTemplate = style.CopyStyle("");
            coolTemplate.Name = "Cool";
            coolTemplate.neutralColor = System.Drawing.Color.FromArgb(180, 170, 152);
            coolTemplate.goodColor = System.Drawing.Color.FromArgb(207, 199, 186);
            coolTemplate.badColor = System.Drawing.Color.FromArgb(155, 144, 117);
            coolTemplate.positive = System.Drawing.Color.FromArgb(0, 238, 223);
            coolTemplate.negative = System.Drawing.Color.FromArgb(56, 79, 225);
            coolTemplate.highlight = System.Drawing.Color.FromArgb(66, 59, 44);
            coolTemplate.actual.color = System.Drawing.Color.FromArgb(30, 30, 30);
            coolTemplate.actual.markerShape = Shape.Circle;
            coolTemplate.target.color = System.Drawing.Color.FromArgb(30, 30, 30);
            coolTemplate.target.markerShape = Shape.Circle;
            coolTemplate.forecast.color = System.Drawing.Color.FromArgb(30, 30, 30);
            coolTemplate.forecast.markerShape = Shape.Circle;
            coolTemplate.previousYear.color = System.Drawing.Color.FromArgb(166, 166, 166);    // Gray
            coolTemplate.previousYear.markerShape = Shape.Circle;
            coolTemplate.deviationShape = DeviationShapes.PentagonArrow;
            coolTemplate.differenceDeviationShape = DifferenceDeviationShape.ArrowOpen;
            SetDefaultFontSettings(coolTemplate,new Font(Style.DEFAULT_FONT_NAME, 10), Style.DEFAULT_CHART_TITLE_FONT_SIZE, Style.DEFAULT_LABELS_FONT_SIZE, Style.DEFAULT_REPORT_TITLE_FONT_SIZE);
            return coolTemplate;
        }

        /// <summary>
        /// Searches the live style list held by AddinModule.CurrentInstance, including user
        /// changes, unlike GetDefaultStyleByName. Matching is exact and case-sensitive and returns
        /// the first hit when names repeat; null or empty names return null without touching the
        /// list.
        /// </summary>
        public static Style GetStyleByName(string styleName)
        {
            if (!string.IsNullOrEmpty(styleName))
            {
                return AddinModule.CurrentInstance.Styles.FirstOrDefault(style => style.Name == styleName);
            }

            return null;
        }

        /// <summary>
        /// Collects every scenario alias of the current default style in upper case, in the order
        /// previous year, actual, target, forecast, then adds "X" and "-". Duplicates are kept.
        /// With the IBCS aliases the list starts PY, LY, VJ, AC, ACT and ends FC, LE, RE, X, -. A
        /// null alias list makes its Select call throw.
        /// </summary>
        public static List<string> LoadScenarioAliases()
        {
            List<string> prevYearAliases = AddinModule.CurrentInstance.DefaultStyle.previousYear.aliases.Select(alias => alias.ToUpper()).ToList();
            prevYearAliases.AddRange(AddinModule.CurrentInstance.DefaultStyle.actual.aliases.Select(alias => alias.ToUpper()));
            prevYearAliases.AddRange(AddinModule.CurrentInstance.DefaultStyle.target.aliases.Select(alias => alias.ToUpper()));
            prevYearAliases.AddRange(AddinModule.CurrentInstance.DefaultStyle.forecast.aliases.Select(alias => alias.ToUpper()));
            prevYearAliases.Add("X");
            prevYearAliases.Add("-");
            return prevYearAliases;
        }

        /// <summary>
        /// Perceived brightness from weighted squared channels. The weights .241, .691 and .068 sum
        /// to 1, so white gives 255 and black 0, and green counts most. Pure red (255, 0, 0) gives
        /// sqrt(65025 × .241) ≈ 125.2, truncated to 125 by the cast. Alpha is ignored.
        /// </summary>
        public static int Brightness(System.Drawing.Color color)
        {
            return (int)Math.Sqrt(
                color.R * color.R * .241 +
                color.G * color.G * .691 +
                color.B * color.B * .068);
        }

        /// <summary>
        /// A 15 by 15 striped swatch. The fill comes from CreateLinearGradientBrush, and the
        /// outline uses the same colour with red and blue exchanged as in ConvertColorToBrush. The
        /// Tag holds an anonymous object carrying the thickness and direction used.
        /// </summary>
        public static Rectangle PatternedRectangle(System.Drawing.Color color, int thickness, int direction)
        {
            LinearGradientBrush patternBrush = CreateLinearGradientBrush(color, thickness, direction);
            Rectangle rectangle = new System.Windows.Shapes.Rectangle
            {
                Width = 15,
                Height = 15,
                Margin = new System.Windows.Thickness(0, 2, 0, 2),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.B, color.G, color.R)),
                Fill = patternBrush,
                StrokeThickness = 1,
                Tag = new { thickness, direction },
                ToolTip = "Patterned"
            };
            return rectangle;
        }

        /// <summary>
        /// Outline-only swatch with no Fill. It shares the size, margin and exchanged stroke colour
        /// of the other swatches.
        /// </summary>
        public static Rectangle EmptyRectangle(System.Drawing.Color color)
        {
            Rectangle rectangle = new System.Windows.Shapes.Rectangle
            {
                Width = 15,
                Height = 15,
                Margin = new System.Windows.Thickness(0, 2, 0, 2),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.B, color.G, color.R)),
                StrokeThickness = 1,
                ToolTip = "Only border without fill"
            };
            return rectangle;
        }

        /// <summary>
        /// Solid swatch whose fill and stroke are the same colour with red and blue exchanged; tag
        /// is stored as given and defaults to -1.
        /// </summary>
        public static Rectangle FullRectangle(System.Drawing.Color color, int tag = -1)
        {
            Rectangle rectangle = new System.Windows.Shapes.Rectangle
            {
                Width = 15,
                Height = 15,
                Margin = new System.Windows.Thickness(0, 2, 0, 2),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.B, color.G, color.R)),
                Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.B, color.G, color.R)),
                StrokeThickness = 1,
                Tag = tag,
                ToolTip = "Full color"
            };
            return rectangle;
        }

        /// <summary>
        /// Solid swatch in the colour GetLighterColor returns, with the tooltip changed to mark it
        /// as the lighter variant.
        /// </summary>
        public static Rectangle GetLighterRectangle(System.Drawing.Color color)
        {
            Rectangle rectangle = FullRectangle(GetLighterColor(color));
            rectangle.ToolTip = "Lighter color";
            return rectangle;
        }

        /// <summary>
        /// Chooses the swatch for a scenario pattern. None, SolidColorLighter, SolidColor and any
        /// unlisted value get the plain solid swatch in the colour given, with no lightening
        /// applied here. The three upward diagonals get stripes of thickness 2, 4 and 6, all with
        /// direction 1, and Empty gets the outline-only swatch.
        /// </summary>
        public static Rectangle GetPatternRectangle(Scenario.Pattern pattern, System.Drawing.Color color)
        {
            switch (pattern)
            {
                case Scenario.Pattern.None:
                    return FullRectangle(color);
                case Scenario.Pattern.SolidColorLighter:
                    return FullRectangle(color);
                case Scenario.Pattern.SolidColor:
                    return FullRectangle(color);
                case Scenario.Pattern.LightUpwardDiagonal:
                {
                    return PatternedRectangle(color, 2, 1);
                }
                case Scenario.Pattern.DarkUpwardDiagonal:
                {
                    return PatternedRectangle(color, 4, 1);
                }
                case Scenario.Pattern.WideUpwardDiagonal:
                {
                    return PatternedRectangle(color, 6, 1);
                }
                case Scenario.Pattern.Empty:
                    return EmptyRectangle(color);
                default:
                    return FullRectangle(color);
            }
        }

        /// <summary>
        /// Draws diagonal stripes with a repeating gradient running in absolute units from (0, 0)
        /// to (thickness × direction, thickness). Within each span the stops give white up to 0.4,
        /// the colour from 0.41 to 0.8 and white from 0.81, so each stripe fills about 40% of the
        /// span with near-hard edges. For thickness 6 and direction 1 the span is about 8.5 units,
        /// giving stripes about 3.4 units wide. With WPF's downward y axis they rise to the right,
        /// and direction -1 mirrors them.
        /// </summary>
        public static LinearGradientBrush CreateLinearGradientBrush(System.Drawing.Color color,
            int thickness, int direction)
        {
            LinearGradientBrush patternBrush = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(thickness * direction, thickness),
                MappingMode = BrushMappingMode.Absolute,
                SpreadMethod = GradientSpreadMethod.Repeat,
                GradientStops =
                        {
                            new GradientStop { Color = Color.FromArgb(255, 255, 255, 255), Offset = 0.4 },
                            new GradientStop { Color = Color.FromArgb(color.A, color.B, color.G, color.R), Offset = 0.41},
                            new GradientStop { Color = Color.FromArgb(color.A, color.B, color.G, color.R), Offset = 0.8 },
                            new GradientStop { Color = Color.FromArgb(255, 255, 255, 255), Offset = 0.81 }
                        }
            };
            return patternBrush;
        }

        /// <summary>
        /// Adds an upward triangle to the combo box; the Tag set in CreateTriangle tells which
        /// shape an item stands for.
        /// </summary>
        public static void AddTriangleUp(System.Windows.Controls.ComboBox combo, System.Windows.Media.Brush fill, System.Windows.Media.Brush stroke)
        {
            Polygon triangle = CreateTriangle(fill, stroke);
            combo.Items.Add(triangle);
        }

        /// <summary>
        /// Apex at the top centre, base along the bottom: for size 15 the points are (0, 15), (7.5,
        /// 0) and (15, 15).
        /// </summary>
        private static Polygon CreateTriangle(System.Windows.Media.Brush fill, System.Windows.Media.Brush stroke, double size = 15)
        {
            Polygon triangle = new Polygon
            {
                Margin = new System.Windows.Thickness(0),
                Fill = fill,
                Stroke = stroke,
                Tag = Shape.TriangleUp,
                ToolTip = "Upward triangle",
                Points =
                {
                    new Point(0, size),
                    new Point(size/2, 0),
                    new Point(size, size)
                }
            };
            return triangle;
        }

        public static void AddCircle(System.Windows.Controls.ComboBox combo, System.Windows.Media.Brush fill, System.Windows.Media.Brush stroke)
        {
            Ellipse ellipse = CreateCircle(fill, stroke);
            combo.Items.Add(ellipse);
        }

        private static Ellipse CreateCircle(System.Windows.Media.Brush fill, System.Windows.Media.Brush stroke, double size = 15)
        {
            Ellipse ellipse = new System.Windows.Shapes.Ellipse
            {
                Width = size,
                Height = size,
                Fill = fill,
                Stroke = stroke,
                Margin = new System.Windows.Thickness(0),
                Tag = Shape.Circle,
                ToolTip = "Circle"
            };
            return ellipse;
        }

        /// <summary>
        /// Adds a rhombus item. A gradient fill is cloned and the clone is rotated by -45 degrees
        /// about the brush origin before use, so the brush passed in keeps its own transform for
        /// the other shapes it fills.
        /// </summary>
        public static void AddRhombus(System.Windows.Controls.ComboBox combo, System.Windows.Media.Brush fill, System.Windows.Media.Brush stroke)
        {
            Polygon rhombus = CreateRhombus(fill, stroke);
            LinearGradientBrush linearGradientBrush = fill as LinearGradientBrush;
            if (linearGradientBrush != null)
            {
                LinearGradientBrush linearGradientBrushClone = linearGradientBrush.Clone();
                linearGradientBrushClone.Transform = new RotateTransform(-45);
                rhombus.Fill = linearGradientBrushClone;
            }

            combo.Items.Add(rhombus);
        }

        /// <summary>
        /// Points run left, bottom, right, top around a centre at (margin + size, margin + size),
        /// so the rhombus is 2 × size across in each direction. With the defaults, size 8 and
        /// margin 2, it spans 2 to 18. CreateShape passes size / 2 and margin 0, so for 15 it spans
        /// 0 to 15 like the other shapes.
        /// </summary>
        private static Polygon CreateRhombus(System.Windows.Media.Brush fill, System.Windows.Media.Brush stroke,
            double size = 8, double margin = 2)
        {
            Polygon rhombus = new System.Windows.Shapes.Polygon
            {
                Margin = new System.Windows.Thickness(0),
                Fill = fill,
                Stroke = stroke,
                Tag = Shape.Rhombus,
                ToolTip = "Rhombus",
                Points =
                {
                    new Point(margin, margin + size),
                    new Point(margin + size, margin + 2 * size),
                    new Point(margin + (2 * size), margin + size),
                    new Point(margin + size, margin),
                },
            };
            return rhombus;
        }

        public static void AddSquare(System.Windows.Controls.ComboBox combo, System.Windows.Media.Brush fill, System.Windows.Media.Brush stroke)
        {
            Rectangle rectangle = CreateSquare(fill, stroke);
            combo.Items.Add(rectangle);
        }

        private static Rectangle CreateSquare(System.Windows.Media.Brush fill, System.Windows.Media.Brush stroke, double size = 15)
        {
            Rectangle rectangle = new System.Windows.Shapes.Rectangle
            {
                Width = size,
                Height = size,
                Fill = fill,
                Stroke = stroke,
                Margin = new System.Windows.Thickness(0),
                Tag = Shape.Square,
                ToolTip = "Square",
            };
            return rectangle;
        }

        public static void AddDash(System.Windows.Controls.ComboBox combo, System.Windows.Media.Brush fill, System.Windows.Media.Brush stroke)
        {
            Rectangle rectangle = CreateDash(fill, stroke);
            combo.Items.Add(rectangle);
        }

        /// <summary>
        /// A bar one fifth as tall as it is wide, 15 by 3 at the default size, centred vertically.
        /// Margins of 2 above and 8 below bring its layout height to 13.
        /// </summary>
        private static Rectangle CreateDash(System.Windows.Media.Brush fill, System.Windows.Media.Brush stroke, double size = 15)
        {
            Rectangle rectangle = new System.Windows.Shapes.Rectangle
            {
                Width = size,
                Height = size / 5,
                Fill = fill,
                Stroke = stroke,
                Margin = new System.Windows.Thickness(0, 2, 0, 8),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Tag = Shape.Dash,
                ToolTip = "Dash",
            };
            return rectangle;
        }

        /// <summary>
        /// Builds the WPF preview for a marker shape at the requested size; any unlisted Shape
        /// value falls back to a circle. The rhombus receives half the size and no margin so its 2
        /// × size span equals the others' width.
        /// </summary>
        public static System.Windows.Shapes.Shape CreateShape(
            Shape shapeType, 
            System.Windows.Media.Brush fill,
            System.Windows.Media.Brush stroke,
            double size = 15)
        {
            switch (shapeType)
            {
                case Shape.Circle:
                    return CreateCircle(fill, stroke, size);
                case Shape.Rhombus:
                    return CreateRhombus(fill, stroke, size / 2, 0);
                case Shape.Square:
                    return CreateSquare(fill, stroke, size);
                case Shape.TriangleUp:
                    return CreateTriangle(fill, stroke, size);
                case Shape.Dash:
                    return CreateDash(fill, stroke, size);
                default:
                    return CreateCircle(fill, stroke, size);
            }
        }

        /// <summary>
        /// Moves every channel towards 255 by the same amount, 255 × GetFactor, clamping at 255 and
        /// keeping alpha. Black gets factor 0.5 and becomes (127, 127, 127). Pure red (255, 0, 0)
        /// has brightness 125 and factor about 0.204, so it becomes (255, 52, 52).
        /// </summary>
        public static System.Drawing.Color GetLighterColor(System.Drawing.Color color)
        {
            double factor = GetFactor(color);
            
            return System.Drawing.Color.FromArgb(
                color.A,
                (int) Math.Min(255, color.R + 255 * factor),
                (int) Math.Min(255, color.G + 255 * factor),
                (int) Math.Min(255, color.B + 255 * factor));
        }

        /// <summary>
        /// Mirror of GetLighterColor, subtracting the same amount and clamping at 0. Mid grey (128,
        /// 128, 128) has brightness 128 and factor about 0.199, so each channel drops by about 50.8
        /// and the result is (77, 77, 77).
        /// </summary>
        public static System.Drawing.Color GetDarkerColor(System.Drawing.Color color)
        {
            double factor = GetFactor(color);

            return System.Drawing.Color.FromArgb(
                color.A,
                (int) Math.Max(0, color.R - 255 * factor),
                (int) Math.Max(0, color.G - 255 * factor),
                (int) Math.Max(0, color.B - 255 * factor));
        }

        /// <summary>
        /// Step size between 0.1 and 0.5: 0.1 plus 0.4 times the squared darkness ratio (255 −
        /// brightness) / 255. White gives 0.1 and black 0.5, so dark colours move further than
        /// light ones.
        /// </summary>
        private static double GetFactor(System.Drawing.Color color)
        {
            double brightness = Brightness(color);
            return 0.1 + (Math.Pow((255 - brightness) / 255, 2) * 0.4);
        }

        /// <summary>
        /// Maps the three upward diagonal patterns to their Office fill patterns; every other
        /// value, solid and empty included, yields the enum value 0.
        /// </summary>
        public static MsoPatternType GetPattern(Scenario.Pattern pattern)
        {
            switch (pattern)
            {
                case Scenario.Pattern.DarkUpwardDiagonal:
                    return MsoPatternType.msoPatternDarkUpwardDiagonal;
                case Scenario.Pattern.LightUpwardDiagonal:
                    return MsoPatternType.msoPatternLightUpwardDiagonal;
                case Scenario.Pattern.WideUpwardDiagonal:
                    return MsoPatternType.msoPatternWideUpwardDiagonal;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Maps to Excel interior patterns. Only DarkUpwardDiagonal yields xlPatternUp; None, the
        /// other diagonals and every unlisted value yield xlPatternLightUp.
        /// </summary>
        public static XlPattern GetInteriorPattern(Scenario.Pattern pattern)
        {
            switch (pattern)
            {
                case Scenario.Pattern.None:
                    return XlPattern.xlPatternLightUp;
                case Scenario.Pattern.DarkUpwardDiagonal:
                    return XlPattern.xlPatternUp;
                case Scenario.Pattern.LightUpwardDiagonal:
                    return XlPattern.xlPatternLightUp;
                case Scenario.Pattern.WideUpwardDiagonal:
                    return XlPattern.xlPatternLightUp;
            }
            return XlPattern.xlPatternLightUp;
        }

        /// <summary>
        /// Maps a marker shape to Excel's marker style: Rhombus to the diamond, TriangleUp to the
        /// triangle and the others by name; any unlisted value gets the square.
        /// </summary>
        public static XlMarkerStyle GetMarkerStyle(Scenario.Shape markerShape)
        {
            switch (markerShape)
            {
                case Scenario.Shape.Circle:
                    return XlMarkerStyle.xlMarkerStyleCircle;
                case Scenario.Shape.Rhombus:
                    return XlMarkerStyle.xlMarkerStyleDiamond;
                case Scenario.Shape.Square:
                    return XlMarkerStyle.xlMarkerStyleSquare;
                case Scenario.Shape.TriangleUp:
                    return XlMarkerStyle.xlMarkerStyleTriangle;
                case Scenario.Shape.Dash:
                    return XlMarkerStyle.xlMarkerStyleDash;
            }

            return XlMarkerStyle.xlMarkerStyleSquare;
        }

        /// <summary>
        /// Base marker size: 9 for Rhombus and TriangleUp, 7 for every other shape. The 9 equals
        /// AdjustMarkerSize(7), which is √98 ≈ 9.9 truncated.
        /// </summary>
        public static int GetMarkerSize(Scenario.Shape markerShape)
        {
            switch (markerShape)
            {
                case Scenario.Shape.Circle:
                    return 7;
                case Scenario.Shape.Rhombus:
                    return 9;
                case Scenario.Shape.Square:
                    return 7;
                case Scenario.Shape.Dash:
                    return 7;
                case Scenario.Shape.TriangleUp:
                    return 9;
            }

            return 7;
        }

        /// <summary>
        /// Enlarges only Rhombus and TriangleUp through AdjustMarkerSize; Circle, Square, Dash and
        /// unlisted shapes keep the size given.
        /// </summary>
        public static int GetAdjustedMarkerSize(Scenario.Shape markerShape, int size)
        {
            switch (markerShape)
            {
                case Scenario.Shape.Circle:
                    return size;
                case Scenario.Shape.Rhombus:
                    return AdjustMarkerSize(size);
                case Scenario.Shape.Square:
                    return size;
                case Scenario.Shape.TriangleUp:
                    return AdjustMarkerSize(size);
                default:
                    return size;
            }
        }

        /// <summary>
        /// size × √2, computed as sqrt(2 × size²) and truncated: 7 gives 9, 10 gives 14, and 0
        /// stays 0.
        /// </summary>
        private static int AdjustMarkerSize(int size)
        {
            return (int)Math.Sqrt(2 * Math.Pow(size, 2));
        }

        /// <summary>
        /// Deletes an Excel shape if one is given. A null shape is skipped, and any exception from
        /// Delete is logged and swallowed, so the caller cannot tell whether the shape is gone.
        /// </summary>
        public static void TryToDeleteShape(Microsoft.Office.Interop.Excel.Shape shape)
        {
            try
            {
                if (shape != null)
                    shape.Delete();
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Abbreviates the four scenario names used by CreateIBCSStyle: PreviousYear to PY, Actual
        /// to ACT, Target to TGT and Forecast to FC, matching exactly and case-sensitively. Any
        /// other name, including null, returns "Actual" in full. A null scenario throws when its
        /// name is read.
        /// </summary>
        public static string ScenarioToShortLabelConverter(Scenario scenario)
        {
            switch (scenario.name)
            {
                case "PreviousYear":
                    return "PY";
                case "Actual":
                    return "ACT";
                case "Target":
                    return "TGT";
                case "Forecast":
                    return "FC";
            }
            return "Actual";
        }
    }
}
