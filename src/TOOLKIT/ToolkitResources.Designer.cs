namespace TOOLKIT {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ToolkitResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ToolkitResources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TOOLKIT.ToolkitResources", typeof(ToolkitResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap BlackButton {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BlackButton", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap BlackButtonUpsideDown {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("BlackButtonUpsideDown", resourceCulture)));
            }
        }
    }
}
