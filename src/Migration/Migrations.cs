/*
 * Checks and upgrades Excel workbooks whose worksheets carry a "Version" custom property.
 * CheckIfNewerDocument and MigrationNeeded scan each worksheet's stored version: the first
 * compares it with the add-in's own version, the second asks whether any registered migration
 * applies. MigrateToCurrentVersion then visits each worksheet, runs the applicable migrations and
 * rewrites the version property. All three share the static migration list, filtered by
 * BuildMigrations. CanApplyMigrations only fetches the active workbook and worksheet and reports
 * whether both could be obtained.
 */
namespace MimeRo.Migration
{
    using LogOutput = MimeRo.Logging.DebugLogger.LogOutput;
    using Microsoft.Office.Interop.Excel;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using MimeRo.ExcelHandlers;
    using MimeRo.Helpers;

    public class Migrations
    {
        /// <summary>
        /// Migrations are kept in ascending version order, and BuildMigrations keeps that order, so
        /// applicable migrations run oldest first.
        /// </summary>
        private static List<Migration> allMigrations = new List<Migration> { 
            new MigrationTo_1_1_0(), new MigrationTo_1_2_0(), new MigrationTo_1_4_0(), new MigrationTo_1_5_0(), new MigrationTo_1_6_0(), new MigrationTo_1_8_0(), new MigrationTo_1_9_0(), new MigrationTo_2_0_0(), new MigrationTo_2_1_0(), new MigrationTo_2_2_0(), 
            new MigrationTo_2_3_0()
         };
        private const string VERSION = "Version";

        /// <summary>
        /// The list is static, so assigning it replaces the migrations used by every instance and
        /// by the static BuildMigrations.
        /// </summary>
        public static List<Migration> AllMigrations
        {
            set
            {
                allMigrations = value;
            }
        }

