using System;
using System.Threading;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Register access of a ZENRETIX device over its connection, whatever the stream: Modbus RTU
    /// framing (ModbusToolkit.SerialAdu: slave address, PDU, CRC16 low byte first), one request and
    /// one reply at a time under the stream's transaction. Reads (03) and writes (16, and 15 for one
    /// byte of 8 coils) are split into chunks of MaxRegistersToReadAtOnce / MaxRegistersToWriteAtOnce
    /// registers; a failed request is tried again up to MaxRetries times, PrepareToRetryRequest
    /// between the trials. Byte 2*reg is the high byte of register reg. Every byte written must pass
    /// CheckWriteByteAllowed, and nothing is sent while the device is offline (edits made offline
    /// reach the device with the whole configuration). The derived mappings know the registers.
    /// </summary>
    public abstract class ZENRETIX_ModbusMapping : IDisposable
    {
        private readonly ZENRETIX_ModbusBasedDevice device;

        protected ZENRETIX_ModbusMapping(ZENRETIX_ModbusBasedDevice dev)
        {
            device = dev;
        }

        public virtual void Dispose()
        {
        }

        public abstract int ReadEntireConfiguration(int step);
        public abstract void WriteEntireConfiguration();
        public abstract void ReadAllVariables();
        public abstract void ResetInputMinMax(int inputId);

        public virtual int MaxRetries
        {
            get { return 3; }
        }

        /// <summary>
        /// Milliseconds between two trials of a request: the device's setting.
        /// </summary>
        public virtual int DelayBeforeRetry
        {
            get { return (int)device.DelayBeforeRetryProperty.Value; }
        }

        public virtual int MaxRegistersToReadAtOnce
        {
            get { return 125; }
        }

        public virtual int MaxRegistersToWriteAtOnce
        {
            get { return 123; }
        }

        protected virtual bool CheckWriteByteAllowed(int byteAddress)
        {
            return byteAddress >= 0;
        }

        /// <summary>
        /// Frees the link before another trial: late bytes of the failed exchange are dropped and
        /// the retry delay passes.
        /// </summary>
        protected virtual void PrepareToRetryRequest(int currentTrial)
        {
            device.Connection.Flush();
            Thread.Sleep(DelayBeforeRetry);
        }

        /// <summary>
        /// One request and its reply on a stream (no retry). A missing or short reply throws
        /// TimeoutException; a Modbus exception reply throws ModbusReplyException.
        /// </summary>
        public static byte[] Transact(InteractiveStream stream, byte slave, byte[] pdu, int replyPduLength)
        {
            byte[] adu = ModbusToolkit.SerialAdu(slave, pdu);
            byte[] reply;
            stream.StartTransaction();
            try
            {
                stream.Flush();
                stream.SendBytes(adu, 0, adu.Length);
                reply = stream.RecvBytes(replyPduLength + ModbusToolkit.SerialAduOverhead);
            }
            catch (System.Net.Sockets.SocketException e)
            {
                throw new TimeoutException(string.Format("{0} ({1}: {2})", Trad.GetString("HW_NO_REPLY_FROM_X", stream.DeviceIdentifier), stream.DisplayName, e.Message), e);
            }
            finally
            {
                stream.CommitTransaction();
            }
            if (reply == null || reply.Length == 0)
                throw new TimeoutException(Trad.GetString("HW_NO_REPLY_FROM_X", stream.DeviceIdentifier));
            byte[] answer = ModbusToolkit.ParseSerialAdu(slave, reply, replyPduLength);
            ModbusToolkit.CheckModbusException(answer, 0);
            return answer;
        }

        /// <summary>
        /// Reads registers on a stream, as the detection does: 2n bytes, big-endian.
        /// </summary>
        public static byte[] ReadRegisters(InteractiveStream stream, byte slave, int register, int count)
        {
            byte[] request = ModbusToolkit.ReadHoldingRegistersRequest(register, count);
            byte[] reply = Transact(stream, slave, request, ModbusToolkit.ReadHoldingRegistersReplyLength(count));
            ModbusToolkit.CheckReadHoldingRegistersReply(request, reply, count);
            byte[] data = new byte[2 * count];
            Array.Copy(reply, 2, data, 0, data.Length);
            return data;
        }

        /// <summary>
        /// Runs one exchange on the device's connection, tried again on failure when retry is set.
        /// </summary>
        private T Retried<T>(bool retry, Func<T> exchange)
        {
            for (int trial = 1; ; trial++)
            {
                try
                {
                    return exchange();
                }
                catch (Exception e)
                {
                    if (PropertyStub.DontCatch(e) || !retry || trial > MaxRetries)
                        throw;
                    PrepareToRetryRequest(trial);
                }
            }
        }

        private InteractiveStream Connection
        {
            get
            {
                InteractiveStream stream = device.Connection;
                if (stream == null)
                    throw new DeviceNotFoundException(Trad.GetString("HW_NO_REPLY_FROM_X", device.DisplayName));
                return stream;
            }
        }

        public byte[] ReadRegisters(int register, int count)
        {
            return ReadRegisters(register, count, true);
        }

        public byte[] ReadRegisters(int register, int count, bool retry)
        {
            byte[] data = new byte[2 * count];
            for (int done = 0; done < count; )
            {
                int n = Math.Min(count - done, MaxRegistersToReadAtOnce);
                int start = register + done;
                byte[] chunk = Retried(retry, () => ReadRegisters(Connection, device.ModbusAddress, start, n));
                Array.Copy(chunk, 0, data, 2 * done, chunk.Length);
                done += n;
            }
            return data;
        }

        /// <summary>
        /// Writes count registers from data (2 bytes each, high byte first). Nothing is sent while the
        /// device is offline; a byte CheckWriteByteAllowed refuses stops the whole write before
        /// anything is sent.
        /// </summary>
        public void WriteRegisters(int register, int count, byte[] data)
        {
            if (!device.Online)
                return;
            for (int b = 2 * register; b < 2 * (register + count); b++)
            {
                if (!CheckWriteByteAllowed(b))
                    throw new UnsupportedFeatureException(string.Format("byte {0} (register {1}) cannot be written", b, b / 2));
            }
            for (int done = 0; done < count; )
            {
                int n = Math.Min(count - done, MaxRegistersToWriteAtOnce);
                byte[] request = ModbusToolkit.WriteMultipleRegistersRequest(register + done, n, data, 2 * done);
                Retried(true, () => ModbusToolkit.CheckWriteMultipleRegistersReply(request,
                    Transact(Connection, device.ModbusAddress, request, ModbusToolkit.WriteMultipleRegistersReplyLength())));
                done += n;
            }
        }

        private void Retried(bool retry, Action exchange)
        {
            Retried(retry, () => { exchange(); return true; });
        }

        /// <summary>
        /// Writes one byte as 8 coils at bit address bitAddress (a multiple of 8: byte bitAddress / 8).
        /// </summary>
        public void WriteEightBits(byte value, int bitAddress)
        {
            if (!device.Online)
                return;
            if (!CheckWriteByteAllowed(bitAddress / 8))
                throw new UnsupportedFeatureException(string.Format("byte {0} cannot be written", bitAddress / 8));
            byte[] request = ModbusToolkit.ForceMultipleCoilsRequest(bitAddress, 8, new byte[] { value });
            Retried(true, () => ModbusToolkit.CheckForceMultipleCoilsReply(request,
                Transact(Connection, device.ModbusAddress, request, ModbusToolkit.ForceMultipleCoilsReplyLength())));
        }

        public void WriteOneFloat(float value, int register)
        {
            WriteRegisters(register, 2, ModbusToolkit.FloatToBytes(value));
        }

        public void WriteOneWord(ushort value, int register)
        {
            WriteRegisters(register, 1, ModbusToolkit.UShortToBytes(value));
        }

        public ushort ReadOneWord(int register)
        {
            return ModbusToolkit.BytesToUShort(ReadRegisters(register, 1), 0);
        }

        protected static decimal InflateValue(decimal value, byte unit, byte decimals)
        {
            return ZENRETIX_Mapping.InflateValue(value, unit, decimals);
        }

        /// <summary>
        /// Puts value in the ULCOS deflated form: the most decimals (up to maxDecimals) with which
        /// the rounded mantissa stays within min..max, in units or, up to maxUnit, in thousands (unit
        /// 1). value becomes the mantissa. Throws when no form holds it.
        /// </summary>
        protected void DeflateValue(decimal min, decimal max, int maxDecimals, int maxUnit, ref decimal value, out byte unit, out byte decimals)
        {
            for (int u = 0; u <= maxUnit; u++)
            {
                for (int d = maxDecimals; d >= 0; d--)
                {
                    decimal mantissa = Math.Round(value / (u == 1 ? 1000 : 1) * (decimal)Math.Pow(10, d));
                    if (mantissa >= min && mantissa <= max)
                    {
                        value = mantissa;
                        unit = (byte)u;
                        decimals = (byte)d;
                        return;
                    }
                }
            }
            throw new ArgumentOutOfRangeException("value", value, "no deflated form holds it");
        }

        /// <summary>
        /// A segment table at bit address bitAddress (byte bitAddress / 8), length registers long:
        /// the number of points in its first register, then the points as float pairs (x, y).
        /// </summary>
        protected void ReadProcessInputSegments(ZENRETIX_InputTable table, int bitAddress, int length)
        {
            byte[] regs = ReadRegisters(bitAddress / 16, length);
            ReadSegments(table, regs, (length - 1) / 4);
        }

        protected void WriteProcessInputSegments(ZENRETIX_InputTable table, int bitAddress, int length)
        {
            WriteRegisters(bitAddress / 16, length, Segments(table, length));
        }

        /// <summary>
        /// The resistance table: the number of points in register countRegister, the float pairs from
        /// register firstPointRegister, as many as the table holds.
        /// </summary>
        protected void ReadResistanceInputSegments(ZENRETIX_InputTable table, int countRegister, int firstPointRegister)
        {
            ushort count = ReadOneWord(countRegister);
            byte[] points = count > 0 ? ReadRegisters(firstPointRegister, 4 * count) : new byte[0];
            ReadSegments(table, ModbusToolkit.Merge(ModbusToolkit.UShortToBytes(count), points), count);
        }

        protected void WriteResistanceInputSegments(ZENRETIX_InputTable table, int countRegister, int firstPointRegister)
        {
            byte[] data = Segments(table, 1 + 4 * table.Size);
            WriteOneWord((ushort)table.Size, countRegister);
            if (table.Size > 0)
            {
                byte[] points = new byte[data.Length - 2];
                Array.Copy(data, 2, points, 0, points.Length);
                WriteRegisters(firstPointRegister, 4 * table.Size, points);
            }
        }

        private static void ReadSegments(ZENRETIX_InputTable table, byte[] regs, int maxPoints)
        {
            int n = Math.Min(ModbusToolkit.BytesToUShort(regs, 0), maxPoints);
            decimal[] x = new decimal[n], y = new decimal[n];
            for (int i = 0; i < n; i++)
            {
                x[i] = (decimal)ModbusToolkit.BytesToFloat(regs, 2 + 8 * i);
                y[i] = (decimal)ModbusToolkit.BytesToFloat(regs, 6 + 8 * i);
            }
            table.Update(x, y);
        }

        private static byte[] Segments(ZENRETIX_InputTable table, int length)
        {
            byte[] data = new byte[2 * length];
            int n = Math.Min(table.Size, (length - 1) / 4);
            ModbusToolkit.UShortToBytes((ushort)n, data, 0);
            for (int i = 0; i < n; i++)
            {
                ModbusToolkit.FloatToBytes((float)table.GetX(i), data, 2 + 8 * i);
                ModbusToolkit.FloatToBytes((float)table.GetY(i), data, 6 + 8 * i);
            }
            return data;
        }
    }
}
