/*
 * Chart options numbered 0 to 9; not bit flags, since PlusMinus | ShowBlanks equals 3, which is
 * DontShowBlanks.
 */
namespace MimeRo.VisualizationLogic
{
    public enum ChartOptions
    {
        None,
        PlusMinus,
        ShowBlanks,
        DontShowBlanks,
        Single,
        Multiple,
        ContributionDeviation,
        ContributionBridge,
        MultiplesWithArrows,
        ContributionDependency
    }
}
