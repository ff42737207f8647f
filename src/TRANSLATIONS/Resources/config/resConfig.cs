/*
 * Serves localized text through static properties that each fetch one named entry from an embedded
 * resource table. A single ResourceManager is built lazily on first access and reused. Every
 * getter passes the class-wide resourceCulture, so one assignment to Culture switches the language
 * of all later reads from this class. Only ACCESS and LEVEL have _DESC partners; the rest are
 * single entries.
 */
namespace TRANSLATIONS.Resources.config {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class resConfig {
        
        /// <summary>
        /// Filled once by the ResourceManager getter and read by every property.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null by default, which lets the thread's CurrentUICulture pick the language on every
        /// call.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal resConfig() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // A wrong base name is only noticed at the first GetString, which then throws
                    // MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TRANSLATIONS.Resources.config.resConfig", typeof(resConfig).Assembly);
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
        
        internal static string ACCESS {
            get {
                return ResourceManager.GetString("ACCESS", resourceCulture);
            }
        }
        
        internal static string ACCESS_DESC {
            get {
                return ResourceManager.GetString("ACCESS_DESC", resourceCulture);
            }
        }
        
        internal static string CONFIG {
            get {
                return ResourceManager.GetString("CONFIG", resourceCulture);
            }
        }
        
        internal static string DIRECTION {
            get {
                return ResourceManager.GetString("DIRECTION", resourceCulture);
            }
        }
        
        internal static string LEVEL {
            get {
                return ResourceManager.GetString("LEVEL", resourceCulture);
            }
        }
        
        internal static string LEVEL_DESC {
            get {
                return ResourceManager.GetString("LEVEL_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        /// LEVEL_FULL, LEVEL_LIMITED and LEVEL_NONE are separate keys, and nothing here ties them
        /// to LEVEL. Each must exist in the resources on its own, or its getter returns null.
        /// </summary>
        internal static string LEVEL_FULL {
            get {
                return ResourceManager.GetString("LEVEL_FULL", resourceCulture);
            }
        }
        
        internal static string LEVEL_LIMITED {
            get {
                return ResourceManager.GetString("LEVEL_LIMITED", resourceCulture);
            }
        }
        
        internal static string LEVEL_NONE {
            get {
                return ResourceManager.GetString("LEVEL_NONE", resourceCulture);
            }
        }
        
        internal static string LOCAL {
            get {
                return ResourceManager.GetString("LOCAL", resourceCulture);
            }
        }
        
        internal static string LOCALREMOTE {
            get {
                return ResourceManager.GetString("LOCALREMOTE", resourceCulture);
            }
        }
        
        internal static string READONLY {
            get {
                return ResourceManager.GetString("READONLY", resourceCulture);
            }
        }
        
        /// <summary>
        /// If an entry exists under this name but is not a string, GetString throws
        /// InvalidOperationException.
        /// </summary>
        internal static string REMOTE {
            get {
                return ResourceManager.GetString("REMOTE", resourceCulture);
            }
        }
    }
}
