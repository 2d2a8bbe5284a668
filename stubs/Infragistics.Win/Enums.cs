// Stand-in for Infragistics' Infragistics.Win enumerations, written from the callers.
using System;

namespace Infragistics.Win
{
    /// <summary>A boolean that may also be left to the owner's default.</summary>
    public enum DefaultableBoolean { Default, True, False }

    public enum HAlign { Default, Left, Center, Right }

    public enum VAlign { Default, Top, Middle, Bottom }

    /// <summary>How text that does not fit is cut.</summary>
    public enum TextTrimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }

    /// <summary>How a button-like element draws its border.</summary>
    public enum UIElementButtonStyle { Default, Button, Button3D, Flat, FlatBorderless, Borderless, PopupBorderless, ScenicRibbonButton }

    /// <summary>The border drawn round an element.</summary>
    public enum UIElementBorderStyle { Default, None, Solid, Dashed, Dotted, Inset, Raised, InsetSoft, RaisedSoft, Rounded1, Rounded4 }

    /// <summary>The icon shown in a tooltip.</summary>
    public enum ToolTipImage { Default, None, Error, Info, Warning, Custom }

    /// <summary>The look of a tooltip.</summary>
    public enum ToolTipDisplayStyle { Default, Standard, BalloonTip, Office2000, Office2007 }

    /// <summary>The editing style of a drop-down editor: Default lets the text be typed, DropDownList only picks.</summary>
    public enum DropDownStyle { Default, DropDown, DropDownList }

    /// <summary>The drawing phases of an element a draw filter can take over.</summary>
    [Flags]
    public enum DrawPhase
    {
        None = 0,
        BeforeDrawElement = 0x1,
        BeforeDrawBackColor = 0x2,
        AfterDrawBackColor = 0x4,
        BeforeDrawImageBackground = 0x8,
        AfterDrawImageBackground = 0x10,
        BeforeDrawBorders = 0x20,
        AfterDrawBorders = 0x40,
        BeforeDrawForeground = 0x80,
        AfterDrawForeground = 0x100,
        BeforeDrawImage = 0x200,
        AfterDrawImage = 0x400,
        BeforeDrawChildElements = 0x800,
        AfterDrawChildElements = 0x1000,
        BeforeDrawFocus = 0x2000,
        AfterDrawFocus = 0x4000,
        AfterDrawElement = 0x8000
    }

    /// <summary>The appearance properties asked for when an element resolves its appearance.</summary>
    [Flags]
    public enum AppearancePropFlags
    {
        None = 0,
        BackColor = 0x1,
        ForeColor = 0x2,
        BorderColor = 0x4,
        Image = 0x8,
        ImageBackground = 0x10,
        TextHAlign = 0x20,
        TextVAlign = 0x40,
        FontData = 0x80,
        AllRender = 0xff
    }
}
