using System;

namespace DrareNo.SETLINE2 {

	/// <summary>
	/// A device transaction could not start in time.
	/// </summary>
	public class TransactionException : Exception {
		public TransactionException(string message) : base(message) {
		}
	}

	/// <summary>
	/// The device or its connection is not there.
	/// </summary>
	public class DeviceNotFoundException : Exception {
		public DeviceNotFoundException() : base("Device not found.") {
		}

		public DeviceNotFoundException(string message) : base(message) {
		}
	}

	/// <summary>
	/// A file or firmware version this program cannot read.
	/// </summary>
	public class UnsupportedVersionException : Exception {
		public UnsupportedVersionException(string message) : base(message) {
		}
	}
}
