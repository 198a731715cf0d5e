/*
 * Holds a font choice (font, point size, bold, italic, colour) and round-trips it through an XML
 * element with Font, Size, Bold, Italic and Color children. Instances come from explicit values or
 * from an XElement, and ToXML writes the same child names back.
 */
using System.Drawing;
using System.Xml.Linq;

using MimeRo.Helpers;


namespace MimeRo.Standards
{
    public class FontSettings
    {
        private const string FONT = "Font";
        private const string SIZE = "Size";
        private const string BOLD = "Bold";
        private const string ITALIC = "Italic";
        private const string COLOR = "Color";

        private int size;

        #region Properties
        public int Size
        {
            get
            {
                // A zero or negative stored size reads back as 11, so passing 0 gives 11.
                if (size <= 0)
                    return 11;
                return size;
            }

            set { size = value; }
        }
        public Font Font { get; set; }
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public Color Color { get; set; }

        #endregion

        public FontSettings (Font font, int size, bool isBold, bool isItalic, Color color)
        {
            // A null font falls back to Calibri 10; Size is kept apart from the Font object's own
            // size.
            Font = font ?? new Font("Calibri", 10);
            Size = size;
            IsBold = isBold;
            IsItalic = isItalic;
            Color = color;
        }
        public FontSettings (XElement fontSettingsXElement)
        {
            // A null element gets the same defaults, with black as the colour.
            if (fontSettingsXElement == null)
            {
                SetDefaultFontSettingsValues();
                return;
            }

            string fontString = XMLHelpers.GetStringValue(fontSettingsXElement, FONT, "");
            if (string.IsNullOrEmpty(fontString))
            {
                Font = new Font("Calibri", 10);
            }
            else
            {
                Font = Style.ConvertStringToFont(fontString);
            }

            Size = XMLHelpers.GetIntValue(fontSettingsXElement, SIZE, 11);
            IsBold = XMLHelpers.GetBoolValue(fontSettingsXElement, BOLD, false);
            IsItalic = XMLHelpers.GetBoolValue(fontSettingsXElement, ITALIC, false);
            // A missing Color child reads as -1, which FromArgb turns into opaque white
            // (0xFFFFFFFF), not the black used when the element is null.
            Color = Color.FromArgb(XMLHelpers.GetIntValue(fontSettingsXElement, COLOR, -1));
        }

        private void SetDefaultFontSettingsValues()
        {
            Font = new Font("Calibri", 10);
            Size = 11;
            IsBold = false;
            IsItalic = false;
            Color = Color.Black;
        }

        public XElement ToXML (string name)
        {
            // Color is written as its ToArgb integer, the form the XML constructor reads back with
            // FromArgb.
            return new XElement(name, 
                new XElement(FONT, Style.ConvertFontToString(Font)),
                new XElement(SIZE, Size), 
                new XElement(BOLD, IsBold), 
                new XElement(ITALIC, IsItalic), 
                new XElement(COLOR, Color.ToArgb()));
        }

        public FontSettings Copy()
        {
            // The new instance shares this Font object rather than a cloned one.
            return new FontSettings(this.Font, this.Size, this.IsBold, this.IsItalic, this.Color);
        }
	}
}
