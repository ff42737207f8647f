using System.Drawing;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The ULCOS colours: the supervision's min/max lines and the band between them.
    /// </summary>
    public static class ZENRETIX_ULCOS_Const
    {
        public static readonly Color PrimaryColor = Color.FromArgb(0, 102, 153);
        public static readonly Color SecondaryColor = Color.FromArgb(64, 0, 102, 153);
    }
}
