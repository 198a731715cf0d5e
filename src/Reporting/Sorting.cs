/*
 * Sort direction choice, ascending or descending; Ascending is the default value 0.
 */
namespace MimeRo.Reporting
{
    public enum Sorting
    {
        Ascending,
        Descending
    }
}
