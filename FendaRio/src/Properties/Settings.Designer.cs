namespace FendaRio.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FirstSetup {
            get {
                return ((bool)(this["FirstSetup"]));
            }
            set {
                this["FirstSetup"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.3.0")]
        public string CurrentVersion {
            get {
                return ((string)(this["CurrentVersion"]));
            }
            set {
                this["CurrentVersion"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://ow365.cn?i=YOUR_APP_ID&n=5&ssl=1&furl=")]
        public string officeweb365 {
            get {
                return ((string)(this["officeweb365"]));
            }
            set {
                this["officeweb365"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2019-03-17")]
        public global::System.DateTime LastCancelUpdataTime {
            get {
                return ((global::System.DateTime)(this["LastCancelUpdataTime"]));
            }
            set {
                this["LastCancelUpdataTime"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FirstAutoCheckVersion {
            get {
                return ((bool)(this["FirstAutoCheckVersion"]));
            }
            set {
                this["FirstAutoCheckVersion"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsFirstLock {
            get {
                return ((bool)(this["IsFirstLock"]));
            }
            set {
                this["IsFirstLock"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsFirstUsePaperPen {
            get {
                return ((bool)(this["IsFirstUsePaperPen"]));
            }
            set {
                this["IsFirstUsePaperPen"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int RegTime {
            get {
                return ((int)(this["RegTime"]));
            }
            set {
                this["RegTime"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("welnetor_main")]
        public string Channel {
            get {
                return ((string)(this["Channel"]));
            }
            set {
                this["Channel"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int LastLoginType {
            get {
                return ((int)(this["LastLoginType"]));
            }
            set {
                this["LastLoginType"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int DBver {
            get {
                return ((int)(this["DBver"]));
            }
            set {
                this["DBver"] = value;
            }
        }

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Configuration.UserScopedSettingAttribute()]
	[global::System.Configuration.DefaultSettingValueAttribute("1.1")]
	public string APIver {
	    get {
		return ((string)(this["APIver"]));
	    }
	    set {
		this["APIver"] = value;
	    }
	}
    	
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Configuration.UserScopedSettingAttribute()]
	[global::System.Configuration.DefaultSettingValueAttribute("1.0")]
	public string CommonAPIVer {
	    get {
		return ((string)(this["CommonAPIVer"]));
	    }
	    set {
		this["CommonAPIVer"] = value;
	    }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Configuration.UserScopedSettingAttribute()]
	[global::System.Configuration.DefaultSettingValueAttribute("")]
	public string oss {
	    get {
		return ((string)(this["oss"]));
	    }
	    set {
		this["oss"] = value;
	    }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Configuration.UserScopedSettingAttribute()]
	[global::System.Configuration.DefaultSettingValueAttribute("")]
	public string OSSkey {
	    get {
		return ((string)(this["OSSkey"]));
	    }
	    set {
		this["OSSkey"] = value;
	    }
	}

	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Configuration.UserScopedSettingAttribute()]
	[global::System.Configuration.DefaultSettingValueAttribute("")]
	public string OSSsecret {
	    get {
		return ((string)(this["OSSsecret"]));
	    }
	    set {
		this["OSSsecret"] = value;
	    }
	}
    }
}
