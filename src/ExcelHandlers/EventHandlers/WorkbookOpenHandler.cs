/*
 * Refreshes the add-in's version caption and checks its calculation engine. Then, unless the
 * add-in is inactive, it resets per-workbook state held on AddinModule.CurrentInstance and
 * migrates the workbook if it needs it. Migration runs with Excel events, calculation and screen
 * updating switched off, and these are restored afterwards. Any failure is logged rather than
 * thrown. The IsNewerDocument and IsStaticExportDocument flags left by this pass decide whether
 * the notification and static export panes are shown.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using System.Xml.Schema;
using System.Xml.XPath;
using AddinExpress.MSO;
using DataTable = System.Data.DataTable;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.Migration;
using DataColumn = System.Data.DataColumn;

namespace MimeRo.ExcelHandlers.EventHandlers
{
    class WorkbookOpenHandler
    {
        public static void Handle()
        {
            AfterStartupCompleteHandler.SetVersionAndTabCaption();
            
            AddinModule.CurrentInstance.calculationEngineChecker.Check();

            // Returning here skips all workbook-specific work, including pane visibility, so both
            // panes keep whatever state they had.
            if (Helpers.Helpers.ZebraInactive())
                return;

            EventHandlerHelpers.UnhookChartEvents();

            EventHandlerHelpers.DeleteWorkbookNamesFromTheDeletedWorksheet();

            Helpers.Helpers.CheckIfSeparatorsAreTheSame();

            // -1 means no report is selected, so nothing from the previous workbook carries over.
            AddinModule.CurrentInstance.lastSelectedReport = -1;
            AddinModule.CurrentInstance.lastNonDeactivatedChart = null;

            // The previous worksheet's COM reference is released before the field is overwritten;
            // otherwise that reference would be lost without being released.
            Helpers.Helpers.ReleaseComObject(AddinModule.CurrentInstance.LastActivatedWorksheet);
            AddinModule.CurrentInstance.LastActivatedWorksheet = Helpers.WorksheetHelpers.GetActiveWorksheet();

            // The selection is captured before migration so it can be selected again after the
            // reports sheet is activated.
            dynamic alreadySelected = AddinModule.CurrentInstance.ExcelApp.Selection;
            
            try
            {
                // Add-in events are paused while migrating and turned back on afterwards, even if
                // an exception is thrown first.
                AddinModule.CurrentInstance.ExcelEvents.Enabled = false;
                Workbook newWorkbook;
                _Worksheet zebraReportsSheet;
                if (Migrations.CanApplyMigrations(out zebraReportsSheet, out newWorkbook))
                {
                    // The migration branch below runs only if the call on the next line has
                    // cleared this flag and the document is not a static export.
                    AddinModule.CurrentInstance.IsNewerDocument = true;
                    EventHandlerHelpers.CheckForNewerVersionSharePointStaticFileAndFullscreen(newWorkbook);

                    Migrations migrations = new Migrations();

                    if (!AddinModule.CurrentInstance.IsNewerDocument && !AddinModule.CurrentInstance.IsStaticExportDocument && migrations.MigrationNeeded(newWorkbook))
                    {
                        ExcelState state = new ExcelState();
                        // Defaults to true so that events are switched back on even if reading
                        // EnableEvents throws.
                        bool enableEventsValue = true;
                        try
                        {
                            enableEventsValue = AddinModule.CurrentInstance.ExcelApp.EnableEvents;
                            AddinModule.CurrentInstance.ExcelApp.EnableEvents = false;
                            state.DisableCalulationsAndScreenUpdating();

                            migrations.MigrateToCurrentVersion(newWorkbook);

                            // Activating the reports sheet moves the selection, so the captured
                            // selection is selected again afterwards.
                            if (zebraReportsSheet != null)
                            {
                                zebraReportsSheet.Activate();
                                alreadySelected.Select();
                            }
                        }
                        catch (Exception exception)
                        {
                            // Migration errors are logged and swallowed, so removing workbook
                            // names below still runs after a failed migration.
                            LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(exception));
                        }
                        finally
                        {
                            // The saved EnableEvents value is restored rather than forced to true,
                            // and calculation and screen updating are restored from the state
                            // saved before migration.
                            AddinModule.CurrentInstance.ExcelApp.EnableEvents = enableEventsValue;
                            state.RestoreCalculationsAndScreenUpdating();
                        }
                    }

                    EventHandlerHelpers.DeleteWorkbookNamesFromTheWorkbook(newWorkbook);
                }
                AddinModule.CurrentInstance.ExcelEvents.Enabled = true;
            }

            catch (Exception exception)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, "Problem with migrations");
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(exception));
            }
            finally
            {
                AddinModule.CurrentInstance.ExcelEvents.Enabled = true;
            }

            // The height is set only for a pane that is about to be shown; a hidden pane keeps its
            // old height.
            if (AddinModule.CurrentInstance.IsNewerDocument)
            {
                AddinModule.CurrentInstance.notificationPane.Height = Helpers.Helpers.GetExcelNotificationHeight();
            }

            // Visibility follows the flag on every pass, so a pane shown for an earlier workbook
            // is hidden again when the flag is false.
            AddinModule.CurrentInstance.notificationPane.Visible = AddinModule.CurrentInstance.IsNewerDocument;

            if (AddinModule.CurrentInstance.IsStaticExportDocument)
            {
                AddinModule.CurrentInstance.staticExportPane.Height = Helpers.Helpers.GetExcelNotificationHeight();
            }

            AddinModule.CurrentInstance.staticExportPane.Visible = AddinModule.CurrentInstance.IsStaticExportDocument;
        }

    }

}
