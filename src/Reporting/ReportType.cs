/*
 * Two report layouts to choose from: small multiples or scale group.
 */
namespace MimeRo.Reporting
{
    public enum ReportType
    {
        SmallMultiples,
        ScaleGroup
    }
}
