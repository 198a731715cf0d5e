/*
 * Runs the add-in's startup sequence once Excel has finished loading it. User settings load first,
 * then the license is checked and the ribbon's license labels are set, the ribbon is localized,
 * and shared state on the current AddinModule is created. Styles are loaded, the Excel version is
 * parsed, and the separator check runs, with an extra service pack check on Excel 2010. The
 * visualizations and reports dictionaries created here are the ones the after-calculate handler
 * iterates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using MimeRo.Helpers;
using MimeRo.Licensing;
using MimeRo.Localizations;
using MimeRo.Reporting;
using MimeRo.Settings;
using MimeRo.VisualizationLogic;

namespace MimeRo.ExcelHandlers.EventHandlers
{
    internal class AfterStartupCompleteHandler
    {
        public static void Handle()
        {
            LoadUserSettingsAndTutorial();
            CheckLicence();
            AddinModule.CurrentInstance.LocalizeRibbon();
            InitializeVariables();
            EventHandlerHelpers.LoadStyles();
            SetVersionAndTabCaption();
            Helpers.Helpers.CheckIfSeparatorsAreTheSame();

            if (Helpers.Helpers.IsExcel2010())
            {
                Helpers.Helpers.CheckIfExcel2010SP2Installed();
            }
        }

        /// <summary>
        /// The settings must be loaded before the slide size values are applied, since those values
        /// are set right after the load.
        /// </summary>
        private static void LoadUserSettingsAndTutorial()
        {
            AddinModule.CurrentInstance.userSettings = new UserSettings();
            AddinModule.CurrentInstance.userSettings.Load();
            AddinModule.CurrentInstance.SetSlideSizeValues();
        }

        public static void CheckLicence()
        {
            // On a first run the first-run handler is called with true; otherwise the stored
            // active license is assigned to the current instance.
            if (LicenseHandler.IsFirstTimeRun())
            {  
                LicenseHandler.HandleFirstRun(true);
            }
            else
            {
                AddinModule.CurrentInstance.license = LicenseHandler.GetActiveLicense();
            }

            // The license status is checked in both branches, and the ribbon labels are refreshed
            // afterwards.
            LicenseHandler.CheckLicenseStatus();
            SetRibbonLicenceLabels();
        }

        private static void InitializeVariables()
        {
            AddinModule current = AddinModule.CurrentInstance;
            current.CurrentNumberFormatInfo = FormatHelpers.GetNumberFormatInfo();
            current.calculationEngineChecker = new CalculationEngineChecker(current.ExcelApp.AddIns);
            current.visualizations = new Dictionary<int, Chart>();
            current.reports = new Dictionary<int, Report>();
            current.ratios = ReportHelpers.LoadRatios();
            // DpiX and Dpi are non-public static properties of WPF SystemParameters, so they are
            // read by reflection with a null target and cast to int.
            PropertyInfo dpiXProperty = typeof(SystemParameters).GetProperty("DpiX", BindingFlags.NonPublic | BindingFlags.Static);
            PropertyInfo dpiProperty = typeof(SystemParameters).GetProperty("Dpi", BindingFlags.NonPublic | BindingFlags.Static);
            current.dpiX = (int)dpiXProperty.GetValue(null, null);
            current.dpiY = (int)dpiProperty.GetValue(null, null);
            current.MissingStyles = new List<string>();

            // The workbook and worksheet active at startup are recorded as the last active ones.
            current.LastActiveWorkbook = current.ExcelApp.ActiveWorkbook;
            current.LastActivatedWorksheet = WorksheetHelpers.GetActiveWorksheet();
        }

        public static void SetRibbonLicenceLabels()
        {
            AddinModule current = AddinModule.CurrentInstance;
            int remainingDays = LicenseHandler.RemainingDays();

            // The group caption shows trial or full whatever the remaining days, even when the
            // group is hidden below.
            current.LicenceGroup.Caption = LicenseHandler.IsTrialLicense() ? CommonControls.Trial : CommonControls.Full;

            // Below 30 days the group and the Activate button are shown; from 30 days on both are
            // hidden. Buy is shown only for a trial license.
            if (remainingDays < 30)
            {
                current.LicenceGroup.Visible = true;
                // Negative counts are clamped to 0, so an expired license with -3 days shows the
                // zero-days caption.
                remainingDays = remainingDays < 0 ? 0 : remainingDays;
                switch (remainingDays)
                {
                    case 0:
                        current.RemainingDays.Caption = CommonControls.RemainingDays0;
                        break;
                    case 1:
                        current.RemainingDays.Caption = CommonControls.RemainingDays1;
                        break;
                    case 2:
                        current.RemainingDays.Caption = CommonControls.RemainingDays2;
                        break;
                    default:
                        // From 3 to 29 days the plural text is formatted with the count, so 10
                        // days gives the plural caption filled with 10.
                        current.RemainingDays.Caption = string.Format(CommonControls.RemainingDaysPlural, remainingDays);
                        break;
                }

                // Image by remaining days: 0 gives 28, 1 to 7 gives 27, 8 to 14 gives 26, 15 to 21
                // gives 25, and 22 to 29 gives 24.
                if (remainingDays == 0)
                {
                    current.RemainingDays.Image = 28;
                }
                else if (remainingDays <= 7)
                {
                    current.RemainingDays.Image = 27;
                }
                else if (remainingDays <= 14)
                {
                    current.RemainingDays.Image = 26;
                }
                else if (remainingDays <= 21)
                {
                    current.RemainingDays.Image = 25;
                }
                else
                {
                    current.RemainingDays.Image = 24;
                }

                current.Activate.Visible = true;
                current.Buy.Visible = LicenseHandler.IsTrialLicense();
            }
            else
            {
                current.Activate.Visible = false;
                current.LicenceGroup.Visible = false;
            }
        }

        public static void SetVersionAndTabCaption()
        {
            var fullVersion = AddinModule.CurrentInstance.ExcelApp.Version; ////returns something like 16.0
            // The major version is the text before the first period, so "16.0" gives index 2,
            // substring "16" and ExcelVersion 16. The en-US culture keeps the parse independent of
            // the user's locale.
            int indexOfPeriod = fullVersion.IndexOf('.');
            fullVersion = fullVersion.Substring(0, indexOfPeriod);
            AddinModule.CurrentInstance.ExcelVersion = int.Parse(fullVersion, CultureInfo.GetCultureInfo("en-US"));

            if (Helpers.Helpers.IsExcel2013())
            {
                // On Excel 2013 the ribbon tab caption is shown in upper case.
                AddinModule.CurrentInstance.RalteTraRibbon.Caption = AddinModule.CurrentInstance.RalteTraRibbon.Caption.ToUpper();
            }
        }
    }
}
