/*
 * Gives the 600 model the 900's HMI behaviour unchanged, passing its parent device through.
 */
using System.IO.Ports;
namespace DrareNo.SETLINE2.Devices
{
    public class ZENRETIX_ULCOS_600_Hmi : ZENRETIX_ULCOS_900_Hmi
    {
        public ZENRETIX_ULCOS_600_Hmi(ZENRETIX_ModbusBasedDevice parent) : base(parent)
        { }
    }
}
