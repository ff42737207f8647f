/*
 * Decodes the CUB233.200 identity register region into serial number, model, family, alarm and
 * analog output counts and firmware version on the owning device. Any other family or output setup
 * raises UnsupportedDeviceException.
 */
using System.Linq;
using System.Text;
using DrareNo;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;

namespace Jalnerix.BLOG.Devices
{
    public class JALNERIX_CUB233_200_Mapping : ZENRETIX_ULCOS_900_Mapping
    {
        private readonly JALNERIX_CUB233_200 device;

        public JALNERIX_CUB233_200_Mapping(JALNERIX_CUB233_200 dev) : base(dev)
        {
            device = dev;
        }

        //This function is called by the base class for each region defined above.
        //The regions data are passed using the regs array  
        protected override void ProcessIdentityRegion(byte[] regs)
        {
            byte typeConfigurationIndex = regs[0];

            byte typeManufactureId = regs[1];
            ushort _type = ModbusToolkit.BytesToUShort(regs, 2);
            ushort familyId = ModbusToolkit.BytesToUShort(regs, 4);

            byte typeVersionConfigType = regs[6];
            byte firmware = regs[7];

            byte firstLetter = regs[8];
            byte secondLetter = regs[9];

            // Bits 2 to 4 give the relay count and bits 0 to 1 give the analog outputs, so 0x0E
            // yields three relays and two outputs.
            int relays = (typeVersionConfigType & 0x1C) >> 2;
            int ao     = (typeVersionConfigType & 0x03);

            string modelVersion = null;

            // Only family 920 with two analog outputs is accepted, which matches the one ".200"
            // entry in the identity's model table.
            if (familyId == 920 && ao == 2)
                modelVersion = ".200";
            else
                throw new UnsupportedDeviceException();

            StringBuilder result = new StringBuilder();
            // The serial is the first two bytes as ASCII followed by the type padded to four
            // digits, so type 42 gives those two characters plus "0042".
            result.Append(Encoding.ASCII.GetChars(regs, 0, 2));
            result.Append(_type.ToString("0000"));

            device.Identity.SerialNumberProperty.Update(result.ToString());

            device.Identity.ProductModelProperty.Update(modelVersion);

            switch (familyId)
            {
            case 920:
                device.Identity.ProductFamilyProperty.Update(920);
                device.Identity.AlarmsCountProperty.Update(relays);
                device.Identity.AnalogOutputsCountProperty.Update(ao);
                break;
            default:
                throw new UnsupportedDeviceException();
            }

            device.Identity.FirmwareIndexProperty.Update((decimal)firmware);

            // Firmware byte 205 reads as 2.05, and 93 reads as 0.93.
            int major = firmware / 100;
            int minor = firmware % 100;

            device.Identity.FirmwareVersionProperty.Update(string.Format("{0}.{1}", major.ToString("0"), minor.ToString("00"), firstLetter, secondLetter));
        }
    }
}