        /// <summary>
        /// The add-in version is compared with each worksheet's stored version, and the first
        /// worksheet for which UpdateNeeded holds returns true. Worksheets without the property are
        /// skipped, and non-worksheet sheets are ignored.
        /// </summary>
        public bool CheckIfNewerDocument(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            Version version = new Version(Helpers.GetVersion());
            // Excel's Sheets collection is 1-based, so the loop runs from 1 to Count inclusive.
            for (int i = 1; i <= workbook.Sheets.Count; i++)
            {
                dynamic objectValue = workbook.Sheets[i];
                if (objectValue is Microsoft.Office.Interop.Excel.Worksheet)
                {
                    dynamic sheetVersion = CustomPropertiesHelpers.GetCustomPropertyValue(VERSION, objectValue);
                    if (sheetVersion != null)
                    {
                        Version version2 = new Version(sheetVersion);
                        if (version.UpdateNeeded(version2))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void MigrateToCurrentVersion(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            StatusBar bar = new StatusBar("Updating document: 10%");
            int fromCount = 1;
            int totalCount = workbook.Sheets.Count;
            // UDF calculations are switched off while sheets are changed and switched back on at
            // the end, and the status bar is restored, even when an exception escapes the loop.
            AddinModule.CurrentInstance.disableUdfCalculations = true;
            try
            {

            // A worksheet that cannot be made visible or activated is logged and skipped, and it
            // is not counted in the progress.
            for (int i = 1; i <= totalCount; i++)
            {
                Worksheet sheet = workbook.Sheets[i] as Worksheet;
                if (sheet != null)
                {
                    XlSheetVisibility visible = sheet.Visible;
                    if (visible != XlSheetVisibility.xlSheetVisible)
                    {
                        try
                        {
                            sheet.Visible = XlSheetVisibility.xlSheetVisible;
                        }
                        catch (Exception exception)
                        {
                            LogHelper.Write(LogOutput.Exceptions, Helpers.FormatExceptionMessage(exception));
                            continue;
                        }
                    }
                    try
                    {
                        sheet.Activate();
                    }
                    catch (Exception exception)
                    {
                        LogHelper.Write(LogOutput.Exceptions, Helpers.FormatExceptionMessage(exception));
                        continue;
                    }
                    // Progress starts at 10% and spreads the remaining 90% over totalCount. With 5
                    // sheets, the first processed worksheet gives 0.1 + 1 × 0.2 × 0.9 = 0.28,
                    // shown as 28%.
                    double progress = 0.1 + ((fromCount * (1.0 / totalCount)) * 0.9);
                    fromCount++;
                    bar.SetMessage("Updating document: " + Math.Round((double) (progress * 100.0)) + "%");
                    // The property is read with null rather than the sheet, unlike the other two
                    // methods.
                    string currentVersion = CustomPropertiesHelpers.GetCustomPropertyValue(VERSION, null);
                    if (currentVersion != null)
                    {
                        // The migration set is computed once from the version read before the
                        // loop, so writing a new version inside the loop does not change which
                        // migrations run.
                        foreach (Migration migration in BuildMigrations(new Version(currentVersion)))
                        {
                            try
                            {
                                migration.Execute();
                                // The version is written after each successful migration. A
                                // failing migration is logged, and the remaining ones still run.
                                CustomPropertiesHelpers.AddCustomProperty(VERSION, Helpers.GetVersion());
                            }
                            catch (Exception exception)
                            {
                                LogHelper.Write(LogOutput.Exceptions, Helpers.FormatExceptionMessage(exception));
                            }
                        }
                    }

                    // A worksheet that was hidden is returned to its original visibility once its
                    // migrations finish.
                    if (visible != XlSheetVisibility.xlSheetVisible)
                    {
                        try
                        {
                            sheet.Visible = visible;
                        }
                        catch (Exception exception)
                        {
                            LogHelper.Write(LogOutput.Exceptions, Helpers.FormatExceptionMessage(exception));
                        }
                    }
                }
            }

            }
            finally
            {
            AddinModule.CurrentInstance.disableUdfCalculations = false;
            bar.RestoreStatusBar();
            }
        }

        /// <summary>
        /// Both out values start as null and stay null if the lookup throws. The method returns
        /// true only when both a workbook and an active worksheet were found.
        /// </summary>
        public static bool CanApplyMigrations(out Microsoft.Office.Interop.Excel._Worksheet activeWorksheet, out Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            activeWorksheet = null;
            workbook = null;
            try
            {
                workbook = AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                activeWorksheet = WorksheetHelpers.GetActiveWorksheet();
            }
            catch (Exception exception)
            {
                LogHelper.Write(LogOutput.Exceptions, Helpers.FormatExceptionMessage(exception));
                return false;
            }
            if ((activeWorksheet == null) || (workbook == null))
            {
                LogHelper.Write(LogOutput.Other, "Could not update");
                return false;
            }
            return true;
        }

        private static IEnumerable<Migration> BuildMigrations(Version workbookVersion)
        {
            // ToList materialises the filtered set, so later changes to the stored version cannot
            // affect an enumeration already in progress.
            return allMigrations.Where(migration => migration.ShouldApply(workbookVersion)).ToList();
        }

        /// <summary>
        /// Returns true as soon as any worksheet's stored version has at least one migration whose
        /// ShouldApply holds. Worksheets without a version are treated as needing nothing.
        /// </summary>
        public bool MigrationNeeded(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            for (int i = 1; i <= workbook.Sheets.Count; i++)
            {
                dynamic objectValue = workbook.Sheets[i];
                if (objectValue is Microsoft.Office.Interop.Excel.Worksheet)
                {
                    dynamic sheetVersion = CustomPropertiesHelpers.GetCustomPropertyValue(VERSION, objectValue);
                    if (sheetVersion != null)
                    {
                        Version version = new Version(sheetVersion);
                        if (BuildMigrations(version).Any<Migration>())
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
