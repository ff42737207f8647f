/*
 * Gives typed, static access to localized text. Each string property reads one entry from an
 * embedded resource table through a single ResourceManager, which is built on the first read of
 * any property and then reused along with its per-culture cache. Every lookup passes
 * resourceCulture, which is shared by all properties of this class. While it stays null, the
 * calling thread's current UI culture decides the language. Most keys come in pairs: a short
 * entry, and one with the same name plus _DESC.
 */
namespace TRANSLATIONS.Resources.HMI {
    /// <summary>
    /// Only static members are used, so no instance is ever needed. Internal visibility keeps these
    /// strings within this assembly.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class resHMI {
        
        /// <summary>
        /// Shared by every property below. It is null until the ResourceManager getter first runs
        /// and is never reset afterwards, so the base name stays fixed for the life of the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture passed to every lookup in this class. When null, GetString uses the calling
        /// thread's CurrentUICulture. Because the field is static, a value set by one caller
        /// applies to all callers and threads.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal resHMI() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The base name below must match the embedded .resources name exactly (namespace
                // plus class name). With a mismatch the constructor still succeeds, but every
                // GetString call throws MissingManifestResourceException.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TRANSLATIONS.Resources.HMI.resHMI", typeof(resHMI).Assembly);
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
            // Affects only lookups made after the change, and only in this class; strings already
            // read keep their old text. For example, after setting fr-CA a lookup tries fr-CA,
            // then fr, then the neutral resources.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Each getter passes its own name as the key, so a property and its .resx entry must be
        /// renamed together. A key missing from every culture in the fallback chain returns null
        /// rather than throwing.
        /// </summary>
        internal static string AUTOQUITMENUS {
            get {
                return ResourceManager.GetString("AUTOQUITMENUS", resourceCulture);
            }
        }
        
        internal static string AUTOQUITMENUS_DESC {
            get {
                return ResourceManager.GetString("AUTOQUITMENUS_DESC", resourceCulture);
            }
        }
        
        /// <summary>
        /// COLOR_CHANGEDISABLED, COLOR_GREEN and COLOR_RED have no _DESC partner, unlike the keys
        /// around them.
        /// </summary>
        internal static string COLOR_CHANGEDISABLED {
            get {
                return ResourceManager.GetString("COLOR_CHANGEDISABLED", resourceCulture);
            }
        }
        
        internal static string COLOR_GREEN {
            get {
                return ResourceManager.GetString("COLOR_GREEN", resourceCulture);
            }
        }
        
        internal static string COLOR_RED {
            get {
                return ResourceManager.GetString("COLOR_RED", resourceCulture);
            }
        }
        
        internal static string CONTRAST {
            get {
                return ResourceManager.GetString("CONTRAST", resourceCulture);
            }
        }
        
        internal static string CONTRAST_DESC {
            get {
                return ResourceManager.GetString("CONTRAST_DESC", resourceCulture);
            }
        }
        
        internal static string LINE_BOTTOM_COLOR {
            get {
                return ResourceManager.GetString("LINE_BOTTOM_COLOR", resourceCulture);
            }
        }
        
        internal static string LINE_BOTTOM_COLOR_DESC {
            get {
                return ResourceManager.GetString("LINE_BOTTOM_COLOR_DESC", resourceCulture);
            }
        }
        
        internal static string LINE_BOTTOM_MAINTAIN {
            get {
                return ResourceManager.GetString("LINE_BOTTOM_MAINTAIN", resourceCulture);
            }
        }
        
        internal static string LINE_BOTTOM_MAINTAIN_DESC {
            get {
                return ResourceManager.GetString("LINE_BOTTOM_MAINTAIN_DESC", resourceCulture);
            }
        }
        
        internal static string LINE_TOP_COLOR {
            get {
                return ResourceManager.GetString("LINE_TOP_COLOR", resourceCulture);
            }
        }
        
        internal static string LINE_TOP_COLOR_DESC {
            get {
                return ResourceManager.GetString("LINE_TOP_COLOR_DESC", resourceCulture);
            }
        }
        
        internal static string LINE_TOP_COLORCHANGE {
            get {
                return ResourceManager.GetString("LINE_TOP_COLORCHANGE", resourceCulture);
            }
        }
        
        internal static string LINE_TOP_COLORCHANGE_DESC {
            get {
                return ResourceManager.GetString("LINE_TOP_COLORCHANGE_DESC", resourceCulture);
            }
        }
        
        internal static string LINE_TOP_MAINTAIN {
            get {
                return ResourceManager.GetString("LINE_TOP_MAINTAIN", resourceCulture);
            }
        }
        
        internal static string LINE_TOP_MAINTAIN_DESC {
            get {
                return ResourceManager.GetString("LINE_TOP_MAINTAIN_DESC", resourceCulture);
            }
        }
        
        internal static string MAINTAINDISPLAY {
            get {
                return ResourceManager.GetString("MAINTAINDISPLAY", resourceCulture);
            }
        }
        
        internal static string MAINTAINDISPLAY_DESC {
            get {
                return ResourceManager.GetString("MAINTAINDISPLAY_DESC", resourceCulture);
            }
        }
        
        internal static string TAG {
            get {
                return ResourceManager.GetString("TAG", resourceCulture);
            }
        }
        
        internal static string TAG_DESC {
            get {
                return ResourceManager.GetString("TAG_DESC", resourceCulture);
            }
        }
        
        internal static string VIRTUAL_ALARM {
            get {
                return ResourceManager.GetString("VIRTUAL_ALARM", resourceCulture);
            }
        }
        
        /// <summary>
        /// If the entry stored under this key is not a string, GetString throws
        /// InvalidOperationException instead of returning it.
        /// </summary>
        internal static string VIRTUAL_ALARM_DESC {
            get {
                return ResourceManager.GetString("VIRTUAL_ALARM_DESC", resourceCulture);
            }
        }
    }
}
