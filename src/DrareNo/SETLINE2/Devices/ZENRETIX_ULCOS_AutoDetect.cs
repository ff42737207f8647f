/*
 * Probes Modbus streams for ULCOS meters and builds a device object for the one found.
 * ReadIdentifiers issues three register reads at unit 255. IdentifyDevice takes the resulting byte
 * blocks as identifiers[0] to [2]: a node byte and firmware index, a 22B product record, and a 20Z
 * product record. The 22B product number is tried for 900/920 and 800/820, then the 20Z number for
 * 600/620. Each branch decodes a model string and a serial, writes them into a new device's
 * identity, and disposes the device if that fails.
 */
using System.Collections.Generic;
using System.Text;

using DrareNo.SETLINE2;

namespace DrareNo.SETLINE2.Devices
{
	///<summary>
	///Auto-detects ULCOS
	///</summary>
	public class ZENRETIX_ULCOS_AutoDetect : AutoDetectHelper
	{
        /// <summary>
        /// Devices come from ZENRETIX_ULCOS_100.DetectAll. A failure is added to the caller's
        /// exception list instead of being thrown, and the list stays empty.
        /// </summary>
        protected override List<InteractiveObject> DetectAllStreams(List<System.Exception> exceptions)
        {
            List<InteractiveObject> devices = new List<InteractiveObject>();
            
			try
			{
				devices.AddRange(ZENRETIX_ULCOS_100.DetectAll());
			}
			
			catch (System.Exception e)
			{
				exceptions.Add(e);
			}

            return devices;
        }
		protected override byte[] ReadIdentifiers(InteractiveStream stream, int index, object options)
		{
			// Any index other than 0, 1 or 2 yields null.
			switch (index)
			{
				case 0:
					return ZENRETIX_ModbusMapping.ReadRegisters(stream, (byte)255, 5000, 1);
					
				case 1:
					return ZENRETIX_ModbusMapping.ReadRegisters(stream, (byte)255, 18, 5);
				
				case 2:
					return ZENRETIX_ModbusMapping.ReadRegisters(stream, (byte)255, 42, 5);
			}
			
			return null;
		}
		public override ZENRETIX_ModbusBasedDevice IdentifyDevice(List<byte[]> identifiers)
		{
			//Ulcos
			byte node = identifiers[0][0];
		
			// Only a node byte of 94 leads to ULCOS decoding, and any other value yields null.
			switch (node)
			{
				case 94:
					return IdentifyUlcos(identifiers);
			}
		
			return null;
		}
		private ZENRETIX_ModbusBasedDevice IdentifyUlcos(List<byte[]> identifiers)
		{
			// Model
			ushort product22B = ModbusToolkit.BytesToUShort(identifiers[1], 4);
			ushort product20Z = ModbusToolkit.BytesToUShort(identifiers[2], 4);
		
			switch (product22B)
			{
				// 900
				case 900:
				case 920:
					return IdentifyUlcos900(identifiers);

				// 800
				case 800:
				case 820:
					return IdentifyUlcos800(identifiers);
			}
		
			switch (product20Z)
			{
				// 600
				case 600:
				case 620:
					return IdentifyUlcos600(identifiers);
			}
			
			return null;
		}

