namespace DrareNo.SETLINE2.Devices
{
	/// <summary>
	/// Telnet command bytes (RFC 854): IAC starts a command, the others negotiate an option.
	/// </summary>
	public enum TelnetCommands : byte
	{
		WILL = 251,
		WONT = 252,
		DO = 253,
		DONT = 254,
		IAC = 255
	}

	/// <summary>
	/// Telnet options negotiated by TelnetClient (RFC 857, RFC 858).
	/// </summary>
	public enum TelnetOptions : byte
	{
		ECHO = 1,
		SUPPRESSGOAHEAD = 3
	}
}
