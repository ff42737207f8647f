/*
 * Decodes the CUBIX identity register region into serial number, model, family, channel counts and
 * a firmware version with an optional configuration suffix, all set on the owning device. Any
 * family other than 9200 raises UnsupportedDeviceException.
 */
using System;
using System.Linq;
using System.Text;
using DrareNo;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;

namespace Jalnerix.BLOG.Devices
{
    public class JALNERIX_CUBIX_Mapping : ZENRETIX_XALIS_9000_Mapping
    {
        private readonly JALNERIX_CUBIX device;

        public JALNERIX_CUBIX_Mapping(JALNERIX_CUBIX dev) : base(dev)
        {
            device = dev;
        }

        //This function is called by the base class for each region defined above.
        //The regions data are passed using the regs array  
        protected override void ProcessIdentityRegion(byte[] regs)
        {            
            byte typeConfigurationIndex=regs[0];

            byte typeManufactureId=regs[1];
            ushort _type=ModbusToolkit.BytesToUShort(regs, 2);
            ushort familyId=ModbusToolkit.BytesToUShort(regs, 4);

            byte typeVersionConfigType = regs[6];
            byte firmware = regs[7];

            // Bytes 8 and 9 hold configuration letters, which become the firmware version suffix
            // further down.
            byte [] configurationLetters = new byte[2];
            
            configurationLetters[0] = regs[8];
            configurationLetters[1] = regs[9];

            int version = (typeVersionConfigType & 0xC0)>>6;
            // Relays come from bits 2 to 4 and analog outputs from bits 0 to 1, so 0x0E gives
            // three relays and two outputs, while the analog input count is fixed at one.
            int relays  = (typeVersionConfigType & 0x1C)>>2;
            int ao      = (typeVersionConfigType & 0x03);
            
            int ai = 0;
            ai = 1;

            string modelVersion = null;

            // Unlike the CUB233 mapping, only the family is checked here, so the output bits play
            // no part in accepting the device.
            if( familyId  == 9200 )
                modelVersion = "V1";
            else
	            throw new UnsupportedDeviceException();

            StringBuilder result = new StringBuilder();
            result.Append(Encoding.ASCII.GetChars(regs, 0, 2));
            result.Append(_type.ToString("0000"));

            device.Identity.SerialNumberProperty.Update(result.ToString());

            device.Identity.ProductModelProperty.Update( modelVersion );
            
            switch (familyId)
            {
            case 9200:
                device.Identity.ProductFamilyProperty.Update(9200);
                device.Identity.AnalogInputsCountProperty.Update(ai);
                device.Identity.AlarmsCountProperty.Update(relays);
                device.Identity.AnalogOutputsCountProperty.Update(ao);
                break;
            default:
                throw new UnsupportedDeviceException();
            }

            // Format : 0.93-XX
            string letters = Encoding.ASCII.GetString(configurationLetters).Trim('\0').Trim();
            // NUL bytes and spaces at either end are trimmed first, so two zero bytes add no
            // suffix, while 'A' and 'B' add "-AB".
            if (!string.IsNullOrEmpty(letters))
                letters = "-" + letters;

            device.Identity.FirmwareIndexProperty.Update((decimal)firmware);

            int major = firmware / 100;
            int minor = firmware % 100;

            // With firmware 93 and letters "XX" this gives "0.93-XX"; with no letters it gives
            // "0.93".
            device.Identity.FirmwareVersionProperty.Update(string.Format("{0}.{1}{2}", major.ToString("0"), minor.ToString("00"), letters));
        }
    }
}
