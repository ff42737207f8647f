namespace Jalnerix.BLOG.Devices
{
    /// <summary>
    /// Identity for TOP 281P: the one model "281P", with the CUB233.200's family and counts (two
    /// relays, two analog outputs).
    /// </summary>
    public class JALNERIX_TOP_281P_ID : JALNERIX_CUB233_200_ID
    {
        public static readonly new string[] SupportedModels = { "281P" };

        public JALNERIX_TOP_281P_ID(DrareNo.SETLINE2.Devices.ZENRETIX_ModbusBasedDevice parent) : base(parent)
        {
        }

        public override string[] AvailableModels
        {
            get { return SupportedModels; }
        }
    }
}
