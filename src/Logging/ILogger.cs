/*
 * Logging contract that writes one message line and reports whether a given DebugLogger.LogOutput
 * value should be written.
 */
namespace MimeRo.Logging
{
    public interface ILogger
    {
        void WriteLine(string message);

        bool ShouldWrite(DebugLogger.LogOutput output);
    }
}