        private ZENRETIX_ModbusBasedDevice IdentifyUlcos900(List<byte[]> identifiers)
        {
            byte firmwareIndex    = identifiers[0][1];

                // 0 SB2
                // 1 Z0z
                // 6 Devicetype & relay slot
            byte productLetter1 = identifiers[1][0];
            byte productLetter2 = identifiers[1][1];
            ushort    serial1        = ModbusToolkit.BytesToUShort(identifiers[1], 2);
            ushort    product22B     = ModbusToolkit.BytesToUShort(identifiers[1], 4);
            byte    type22B        = identifiers[1][6];
            // Bits 2–4 of byte 6 hold the model and bits 0–1 hold the relay count. For example,
            // type byte 0x0E gives model 3 and 2 relays, so product 920 yields the model string
            // 920D2.
            int        deviceModel    = (type22B >> 2) & 0x07;
            int        relaysCount    = (type22B & 0x03);
            string productModel    = string.Format("{0}D{1}", product22B, relaysCount);

            StringBuilder sb = new StringBuilder();

            // old
            if (!Toolkit.IsLetter(productLetter1) || !Toolkit.IsLetter(productLetter2))
            {
                // Used when either leading byte is not a letter. The serial is the first byte as a
                // decimal number, then the barcode index of the model, the second byte as two
                // digits, and serial1 padded to three digits. For example, bytes 3 and 7 with
                // serial 45 give "3", the index, "07", "045".
                sb.Append(productLetter1);
                sb.Append(ZENRETIX_ULCOS_900_ID.GetBarcodeIndexOf(productModel));
                sb.Append(productLetter2.ToString("00"));
                sb.Append(serial1.ToString("000"));
            }

            // new
            else
            {
                // When both leading bytes are letters, the serial is those two ASCII characters
                // plus serial1 padded to four digits. For example, SB with 123 gives SB0123.
                sb.Append(System.Text.Encoding.ASCII.GetChars(identifiers[1], 0, 2));
                sb.Append(serial1.ToString("0000"));
            }

            ZENRETIX_ULCOS_900 device = new ZENRETIX_ULCOS_900();
            
            try
            {
                // The model is written before the firmware index and the serial. An exception in
                // any of these disposes the new device and returns null instead of propagating.
                device.Identity.ProductModelProperty.Write(productModel);
                device.Identity.FirmwareIndexProperty.Update(firmwareIndex);
                device.Identity.SerialNumberProperty.Update(sb.ToString());

                return device;
            }
            
            catch
            {
                device.Dispose();
                return null;
            }
        }
		private ZENRETIX_ModbusBasedDevice IdentifyUlcos800(List<byte[]> identifiers)
		{
            byte firmwareIndex    = identifiers[0][1];

                // 0 SB2
                // 1 Z0z
                // 6 Devicetype & relay slot
            byte productLetter1 = identifiers[1][0];
            byte productLetter2 = identifiers[1][1];
            ushort    serial1         = ModbusToolkit.BytesToUShort(identifiers[1], 2);
            ushort    product22B      = ModbusToolkit.BytesToUShort(identifiers[1], 4);
            byte    type22B         = identifiers[1][6];
            int        deviceModel     = (type22B >> 2) & 0x07;
            int        relaysCount     = (type22B & 0x03);
            // The 800 branch uses the letter F and always builds the letter-based serial. For
            // example, product 820 with relay bits 2 gives 820F2, which is one of the model names
            // ZENRETIX_ULCOS_800_ID accepts.
            string    productModel      = string.Format("{0}F{1}", product22B, relaysCount);

            StringBuilder sb = new StringBuilder();
             
			//new	
            sb.Append(System.Text.Encoding.ASCII.GetChars(identifiers[1], 0, 2));
            sb.Append(serial1.ToString("0000"));
		
            ZENRETIX_ULCOS_800 device = new ZENRETIX_ULCOS_800();
            
            try
            {
                device.Identity.ProductModelProperty.Write(productModel);
                device.Identity.FirmwareIndexProperty.Update(firmwareIndex);
                device.Identity.SerialNumberProperty.Update(sb.ToString());

                return device;
            }
            
            catch
            {
                device.Dispose();
                return null;
            }
		}
		private ZENRETIX_ModbusBasedDevice IdentifyUlcos600(List<byte[]> identifiers)
		{
			byte devicesAndInputsTypes = identifiers[2][6];
			// Bit 5 of byte 6 in block 2 separates current from voltage. For example, 0x21 has bit
			// 5 set and goes to the voltage branch, while 0x01 goes to the current branch.
			int isVoltage              = (devicesAndInputsTypes >> 5) & 0x01;
			
			switch (isVoltage)
			{
				case 0:
					return IdentifyUlcos600I(identifiers);
			
				case 1:
					return IdentifyUlcos600V(identifiers);
				
				default:
					return null;
			}
		}
		private ZENRETIX_ModbusBasedDevice IdentifyUlcos600I(List<byte[]> identifiers)
		{
            byte firmwareIndex    = identifiers[0][1];

			// 0	ZB2 (old) or SB2 (new)
			// 1	Z0z
			// 6	Devicetype & inputtypes
            byte productLetter1     = identifiers[2][0];
            byte productLetter2     = identifiers[2][1];
            ushort    serial1         = ModbusToolkit.BytesToUShort(identifiers[2], 2);
            ushort    product20Z      = ModbusToolkit.BytesToUShort(identifiers[2], 4);
            byte    type20Z         = identifiers[2][6];
            int        isVoltage       = (type20Z >> 5) & 0x01;
            int        deviceModel     = (type20Z >> 2) & 0x07;
            int        inputType       = type20Z & 0x03;
            
            // The bit is checked again here, so a direct call with a voltage record returns null.
            if (isVoltage != 0)
                return null;

            string    productModel    = string.Format("{0}I{1}", product20Z, inputType);
			
            StringBuilder sb = new StringBuilder();
                 
            //new
            sb.Append(System.Text.Encoding.ASCII.GetChars(identifiers[2], 0, 2));
            sb.Append(serial1.ToString("0000"));

            ZENRETIX_ULCOS_600I device = new ZENRETIX_ULCOS_600I();
            
            try
            {
                device.Identity.ProductModelProperty.Write(productModel);
                device.Identity.FirmwareIndexProperty.Update(firmwareIndex);
                device.Identity.SerialNumberProperty.Update(sb.ToString());

                return device;
            }
            
            catch
            {
                device.Dispose();
                return null;
            }
		}
		private ZENRETIX_ModbusBasedDevice IdentifyUlcos600V(List<byte[]> identifiers)
		{
            byte firmwareIndex      = identifiers[0][1];

			// 0	ZB2 (old) or SB2 (new)
			// 1	Z0z
			// 6	Devicetype & inputtypes
            byte productLetter1 = identifiers[2][0];
            byte productLetter2 = identifiers[2][1];
            ushort    serial1     = ModbusToolkit.BytesToUShort(identifiers[2], 2);
            ushort    product20Z  = ModbusToolkit.BytesToUShort(identifiers[2], 4);
            byte    type20Z     = identifiers[2][6];
            int        isVoltage   = (type20Z >> 5) & 0x01;
            int        deviceModel = (type20Z >> 2) & 0x07;
            int        inputType   = type20Z & 0x03;
			
			// Mirrors the current branch: only a set bit 5 proceeds, and the model string uses V.
			// For example, product 620 with input bits 0 gives 620V0.
			if (isVoltage != 1)
				return null;
				
			string productModel    = string.Format("{0}V{1}", product20Z, inputType);
            
            StringBuilder sb = new StringBuilder();
                                
			//new
		    sb.Append(System.Text.Encoding.ASCII.GetChars(identifiers[2], 0, 2));
		    sb.Append(serial1.ToString("0000"));
						
			ZENRETIX_ULCOS_600V device = new ZENRETIX_ULCOS_600V();
			
			try
			{
				device.Identity.ProductModelProperty.Write(productModel);
				device.Identity.FirmwareIndexProperty.Update(firmwareIndex);
				device.Identity.SerialNumberProperty.Update(sb.ToString());

				return device;
			}
			
			catch
			{
				device.Dispose();
				return null;
			}
		}
        #region Constructors
        ///<summary>
        ///Instanciates default ULCOS AutoDetect
        ///</summary>
        public ZENRETIX_ULCOS_AutoDetect() : base()
        {
        }
        #endregion
	}
}
