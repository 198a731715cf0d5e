/*
 * On each selection change, unless ZebraInactive is true, calls ChartEventsDeactivate on every
 * loaded chart; unlike the sheet handlers, it does not check the sheet type.
 */
using MimeRo.Helpers;
using MimeRo.VisualizationLogic;

namespace MimeRo.ExcelHandlers.EventHandlers
{
    internal class SheetSelectionChangeHandler
    {
        public static void Handle()
        {
            if (Helpers.Helpers.ZebraInactive())
            {
                return;
            }

            foreach (Chart visualization in AddinModule.CurrentInstance.visualizations.Values)
            {
                visualization.ChartEventsDeactivate();
            }
        }
    }
}
