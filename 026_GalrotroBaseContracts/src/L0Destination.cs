namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Flags enum. None is 0x1, not 0, so a combination such as Desktop | Systray is 0x00201000 and
    /// does not include None.
    /// </summary>
    [System.Serializable]
    [System.Flags]
    public enum L0Destination
    {
        /// <summary>
        /// A value of 0 is NONE, not None, and HasFlag(None) is true only when bit 0x1 is set.
        /// </summary>
        None                        = 0x00000001,

        InformationMenu             = 0x00000002,
        MyAccountMenu               = 0x00000004,
        ApplicationButtonMenu       = 0x00000008,

        ShortcutBar                 = 0x00000010,
        CustomRibbonTabGroup1       = 0x00000100,
        CustomRibbonTabGroup2       = 0x00000200,
        CustomRibbonTabGroup3       = 0x00000400,
        CustomRibbonTabGroup4       = 0x00000800,

        Desktop                     = 0x00001000,
        AllProgramsMenu             = 0x00002000,
        Favorites                   = 0x00004000,
        CustomView                  = 0x00008000,
        CustomViewGroup1            = 0x00010000,
        CustomViewGroup2            = 0x00020000,
        CustomViewGroup3            = 0x00040000,
        /// <summary>
        /// 0x01000000 is placed above Everywhere (0x00800000), out of order with the other groups.
        /// </summary>
        CustomViewGroup4            = 0x01000000,
        ShortcutView                = 0x00080000,
        QuickStartShortcut          = 0x00100000,
        Systray                     = 0x00200000,
        Jumplist                    = 0x00400000,

        /// <summary>
        /// A single bit, not the union of all the others.
        /// </summary>
        Everywhere                  = 0x00800000,
        NONE = 0,
        DESKTOP = Desktop,
        FAVORITES = Favorites,
        PROGRAM = AllProgramsMenu,
        All = Everywhere,
        UsrToolbar = ShortcutBar,

        /// <summary>
        /// Marks a VPN button that keeps its place when the operator's buttons are removed.
        /// </summary>
        PgmFeaturesApplyOpcoPrefs_VF_specific = 0x02000000,

        // Names the core and the GUI use
        TileDisplayPrepay = 0x04000000,
        Shortcut = ShortcutBar,
        SupportsShortcut = ShortcutView,
        TileDisplayCustom = CustomView,
        Location = InformationMenu,
        Accessories = ApplicationButtonMenu,

        // Names the GUI views use
        LegacyToolbar1CustomGroup2 = CustomRibbonTabGroup1,
        LegacyToolbar1CustomGroup3 = CustomRibbonTabGroup2,
        LegacyToolbar1CustomGroup4 = CustomRibbonTabGroup3,
        LegacyToolbar1CustomGroup5 = CustomRibbonTabGroup4,
        CustomViewCustomGroup2 = CustomViewGroup1,
        CustomViewCustomGroup3 = CustomViewGroup2,
        CustomViewCustomGroup4 = CustomViewGroup3,
        CustomViewCustomGroup5 = CustomViewGroup4,

        // Names the GUI models (006, 028, 047) use
        NotificationArea = Systray,

        // Names the shortcut models (057) use
        Tab = ShortcutView,
        ShortCut = ShortcutBar,
        QualaliaToolBar = QuickStartShortcut,
        StartMenu = AllProgramsMenu,
        IeC2S = MyAccountMenu,
        BundleInMessages = 0x08000000,
        GalrotroInternetInAppQualalia = 0x10000000,
    }
}
