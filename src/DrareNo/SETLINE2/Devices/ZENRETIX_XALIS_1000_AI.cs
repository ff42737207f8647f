namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The input of the XALIS 1000: the XALIS 9000 input, its types named as the XALIS 1000
    /// supervision knows them (RESISTANCE in ohms, VOLTAGE in millivolts), with the same calibers.
    /// </summary>
    public class ZENRETIX_XALIS_1000_AI : ZENRETIX_XALIS_9000_AI
    {
        public static readonly new ZENRETIX_Input.Types[] SupportedInputTypes = { Types.AI_I, Types.Volt_DC, Types.RESISTANCE, Types.VOLTAGE };

        public ZENRETIX_XALIS_1000_AI(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id)
        {
        }

        public override Types[] AvailableTypes
        {
            get { return SupportedInputTypes; }
        }
    }
}
