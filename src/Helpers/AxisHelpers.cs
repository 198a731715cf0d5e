/*
 * Extension methods that reduce an Excel value axis to a bare scale through interop. The steps are
 * optional removal of the major gridlines and tick labels, no tick marks, hiding the display-unit
 * label, reversed plot order, and a major and minor unit of 0.001. ReversePlotOrder and
 * SetAxisMajorAndMinorUnit each apply one of those steps on its own.
 */
using Microsoft.Office.Interop.Excel;

namespace MimeRo.Helpers
{
    internal static class AxisHelpers
    {
        public static void SetPrimaryValueAxis(this Axis axis, bool deleteMajorGridLines = true,
            bool hasDisplayUnitLabel = false, bool deleteTicklabels = true, bool setMajorAndMinorUnit = true,
            bool reversePlotOrder = false)
        {
            if (deleteMajorGridLines)
            {
                Gridlines majorGridline = null;
                // Reading or deleting MajorGridlines can throw when the axis has none; the empty
                // catch treats that as already done. The finally block still hands the reference
                // to ReleaseComObject either way.
                try
                {
                    majorGridline = axis.MajorGridlines;
                    majorGridline.Delete();
                }
                catch{}
                finally
                {
                    Helpers.ReleaseComObject(majorGridline);
                }
            }

            axis.MajorTickMark = XlTickMark.xlTickMarkNone;

            // Only false is ever written, so with true the axis keeps whatever display-unit
            // setting it already had.
            if (!hasDisplayUnitLabel)
            {
                axis.HasDisplayUnitLabel = false;
            }

            if (deleteTicklabels)
            {
                TickLabels tickLabels = null;
                try
                {
                    tickLabels = axis.TickLabels;
                    tickLabels.Delete();
                }
                catch { }
                finally
                {
                    Helpers.ReleaseComObject(tickLabels);
                }
            }

            if (reversePlotOrder)
            {
                axis.ReversePlotOrder = true;
            }
            if (setMajorAndMinorUnit)
            {
                axis.MinorUnit = 0.001;
                axis.MajorUnit = 0.001;
            }

        }

        public static void ReversePlotOrder(this Axis axis)
        {
            axis.ReversePlotOrder = true;
        }
        
        public static void SetAxisMajorAndMinorUnit(this Axis axis)
        {
            axis.MinorUnit = 0.001;
            axis.MajorUnit = 0.001;
        }
        

    }
}
