/*
 * Couples a scenario and a data column for a chart. GetScenarioValue returns the data column's
 * enum number for a VarianceACTHorizontalChart and the scenario's enum number for any other chart.
 */
using MimeRo.Constants;

namespace MimeRo.VisualizationLogic.DifferenceHighlight
{
    public class DifferenceScenario
    {
        public MimeRo.Constants.ChartConstant.Scenario scenario;
        public MimeRo.Constants.ChartConstant.DataColumn dataColumn;
        public Chart chart;
        public DifferenceScenario(MimeRo.Constants.ChartConstant.DataColumn dataColumn, MimeRo.Constants.ChartConstant.Scenario scenario, Chart chart)
        {
            this.scenario = scenario;
            this.dataColumn = dataColumn;
            this.chart = chart;
        }

        public int GetScenarioValue()
        {
            if (chart is VarianceACTHorizontalChart)
            {
                return (int)dataColumn;
            }
            return (int)scenario;
        }
    }
}
