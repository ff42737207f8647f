namespace DrareNo.SETLINE2.Devices
{
	/// <summary>
	/// Run before a serial port is opened. On Windows a port left with its abort-on-error flag set
	/// (by an earlier program) refuses every read and write until that flag is cleared in the
	/// port's settings; Mono's serial ports have no such flag, so there is nothing to do here.
	/// </summary>
	public static class SerialPortFixer
	{
		public static void Execute(string portName)
		{
		}
	}
}
