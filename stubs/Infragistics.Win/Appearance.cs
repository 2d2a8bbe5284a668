// Stand-in for Infragistics' Infragistics.Win.Appearance and AppearanceData, written from the callers: the
// colours, alignment and images a control or tool applies when it draws.
using System;
using System.Drawing;
using Infragistics.Shared;

namespace Infragistics.Win
{
    public class Appearance : SubObjectBase
    {
        private Color backColor = Color.Empty;
        private Color foreColor = Color.Empty;
        private Color foreColorDisabled = Color.Empty;
        private Color borderColor = Color.Empty;
        private HAlign textHAlign;
        private VAlign textVAlign;
        private TextTrimming textTrimming;
        private object image;
        private Image imageBackground;

        public Appearance() { }

        public Appearance(string key) { Key = key; }

        public string Key { get; set; }

        public Color BackColor { get { return backColor; } set { backColor = value; NotifyPropChange(); } }
        public Color ForeColor { get { return foreColor; } set { foreColor = value; NotifyPropChange(); } }
        public Color ForeColorDisabled { get { return foreColorDisabled; } set { foreColorDisabled = value; NotifyPropChange(); } }
        public Color BorderColor { get { return borderColor; } set { borderColor = value; NotifyPropChange(); } }
        public HAlign TextHAlign { get { return textHAlign; } set { textHAlign = value; NotifyPropChange(); } }
        public VAlign TextVAlign { get { return textVAlign; } set { textVAlign = value; NotifyPropChange(); } }
        /// <summary>The vertical alignment by name (as the designer writes it).</summary>
        public string TextVAlignAsString
        {
            get { return textVAlign.ToString(); }
            set { TextVAlign = (VAlign)Enum.Parse(typeof(VAlign), value, true); }
        }

        public TextTrimming TextTrimming { get { return textTrimming; } set { textTrimming = value; NotifyPropChange(); } }

        /// <summary>An Image (or an index into the owner's image list).</summary>
        public object Image { get { return image; } set { image = value; NotifyPropChange(); } }

        public Image ImageBackground { get { return imageBackground; } set { imageBackground = value; NotifyPropChange(); } }
    }

    /// <summary>The resolved appearance values an element draws with.</summary>
    public struct AppearanceData
    {
        public Color BackColor;
        public Color ForeColor;
        public Color BorderColor;
        public HAlign TextHAlign;
        public VAlign TextVAlign;
        public object Image;
        public Image ImageBackground;
    }
}
