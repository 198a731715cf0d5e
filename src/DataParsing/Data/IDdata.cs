/*
 * Contract for data read and written by integer position, holding untyped values.
 */
namespace MimeRo.DataParsing.Data
{
    public interface IDdata
    {
        object this[int index] { get; set; }
    }
}
