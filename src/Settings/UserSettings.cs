/*
 * Keeps the add-in's user preferences in an XML file in its local app-data folder and writes that
 * file again every time a preference changes. Load must be called before anything else: it reads
 * the file, or falls back to built-in defaults, and then saves, so the file on disk always matches
 * memory. Each property setter stores the new value and then rewrites the whole file through
 * SaveSettings. SharePoint paths are URI-escaped when written and unescaped when read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using MimeRo.Exporting;
using MimeRo.Helpers;
using MimeRo.Logging;

namespace MimeRo.Settings
{
    public class UserSettings
    {
        /// <summary>
        /// Both the folder and the full file path are fixed in the constructor and never change
        /// afterwards.
        /// </summary>
        readonly string zebraAppDataFolder;
        readonly string fullPath;
        private string language;
        private string lastStyle;
        bool notifiedAboutExpiry;
        bool debugLogging;
        SlideSize slideSize;
        List<string> sharePointPaths;


        const string settingsFilename = "Settings.xml";

        /// <summary>
        /// Like every setter here, this one rewrites the whole settings file right away, so
        /// changing several values causes several writes.
        /// </summary>
        public string Language
        {
            get { return language; }
            set { language = value;  SaveSettings(); }
        }

        /// <summary>
        /// Only resolves paths and does not read anything. Fields stay null until Load runs, and a
        /// setter used before then fails inside SaveSettings when it calls Count on the null path
        /// list.
        /// </summary>
        public UserSettings()
        {
            zebraAppDataFolder = FilesystemHelpers.GetLocalAppDataFolderForAddin();
            fullPath = Path.Combine(zebraAppDataFolder, settingsFilename);
        }

        public string LastStyle
        {
            get { return lastStyle; }
            set { lastStyle = value; SaveSettings(); }
        }


        public bool NotifiedAboutExpiry
        {
            get { return notifiedAboutExpiry; }
            set { notifiedAboutExpiry = value; SaveSettings(); }
        }

        public bool DebugLogging
        {
            get { return debugLogging; }
            set { debugLogging = value; SaveSettings(); }
        }

        public SlideSize SlideSize
        {
            get { return slideSize; }
            set { slideSize = value; SaveSettings(); }
        }

        public List<string> SharePointPaths
        {
            get { return sharePointPaths; }
            set { sharePointPaths = value; SaveSettings(); }
        }

        /// <summary>
        /// Creates the folder if needed, then reads the file or applies defaults. Any exception,
        /// including one from creating the folder, ends in defaults, so Load itself never throws.
        /// </summary>
        public void Load()
        {
            try
            {
                if (!Directory.Exists(zebraAppDataFolder))
                    Directory.CreateDirectory(zebraAppDataFolder);

                if (!File.Exists(fullPath))
                {
                    LoadDefaultSettings();
                }
                else
                {
                    LoadSettingsFromFile();
                    //save settings here to propagate any potential changes that were read
                    SaveSettings();
                }
            }
            catch (Exception)
            {
                LoadDefaultSettings();
            }
        }

        /// <summary>
        /// Sets the built-in values and saves them, so a settings file exists after the first run.
        /// </summary>
        private void LoadDefaultSettings()
        {
            language = "en-US";
            lastStyle = "Zebra";
            notifiedAboutExpiry = false;
            slideSize = SlideSize.Standard;
            sharePointPaths = new List<string>();
            SaveSettings();
        }

        private void LoadSettingsFromFile()
        {
            try
            {
                XElement settingsXElement = XElement.Load(this.fullPath);

                // Each helper call takes the value to use when its element is missing, so an older
                // file that lacks newer elements still loads, and the save in Load then adds those
                // elements.
                language = XMLHelpers.GetStringValue(settingsXElement, "Language", "en-US");
                lastStyle = XMLHelpers.GetStringValue(settingsXElement, "LastStyle", "Zebra");
                notifiedAboutExpiry = XMLHelpers.GetBoolValue(settingsXElement, "NotifiedAboutExpiry", false);
                debugLogging = XMLHelpers.GetBoolValue(settingsXElement, "DebugLogging", false);

                string slideSizeString = XMLHelpers.GetStringValue(settingsXElement, "SlideSize", "Standard");
                // Enum.Parse throws on a name it does not know. The catch below then resets every
                // setting to default, not only the slide size.
                slideSize = (SlideSize)Enum.Parse(typeof(SlideSize), slideSizeString);

                sharePointPaths = GetSharePointPaths(settingsXElement);
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, "Could not read the settings. " + Helpers.Helpers.FormatExceptionMessage(ex));
                // Any read failure, such as malformed XML, is logged and replaced by the full
                // default set, which is also saved over the bad file.
                LoadDefaultSettings();
            }
        }

        /// <summary>
        /// Returns an empty list when the SharePointPaths element is absent. Each child value is
        /// unescaped to undo SharePointPathsToXML, so "a%20b" on disk becomes "a b".
        /// </summary>
        private List<string> GetSharePointPaths(XElement settingsXElement)
        {
            List<string> result = new List<string>();

            XElement sharePointPathsXElement = settingsXElement.Element("SharePointPaths");

            if (sharePointPathsXElement == null)
                return result;

            foreach (var item in sharePointPathsXElement.Elements("SharePointPath"))
                result.Add(Uri.UnescapeDataString(item.Value));

            return result;
        }

        /// <summary>
        /// Builds the full XML tree from the fields, including the current add-in version, then
        /// writes it. Write errors are logged and swallowed, so callers never see a failed save.
        /// </summary>
        private void SaveSettings()
        {
            XElement settingsXML = new XElement("Settings");

            settingsXML.Add(new XElement("Version") { Value = Helpers.Helpers.GetVersion() });
            settingsXML.Add(new XElement("LastStyle") { Value = lastStyle });
            settingsXML.Add(new XElement("Language") { Value = language });
            settingsXML.Add(new XElement("NotifiedAboutExpiry") { Value = notifiedAboutExpiry.ToString() });
            settingsXML.Add(new XElement("DebugLogging") { Value = debugLogging.ToString() });
            settingsXML.Add(new XElement("SlideSize") { Value = SlideSize.ToString() });
            
            settingsXML.Add(SharePointPathsToXML());


            try
            {
                // Passing false to UTF8Encoding leaves out the byte-order mark.
                using (XmlTextWriter writer = new XmlTextWriter(fullPath, new UTF8Encoding(false))) //we use utf8 to allow unicode characters in names
                    settingsXML.Save(writer);
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, "Could not save the settings. " + Helpers.Helpers.FormatExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Escaping each path keeps characters such as spaces and slashes in a form that
        /// GetSharePointPaths can reverse exactly.
        /// </summary>
        private XElement SharePointPathsToXML()
        {
            XElement sharepointPathsXML = new XElement("SharePointPaths");
            if (sharePointPaths.Count > 0)
                foreach (string item in sharePointPaths)
                    sharepointPathsXML.Add(new XElement("SharePointPath", Uri.EscapeDataString(item)));

            return sharepointPathsXML;
        }


        public void ResetGettingStarted()
        {
        }
        
        /// <summary>
        /// Moves path to the front of a most-recent list of at most five entries, drops its older
        /// copy and saves through the property setter. Example: [a,b,c,d,e,f] with path c gives
        /// [c,a,b,d,e].
        /// </summary>
        public void UpdateSharePointPaths(string path)
        {
            List<string> sharePointPathsCopy = new List<string>() { path };

            int i = 0;
            foreach (string p in sharePointPaths)
            {
                if (p != path)
                {
                    sharePointPathsCopy.Add(p);
                    i++;
                    if (i == 4)
                        break;
                }
            }

            SharePointPaths = sharePointPathsCopy;
        }
    }
}
