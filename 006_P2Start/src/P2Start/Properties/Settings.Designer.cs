namespace P2Start.Properties {
    
    
    /// <summary>
    /// The start's settings (P2Start.exe.config): LimitAktualizacji in days between update checks,
    /// TimeoutHttp in seconds, OpcjeAdresHttpEWD the service addresses that win over every other
    /// source when not empty, OpcjeAdresHttpAutoAlt the addresses used when neither the database nor
    /// the registry holds any ("KEDU;host;waga;PUBPKT;host;waga;PUBWEB;host;waga").
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int LimitAktualizacji {
            get {
                return ((int)(this["LimitAktualizacji"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int TimeoutHttp {
            get {
                return ((int)(this["TimeoutHttp"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OpcjeAdresHttpEWD {
            get {
                return ((string)(this["OpcjeAdresHttpEWD"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("KEDU;127.0.0.1;-1;PUBPKT;127.0.0.1;-1;PUBWEB;127.0.0.1;-1")]
        public string OpcjeAdresHttpAutoAlt {
            get {
                return ((string)(this["OpcjeAdresHttpAutoAlt"]));
            }
        }
    }
}
