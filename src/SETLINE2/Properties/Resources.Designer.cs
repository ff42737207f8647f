namespace SETLINE2.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up the workbench's pictures.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SETLINE2.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Bitmap hzBanner {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("hzBanner")));
            }
        }
        
        internal static System.Drawing.Bitmap picture {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("picture")));
            }
        }
    }
}
