/*
 * Orders charts by the Top of each chart's parent object, then by Left, so a sort lists them top
 * to bottom, left to right.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using MimeRo.Standards;

namespace MimeRo.VisualizationLogic
{
    public class ChartPositionComparer : IComparer<Chart>
    {
        public int Compare(Chart c1, Chart c2)
        {
            if (c1.chart.Parent.Top < c2.chart.Parent.Top) return -1;
            // Left is compared only when Tops are exactly equal, so Tops of 100 and 100.5 decide
            // alone.
            if (c1.chart.Parent.Top == c2.chart.Parent.Top)
            {
                if (c1.chart.Parent.Left < c2.chart.Parent.Left) return -1;
                else if (c1.chart.Parent.Left == c2.chart.Parent.Left) return 0;
                else return 1;
            }
            return 1;
        }
    }
}
