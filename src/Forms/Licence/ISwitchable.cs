/*
 * Contract for objects that take an untyped state object and act on it.
 */
namespace MimeRo.Forms.Licence
{
    public interface ISwitchable
    {
        void UtilizeState(object state);
    }
}
