namespace FTDI
{
    /// <summary>
    /// Serial speeds an FTDI adapter is set to, each worth its rate in bits per second.
    /// </summary>
    public enum FT_BAUD_RATE
    {
        BAUD_1200 = 1200,
        BAUD_2400 = 2400,
        BAUD_4800 = 4800,
        BAUD_9600 = 9600,
        BAUD_19200 = 19200
    }
}
