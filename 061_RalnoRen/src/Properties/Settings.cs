namespace RalnoRen.Properties {
    
    
    /// <summary>
    /// The user's settings: the map layers' visibility, as ApplicationModel stores it ("uninitialised" until the
    /// first save).
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("uninitialised")]
        public string LayerPreferences {
            get {
                return ((string)(this["LayerPreferences"]));
            }
            set {
                this["LayerPreferences"] = value;
            }
        }
    }
}
