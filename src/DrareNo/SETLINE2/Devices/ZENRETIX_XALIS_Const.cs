using System.Drawing;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The XALIS colours: the supervision's min/max lines and the band between them.
    /// </summary>
    public static class ZENRETIX_XALIS_Const
    {
        public static readonly Color PrimaryColor = Color.FromArgb(153, 51, 0);
        public static readonly Color SecondaryColor = Color.FromArgb(64, 153, 51, 0);
    }
}
