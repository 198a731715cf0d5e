/*
 * Groups the charts currently selected in Excel into one shape group and sets a common minimum,
 * maximum and label offset for them. GroupVisualizations builds the group, sets the scale values,
 * assigns an id and saves the report properties. CleanUpReport dissolves the report once only one
 * chart remains; otherwise it recomputes the scale. It suspends Excel calculation and screen
 * updating, and restores them in finally. A null group field means the charts are not grouped,
 * which ShouldGroup reports and UngroupTheCharts checks.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRo.ExcelHandlers;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.VisualizationLogic;
using Chart = MimeRo.VisualizationLogic.Chart;

namespace MimeRo.Reporting
{
    public sealed class ScaleGroup : Report
    {
        #region Construstor

        public ScaleGroup(ReportType reportType)
            : base(reportType)
        {
            AddinModule.CurrentInstance.lastSelectedReport = id;

            AllowUngroup = true;
        }

        public ScaleGroup(Dictionary<string, string> properties, int id, List<Chart> visualizations, Shape group, bool fromShape)
            : base(properties, id, visualizations, group)
        {
            // lastSelectedReport changes only when the report is rebuilt from a selected shape.
            if (fromShape)
            {
                AddinModule.CurrentInstance.lastSelectedReport = id;
            }
            AllowUngroup = true;
        }
        #endregion

        public bool AllowUngroup { private get; set; }

        protected override void CleanUpReport()
        {
            ExcelState appState = new ExcelState();
            try
            {
                appState.DisableCalulationsAndScreenUpdating();
                // A lone chart no longer needs a group, so it leaves the group, its stored data is
                // cleared and the report is removed from the add-in's report list.
                if (numberOfVisualizations == 1)
                {
                    visualizations[0].RemoveFromGroup();

                    ReportHelpers.ClearReportData(this.id);

                    AddinModule.CurrentInstance.reports.Remove(id);
                }
                else
                {
                    SetReportMinimumMaximumAndVisualizations();

                    SetReportLabelOffset();
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, and finally still restores Excel's state.
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(e));
            }
            finally
            {
                appState.RestoreCalculationsAndScreenUpdating();
            }
        }

        public override bool ShouldDisplaySettingsForm()
        {
            return false;
        }

        public override void GroupVisualizations(Ratio groupRatio)
        {
            // Groups whatever is selected, so the charts must be selected before this call.
            group = AddinModule.CurrentInstance.ExcelApp.Selection.ShapeRange.Group();

            AddinModule.CurrentInstance.lastSelectedReport = id;

            // The count comes from the group's items, so every grouped shape is counted.
            NumberOfVisualizations = group.GroupItems.Count;

            SetReportMinimumMaximumAndVisualizations();

            SetReportLabelOffset();

            SetReportVisibleMinAndMax();

            SetVisualizationsMinimumMaximum();

            SetId();

            saveProperties = true;
            SaveReportProperties();

            group.Select();
        }

        public override bool ShowGridlinesOnVerticalCharts()
        {
            return false;
        }

        public override void Ungroup()
        {
            base.Ungroup();
            
            if (group != null)
            {
                group.Select();
                // Ungroups through the selection and then selects the freed shapes.
                AddinModule.CurrentInstance.ExcelApp.Selection.ShapeRange.Ungroup().Select();
            }
        }

        /// <summary>
        /// Ungroups the charts.
        /// </summary>
        public void UngroupTheCharts()
        {
            // Does nothing when the charts are already ungrouped or ungrouping is disabled.
            if (group == null || !AllowUngroup)
            {
                return;
            }

            LogHelper.Write(DebugLogger.LogOutput.Other, "Ungrouping scale group!");

            try
            {
                // Any exception in this block, including from reading Name, goes to the catch,
                // which deletes the whole report.
                var temp = group.Name;

                group.Ungroup();

                Helpers.Helpers.ReleaseComObject(group);

                // Clearing the field makes ShouldGroup return true and makes later calls return
                // early.
                group = null;
            }
            catch
            {
                DeleteReport();
            }
        }

        public bool ShouldGroup()
        {
            return group == null;
        }

        #region Filter predicates

        private bool IsOnParticularReport(Chart visualization)
        {
            return visualization.ReportId == id;
        }

        #endregion
    }
}
