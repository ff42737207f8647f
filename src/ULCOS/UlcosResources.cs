/*
 * Gives the ULCOS bitmaps by name from the embedded UlcosResources resources, through one
 * ResourceManager made when the class is first used.
 */
using System.Drawing;
using System.Resources;

namespace ULCOS
{
    /// <summary>
    /// The ULCOS pictures (UlcosResources.resx).
    /// </summary>
    internal static class UlcosResources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("ULCOS.UlcosResources", typeof(UlcosResources).Assembly);

        /// <summary>
        /// Each getter looks the object up again on every call and casts it to Bitmap.
        /// </summary>
        internal static Bitmap UlcosIcon { get { return (Bitmap)resourceManager.GetObject("UlcosIcon"); } }
        internal static Bitmap UlcosPicture1 { get { return (Bitmap)resourceManager.GetObject("UlcosPicture1"); } }
        internal static Bitmap MinIcon { get { return (Bitmap)resourceManager.GetObject("MinIcon"); } }
        internal static Bitmap MaxIcon { get { return (Bitmap)resourceManager.GetObject("MaxIcon"); } }
    }
}
