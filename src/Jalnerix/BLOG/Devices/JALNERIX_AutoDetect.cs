using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using DrareNo.SETLINE2.Devices;
using DrareNo;

namespace Jalnerix.BLOG.Devices
{
    /// <summary>
    /// Finds JALNERIX transports and turns the identity bytes read from each into a concrete
    /// device. Returns null when the bytes match none of the branches below.
    /// </summary>
    public class JALNERIX_AutoDetect : AutoDetectHelper
    {
        //This function lists all possible devices with current stream instance.
        protected override List<DrareNo.SETLINE2.InteractiveObject> DetectAllStreams(List<Exception> exceptions)
        {
            //Add a reference to each connection type class we have
            List<DrareNo.SETLINE2.InteractiveObject> streams = new List<DrareNo.SETLINE2.InteractiveObject>();

            // One try covers both detections. An exception is added to exceptions instead of
            // propagating, and if CUBIX detection throws, ICCUB detection is not run in that pass.
            try
            {
                streams.AddRange(JALNERIX_CUBIX_Usb.DetectAll());
                streams.AddRange(JALNERIX_ICCUB_Usb.DetectAll());
                
            }
            catch (Exception e) { exceptions.Add(e); } 

            return streams;
        }

        //This function knows the minimum reading operation the driver requires the device to perform
        //in order to identify itself.
        protected override byte[] ReadIdentifiers(DrareNo.SETLINE2.InteractiveStream stream, int index, object options)
        {
            // 0xFF is the slave address used when no Modbus options are given.
            byte slaveId = 0xFF;
            if (options is ModbusOptions)
                slaveId = ((ModbusOptions)options).SlaveNumber;  // The slave ID is containined in the Modbus options

            // identifiers[i] in IdentifyDevice is expected to hold the bytes of index i, so these
            // indexes must match the ones used there. Five registers give ten bytes, enough for
            // byte 6 read below.
            switch (index)
            {
                //First identification region : the vendor, the model and the product family
                case 0:
                    return ZENRETIX_ModbusMapping.ReadRegisters(stream, slaveId, 5000, 1);
                case 1:
                    return ZENRETIX_ModbusMapping.ReadRegisters(stream, slaveId, 18, 5);
                case 2:
                    return ZENRETIX_ModbusMapping.ReadRegisters(stream, slaveId, 22, 5);

                default:
                    return null; // By returning null, we indicates to the inherited function that no more readings
                                 // are necessary.
            }
        }

        // This function interpret the raw data read in the ReadIdentifiers function above.
        public override ZENRETIX_ModbusBasedDevice IdentifyDevice(List<byte[]> identifiers)
        {
            // Only the first byte of region 0 selects the branch, and any other value returns
            // null. An empty region 0 throws IndexOutOfRangeException.
            switch (identifiers[0][0])
            {
                case 94:
                    return IdentifyTelisUlcos(identifiers);
                case 96:
                    return IdentifyXalis(identifiers);
            }
            return null;
        }

        private ZENRETIX_ModbusBasedDevice IdentifyTelisUlcos(List<byte[]> identifiers)
        {
            ushort familyId = ModbusToolkit.BytesToUShort(identifiers[1], 4);

            switch (familyId)
            {
                case 920:
                    return IdentifyCub233200(identifiers);
            }
            return null;
        }

        private ZENRETIX_ModbusBasedDevice IdentifyXalis(List<byte[]> identifiers)
        {
            ushort type = ModbusToolkit.BytesToUShort(identifiers[2], 4);
            if (ZENRETIX_XALIS_9000_ID.IsKnownModelType(type))
                return IdentifyCubix(identifiers);
            return null;
        }

        private ZENRETIX_ModbusBasedDevice IdentifyCub233200(List<byte[]> identifiers)
        {
            // Byte 1 of region 0 becomes the firmware index. Bytes 0 and 1 of region 1 are read
            // again below as the two serial-number letters.
            byte firmwareIndex = identifiers[0][1];

            byte typeManufactureId = identifiers[1][0];
            byte typeRefCt = identifiers[1][1];
            ushort type = ModbusToolkit.BytesToUShort(identifiers[1], 2);
            ushort familyId = ModbusToolkit.BytesToUShort(identifiers[1], 4);

            byte typeVersionConfigType = identifiers[1][6];

            // Bits 2-4 give relays (0..7) and bits 0-1 give analog outputs (0..3). For example,
            // 0x4A gives 2 relays and 2 outputs.
            int relays = (typeVersionConfigType & 0x1C) >> 2;
            int ao = (typeVersionConfigType & 0x03);
            string version = ".200";

            // The serial is two ASCII letters followed by the type padded to four digits, so
            // letters "AB" with type 42 give "AB0042".
            StringBuilder result = new StringBuilder();
            result.Append(Encoding.ASCII.GetChars(identifiers[1], 0, 2));
            result.Append(type.ToString("0000"));

            // If any update throws, the device is disposed and null is returned, so callers never
            // receive a half-filled device.
            JALNERIX_CUB233_200 dev = new JALNERIX_CUB233_200();
            try
            {
                // ".200" must be an entry of JALNERIX_CUB233_200_ID.SupportedModels.
                dev.Identity.ProductModelProperty.Write(version);
                dev.Identity.FirmwareIndexProperty.Update(firmwareIndex);
                dev.Identity.SerialNumberProperty.Update(result.ToString());
                return dev;
            }
            catch { dev.Dispose(); }

            return null;
        }

        private ZENRETIX_ModbusBasedDevice IdentifyCubix(List<byte[]> identifiers)
        {
            byte firmwareIndex = identifiers[0][1];

            byte typeManufactureId = identifiers[2][0];
            byte typeRefCt = identifiers[2][1];
            ushort type = ModbusToolkit.BytesToUShort(identifiers[2], 2);
            ushort familyId = ModbusToolkit.BytesToUShort(identifiers[2], 4);

            byte typeVersionConfigType = identifiers[2][6];

            // Bits 6-7 give a value from 0 to 3, for example 1 for 0x4A.
            int version = (typeVersionConfigType & 0xC0) >> 6;
            int relays = (typeVersionConfigType & 0x1C) >> 2;
            int ao = ((typeVersionConfigType & 0x03));

            // "V1" must be an entry of JALNERIX_CUBIX_ID.SupportedModels.
            string modelVersion = "V1";

            StringBuilder result = new StringBuilder();
            result.Append(Encoding.ASCII.GetChars(identifiers[2], 0, 2));
            result.Append(type.ToString("0000"));

            JALNERIX_CUBIX dev = new JALNERIX_CUBIX();
            try
            {
                dev.Identity.ProductModelProperty.Write(modelVersion);
                dev.Identity.FirmwareIndexProperty.Update(firmwareIndex);
                dev.Identity.SerialNumberProperty.Update(result.ToString());
                return dev;
            }
            catch { dev.Dispose(); }

            return null;
        }
    }
}
