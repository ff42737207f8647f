using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The registers of a XALIS 9000. The code gives the identity block (5 registers from 22, read
    /// by the detection) and the channel counts (one input, up to four alarms, two outputs with
    /// their live min/max); everything else follows the ULCOS 900 mapping's layout: the live values
    /// 0-5 (formatted value, min, max) and the live block 73-98, the input block 27-45, the outputs
    /// 99 and 114 (15 registers each), the alarms from 129 (11 registers each, alarms 3 and 4 at 151
    /// and 162, right up to the segment table at 173), the command byte 164 (1-4 clear latched alarm
    /// 1-4, 5 resets the input min/max, 6 and 7 the output 1 and 2 min/max). The product block, at 24
    /// on the ULCOS, takes registers 18-20, which the identity left free by moving to 22. Each
    /// configuration block is a list of fields (a setting at a byte offset, 1 byte, a word or a
    /// float): the same list reads the block, writes it, and writes one field when its setting is
    /// written.
    /// </summary>
    public class ZENRETIX_XALIS_9000_Mapping : ZENRETIX_ModbusMapping
    {
        public const int PRODUCT = 18, IDENTITY = 22, INPUT = 27, LIVE = 73, SIMULATED_VALUE = 97, OUTPUTS = 99, ALARMS = 129;
        public const int COMMAND_BYTE = 164, SEGMENTS = 2768, SEGMENTS_LENGTH = 174;

        private readonly ZENRETIX_XALIS_9000 device;
        private readonly Block product;
        private readonly Block input;
        private readonly Block[] alarms;
        private readonly Block[] outputs;
        private readonly List<KeyValuePair<InteractiveProperty, EventHandler>> handlers = new List<KeyValuePair<InteractiveProperty, EventHandler>>();

        /// <summary>
        /// A setting held in size bytes (1: a byte, 2: a word, 4: a float) at offset in its block.
        /// </summary>
        private class Field
        {
            public Block Block;
            public int Offset;
            public int Size;
            public InteractiveProperty Property;

            public void Read(byte[] regs)
            {
                if (Size == 4)
                    ((ScalableValue)Property).RawUpdate(ModbusToolkit.BytesToFloat(regs, Offset));
                else if (Size == 2)
                    ((ScalableValue)Property).RawUpdate((int)ModbusToolkit.BytesToUShort(regs, Offset));
                else if (Property is InteractiveBoolean)
                    ((InteractiveBoolean)Property).Update(regs[Offset] != 0);
                else if (Property is InteractiveList)
                    ((InteractiveList)Property).Update((int)regs[Offset]);
                else
                    ((InteractiveDecimal)Property).Update(regs[Offset]);
            }

            public byte[] Bytes()
            {
                if (Size == 4)
                    return ModbusToolkit.FloatToBytes((float)((ScalableValue)Property).RawValue);
                if (Size == 2)
                    return ModbusToolkit.UShortToBytes((ushort)((ScalableValue)Property).RawValue);
                if (Property is InteractiveBoolean)
                    return new byte[] { ((InteractiveBoolean)Property).Value ? (byte)1 : (byte)0 };
                if (Property is InteractiveList)
                    return new byte[] { (byte)((InteractiveList)Property).Index };
                return new byte[] { (byte)((InteractiveDecimal)Property).Value };
            }
        }

        /// <summary>
        /// count registers from register, and the fields laid in them.
        /// </summary>
        private class Block
        {
            public readonly int Register;
            public readonly int Count;
            public readonly List<Field> Fields = new List<Field>();

            public Block(int register, int count)
            {
                Register = register;
                Count = count;
            }

            /// <summary>
            /// Lays the settings one after the other from offset, each size bytes long.
            /// </summary>
            public Block At(int offset, int size, params InteractiveProperty[] settings)
            {
                foreach (InteractiveProperty p in settings)
                {
                    Fields.Add(new Field { Block = this, Offset = offset, Size = size, Property = p });
                    offset += size;
                }
                return this;
            }
        }

        public ZENRETIX_XALIS_9000_Mapping(ZENRETIX_XALIS_9000 dev)
            : base(dev)
        {
            device = dev;
            ZENRETIX_XALIS_9000_AI ai = device.AnalogInput;
            product = new Block(PRODUCT, 3).At(0, 1, device.ConfigurationAccessLevelProperty, device.ConfigurationAccessProperty, device.Hmi.AutoQuitMenusProperty,
                device.Hmi.DisplayContrastProperty, ai.SimulationEnabledProperty, device.AutoAbortSimulationProperty);
            input = new Block(INPUT, 19).At(1, 1, ai.MeasuredValueTypeProperty).At(2, 1, ai.CaliberProperties)
                .At(7, 1, ai.FormattedValueFunctionProperty, ai.FormattedValueResolutionProperty, ai.FormattedValueDecimalsProperty)
                .At(12, 1, ai.CutOffEnabledProperty, ai.FormattedValueFilterProperty)
                .At(14, 4, ai.MeasuredValueLowerCaliberProperty, ai.MeasuredValueHigherCaliberProperty, ai.FormattedValueLowerLimitProperty,
                    ai.FormattedValueHigherLimitProperty, ai.CutOffValueProperty, ai.FormattedValueOffsetProperty);
            alarms = new Block[device.MaxAlarms];
            for (int i = 0; i < alarms.Length; i++)
            {
                ZENRETIX_AlarmRelay a = device.Alarms[i + 1];
                alarms[i] = new Block(ALARMS + 11 * i, 11).At(0, 1, a.AlarmMemorizingProperty, a.RelayMemorizingProperty, a.LedLogicProperty, a.RelayLogicProperty,
                    a.TriggerModeProperty, a.HysteresisTypeProperty, a.OnDelayProperty, a.OffDelayProperty, a.TriggerOnRuptureProperty)
                    .At(10, 4, a.AlarmThreshold1Property, a.AlarmThreshold2Property, a.HysteresisAmplitudeProperty);
                byte clear = (byte)(i + 1);
                Subscribe(a.MemorizedAlarmStateProperty, delegate
                {
                    // Only clearing is sent: code n in the command byte clears latched alarm n.
                    if (!a.MemorizedAlarmStateProperty.Value)
                        WriteEightBits(clear, 8 * COMMAND_BYTE);
                });
            }
            outputs = new Block[device.MaxAnalogOutputs];
            for (int i = 0; i < outputs.Length; i++)
            {
                ZENRETIX_AnalogOutput o = device.AnalogOutputs[i + 1];
                outputs[i] = new Block(OUTPUTS + 15 * i, 15).At(0, 1, o.OutputCaliberProperty)
                    .At(2, 4, o.OutputLowerCaliberProperty, o.OutputHigherCaliberProperty, o.LowerInputProperty, o.HigherInputProperty)
                    .At(18, 1, o.OutputLimitationProperty, o.MemorizeLastValueProperty).At(20, 2, o.FallbackValueProperty)
                    .At(22, 4, o.LowerOutputLimitProperty, o.HigherOutputLimitProperty);
            }
            List<Block> blocks = new List<Block>(alarms);
            blocks.AddRange(outputs);
            blocks.Add(product);
            blocks.Add(input);
            foreach (Block b in blocks)
            {
                foreach (Field f in b.Fields)
                {
                    Field field = f;
                    Subscribe(f.Property, delegate { WriteField(field); });
                }
            }
            Subscribe(ai.SimulatedValueProperty, delegate { WriteOneFloat((float)ai.SimulatedValueProperty.RawValue, SIMULATED_VALUE); });
            Subscribe(ai.ProcessInputSegmentsProperty, delegate { WriteProcessInputSegments(ai.ProcessInputSegmentsProperty, SEGMENTS, SEGMENTS_LENGTH); });
        }

        private void Subscribe(InteractiveProperty p, EventHandler handler)
        {
            p.PropertyWritten += handler;
            handlers.Add(new KeyValuePair<InteractiveProperty, EventHandler>(p, handler));
        }

        public override void Dispose()
        {
            foreach (KeyValuePair<InteractiveProperty, EventHandler> h in handlers)
                h.Key.PropertyWritten -= h.Value;
            handlers.Clear();
        }

        private void WriteField(Field field)
        {
            byte[] data = field.Bytes();
            if (field.Size == 1)
                WriteEightBits(data[0], 8 * (2 * field.Block.Register + field.Offset));
            else
                WriteRegisters(field.Block.Register + field.Offset / 2, field.Size / 2, data);
        }

        private void Read(Block block)
        {
            byte[] regs = ReadRegisters(block.Register, block.Count);
            foreach (Field f in block.Fields)
                f.Read(regs);
            if (block == input)
            {
                device.AnalogInput.MeasuredValueProperty.Minimum = device.AnalogInput.LowerCaliber;
                device.AnalogInput.MeasuredValueProperty.Maximum = device.AnalogInput.HigherCaliber;
                ReadProcessInputSegments(device.AnalogInput.ProcessInputSegmentsProperty, SEGMENTS, SEGMENTS_LENGTH);
            }
        }

        private void Write(Block block)
        {
            byte[] regs = new byte[2 * block.Count];
            foreach (Field f in block.Fields)
            {
                byte[] data = f.Bytes();
                Array.Copy(data, 0, regs, f.Offset, data.Length);
            }
            WriteRegisters(block.Register, block.Count, regs);
            if (block == input)
                WriteProcessInputSegments(device.AnalogInput.ProcessInputSegmentsProperty, SEGMENTS, SEGMENTS_LENGTH);
        }

        /// <summary>
        /// The blocks of the configuration, in the order they are read and written: the product
        /// block (it carries the access level) first, then the input, the alarms and the outputs
        /// the identity counts.
        /// </summary>
        private List<Block> ConfigurationBlocks
        {
            get
            {
                List<Block> blocks = new List<Block> { product, input };
                blocks.AddRange(alarms.Take(device.AlarmsCount));
                blocks.AddRange(outputs.Take(device.AnalogOutputsCount));
                return blocks;
            }
        }

        #region product identity block

        /// <summary>
        /// Decodes the 10 identity bytes read from register 22, as the ULCOS 900 mapping does: letters,
        /// variant, family, alarms (bits 2-4) and outputs (bits 0-1) of byte 6, firmware (major * 100
        /// + minor); bit 0 of byte 9 must be clear. The model is "{family}P{outputs}"; one the
        /// identity does not offer is another device, refused before anything is updated.
        /// </summary>
        protected virtual void ProcessIdentityRegion(byte[] regs)
        {
            ushort variant = ModbusToolkit.BytesToUShort(regs, 2);
            ushort family = ModbusToolkit.BytesToUShort(regs, 4);
            byte statusB = regs[6];
            byte firmware = regs[7];
            if ((regs[9] & 1) != 0)
                throw new UnsupportedFeatureException(Trad.GetString("IXL_NOT_SUPPORTED"));
            int alarmsCount = (statusB >> 2) & 7;
            int analogOutputsCount = statusB & 3;
            string productModel = string.Format("{0}P{1}", family, analogOutputsCount);
            if (Array.IndexOf(device.Identity.AvailableModels, productModel) < 0)
                throw new UnsupportedDeviceException();

            // The serial number: the two letters, then the variant on four digits ("AB" and 42 give
            // "AB0042"), the newer ULCOS form.
            device.Identity.SerialNumberProperty.Update(Encoding.ASCII.GetString(regs, 0, 2) + variant.ToString("0000"));
            device.Identity.ProductModelProperty.Update(productModel);
            device.Identity.ProductFamilyProperty.Update(family);
            device.Identity.AlarmsCountProperty.Update(alarmsCount);
            device.Identity.AnalogOutputsCountProperty.Update(analogOutputsCount);
            device.Identity.FirmwareIndexProperty.Update(firmware);
            device.Identity.FirmwareVersionProperty.Update(string.Format("{0}.{1}", (firmware / 100).ToString("0"), (firmware % 100).ToString("00")));
        }

        #endregion

        #region ZENRETIX_ModbusMapping members

        /// <summary>
        /// Step 0 reads the identity (the counts say which blocks follow), each next step one block;
        /// 0 after the last.
        /// </summary>
        public override int ReadEntireConfiguration(int step)
        {
            if (step == 0)
                ProcessIdentityRegion(ReadRegisters(IDENTITY, 5));
            else
                Read(ConfigurationBlocks[step - 1]);
            return step < ConfigurationBlocks.Count ? step + 1 : 0;
        }

        /// <summary>
        /// The identity is read first, as the ULCOS mappings do: the serial number and the counts
        /// are then the instrument's, not the configured device's.
        /// </summary>
        public override void WriteEntireConfiguration()
        {
            ProcessIdentityRegion(ReadRegisters(IDENTITY, 5));
            foreach (Block block in ConfigurationBlocks)
                Write(block);
        }

        /// <summary>
        /// The live values: formatted value, min and max (registers 0-5), then the live block from 73:
        /// output values as floats at bytes 0 and 4, relays 1-4 at bytes 20-23, alarm states (bit n-1
        /// for alarm n) at 24, latched alarms at 25, the output min/max floats at 28-43 (output 1 min,
        /// max, output 2 min, max), measured value at 44, simulated value at 48.
        /// </summary>
        public override void ReadAllVariables()
        {
            byte[] regs = ReadRegisters(0, 6);
            float formattedValue = ModbusToolkit.BytesToFloat(regs, 0);
            float min = ModbusToolkit.BytesToFloat(regs, 4);
            float max = ModbusToolkit.BytesToFloat(regs, 8);
            byte[] live = ReadRegisters(LIVE, 26);
            float measuredValue = ModbusToolkit.BytesToFloat(live, 44);

            ZENRETIX_Input ai = device.AnalogInput;
            ZENRETIX_Mapping.AlignInputConditions(ai, ref formattedValue, ref measuredValue);
            ai.FormattedValueProperty.RawUpdate(formattedValue);
            ai.FormattedValueMinimumProperty.RawUpdate(min);
            ai.FormattedValueMaximumProperty.RawUpdate(max);
            ai.MeasuredValueProperty.RawUpdate(measuredValue);
            ai.SimulatedValueProperty.RawUpdate(ModbusToolkit.BytesToFloat(live, 48));

            for (int i = 1; i <= device.MaxAnalogOutputs; i++)
            {
                device.AnalogOutputs[i].OutputValueProperty.RawUpdate(ModbusToolkit.BytesToFloat(live, 4 * (i - 1)));
                device.AnalogOutputs[i].OutputValueMinimumProperty.RawUpdate(ModbusToolkit.BytesToFloat(live, 28 + 8 * (i - 1)));
                device.AnalogOutputs[i].OutputValueMaximumProperty.RawUpdate(ModbusToolkit.BytesToFloat(live, 32 + 8 * (i - 1)));
            }
            for (int i = 1; i <= device.MaxAlarms; i++)
            {
                int bit = 1 << (i - 1);
                device.Alarms[i].RelayStateProperty.Update(live[19 + i] != 0);
                device.Alarms[i].AlarmStateProperty.Update((live[24] & bit) != 0);
                device.Alarms[i].MemorizedAlarmStateProperty.Update((live[25] & bit) != 0);
            }
        }

        public override void ResetInputMinMax(int inputId)
        {
            if (inputId != 1)
                throw new IndexOutOfRangeException();
            WriteEightBits(5, 8 * COMMAND_BYTE);
        }

        public void ResetOutput1MinMax()
        {
            WriteEightBits(6, 8 * COMMAND_BYTE);
        }

        public void ResetOutput2MinMax()
        {
            WriteEightBits(7, 8 * COMMAND_BYTE);
        }

        /// <summary>
        /// The command byte and the simulated value are the only writable bytes among the live
        /// values; the identity block is read only.
        /// </summary>
        protected override bool CheckWriteByteAllowed(int byteAddress)
        {
            if (byteAddress == COMMAND_BYTE)
                return true;
            if (byteAddress < 2 * PRODUCT)
                return false;
            if (byteAddress >= 2 * IDENTITY && byteAddress < 2 * (IDENTITY + 5))
                return false;
            if (byteAddress >= 2 * LIVE && byteAddress < 2 * SIMULATED_VALUE)
                return false;
            return true;
        }

        #endregion
    }
}
