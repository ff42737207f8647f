/*
 * Wraps a System.IO.Ports.SerialPort as an InteractiveStream. Bytes that arrive through the port's
 * DataReceived event are copied into a ByteBuffer. RecvBytes, RecvString, ReadLine and ReadUntil
 * take chunks from that buffer with Pop, and ReadLine and ReadUntil hand unused tails back with
 * Stack. The constructor seeds the read and write timeout properties and then forwards their later
 * updates to the buffer and the port. Connect reopens the port under DeviceIdentifier, and send,
 * receive and open results are recorded in StateProperty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using DrareNo.SETLINE2;
using DrareNo;
using DrareNo.SETLINE2.Devices;
using System.Drawing;

namespace DrareNo.SETLINE2.Devices
{	
	public class SerialPort : InteractiveStream
	{
		private enum SerialPortStates
		{
			OPEN_ERROR,
		}
		
		/// <summary>
		/// Filled on the port's DataReceived event thread and drained by the receive methods; its
		/// PopTimeout follows ReadTimeoutProperty.
		/// </summary>
		private ByteBuffer receiveBuffer;

		private System.IO.Ports.SerialPort serialPort = null;

		public SerialPort()
		{
			receiveBuffer = new ByteBuffer();
			
			serialPort = new System.IO.Ports.SerialPort();
			// In milliseconds; copied into WriteTimeoutProperty below so both start equal.
			serialPort.WriteTimeout = 10000; // default value
			serialPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(dataReceivedHandler);

			// The properties are seeded from current values before subscribing, so later changes
			// flow only from the property to the buffer or port.
			ReadTimeoutProperty.Update(receiveBuffer.PopTimeout);
			ReadTimeoutProperty.PropertyUpdated += ReadTimeoutProperty_PropertyUpdated;

			WriteTimeoutProperty.Update(serialPort.WriteTimeout);
			WriteTimeoutProperty.PropertyUpdated += WriteTimeoutProperty_PropertyUpdated;

			// Connect opens whatever name DeviceIdentifier holds at that moment.
			DeviceIdentifierProperty.Update("COM1");
		}

		public override void Dispose()
		{
			try
			{
				// The handler is detached before the port is disposed, and base.Dispose still runs
				// in finally if a step here throws.
				serialPort.DataReceived -= dataReceivedHandler;
				serialPort.Dispose();

				ReadTimeoutProperty.PropertyUpdated -= ReadTimeoutProperty_PropertyUpdated;
				WriteTimeoutProperty.PropertyUpdated -= WriteTimeoutProperty_PropertyUpdated;
			}
			finally
			{
				base.Dispose();
			}
		}

		void WriteTimeoutProperty_PropertyUpdated (object sender, EventArgs e)
		{
			serialPort.WriteTimeout = (int)(WriteTimeoutProperty.Value);
		}

		void ReadTimeoutProperty_PropertyUpdated (object sender, EventArgs e)
		{
			receiveBuffer.PopTimeout = (int)ReadTimeoutProperty.Value;
		}

		protected override void Connect ()
		{
			try
			{
				// Closing first lets Connect be called on an already open port; clearing drops
				// bytes left over from the earlier session.
				if (serialPort.IsOpen)
					serialPort.Close();
				receiveBuffer.Clear();
				
				// old IO does not allow a change when a device is occupied.
				SerialPortFixer.Execute(DeviceIdentifier);
				
				serialPort.PortName = DeviceIdentifier;
				serialPort.Open();
				
				// A successful open clears any earlier OPEN_ERROR; a failure records it with the
				// exception message and rethrows.
				StateProperty.Reset(SerialPortStates.OPEN_ERROR);
			}
			catch(Exception e)
			{
				StateProperty.Set(IOStateLevels.ERROR, SerialPortStates.OPEN_ERROR, e.Message);
				throw;
			}
		}

		protected override void Disconnect ()
		{
			serialPort.Close();
		}
		
		
		protected override void XMLTags (string dstFile, StreamWriter output)
		{
			// Each setting goes on its own line after the base tags, and XMLTag reads back the
			// same names; Parity and StopBits are written as enum names such as None or One.
			base.XMLTags(dstFile, output);
			string tmp;
			tmp = String.Format("<port>{0}</port>", DeviceIdentifier);
			output.WriteLine(tmp);
			tmp = String.Format("<baudrate>{0}</baudrate>", BaudRate);
			output.WriteLine(tmp);
			tmp = String.Format("<parity>{0}</parity>", Parity);
			output.WriteLine(tmp);
			tmp = String.Format("<stops>{0}</stops>", StopBits);
			output.WriteLine(tmp);
			tmp = String.Format("<databits>{0}</databits>", DataBits);
			output.WriteLine(tmp);
			tmp = String.Format("<read size=\"{0}\" timeout=\"{1}\" />", ReadBufferSize, ReadTimeout);
			output.WriteLine(tmp);
			tmp = String.Format("<write size=\"{0}\" timeout=\"{1}\" />", WriteBufferSize, WriteTimeout);
			output.WriteLine(tmp);
			tmp = String.Format("<signals rts=\"{0}\" dtr=\"{1}\" />", RTS, DTR);
			output.WriteLine(tmp);

		}
		
		/// <summary>
		/// Each tag maps back to a setter; a missing attribute or bad value makes Parse throw, and
		/// the other tags go to the base class.
		/// </summary>
		protected override void XMLTag (string srcFile, XmlReader input)
		{
			switch(input.Name)
			{
			case "port":
				DeviceIdentifier = input.ReadString();
				break;
			case "baudrate":
				BaudRate = Int32.Parse(input.ReadString());
				break;
			case "parity":
				Parity = (System.IO.Ports.Parity)Enum.Parse(typeof(System.IO.Ports.Parity), input.ReadString());
				break;
			case "stops":
				StopBits = (System.IO.Ports.StopBits)Enum.Parse(typeof(System.IO.Ports.StopBits), input.ReadString());
				break;
			case "databits":
				DataBits = Int32.Parse(input.ReadString());
				break;
			case "read":
				// The read, write and signals elements carry their values in attributes, not in
				// element text.
				ReadBufferSize = Int32.Parse(input.GetAttribute("size"));
				ReadTimeout = Int32.Parse(input.GetAttribute("timeout"));
				break;
			case "write":
				WriteBufferSize = Int32.Parse(input.GetAttribute("size"));
				WriteTimeout = Int32.Parse(input.GetAttribute("timeout"));
				break;
			case "signals":
				RTS = Boolean.Parse(input.GetAttribute("rts"));
				DTR = Boolean.Parse(input.GetAttribute("dtr"));
				break;
			default:
				base.XMLTag(srcFile, input);
				break;

			}
		}
		
		public override string Manufacturer {
			get {return "Generic";}
		}
		
		public override string ProductDesignation {
			get {return "Serial port";}
		}
		
		public override Image GetPicture (string name)
		{
			// Every name, Icon or any other, gets the same serial port icon.
			switch(name)
			{
			case "Icon":
				break;
			}
			return DevicesResources.SerialPortIcon;
		}
		
		public override List<ConfigurationPanel> GetConfigurationPanels ()
		{
			List<ConfigurationPanel> l = base.GetConfigurationPanels();
			l.Add(new SerialPortPanel());
			return l;
		}
		
		public override System.Windows.Forms.ToolStripItem[] MenuItems {
			get {
				return null;
			}
		}
		
		private void dataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
		{
			// BytesToRead is sampled once, and Read may return fewer bytes, so the array is
			// trimmed to what was read; for example, nb = 8 and read = 5 pushes 5 bytes.
			int nb = serialPort.BytesToRead;
			if (nb > 0)
			{
				byte[] buff = new byte[nb];
				int read = serialPort.Read(buff, 0, nb);
				if (read < nb)
					Array.Resize(ref buff, read);
				if (read > 0)
					receiveBuffer.Push(buff);
			}
		}
		
		public bool SendString (string s)
		{
			// Encoding.ASCII sends '?' in place of any non-ASCII character.
			byte[] buff = Encoding.ASCII.GetBytes(s);
			return SendBytes (buff, 0, buff.Length);
		}
		
		/// <summary>
		/// Returns false instead of throwing; a failure is recorded as a SEND error, and a success
		/// clears it.
		/// </summary>
		public override bool SendBytes (byte[] array, int offset, int length)
		{
			try
			{
				serialPort.Write(array, offset, length);
				StateProperty.Reset(InteractiveStreamStates.SEND);
				return true;
			}
			catch(Exception e)
			{
				StateProperty.Set(IOStateLevels.ERROR, InteractiveStreamStates.SEND, e.Message);
				return false;
			}
		}

		public override void Flush()
		{
			// Each discard is tried on its own, so a failure in one, such as on a closed port,
			// skips neither the other nor the buffer clear.
			try
			{
				serialPort.DiscardInBuffer();
			} catch (Exception) {}
			
			try
			{
				serialPort.DiscardOutBuffer();
			} catch (Exception) {}

			receiveBuffer.Clear();
		}
		
		/// <summary>
		/// Unlike SendBytes, a receive failure is recorded and then rethrown.
		/// </summary>
		public override byte[] RecvBytes ()
		{
			try
			{
				byte[] b = receiveBuffer.Pop();
				StateProperty.Reset(InteractiveStreamStates.RECV);
				return b;
			}
			catch (Exception e)
			{
				StateProperty.Set(IOStateLevels.ERROR, InteractiveStreamStates.RECV, e.Message);
				throw;
			}
		}
		
		/// <summary>
		/// Returns null when Pop does, and leaves StateProperty untouched.
		/// </summary>
		public string RecvString()
		{
			byte[] b = receiveBuffer.Pop();
			if (b != null)
			{
				string s = Encoding.ASCII.GetString(b);
				return s;
			}
			return null;
		}
		
		public override string LastError 
		{
			get{return "(not implemented)";}
		}
		
		/// <summary>
		/// Gathers ASCII text up to the first CR, LF or CR LF and drops the terminator. If Pop
		/// returns null first, the text gathered so far comes back without a terminator.
		/// </summary>
		public string ReadLine()
		{
			string output = "";
			while(true)
			{
				byte[] b = receiveBuffer.Pop();
				if (b == null)
					return output;
				
				int mark = -1;
				int next = -1;
				for(int i = 0; i < b.Length; i++)
				{
					// A CR followed by LF in the same chunk consumes both; for example, chunk
					// "OK\r\nX" gives mark 2 and next 4, returns "OK" and restacks "X".
					if (b[i] == '\r')
					{
						mark = i;
						next = i + 1;
						if ((i+1 < b.Length) && (b[i+1] == '\n'))
							next ++;
						break;
					}
					if (b[i] == '\n')
					{
						mark = i;
						next = i + 1;
						break;
					}
				}
				if ((mark >= 0) && (next >= 0))
				{
					string s = System.Text.Encoding.ASCII.GetString(b, 0, mark);
					output += s;
					
					// reecrit la fin de b dans le buffer
					int l = b.Length - next;
					if (l > 0)
					{
						byte[] e = new byte[l];
						Array.Copy(b, next, e, 0, l);
						receiveBuffer.Stack(e);
					}
					return output;
				}
				
				// concat everything influding b
				output += Encoding.ASCII.GetString(b);
			}
		}
		
		/// <summary>
		/// After each chunk, the whole accumulated string is searched for each terminator in array
		/// order, so the first listed terminator found wins, not the earliest in the text. Returns
		/// true with the text before that terminator (plus the terminator if returnTerminator is
		/// set), or false with all text read once Pop returns null.
		/// </summary>
		public bool ReadUntil(string[] terminators, bool returnTerminator, out string output)
		{
			string buff = "";
			while(true)
			{
				byte[] b = receiveBuffer.Pop();
				if (b == null)
				{
					output = buff;
					return false;
				}
				
				buff += Encoding.ASCII.GetString(b);
				
				foreach(string terminator in terminators)
				{
					int next = buff.IndexOf(terminator);
					if (next >= 0)
					{
						// found, return the value
						output = buff.Substring(0,next);	// keep everything before the terminator
						if (returnTerminator)
							output += terminator;
						next = next + terminator.Length;	// add the terminator to what has been read
						
						// For example, buff "abc>def" with terminator ">" gives next 4 and
						// restacks "def".
						byte[] stack = System.Text.Encoding.ASCII.GetBytes(buff.ToCharArray(), next, (buff.Length - next));
						receiveBuffer.Stack(stack);
						
						return true;
					}
				}
				// not found, loop
			}
		}
		
		/// <summary>
		/// The line settings below read and write the underlying port directly, and XMLTag sets
		/// them on load.
		/// </summary>
		public int BaudRate
		{
			get{return serialPort.BaudRate;}
			set{serialPort.BaudRate = value;}
		}
		
		public Parity Parity
		{
			get{return serialPort.Parity;}
			set{serialPort.Parity = value;}
		}
		
		public int DataBits
		{
			get{return serialPort.DataBits;}
			set{serialPort.DataBits = value;}
		}
		
		public StopBits StopBits
		{
			get{return serialPort.StopBits;}
			set{serialPort.StopBits = value;}
		}
		
		public bool DTR
		{
			get{return serialPort.DtrEnable;}
			set{serialPort.DtrEnable = value;}
		}
		
		public bool RTS
		{
			get{return serialPort.RtsEnable;}
			set{serialPort.RtsEnable = value;}
		}
		
		public int ReadBufferSize
		{
			get{return serialPort.ReadBufferSize;}
			set{serialPort.ReadBufferSize = value;}
		}
		
		public int WriteBufferSize
		{
			get{return serialPort.WriteBufferSize;}
			set{serialPort.WriteBufferSize = value;}
		}
		
		public override int PreferredPacketSize
		{
			// With the .NET default buffer sizes of 4096 and 2048, this gives 2048.
			get{return Math.Min(ReadBufferSize, WriteBufferSize);}
		}
		
		public override bool SupportsMultipleDevices
		{
			get{return true;}
		}
	}
}
