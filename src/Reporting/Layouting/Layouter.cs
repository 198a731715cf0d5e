/*
 * Runs an align or distribute step on the current Excel selection. If the selection belongs to a
 * report group, the step applies to that report's charts. A selected cell range gets an error
 * dialog instead, and otherwise the selection's own shapes are laid out. Subclasses supply only
 * the step itself, through the abstract LayoutShapes overload.
 */
using System;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;

namespace MimeRo.Reporting.Layouting
{
    public abstract class Layouter
    {
        public void Layout(dynamic layoutType)
        {
            var shapeRange = AddinModule.CurrentInstance.ExcelApp.Selection;
            // The as cast gives null when shapes rather than cells are selected, and RangeSelected
            // relies on that.
            var excelRange = AddinModule.CurrentInstance.ExcelApp.Selection as Range;

            var report = ReportHelpers.GetReportFromChildElement();
            if (ReportSelected(report))
            {
                LayoutReport(layoutType, report);
                // GetChartsFromReport changes the selection to the group, so this restores the
                // selection read at the start.
                shapeRange.Select();
            }
            else if (RangeSelected(excelRange))
            {
                var newMessageBoxForm = new Forms.MessageBox("Selection not valid. Please select several charts\n using SHIFT+click or CTRL+click and try again.", null);
                newMessageBoxForm.ShowDialog();
            }
            else
            {
                LayoutShapes(layoutType);
            }
        }

        protected abstract void LayoutShapes(dynamic layoutType, dynamic shapeRange);

        private void LayoutReport(dynamic layoutType, Report report)
        {
            dynamic chartShapeRange = GetChartsFromReport(report);
            LayoutShapes(layoutType, chartShapeRange);
        }

        private static bool ReportSelected(Report report)
        {
            return report?.group != null;
        }

        private static dynamic GetChartsFromReport(Report report)
        {
            // Selecting the group first is what makes Selection.ShapeRange on the next line refer
            // to the group's shapes.
            report.group.Select(Type.Missing);
            return ReportHelpers.GetChartsInGroup(AddinModule.CurrentInstance.ExcelApp.Selection.ShapeRange);
        }

        private static bool RangeSelected(Range range)
        {
            return range != null;
        }

        private void LayoutShapes(dynamic layoutType)
        {
            dynamic shapeRange = AddinModule.CurrentInstance.ExcelApp.Selection;

            try
            {
                dynamic groupedShape = shapeRange.ShapeRange;
                if (groupedShape != null)
                {
                    LayoutShapes(layoutType, groupedShape);
                }
            }
            catch (Exception ex)
            {
                // Any failure reading ShapeRange or laying out is logged and not rethrown, so the
                // command simply leaves the shapes as they were.
                LogHelper.Write(Logging.DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }
        }
    }
}
