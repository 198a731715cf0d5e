/*
 * Delegate type for any parameterless action that returns nothing, passed around as a handler.
 */
namespace MimeRo.ExcelHandlers
{
    public delegate void Handle();
}
