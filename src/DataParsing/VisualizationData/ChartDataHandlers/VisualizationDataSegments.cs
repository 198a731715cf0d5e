/*
 * Collects the scenario series that are present into the segments list and saves the result under
 * an id.
 */
using System.Collections.Generic;

namespace MimeRo.DataParsing.VisualizationData.ChartDataHandlers
{
    internal class VisualizationDataSegments : VisualizationData
    {
        public VisualizationDataSegments(int columnsPerChart, VisualizationDataOrganizer.CategoriesLocation orientation, bool dateCategories, VisualizationLogic.ChartOptions chartOptions)
            : base(columnsPerChart, orientation, dateCategories, chartOptions)
        {
        }

        public VisualizationDataSegments(Dictionary<string, string> properties)
            : base(properties)
        {
        }

        /// <summary>
        /// Series are appended in the fixed order previous year, actual, forecast, target, skipping
        /// nulls; the list is not cleared here, so a second call appends them again before
        /// SaveData.
        /// </summary>
        public override void SetData(int id)
        {
            if (previousYear != null)
            {
                segments.Add(previousYear);
            }
            if (actual != null)
            {
                segments.Add(actual);
            }
            if (forecast != null)
            {
                segments.Add(forecast);
            }
            if (target != null)
            {
                segments.Add(target);
            }
            SaveData(id);
        }
    }
}
