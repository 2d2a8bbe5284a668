namespace Galrotro.Resources
{
    [System.Diagnostics.DebuggerNonUserCodeAttribute(), System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Images
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Images()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Galrotro.Resources.Images", typeof(Images).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static global::System.Drawing.Bitmap ABC_Off_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("ABC_Off_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ABC_On_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("ABC_On_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ABC_SetupAssistant_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("ABC_SetupAssistant_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Account_Arrow
        {
            get
            {
                object obj = ResourceManager.GetObject("Account_Arrow", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Ad_Hoc_23x16
        {
            get
            {
                object obj = ResourceManager.GetObject("Ad_Hoc_23x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Add_Settings_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Add_Settings_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap AirPort_Connected_NO_Data_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("AirPort_Connected_NO_Data_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Airport_Connected_With_Data_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("Airport_Connected_With_Data_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Airport_encryption_padlock
        {
            get
            {
                object obj = ResourceManager.GetObject("Airport_encryption_padlock", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap AirPort_lock_Connected_With_Data_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("AirPort_lock_Connected_With_Data_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap AirPort_lock_NO_Data_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("AirPort_lock_NO_Data_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap AirportNotConnected
        {
            get
            {
                object obj = ResourceManager.GetObject("AirportNotConnected", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap AirportNotConnectedLocked
        {
            get
            {
                object obj = ResourceManager.GetObject("AirportNotConnectedLocked", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap arrow_collapsed
        {
            get
            {
                object obj = ResourceManager.GetObject("arrow_collapsed", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap arrow_expanded
        {
            get
            {
                object obj = ResourceManager.GetObject("arrow_expanded", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Automatic_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Automatic_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap balance_check_16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("balance_check_16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Bluetooth_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Bluetooth_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Bluetooth_40x54_disabled
        {
            get
            {
                object obj = ResourceManager.GetObject("Bluetooth_40x54_disabled", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Bluetooth_45x45
        {
            get
            {
                object obj = ResourceManager.GetObject("Bluetooth_45x45", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap BuiltIn_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("BuiltIn_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap BuiltIn_40x54_disabled
        {
            get
            {
                object obj = ResourceManager.GetObject("BuiltIn_40x54_disabled", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap BuiltIn_45x45
        {
            get
            {
                object obj = ResourceManager.GetObject("BuiltIn_45x45", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap card_16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("card_16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ChangeCode_16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("ChangeCode_16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap CheckBalance_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("CheckBalance_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap close_button
        {
            get
            {
                object obj = ResourceManager.GetObject("close_button", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap close_button_clicking
        {
            get
            {
                object obj = ResourceManager.GetObject("close_button_clicking", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap close_button_hovering
        {
            get
            {
                object obj = ResourceManager.GetObject("close_button_hovering", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap close_notification
        {
            get
            {
                object obj = ResourceManager.GetObject("close_notification", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Connect_button_active_121x39
        {
            get
            {
                object obj = ResourceManager.GetObject("Connect_button_active_121x39", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Connect_button_active_147x31
        {
            get
            {
                object obj = ResourceManager.GetObject("Connect_button_active_147x31", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Connect_button_inactive_121x39
        {
            get
            {
                object obj = ResourceManager.GetObject("Connect_button_inactive_121x39", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Connect_button_inactive_147x31
        {
            get
            {
                object obj = ResourceManager.GetObject("Connect_button_inactive_147x31", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Connect_button_mouse_down_121x39
        {
            get
            {
                object obj = ResourceManager.GetObject("Connect_button_mouse_down_121x39", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Connect_button_mouse_down_147x31
        {
            get
            {
                object obj = ResourceManager.GetObject("Connect_button_mouse_down_147x31", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Connect_button_mouse_over_121x39
        {
            get
            {
                object obj = ResourceManager.GetObject("Connect_button_mouse_over_121x39", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Connect_button_mouse_over_147x31
        {
            get
            {
                object obj = ResourceManager.GetObject("Connect_button_mouse_over_147x31", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Connected_green_circle
        {
            get
            {
                object obj = ResourceManager.GetObject("Connected_green_circle", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Credit_Card_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Credit_Card_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap data_addon_16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("data_addon_16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Data_addon_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Data_addon_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Data_volume_active
        {
            get
            {
                object obj = ResourceManager.GetObject("Data_volume_active", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Data_volume_inactive
        {
            get
            {
                object obj = ResourceManager.GetObject("Data_volume_inactive", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Delete_Settings_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Delete_Settings_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Dial_Up_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Dial_Up_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Dial_Up_Priority_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Dial_Up_Priority_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Down
        {
            get
            {
                object obj = ResourceManager.GetObject("Down", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap down_button_active_34x28
        {
            get
            {
                object obj = ResourceManager.GetObject("down_button_active_34x28", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap down_button_inactive_34x28
        {
            get
            {
                object obj = ResourceManager.GetObject("down_button_inactive_34x28", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap down_button_mouse_down_34x28
        {
            get
            {
                object obj = ResourceManager.GetObject("down_button_mouse_down_34x28", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap down_button_mouse_over_34x28
        {
            get
            {
                object obj = ResourceManager.GetObject("down_button_mouse_over_34x28", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Down_Mouse_Over
        {
            get
            {
                object obj = ResourceManager.GetObject("Down_Mouse_Over", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Download_arrow_active
        {
            get
            {
                object obj = ResourceManager.GetObject("Download_arrow_active", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Download_arrow_inactive
        {
            get
            {
                object obj = ResourceManager.GetObject("Download_arrow_inactive", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Edit_Prompts_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Edit_Prompts_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ExpressCard_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("ExpressCard_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ExpressCard_40x54_disabled
        {
            get
            {
                object obj = ResourceManager.GetObject("ExpressCard_40x54_disabled", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ExpressCard_45x45
        {
            get
            {
                object obj = ResourceManager.GetObject("ExpressCard_45x45", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Fix_Dial_Up_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Fix_Dial_Up_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Fix_Dial_Up_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("Fix_Dial_Up_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Fix_Dial_Up_Connected_No_Data_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("Fix_Dial_Up_Connected_No_Data_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Fix_Dial_Up_Connected_No_Data_ani_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Fix_Dial_Up_Connected_No_Data_ani_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Fix_Dial_Up_Connected_No_Data_ani_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("Fix_Dial_Up_Connected_No_Data_ani_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Fix_Dial_Up_Connected_With_Data_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Fix_Dial_Up_Connected_With_Data_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Fix_Dial_Up_Connected_With_Data_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("Fix_Dial_Up_Connected_With_Data_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Fix_Dial_Up_Disabled_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Fix_Dial_Up_Disabled_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Fix_Dial_Up_Disabled_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("Fix_Dial_Up_Disabled_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Fix_Dial_Up_NO_Data_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("Fix_Dial_Up_NO_Data_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Fix_Dial_Up_Not_Connected_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Fix_Dial_Up_Not_Connected_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Fix_Dial_Up_Not_Connected_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("Fix_Dial_Up_Not_Connected_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Fixed_Line_Dialup_45x45
        {
            get
            {
                object obj = ResourceManager.GetObject("Fixed_Line_Dialup_45x45", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Help_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Help_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap help_button
        {
            get
            {
                object obj = ResourceManager.GetObject("help_button", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap help_button_clicking
        {
            get
            {
                object obj = ResourceManager.GetObject("help_button_clicking", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap help_button_hovering
        {
            get
            {
                object obj = ResourceManager.GetObject("help_button_hovering", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Home_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Home_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap HomeZone_indicator
        {
            get
            {
                object obj = ResourceManager.GetObject("HomeZone_indicator", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgApplDevView32
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgApplDevView32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgApplUsageView32
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgApplUsageView32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgDeleteDevice
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgDeleteDevice", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgDeleteProgram
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgDeleteProgram", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgDisplay
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgDisplay", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgImsiSwitch
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgImsiSwitch", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgLimit16
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgLimit16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgMenuAboutQUALALIA
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgMenuAboutQUALALIA", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgMenuClose
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgMenuClose", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgMenuDiagnostics
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgMenuDiagnostics", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgMenuExit
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgMenuExit", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgMenuHelpDesk
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgMenuHelpDesk", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgMenuOptions
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgMenuOptions", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgMenuSimActivation
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgMenuSimActivation", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgMenuSupport
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgMenuSupport", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgMenuView
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgMenuView", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgNewProgram
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgNewProgram", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgOptionsAccountType
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgOptionsAccountType", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgOptionsConflicts
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgOptionsConflicts", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgOptionsDiagnostics
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgOptionsDiagnostics", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgOptionsLanguage
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgOptionsLanguage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgOptionsLocking
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgOptionsLocking", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgOptionsNotifications
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgOptionsNotifications", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgOptionsService
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgOptionsService", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgOptionsStartClose
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgOptionsStartClose", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgOptionsUpdate
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgOptionsUpdate", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgPrevention
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgPrevention", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgReset
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgReset", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgUltraCard
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgUltraCard", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgUnits
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgUnits", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ImgWarnings
        {
            get
            {
                object obj = ResourceManager.GetObject("ImgWarnings", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap information_menu_button
        {
            get
            {
                object obj = ResourceManager.GetObject("information_menu_button", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap information_menu_button_clicking
        {
            get
            {
                object obj = ResourceManager.GetObject("information_menu_button_clicking", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap information_menu_button_hovering
        {
            get
            {
                object obj = ResourceManager.GetObject("information_menu_button_hovering", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Infrared_45x45
        {
            get
            {
                object obj = ResourceManager.GetObject("Infrared_45x45", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Infrastructure_23x16
        {
            get
            {
                object obj = ResourceManager.GetObject("Infrastructure_23x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LAN_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("LAN_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon LAN_connected_1000MB
        {
            get
            {
                object obj = ResourceManager.GetObject("LAN_connected_1000MB", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon LAN_connected_100MB
        {
            get
            {
                object obj = ResourceManager.GetObject("LAN_connected_100MB", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon LAN_connected_10MB
        {
            get
            {
                object obj = ResourceManager.GetObject("LAN_connected_10MB", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Bitmap Lan_Connected_Data_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Lan_Connected_Data_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon LAN_disabled
        {
            get
            {
                object obj = ResourceManager.GetObject("LAN_disabled", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Bitmap Lan_Disabled_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Lan_Disabled_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LAN_Priority_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("LAN_Priority_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LAN_signal_strength_1
        {
            get
            {
                object obj = ResourceManager.GetObject("LAN_signal_strength_1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LAN_signal_strength_2
        {
            get
            {
                object obj = ResourceManager.GetObject("LAN_signal_strength_2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LAN_signal_strength_3
        {
            get
            {
                object obj = ResourceManager.GetObject("LAN_signal_strength_3", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LAN_signal_strength_off
        {
            get
            {
                object obj = ResourceManager.GetObject("LAN_signal_strength_off", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LAN_signal_strength_Std_0
        {
            get
            {
                object obj = ResourceManager.GetObject("LAN_signal_strength_Std_0", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LAN_signal_strength_Std_1
        {
            get
            {
                object obj = ResourceManager.GetObject("LAN_signal_strength_Std_1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LAN_signal_strength_Std_2
        {
            get
            {
                object obj = ResourceManager.GetObject("LAN_signal_strength_Std_2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LAN_signal_strength_Std_3
        {
            get
            {
                object obj = ResourceManager.GetObject("LAN_signal_strength_Std_3", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LanConnected
        {
            get
            {
                object obj = ResourceManager.GetObject("LanConnected", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LANConnection_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("LANConnection_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LANConnection_NO_Data_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("LANConnection_NO_Data_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LanDisabledConnected
        {
            get
            {
                object obj = ResourceManager.GetObject("LanDisabledConnected", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap LanNotConnected
        {
            get
            {
                object obj = ResourceManager.GetObject("LanNotConnected", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Manage_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Manage_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap manage_account_16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("manage_account_16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap minimize_button
        {
            get
            {
                object obj = ResourceManager.GetObject("minimize_button", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap minimize_button_clicking
        {
            get
            {
                object obj = ResourceManager.GetObject("minimize_button_clicking", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap minimize_button_hovering
        {
            get
            {
                object obj = ResourceManager.GetObject("minimize_button_hovering", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon mobile_connected_excellent
        {
            get
            {
                object obj = ResourceManager.GetObject("mobile_connected_excellent", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon mobile_connected_good
        {
            get
            {
                object obj = ResourceManager.GetObject("mobile_connected_good", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_Connected_No_Data_ani_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_Connected_No_Data_ani_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_Connected_No_Data_ani_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_Connected_No_Data_ani_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_Connected_No_Data_ani_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_Connected_No_Data_ani_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon mobile_connected_none
        {
            get
            {
                object obj = ResourceManager.GetObject("mobile_connected_none", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon mobile_connected_poor
        {
            get
            {
                object obj = ResourceManager.GetObject("mobile_connected_poor", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon mobile_connected_very_good
        {
            get
            {
                object obj = ResourceManager.GetObject("mobile_connected_very_good", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon mobile_connected_very_poor
        {
            get
            {
                object obj = ResourceManager.GetObject("mobile_connected_very_poor", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_Connected_With_Data_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_Connected_With_Data_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_Connected_With_Data_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_Connected_With_Data_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_Connected_With_Data_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_Connected_With_Data_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon mobile_disabled
        {
            get
            {
                object obj = ResourceManager.GetObject("mobile_disabled", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_Disabled_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_Disabled_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_Disabled_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_Disabled_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon mobile_excellent
        {
            get
            {
                object obj = ResourceManager.GetObject("mobile_excellent", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon mobile_good
        {
            get
            {
                object obj = ResourceManager.GetObject("mobile_good", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon mobile_none
        {
            get
            {
                object obj = ResourceManager.GetObject("mobile_none", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_Not_Connected_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_Not_Connected_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_Not_Connected_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_Not_Connected_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon mobile_poor
        {
            get
            {
                object obj = ResourceManager.GetObject("mobile_poor", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_Priority_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_Priority_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon mobile_very_good
        {
            get
            {
                object obj = ResourceManager.GetObject("mobile_very_good", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon mobile_very_poor
        {
            get
            {
                object obj = ResourceManager.GetObject("mobile_very_poor", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_WLAN_signal_strength_1
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_WLAN_signal_strength_1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_WLAN_signal_strength_1_SoR
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_WLAN_signal_strength_1_SoR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_WLAN_signal_strength_2
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_WLAN_signal_strength_2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_WLAN_signal_strength_2_SoR
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_WLAN_signal_strength_2_SoR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_WLAN_signal_strength_3
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_WLAN_signal_strength_3", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_WLAN_signal_strength_3_SoR
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_WLAN_signal_strength_3_SoR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_WLAN_signal_strength_4
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_WLAN_signal_strength_4", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_WLAN_signal_strength_4_SoR
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_WLAN_signal_strength_4_SoR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_WLAN_signal_strength_5
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_WLAN_signal_strength_5", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_WLAN_signal_strength_5_SoR
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_WLAN_signal_strength_5_SoR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_WLAN_signal_strength_off
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_WLAN_signal_strength_off", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Mobile_WLAN_signal_strength_off_SoR
        {
            get
            {
                object obj = ResourceManager.GetObject("Mobile_WLAN_signal_strength_off_SoR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap MobileNotConnected
        {
            get
            {
                object obj = ResourceManager.GetObject("MobileNotConnected", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon MusicManager
        {
            get
            {
                object obj = ResourceManager.GetObject("MusicManager", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Bitmap no_device_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("no_device_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap NoImage
        {
            get
            {
                object obj = ResourceManager.GetObject("NoImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Not_connected_grey_circle
        {
            get
            {
                object obj = ResourceManager.GetObject("Not_connected_grey_circle", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon notifyIconNewSMS
        {
            get
            {
                object obj = ResourceManager.GetObject("notifyIconNewSMS", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Bitmap Off_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Off_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon PeopleClient
        {
            get
            {
                object obj = ResourceManager.GetObject("PeopleClient", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Phone_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("Phone_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Phone_40x54_disabled
        {
            get
            {
                object obj = ResourceManager.GetObject("Phone_40x54_disabled", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Phone_45x45
        {
            get
            {
                object obj = ResourceManager.GetObject("Phone_45x45", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Preferred_AirPort_star
        {
            get
            {
                object obj = ResourceManager.GetObject("Preferred_AirPort_star", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap PreferredConnected
        {
            get
            {
                object obj = ResourceManager.GetObject("PreferredConnected", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap PreferredNotConnected
        {
            get
            {
                object obj = ResourceManager.GetObject("PreferredNotConnected", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Prepay_Help_16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("Prepay_Help_16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Prepay_Help_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Prepay_Help_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Prepay_View_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Prepay_View_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Priorities_View_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Priorities_View_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Prompt_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Prompt_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap RequestPIN_16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("RequestPIN_16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Roaming_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Roaming_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Roaming_indicator
        {
            get
            {
                object obj = ResourceManager.GetObject("Roaming_indicator", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap SavePIN_16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("SavePIN_16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Select_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Select_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Select_WLAN_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Select_WLAN_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Serial_45x45
        {
            get
            {
                object obj = ResourceManager.GetObject("Serial_45x45", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Set_Start_Day_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Set_Start_Day_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ShadowDown
        {
            get
            {
                object obj = ResourceManager.GetObject("ShadowDown", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ShadowDownLeft
        {
            get
            {
                object obj = ResourceManager.GetObject("ShadowDownLeft", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ShadowDownRight
        {
            get
            {
                object obj = ResourceManager.GetObject("ShadowDownRight", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ShadowRight
        {
            get
            {
                object obj = ResourceManager.GetObject("ShadowRight", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap ShadowTopRight
        {
            get
            {
                object obj = ResourceManager.GetObject("ShadowTopRight", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Shortcuts_View_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Shortcuts_View_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap signal_strength_0_SoR
        {
            get
            {
                object obj = ResourceManager.GetObject("signal_strength_0_SoR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap signal_strength_1_SoR
        {
            get
            {
                object obj = ResourceManager.GetObject("signal_strength_1_SoR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap signal_strength_2_SoR
        {
            get
            {
                object obj = ResourceManager.GetObject("signal_strength_2_SoR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap signal_strength_3_SoR
        {
            get
            {
                object obj = ResourceManager.GetObject("signal_strength_3_SoR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap signal_strength_4_SoR
        {
            get
            {
                object obj = ResourceManager.GetObject("signal_strength_4_SoR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap signal_strength_5_SoR
        {
            get
            {
                object obj = ResourceManager.GetObject("signal_strength_5_SoR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Signal_strength_Std_0
        {
            get
            {
                object obj = ResourceManager.GetObject("Signal_strength_Std_0", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Signal_strength_Std_1
        {
            get
            {
                object obj = ResourceManager.GetObject("Signal_strength_Std_1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Signal_strength_Std_2
        {
            get
            {
                object obj = ResourceManager.GetObject("Signal_strength_Std_2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Signal_strength_Std_3
        {
            get
            {
                object obj = ResourceManager.GetObject("Signal_strength_Std_3", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Signal_strength_Std_4
        {
            get
            {
                object obj = ResourceManager.GetObject("Signal_strength_Std_4", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Signal_strength_Std_5
        {
            get
            {
                object obj = ResourceManager.GetObject("Signal_strength_Std_5", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon SMS
        {
            get
            {
                object obj = ResourceManager.GetObject("SMS", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Bitmap Status_View_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Status_View_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon ThumbnailConnectedState
        {
            get
            {
                object obj = ResourceManager.GetObject("ThumbnailConnectedState", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon ThumbnailDisconnectedState
        {
            get
            {
                object obj = ResourceManager.GetObject("ThumbnailDisconnectedState", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon ThumbnailNotavailableState
        {
            get
            {
                object obj = ResourceManager.GetObject("ThumbnailNotavailableState", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon ThumbnailOnClickState
        {
            get
            {
                object obj = ResourceManager.GetObject("ThumbnailOnClickState", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Time_connected_active
        {
            get
            {
                object obj = ResourceManager.GetObject("Time_connected_active", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap Time_connected_inactive
        {
            get
            {
                object obj = ResourceManager.GetObject("Time_connected_inactive", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap TimeConnected
        {
            get
            {
                object obj = ResourceManager.GetObject("TimeConnected", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Tooltips_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Tooltips_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Up
        {
            get
            {
                object obj = ResourceManager.GetObject("Up", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap up_button_active_34x28
        {
            get
            {
                object obj = ResourceManager.GetObject("up_button_active_34x28", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap up_button_inactive_34x28
        {
            get
            {
                object obj = ResourceManager.GetObject("up_button_inactive_34x28", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap up_button_mouse_down_34x28
        {
            get
            {
                object obj = ResourceManager.GetObject("up_button_mouse_down_34x28", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap up_button_mouse_over_34x28
        {
            get
            {
                object obj = ResourceManager.GetObject("up_button_mouse_over_34x28", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Up_Mouse_Over
        {
            get
            {
                object obj = ResourceManager.GetObject("Up_Mouse_Over", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Upload_arrow_active
        {
            get
            {
                object obj = ResourceManager.GetObject("Upload_arrow_active", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Upload_arrow_inactive
        {
            get
            {
                object obj = ResourceManager.GetObject("Upload_arrow_inactive", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap USB_40x54_disabled
        {
            get
            {
                object obj = ResourceManager.GetObject("USB_40x54_disabled", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap USB_40x54px
        {
            get
            {
                object obj = ResourceManager.GetObject("USB_40x54px", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap USB_45x45
        {
            get
            {
                object obj = ResourceManager.GetObject("USB_45x45", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap USB_Stick_45x45
        {
            get
            {
                object obj = ResourceManager.GetObject("USB_Stick_45x45", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap vf_sms
        {
            get
            {
                object obj = ResourceManager.GetObject("vf_sms", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Icon vf_smsIcon
        {
            get
            {
                object obj = ResourceManager.GetObject("vf_smsIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Icon Vidoethek
        {
            get
            {
                object obj = ResourceManager.GetObject("Vidoethek", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Icon MISALIA_app_icon
        {
            get
            {
                object obj = ResourceManager.GetObject("MISALIA_app_icon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap MISALIA_app_image
        {
            get
            {
                object obj = ResourceManager.GetObject("MISALIA_app_image", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap MISALIA_Splash_Back
        {
            get
            {
                object obj = ResourceManager.GetObject("MISALIA_Splash_Back", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap GalrotroBrandImage
        {
            get
            {
                object obj = ResourceManager.GetObject("GalrotroBrandImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap GalrotroSimImage32
        {
            get
            {
                object obj = ResourceManager.GetObject("GalrotroSimImage32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap VolumenConnected
        {
            get
            {
                object obj = ResourceManager.GetObject("VolumenConnected", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Voucher_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Voucher_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap voucher_topup_16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("voucher_topup_16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon VPN
        {
            get
            {
                object obj = ResourceManager.GetObject("VPN", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Bitmap VPN_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("VPN_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap VPN_connected_18x18
        {
            get
            {
                object obj = ResourceManager.GetObject("VPN_connected_18x18", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap VPN_connected_25x29
        {
            get
            {
                object obj = ResourceManager.GetObject("VPN_connected_25x29", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap VPN_connection_lost_18x18
        {
            get
            {
                object obj = ResourceManager.GetObject("VPN_connection_lost_18x18", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap VPN_connection_lost_25x29
        {
            get
            {
                object obj = ResourceManager.GetObject("VPN_connection_lost_25x29", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap VPN_not_required_18x18
        {
            get
            {
                object obj = ResourceManager.GetObject("VPN_not_required_18x18", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap VPN_not_required_25x29
        {
            get
            {
                object obj = ResourceManager.GetObject("VPN_not_required_25x29", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebApp_du_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("WebApp_du_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebApp_du_70x82
        {
            get
            {
                object obj = ResourceManager.GetObject("WebApp_du_70x82", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebApplication_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("WebApplication_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebApplication_70x82
        {
            get
            {
                object obj = ResourceManager.GetObject("WebApplication_70x82", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap WebSessions_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebSessions_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebSessions_Connected_No_Data_ani_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_Connected_No_Data_ani_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebSessions_Connected_No_Data_ani_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_Connected_No_Data_ani_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebSessions_Connected_No_Data_ani_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_Connected_No_Data_ani_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebSessions_Connected_With_Data_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_Connected_With_Data_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebSessions_Connected_With_Data_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_Connected_With_Data_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebSessions_Disabled
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_Disabled", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebSessions_Disabled_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_Disabled_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebSessions_Disabled_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_Disabled_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebSessions_Disabled_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_Disabled_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebSessions_No_Data_70x83
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_No_Data_70x83", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebSessions_Not_Connected_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_Not_Connected_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebSessions_Not_Connected_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_Not_Connected_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WebSessions_Priority_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("WebSessions_Priority_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Wi_Fi_encryption_padlock_16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("Wi_Fi_encryption_padlock_16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Wi_Fi_preferred_star_16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("Wi_Fi_preferred_star_16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Wi_Fi_signal_strength_1_23x16
        {
            get
            {
                object obj = ResourceManager.GetObject("Wi_Fi_signal_strength_1_23x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Wi_Fi_signal_strength_2_23x16
        {
            get
            {
                object obj = ResourceManager.GetObject("Wi_Fi_signal_strength_2_23x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Wi_Fi_signal_strength_3_23x16
        {
            get
            {
                object obj = ResourceManager.GetObject("Wi_Fi_signal_strength_3_23x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Wi_Fi_signal_strength_4_23x16
        {
            get
            {
                object obj = ResourceManager.GetObject("Wi_Fi_signal_strength_4_23x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Wi_Fi_signal_strength_5_23x16
        {
            get
            {
                object obj = ResourceManager.GetObject("Wi_Fi_signal_strength_5_23x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap Wi_Fi_signal_strength_off_23x16
        {
            get
            {
                object obj = ResourceManager.GetObject("Wi_Fi_signal_strength_off_23x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Icon WLAN
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Bitmap WLAN_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WLAN_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon WLAN_connected_excellent
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_connected_excellent", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon WLAN_connected_good
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_connected_good", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WLAN_Connected_No_Data_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_Connected_No_Data_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WLAN_Connected_No_Data_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_Connected_No_Data_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon WLAN_connected_none
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_connected_none", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon WLAN_connected_poor
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_connected_poor", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon WLAN_connected_very_good
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_connected_very_good", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon WLAN_connected_very_poor
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_connected_very_poor", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WLAN_Connected_With_Data_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_Connected_With_Data_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WLAN_Connected_With_Data_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_Connected_With_Data_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon WLAN_disabled
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_disabled", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WLAN_Disabled_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_Disabled_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WLAN_Disabled_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_Disabled_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon WLAN_excellent
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_excellent", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon WLAN_good
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_good", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon WLAN_none
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_none", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WLAN_Not_Connected_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_Not_Connected_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WLAN_Not_Connected_60x81
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_Not_Connected_60x81", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon WLAN_poor
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_poor", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap WLAN_Priority_40x54
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_Priority_40x54", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon WLAN_very_good
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_very_good", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon WLAN_very_poor
        {
            get
            {
                object obj = ResourceManager.GetObject("WLAN_very_poor", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap BackgroundImage
        {
            get
            {
                object obj = ResourceManager.GetObject("BackgroundImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Icon Call_Mgr
        {
            get
            {
                object obj = ResourceManager.GetObject("Call_Mgr", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        public static global::System.Drawing.Bitmap MISALIA_36x36
        {
            get
            {
                object obj = ResourceManager.GetObject("MISALIA_36x36", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap splashscreen
        {
            get
            {
                object obj = ResourceManager.GetObject("splashscreen", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        public static global::System.Drawing.Bitmap wait_ani_loop_splashscreen
        {
            get
            {
                object obj = ResourceManager.GetObject("wait_ani_loop_splashscreen", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
