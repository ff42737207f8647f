
namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Interface for device that wants to use a serial port
    /// Generally for Serial port called drivers
    /// </summary>
    public interface UsesSerialPort
    {
        /// <summary>
        /// Serial port name to register ("COMx")
        /// </summary>
        string SerialPort
        {
            // Holds only a port name such as "COM1", not an open port object.
            get;
            set;
        }
    }
}
