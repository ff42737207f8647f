/*
 * Exposes localized text as static string properties, each reading one entry of the embedded
 * resources named in the ResourceManager getter. That getter builds the manager once and caches it
 * in resourceMan. Every property then looks up its own name under resourceCulture, which is shared
 * across this class and separate from the culture fields of the other resource classes. Every key
 * here has a partner with the same name plus _DESC.
 */
namespace TRANSLATIONS.Resources.calibers {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class resCalibers {
        
        /// <summary>
        /// Created on the first read of any property, then reused. Its per-culture resource sets
        /// stay cached inside it, so repeated reads do not reload the embedded data.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Stays null unless Culture is assigned. Null tells GetString to resolve the language from
        /// the calling thread's CurrentUICulture at each call.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal resCalibers() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // A reference check, so only the null state triggers creation. The base name
                // string must stay in step with this class's namespace and name, or lookups fail
                // with MissingManifestResourceException.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TRANSLATIONS.Resources.calibers.resCalibers", typeof(resCalibers).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Returns null when no culture in the fallback chain, down to the neutral resources, holds
        /// an entry named CALIBER.
        /// </summary>
        internal static string CALIBER {
            get {
                return ResourceManager.GetString("CALIBER", resourceCulture);
            }
        }
        
        internal static string CALIBER_DESC {
            get {
                return ResourceManager.GetString("CALIBER_DESC", resourceCulture);
            }
        }
        
        internal static string CURRENT {
            get {
                return ResourceManager.GetString("CURRENT", resourceCulture);
            }
        }
        
        internal static string CURRENT_DESC {
            get {
                return ResourceManager.GetString("CURRENT_DESC", resourceCulture);
            }
        }
        
        internal static string OUTPUT_CALIBER {
            get {
                return ResourceManager.GetString("OUTPUT_CALIBER", resourceCulture);
            }
        }
        
        internal static string OUTPUT_CALIBER_DESC {
            get {
                return ResourceManager.GetString("OUTPUT_CALIBER_DESC", resourceCulture);
            }
        }
        
        internal static string POTENTIOMETER {
            get {
                return ResourceManager.GetString("POTENTIOMETER", resourceCulture);
            }
        }
        
        internal static string POTENTIOMETER_DESC {
            get {
                return ResourceManager.GetString("POTENTIOMETER_DESC", resourceCulture);
            }
        }
        
        internal static string RESISTANCE {
            get {
                return ResourceManager.GetString("RESISTANCE", resourceCulture);
            }
        }
        
        internal static string RESISTANCE_DESC {
            get {
                return ResourceManager.GetString("RESISTANCE_DESC", resourceCulture);
            }
        }
        
        internal static string RTDSENSOR {
            get {
                return ResourceManager.GetString("RTDSENSOR", resourceCulture);
            }
        }
        
        internal static string RTDSENSOR_DESC {
            get {
                return ResourceManager.GetString("RTDSENSOR_DESC", resourceCulture);
            }
        }
        
        internal static string THERMOCOUPLE {
            get {
                return ResourceManager.GetString("THERMOCOUPLE", resourceCulture);
            }
        }
        
        internal static string THERMOCOUPLE_DESC {
            get {
                return ResourceManager.GetString("THERMOCOUPLE_DESC", resourceCulture);
            }
        }
        
        internal static string VOLTAGE {
            get {
                return ResourceManager.GetString("VOLTAGE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Any new key needs both an entry in the .resx file and a getter here that passes the
        /// identical name. The comparison is case-sensitive by default.
        /// </summary>
        internal static string VOLTAGE_DESC {
            get {
                return ResourceManager.GetString("VOLTAGE_DESC", resourceCulture);
            }
        }
    }
}
