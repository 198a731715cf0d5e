/*
 * Checks that user settings, saved styles and the licence trial marker survive a fresh load.
 * InTemporaryAddinFolder points XDG_DATA_HOME at a new temporary folder, runs the test, then
 * restores the variable and deletes the folder. The settings and style tests run inside it. The
 * licence test uses no temporary folder; instead it switches a static flag on LicenseHandler and
 * deletes licence.key in the install directory both before and after it runs.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MimeRo.Exporting;
using MimeRo.Helpers;
using MimeRo.Licensing;
using MimeRo.Settings;
using Xunit;
using Style = MimeRo.Standards.Style;

// Test classes run one after another: the add-in folder is switched through XDG_DATA_HOME, and Mono's
// GDI+ can crash when classes that use System.Drawing start at the same moment.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MimeRo.Tests
{
    public class SettingsAndLicenceTests
    {
        /// <summary>Runs the test with LocalApplicationData (Mono: XDG_DATA_HOME) in a new temporary folder.</summary>
        internal static void InTemporaryAddinFolder(Action test)
        {
            // The previous value, possibly null, is kept so the finally block can put the
            // environment back exactly as it was; setting null removes the variable.
            string home = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // A GUID name gives each run its own folder; nothing creates it here, so it exists
            // only if the test wrote something.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            try
            {
                test();
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
                // The existence check is needed because a test that never saves anything leaves no
                // folder to delete.
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void UserSettingsAreSavedAndLoadedAgain()
        {
            InTemporaryAddinFolder(() =>
            {
                var settings = new UserSettings();
                settings.Load();
                // An empty data folder yields the default style name.
                Assert.Equal("Zebra", settings.LastStyle);
                settings.LastStyle = "IBCS";
                settings.SlideSize = SlideSize.Widescreen;
                // The expected order after reloading is C, E, D, B, A: the newest path comes
                // first, and the repeated C moves to the front instead of being listed twice.
                foreach (string path in new[] { "A", "B", "C", "D", "E", "C" })
                {
                    settings.UpdateSharePointPaths(path);
                }

                // No save method is called, so these checks pass only if the assignments and path
                // updates above were written to disk by themselves.
                var again = new UserSettings();
                again.Load();
                Assert.Equal("IBCS", again.LastStyle);
                Assert.Equal(SlideSize.Widescreen, again.SlideSize);
                Assert.Equal(new[] { "C", "E", "D", "B", "A" }, again.SharePointPaths);
            });
        }

        [Fact]
        public void BuiltInStylesAreLoadedWhenStylesXmlIsMissingOrOlderThanItsVersion()
        {
            InTemporaryAddinFolder(() =>
            {
                // Assert.Equal on sequences also compares order, so the built-in styles must load
                // in exactly this order.
                string[] builtIn = { "Zebra", "Zebra Dark", "IBCS", "IBCS Light", "Eco", "B&W Printer", "Colorblind-safe" };
                ObservableCollection<Style> styles = StyleHelpers.LoadStyleFile();
                Assert.Equal(builtIn, styles.Select(s => s.Name));

                // Index 2 is "IBCS"; renaming it makes a style read from the file distinguishable
                // from the built-ins.
                Style saved = styles[2];
                saved.Name = "Saved";
                string file = Path.Combine(FilesystemHelpers.GetLocalAppDataFolderForAddin(), "Styles.xml");
                // The fresh data folder may not contain the add-in's subfolder yet.
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // A file stamped 1.0.4 is ignored and the built-ins come back; the same content
                // stamped 1.0.5 is accepted.
                new XElement("Styles", new XElement("Version", "1.0.4"), saved.ToXML()).Save(file);
                Assert.Equal(builtIn, StyleHelpers.LoadStyleFile().Select(s => s.Name));

                new XElement("Styles", new XElement("Version", "1.0.5"), saved.ToXML()).Save(file);
                Assert.Equal(new[] { "Saved" }, StyleHelpers.LoadStyleFile().Select(s => s.Name));

                // A font missing from the saved style takes the default black Calibri.
                XElement withoutLabelsFont = saved.ToXML();
                withoutLabelsFont.Descendants("LabelsFont").Remove();
                new XElement("Styles", new XElement("Version", "1.0.5"), withoutLabelsFont).Save(file);
                // Single also confirms that the file's one style is the only one loaded.
                Assert.Equal(System.Drawing.Color.Black.ToArgb(), StyleHelpers.LoadStyleFile().Single().labelsFontSettings.Color.ToArgb());
            });
        }

        [Fact]
        public void FirstRunIsSeenUntilATrialIsStored()
        {
            // The flag is static and shared, so the finally block resets it and leaves other tests
            // unaffected.
            LicenseHandler.useLicenseKeyFile = true;
            string file = Path.Combine(FilesystemHelpers.GetInstallDirectoryPath(), "licence.key");
            // File.Delete does not throw when the file is absent, so a clean install directory is
            // fine.
            File.Delete(file);
            try
            {
                Assert.True(LicenseHandler.IsFirstTimeRun());

                LicenseHandler.StartTrial();
                Assert.False(LicenseHandler.IsFirstTimeRun());
            }
            finally
            {
                File.Delete(file);
                LicenseHandler.useLicenseKeyFile = false;
            }
        }
    }
}
