using System.Drawing;
using System.Resources;

namespace DrareNo
{
    /// <summary>
    /// Brand strings and pictures (company name, web site, support address, logos). A program may
    /// put its own brand in front with Override; a key its brand lacks falls back to the
    /// DrareNo.BrandManager resources.
    /// </summary>
    public static class BrandManager
    {
        private static readonly ResourceManager defaultBrand = new ResourceManager("DrareNo.BrandManager", typeof(BrandManager).Assembly);
        private static ResourceManager brand;

        public static void Override(ResourceManager resources)
        {
            brand = resources;
        }

        public static string GetString(string key)
        {
            return (brand == null ? null : brand.GetString(key)) ?? defaultBrand.GetString(key);
        }

        public static Bitmap GetBitmap(string key)
        {
            return (Bitmap)((brand == null ? null : brand.GetObject(key)) ?? defaultBrand.GetObject(key));
        }
    }
}
