/*
 * Creates, stores, activates and checks CryptoLicensing licenses for the add-in. GetLicense and
 * StartTrial read useLicenseKeyFile on every call to choose file storage in the install directory
 * or registry storage, so that flag must be set before either runs. The expiry and status queries
 * read AddinModule.CurrentInstance.license instead, so that field must already hold a loaded
 * license; Activate replaces it on success. CheckLicenseStatus turns the license status into
 * dialogs and a DisableZebra call, and shows the expiry dialog once until NotifiedAboutExpiry is
 * reset.
 */
using LogicNP.CryptoLicensing;
using System;
using System.Collections.Generic;
// supress an obsolete error, required by the NP api
#pragma warning disable 612

using System.Globalization;

using MimeRo.Helpers;
using System.IO;
using MimeRo.Settings;

namespace MimeRo.Licensing
{
	class LicenseHandler
	{
		private const string validationKey = "YOUR_VALIDATION_KEY";

		private const string LICENSE_FILE_NAME = "licence.key";
        /// <summary>
        /// Chooses the storage for every license built here: true uses the licence.key file in the
        /// install directory, false uses the registry.
        /// </summary>
        public static bool useLicenseKeyFile = false;

		public static bool IsFirstTimeRun()
		{
			// if a license can be loaded, it is not a first time run.
			return !GetLicense().Load();
		}

        /// <summary>
        /// The welcome screen is skipped only when this is not a normal release and file storage is
        /// off.
        /// </summary>
        internal static void HandleFirstRun(bool isNormalRelease)
        {
            if (isNormalRelease || LicenseHandler.useLicenseKeyFile) 
            {
                new Forms.Licence.WelcomeScreenSwitcher().ShowDialog();
            }
        }

		// (re)starts the trial of a license.
		public static CryptoLicense StartTrial()
		{
			// Each call writes the trial code over whatever is stored, then reloads the license
			// from that same storage before returning it.
			CryptoLicense license;

            if (LicenseHandler.useLicenseKeyFile)
            {
                license = new CryptoLicense(LogicNP.CryptoLicensing.LicenseStorageMode.ToFile, System.IO.Path.Combine(FilesystemHelpers.GetInstallDirectoryPath(), LICENSE_FILE_NAME), validationKey);
                license.LicenseCode = "YOUR_TRIAL_LICENSE_CODE";
            }
            else
            {
                license = new CryptoLicense(LogicNP.CryptoLicensing.LicenseStorageMode.ToRegistry, validationKey);
                license.LicenseCode = "YOUR_TRIAL_LICENSE_CODE";
            }

			license.Save();
            license.Load();
			return license;
		}

        public static DateTime GetLicenseExpiration()
        {
            return AddinModule.CurrentInstance.license.DateExpires;
        }

        /// <summary>
        /// Returns the remaining usage days as an invariant-culture number string, not a date.
        /// </summary>
        public static string GetTrialExpiration()
        {
            return AddinModule.CurrentInstance.license.RemainingUsageDays.ToString(CultureInfo.InvariantCulture);
        }

        public static bool IsTrialLicense()
        {
            return AddinModule.CurrentInstance.license.HasMaxUsageDays;
        }

        static bool IsFullLicense()
        {
            return AddinModule.CurrentInstance.license.HasDateExpires;
        }

		public static CryptoLicense GetActiveLicense()
		{
			CryptoLicense license = GetLicense();
			
				license.Load();
            return license;
		}

		/// <summary>
		/// A license with an expiry date takes precedence and counts whole days to it, truncated,
		/// so 2.9 days left gives 2 and a past date gives a negative number; otherwise the
		/// remaining usage days are returned.
		/// </summary>
		public static int RemainingDays()
		{
			if (IsFullLicense())
			{
				DateTime now = DateTime.Now;
				return (AddinModule.CurrentInstance.license.DateExpires - now).Days;
			}

			return AddinModule.CurrentInstance.license.RemainingUsageDays;
		}
				
