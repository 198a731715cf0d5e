using System;
using System.IO;
using LogicNP.CryptoLicensing;
using MimeRo.Exporting;
using MimeRo.Helpers;
using MimeRo.Licensing;
using MimeRo.Settings;
using Xunit;

namespace MimeRo.Tests
{
    public class SettingsAndLicenceTests
    {
        [Fact]
        public void UserSettingsAreSavedAndLoadedAgain()
        {
            string home = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            try
            {
                var settings = new UserSettings();
                settings.Load();
                Assert.Equal("Zebra", settings.LastStyle);
                settings.LastStyle = "IBCS";
                settings.SlideSize = SlideSize.Widescreen;
                foreach (string path in new[] { "A", "B", "C", "D", "E", "C" })
                {
                    settings.UpdateSharePointPaths(path);
                }

                var again = new UserSettings();
                again.Load();
                Assert.Equal("IBCS", again.LastStyle);
                Assert.Equal(SlideSize.Widescreen, again.SlideSize);
                Assert.Equal(new[] { "C", "E", "D", "B", "A" }, again.SharePointPaths);
                Assert.StartsWith(folder, FilesystemHelpers.GetLocalAppDataFolderForAddin());
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FirstRunIsSeenUntilATrialIsStoredAndNoCodeIsValid()
        {
            LicenseHandler.useLicenseKeyFile = true;
            string file = Path.Combine(FilesystemHelpers.GetInstallDirectoryPath(), "licence.key");
            File.Delete(file);
            try
            {
                Assert.True(LicenseHandler.IsFirstTimeRun());

                CryptoLicense trial = LicenseHandler.StartTrial();
                Assert.False(LicenseHandler.IsFirstTimeRun());
                Assert.False(LicenseHandler.IsValidLicense(trial));
                Assert.False(LicenseHandler.IsValidLicense(LicenseHandler.GetActiveLicense()));
            }
            finally
            {
                File.Delete(file);
                LicenseHandler.useLicenseKeyFile = false;
            }
        }
    }
}
