namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Modbus over USB to a XALIS instrument through libusb: a LIBUSB1_Device whose
    /// DeviceIdentifier is the symbolic name LIBUSB1_Device.ListDevices gives.
    /// </summary>
    public class ZENRETIX_XALIS_USB : LIBUSB1_Device
    {
        public override string Manufacturer
        {
            get { return "DrareNo"; }
        }

        public override string ProductDesignation
        {
            get { return "XALIS USB"; }
        }
    }
}
