/*
 * Reads typed values from the named direct children of a settings element, returning the caller's
 * default only when that child is absent.
 */
using System.Xml.Linq;
using System.Globalization;

namespace MimeRo.Helpers
{
    public class XMLHelpers
    {
        public static bool GetBoolValue(XElement settings, string name, bool defaultValue = false)
        {
            XElement el = settings.Element(name);
            // A present element whose text is not "true" or "false" throws FormatException instead
            // of returning the default.
            return el != null ? bool.Parse(el.Value) : defaultValue;
        }

        public static string GetStringValue(XElement settings, string name, string defaultValue = "")
        {
            XElement el = settings.Element(name);
            return el != null ? el.Value : defaultValue;
        }

        public static int GetIntValue(XElement settings, string name, int defaultValue = -1)
        {
            XElement el = settings.Element(name);
            // This parse uses the current culture, unlike the float reader below.
            return el != null ? int.Parse(el.Value) : defaultValue;
        }

        public static float GetFloatValue(XElement settings, string name, float defaultValue = 0)
        {
            XElement el = settings.Element(name);
            // The invariant culture makes "1.5" parse the same on every machine locale.
            return el != null ? float.Parse(el.Value, CultureInfo.InvariantCulture) : defaultValue;
        }
    }
}