		/// <summary>
		/// The same object is returned on both branches, so callers must check its status. Only a
		/// valid code is saved, made the current license and resets the expiry notice; a rejected
		/// code has its status logged before the save, load and remove calls.
		/// </summary>
		public static CryptoLicense Activate(string licenseString)
		{
			CryptoLicense license = GetLicense();
			license.LicenseCode = licenseString;

			if (LicenseHandler.IsValidLicense(license))
			{
				license.Save();
				AddinModule.CurrentInstance.license = license;
                //Reenable notifications about expiry in case the users license had expired.
                AddinModule.CurrentInstance.userSettings.NotifiedAboutExpiry = false;
			}
			else
			{
                LogHelper.Write(Logging.DebugLogger.LogOutput.Licensing, "License activation failed.");
                LogHelper.Write(Logging.DebugLogger.LogOutput.Licensing, "License status: " + license.Status);
				license.Save();
				license.Load();
				license.Remove();
			}

			return license;
		}

        public static void CheckLicenseStatus()
        {
            // Every status except Valid ends in DisableZebra. The two expiry kinds show the
            // Expired dialog only while NotifiedAboutExpiry is false, passing false for a passed
            // date and true for exceeded usage days or a MAC mismatch; other failures show a
            // message on every call.
            switch (AddinModule.CurrentInstance.license.Status)
            {
                case LicenseStatus.ValidDateExpires:
                    if (!AddinModule.CurrentInstance.userSettings.NotifiedAboutExpiry)
                    {
                        var expires = new Forms.Licence.Expired(false) { Topmost = true };
                        expires.ShowDialog();

                        AddinModule.CurrentInstance.userSettings.NotifiedAboutExpiry = true;
                    }
                    AddinModule.CurrentInstance.DisableZebra();
                    break;
                case LicenseStatus.InvalidSystemTimeChanged:
                    new Forms.MessageBox("System time changed. RalteTra trial expired.", null) { Topmost = true }.ShowDialog();
                    AddinModule.CurrentInstance.DisableZebra();
                    break;
                case LicenseStatus.Invalid:
                    new Forms.MessageBox("Invalid RalteTra license.", null) { Topmost = true }.ShowDialog();
                    AddinModule.CurrentInstance.DisableZebra();
                    break;
                case LicenseStatus.ValidMaxUsageDaysExceeded:
                case LicenseStatus.InvalidMacMismatch:
                    if (!AddinModule.CurrentInstance.userSettings.NotifiedAboutExpiry)
                    {
                        var expires = new Forms.Licence.Expired(true) { Topmost = true };
                        expires.ShowDialog();
                        AddinModule.CurrentInstance.userSettings.NotifiedAboutExpiry = true;
                    }
                    AddinModule.CurrentInstance.DisableZebra();
                    break;
                case LicenseStatus.Valid:
                    break;
                default:
                    new Forms.MessageBox("RalteTra license invalid or expired.", null) { Topmost = true }.ShowDialog();
                    AddinModule.CurrentInstance.DisableZebra();
                    break;
            }
        }

		/// <summary>
		/// Only an exact Valid passes, so ValidDateExpires and ValidMaxUsageDaysExceeded count as
		/// not valid here.
		/// </summary>
		public static bool IsValidLicense(CryptoLicense license)
		{
			return license.Status == LicenseStatus.Valid;
		}

        /// <summary>
        /// Returns a fresh, unloaded object on each call, so callers must Load it or set a code
        /// before reading its status.
        /// </summary>
        private static CryptoLicense GetLicense()
        {
            if (LicenseHandler.useLicenseKeyFile)
            {
                string licenseFilePath = Path.Combine(FilesystemHelpers.GetInstallDirectoryPath(), LICENSE_FILE_NAME);
                return new CryptoLicense(LogicNP.CryptoLicensing.LicenseStorageMode.ToFile, licenseFilePath, LicenseHandler.validationKey);
            }
            else
            {
                return new CryptoLicense(LogicNP.CryptoLicensing.LicenseStorageMode.ToRegistry, LicenseHandler.validationKey);
            }
        }
    }
}
