// Stands in for DevExpress.Utils (DevExpress WinForms, not served by any registry): the appearance
// a TreeList hands to its cells and column headers, with the members CtrlCheckTreeList calls.
using System.Drawing;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Center }

    public class AppearanceOptions
    {
        private bool useTextOptions;

        public bool UseTextOptions { get { return useTextOptions; } set { useTextOptions = value; } }
    }

    public class TextOptions
    {
        private HorzAlignment hAlignment;

        public HorzAlignment HAlignment { get { return hAlignment; } set { hAlignment = value; } }
    }

    public class AppearanceObject
    {
        private readonly Font font;
        private readonly Color foreColor;
        private readonly AppearanceOptions options = new AppearanceOptions();
        private readonly TextOptions textOptions = new TextOptions();

        public AppearanceObject(Font font, Color foreColor)
        {
            this.font = font;
            this.foreColor = foreColor;
        }

        public Font Font { get { return font; } }
        public Color ForeColor { get { return foreColor; } }
        public AppearanceOptions Options { get { return options; } }
        public TextOptions TextOptions { get { return textOptions; } }

        /// <summary>
        /// One line, centred vertically; TextOptions count only when Options.UseTextOptions is set.
        /// Not clipped to the bounds: Mono measures text without the padding GDI+ adds on Windows, so
        /// a rectangle of the measured width would cut off the last letters.
        /// </summary>
        public StringFormat GetStringFormat()
        {
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
            format.LineAlignment = StringAlignment.Center;
            if (options.UseTextOptions && textOptions.HAlignment == HorzAlignment.Center)
                format.Alignment = StringAlignment.Center;
            return format;
        }
    }
}
