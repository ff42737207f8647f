using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;

namespace DrareNo.SETLINE2 {

	/// <summary>
	/// State keys of the stream operations.
	/// </summary>
	public enum InteractiveStreamStates {
		READING,
		WRITING,
		RXDATANOTREADY,
		SEND,
		RECV
	}

	/// <summary>
	/// A device carrying bytes (serial port, TCP/IP, USB), found by its DeviceIdentifier. Timeouts
	/// are in milliseconds; their setters update the properties, whose PropertyUpdated the
	/// streams listen to.
	/// </summary>
	public abstract class InteractiveStream : InteractiveObject {

		public readonly InteractiveString DeviceIdentifierProperty;
		public readonly InteractiveDecimal ReadTimeoutProperty;
		public readonly InteractiveDecimal WriteTimeoutProperty;
		public readonly InteractiveDecimal InterFrameDelayProperty;

		protected InteractiveStream() {
			DeviceIdentifierProperty = new InteractiveString(this, "Stream.Identifier", false, "");
			ReadTimeoutProperty = new InteractiveDecimal(this, "Stream.ReadTimeout", false, 1000, -1, int.MaxValue);
			WriteTimeoutProperty = new InteractiveDecimal(this, "Stream.WriteTimeout", false, 1000, -1, int.MaxValue);
			InterFrameDelayProperty = new InteractiveDecimal(this, "Stream.InterFrameDelay", false, 0, 0, int.MaxValue);
		}

		public string DeviceIdentifier {
			get { return DeviceIdentifierProperty.Value; }
			set { DeviceIdentifierProperty.Update(value); }
		}

		public int ReadTimeout {
			get { return (int)ReadTimeoutProperty.Value; }
			set { ReadTimeoutProperty.Update(value); }
		}

		public int WriteTimeout {
			get { return (int)WriteTimeoutProperty.Value; }
			set { WriteTimeoutProperty.Update(value); }
		}

		/// <summary>
		/// Milliseconds Recover waits before connecting again.
		/// </summary>
		public virtual int RecoveryTime {
			get { return 1000; }
		}

		public abstract bool SendBytes(byte[] array, int offset, int length);

		/// <summary>
		/// What has arrived, or null when nothing came within ReadTimeout.
		/// </summary>
		public abstract byte[] RecvBytes();

		/// <summary>
		/// Gathers RecvBytes() until at least expected bytes are in or nothing more comes; a short
		/// answer is returned as it is.
		/// </summary>
		public virtual byte[] RecvBytes(int expected) {
			List<byte> gathered = new List<byte>();
			while (gathered.Count < expected) {
				byte[] b = RecvBytes();
				if (b == null || b.Length == 0) {
					break;
				}
				gathered.AddRange(b);
			}
			return gathered.ToArray();
		}

		public abstract void Flush();

		public abstract string LastError { get; }

		public abstract int PreferredPacketSize { get; }

		public abstract bool SupportsMultipleDevices { get; }

		public virtual void Recover() {
			Disconnect();
			Thread.Sleep(RecoveryTime);
			Connect();
		}

		protected override void XMLTags(string dstFile, StreamWriter output) {
			base.XMLTags(dstFile, output);
			output.WriteLine(string.Format("<identifier>{0}</identifier>", DeviceIdentifier));
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "<timeouts read=\"{0}\" write=\"{1}\" />", ReadTimeoutProperty.Value, WriteTimeoutProperty.Value));
		}

		protected override void XMLTag(string srcFile, XmlReader input) {
			switch (input.Name) {
				case "identifier": ImportText(input, DeviceIdentifierProperty);
									break;
				case "timeouts": ImportAttribute(input, "read", ReadTimeoutProperty);
									ImportAttribute(input, "write", WriteTimeoutProperty);
									break;
				default: base.XMLTag(srcFile, input);
									break;
			}
		}
	}
}
