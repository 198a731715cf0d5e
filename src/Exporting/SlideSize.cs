/*
 * Two slide proportions offered for export: standard or widescreen.
 */
namespace MimeRo.Exporting
{
    public enum SlideSize
    {
        Standard,
        Widescreen
    }
}
