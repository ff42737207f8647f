/*
 * Gives the XALIS minimum and maximum icons as bitmaps from the embedded XalisResources resources,
 * through one static ResourceManager; each getter looks its name up anew.
 */
using System.Drawing;
using System.Resources;

namespace XALIS
{
    /// <summary>
    /// The XALIS pictures (XalisResources.resx).
    /// </summary>
    internal static class XalisResources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("XALIS.XalisResources", typeof(XalisResources).Assembly);

        internal static Bitmap MinIcon { get { return (Bitmap)resourceManager.GetObject("MinIcon"); } }
        internal static Bitmap MaxIcon { get { return (Bitmap)resourceManager.GetObject("MaxIcon"); } }
    }
}
