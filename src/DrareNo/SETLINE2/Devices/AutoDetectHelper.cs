using System;
using System.Collections.Generic;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Finds instruments: the first pass registers the connections a family's transports detect
    /// (DetectAllStreams); the second goes online on each connection of a given type, reads the
    /// family's identifiers (ReadIdentifiers, index 0, 1, ... until null), makes the device they
    /// name (IdentifyDevice), gives it that connection and registers it. A connection that does not
    /// answer, or answers as another instrument, is passed over.
    /// </summary>
    public abstract class AutoDetectHelper : IAutoDetect
    {
        /// <summary>
        /// The Modbus slave the identifiers are read from.
        /// </summary>
        public class ModbusOptions
        {
            public byte SlaveNumber;
        }

        protected abstract List<InteractiveObject> DetectAllStreams(List<Exception> exceptions);

        protected abstract byte[] ReadIdentifiers(InteractiveStream stream, int index, object options);

        public abstract ZENRETIX_ModbusBasedDevice IdentifyDevice(List<byte[]> identifiers);

        public void AutoDetect1Helper(List<InteractiveObject> newObjects, List<Exception> exceptions)
        {
            newObjects.AddRange(DetectAllStreams(exceptions));
        }

        /// <summary>
        /// Registers the connections found, unless the same connection is registered already.
        /// </summary>
        public void AutoDetect1Helper(List<Exception> exceptions)
        {
            foreach (InteractiveObject io in DetectAllStreams(exceptions))
            {
                InteractiveStream found = io as InteractiveStream;
                bool known = DeviceRegistry.FindDevicesOfType(io.GetType(), true).Exists(r => found != null && ((InteractiveStream)r).DeviceIdentifier == found.DeviceIdentifier);
                if (!known)
                    DeviceRegistry.Register(io);
            }
        }

        public void AutoDetect2Helper(Type typeOfStream, List<InteractiveObject> list, object options)
        {
            foreach (InteractiveObject io in list.ToArray())
            {
                if (io.GetType() != typeOfStream)
                    continue;
                InteractiveStream stream = (InteractiveStream)io;
                Guid request;
                try
                {
                    request = stream.GoOnline();
                }
                catch (Exception e)
                {
                    if (PropertyStub.DontCatch(e))
                        throw;
                    continue;
                }
                try
                {
                    List<byte[]> identifiers = new List<byte[]>();
                    for (byte[] id = ReadIdentifiers(stream, 0, options); id != null; id = ReadIdentifiers(stream, identifiers.Count, options))
                        identifiers.Add(id);
                    ZENRETIX_ModbusBasedDevice device = IdentifyDevice(identifiers);
                    if (device != null)
                    {
                        device.Connection = stream;
                        if (options is ModbusOptions)
                            device.ModbusAddress = ((ModbusOptions)options).SlaveNumber;
                        DeviceRegistry.Register(device);
                    }
                }
                catch (Exception e)
                {
                    if (PropertyStub.DontCatch(e))
                        throw;
                }
                finally
                {
                    stream.GoOffline(request);
                }
            }
        }
    }
}
