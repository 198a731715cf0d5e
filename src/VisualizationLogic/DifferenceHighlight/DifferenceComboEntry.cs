/*
 * Pairs a combo value, either display text or a chart category, with the difference type that
 * decides how a selection is read.
 */
namespace MimeRo.VisualizationLogic.DifferenceHighlight
{
    using Constants = MimeRo.Constants.ChartConstant;

    internal class DifferenceComboEntry
    {
        public object value;
        public Constants.DifferenceType differenceType;
        public DifferenceComboEntry(object value, Constants.DifferenceType differenceType)
        {
            this.value = value;
            this.differenceType = differenceType;
        }

    }
}
