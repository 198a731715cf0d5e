/*
 * Assigns a GUID to the active worksheet when the sheet holds a chart found by
 * GetZebraChartFromWorksheet but has no ZebraID name. A sheet that already has the name, a sheet
 * without such a chart, or no active worksheet at all is left alone.
 */
using ExcelInterop = Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;

namespace MimeRo.Migration
{
    public class MigrationTo_1_2_0 : Migration
    {
        public MigrationTo_1_2_0()
            : base("1.2.0")
        {
        }

        public override void Execute()
        {
            ExcelInterop.Worksheet worksheet = WorksheetHelpers.GetActiveWorksheet();
            if (worksheet == null)
                return;

            if (ZebraWorksheetWithoutID(worksheet))
                Helpers.Helpers.SetGuidToWorksheet(worksheet);
        }


        private static bool ZebraWorksheetWithoutID(ExcelInterop.Worksheet ws)
        {
            ExcelInterop.Name zebraId = WorksheetHelpers.GetName(ws, "ZebraID");
            ExcelInterop.Chart zebraChart = ChartHelpers.GetZebraChartFromWorksheet(ws);
            return zebraId == null && zebraChart != null;
        }
    }
}
