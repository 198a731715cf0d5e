/*
 * Scores rows start to end of the first column by running Excel's LINEST on their numeric cells.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using MimeRo;

namespace MimeRo.Helpers.Sorters
{
    class TrendSorter : Sorter
    {
        public override double GetValue(dynamic values, int start, int end)
        {
            List<object> yval = new List<object>();
            for (int i = start; i <= end; i++)
            {
                dynamic value = values[i, 1];
                // Blank and text cells are skipped, so LINEST sees only the remaining values,
                // paired with x = 1, 2, 3 and so on.
                if (value != null && (!(value is string)))
                {
                    yval.Add(value);
                }
            }
            // With no numeric cells, this returns 0 rather than calling LINEST on an empty array.
            if (yval.Count == 0)
            {
                return 0;
            }
            return (double)(((Array)AddinModule.CurrentInstance.ExcelApp.WorksheetFunction.LinEst(yval.ToArray(), Type.Missing, Type.Missing, Type.Missing)).GetValue(1));
        }
    }
}
