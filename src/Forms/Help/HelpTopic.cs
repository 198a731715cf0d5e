/*
 * Lists the help topics a caller can ask for, from the welcome page through each analysis type,
 * numbered from 0 in declaration order.
 */
namespace MimeRo.Forms.Help
{
    public enum HelpTopic
    {
        WelcomeToRalteTra,
        PreparingData,
        InsertingVisualizations,
        FormatNumbersAndVariances,
        CreatingReports,
        SharingReports,
        DesigningReportStandards,
        StructureSeriesAnalysis,
        PartWholeAnalysis,
        VarianceAnalysis,
        ContributionAnalysis,
        TimeSeriesAnalysis
    }
}
