namespace TRANSLATIONS.Resources.alarm {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class resAlarm {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal resAlarm() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TRANSLATIONS.Resources.alarm.resAlarm", typeof(resAlarm).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ALARM_MEMORISING {
            get {
                return ResourceManager.GetString("ALARM_MEMORISING", resourceCulture);
            }
        }
        
        internal static string ALARM_MEMORISING_DESC {
            get {
                return ResourceManager.GetString("ALARM_MEMORISING_DESC", resourceCulture);
            }
        }
        
        internal static string ALARM_STATE {
            get {
                return ResourceManager.GetString("ALARM_STATE", resourceCulture);
            }
        }
        
        internal static string ALARM_STATE_MEMORISED {
            get {
                return ResourceManager.GetString("ALARM_STATE_MEMORISED", resourceCulture);
            }
        }
        
        internal static string DELAY_OFF {
            get {
                return ResourceManager.GetString("DELAY_OFF", resourceCulture);
            }
        }
        
        internal static string DELAY_OFF_DESC {
            get {
                return ResourceManager.GetString("DELAY_OFF_DESC", resourceCulture);
            }
        }
        
        internal static string DELAY_ON {
            get {
                return ResourceManager.GetString("DELAY_ON", resourceCulture);
            }
        }
        
        internal static string DELAY_ON_DESC {
            get {
                return ResourceManager.GetString("DELAY_ON_DESC", resourceCulture);
            }
        }
        
        internal static string HYSTERESIS_AMPLITUDE {
            get {
                return ResourceManager.GetString("HYSTERESIS_AMPLITUDE", resourceCulture);
            }
        }
        
        internal static string HYSTERESIS_AMPLITUDE_DESC {
            get {
                return ResourceManager.GetString("HYSTERESIS_AMPLITUDE_DESC", resourceCulture);
            }
        }
        
        internal static string HYSTERESIS_TYPE {
            get {
                return ResourceManager.GetString("HYSTERESIS_TYPE", resourceCulture);
            }
        }
        
        internal static string HYSTERESIS_TYPE_DESC {
            get {
                return ResourceManager.GetString("HYSTERESIS_TYPE_DESC", resourceCulture);
            }
        }
        
        internal static string LED_LOGIC {
            get {
                return ResourceManager.GetString("LED_LOGIC", resourceCulture);
            }
        }
        
        internal static string LED_LOGIC_DESC {
            get {
                return ResourceManager.GetString("LED_LOGIC_DESC", resourceCulture);
            }
        }
        
        internal static string RELAY_LOGIC {
            get {
                return ResourceManager.GetString("RELAY_LOGIC", resourceCulture);
            }
        }
        
        internal static string RELAY_LOGIC_DESC {
            get {
                return ResourceManager.GetString("RELAY_LOGIC_DESC", resourceCulture);
            }
        }
        
        internal static string RELAY_MEMORISING {
            get {
                return ResourceManager.GetString("RELAY_MEMORISING", resourceCulture);
            }
        }
        
        internal static string RELAY_MEMORISING_DESC {
            get {
                return ResourceManager.GetString("RELAY_MEMORISING_DESC", resourceCulture);
            }
        }
        
        internal static string RELAY_STATE {
            get {
                return ResourceManager.GetString("RELAY_STATE", resourceCulture);
            }
        }
        
        internal static string THRESHOLD_DESC {
            get {
                return ResourceManager.GetString("THRESHOLD_DESC", resourceCulture);
            }
        }
        
        internal static string THRESHOLD1 {
            get {
                return ResourceManager.GetString("THRESHOLD1", resourceCulture);
            }
        }
        
        internal static string THRESHOLD2 {
            get {
                return ResourceManager.GetString("THRESHOLD2", resourceCulture);
            }
        }
        
        internal static string TRIGGER_MODE {
            get {
                return ResourceManager.GetString("TRIGGER_MODE", resourceCulture);
            }
        }
        
        internal static string TRIGGER_MODE_DESC {
            get {
                return ResourceManager.GetString("TRIGGER_MODE_DESC", resourceCulture);
            }
        }
        
        internal static string TRIGGER_ONRUPTURE {
            get {
                return ResourceManager.GetString("TRIGGER_ONRUPTURE", resourceCulture);
            }
        }
        
        internal static string TRIGGER_ONRUPTURE_DESC {
            get {
                return ResourceManager.GetString("TRIGGER_ONRUPTURE_DESC", resourceCulture);
            }
        }
    }
}
