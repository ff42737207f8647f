/*
 * Drives a calibration device over an InteractiveStream by sending Modbus serial frames addressed
 * to unit 255. Execute puts the stream online and sends one calibration command. It then returns
 * either the 16-bit reply or a float read back from a holding register by ReadOneFloat. The shared
 * stream field is set only through Connection, either from the UI or when a saved connection is
 * restored in ReadXML, and must be set before any exchange. Saving and loading hand the grid
 * contents to the UI, which also reports the saved connection name.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using DrareNo;
using DrareNo.SETLINE2.Devices;

namespace DrareNo.SETLINE2
{
    public class CalibrationUtility : Activity
    {
        public const string ACTIVITY_NAME = "calibration_utility";
        readonly CalibrationUtilityUI calibrationUtilityUI;
        /// <summary>
        /// Null until Connection is assigned. Execute, SendCalibrationCommand and ReadOneFloat all
        /// use it directly.
        /// </summary>
        InteractiveStream stream = null;
        readonly ScriptConsole console;

        public CalibrationUtility()
        {
            console = new ScriptConsole();
            calibrationUtilityUI = new CalibrationUtilityUI(this); //PERMITS inter UI interactions. this is handy but fragile.

        }

        /// <summary>
        /// Relies heavily on the SETLINE Calibration register layout.
        /// </summary>
        /// <param name="function">0..255, likely 0..15</param>
        /// <param name="code">0..255</param>
        /// <param name="subCode">0..65535</param>
        /// <param name="register">-1, or the register number to read in float (like a value or a level, should you have choosen an "event" command</param>
        /// <returns>The value of the register or the value in the most significant word of the register 1003.</returns>
        internal float Execute(float function, byte code, UInt16 subCode, int register)
        {
            // The returned id must be handed back to GoOffline, and the finally block does this
            // even if the exchange throws. ReadOneFloat goes online again with its own id while
            // this one is still held.
            Guid myID = stream.GoOnline();
            try
            {
                // Arguments shift roles here: function becomes the float command category, code
                // becomes the sub-category byte and subCode becomes the 16-bit command value, all
                // sent with function code 30.
                UInt16 r = SendCalibrationCommand(30, function, code, subCode);

                // A negative register returns the 16-bit reply widened to float, so a reply of
                // 0x0102 yields 258.0.
                if (register < 0)
                    return r;
                else
                    return ReadOneFloat(register);
            }
            finally
            {
                stream.GoOffline(myID);
            }
        }

        /// <summary>
        /// Writing at address 1000
        /// </summary>
        /// <param name="functionCode">Modbus function</param>
        /// <param name="commandCategory">Which of the functions we are calling</param>
        /// <param name="commandSubCategory">which subcommand</param>
        /// <param name="commandValue">command value...</param>
        internal UInt16 SendCalibrationCommand(byte functionCode, float commandCategory, byte commandSubCategory, UInt16 commandValue)
        {
            console.Comment = String.Format("FC={0}, CMD={1}, STEP={2}, VAL={3}",
                functionCode, commandCategory, commandSubCategory, commandValue);
            // An 8-byte PDU: byte 0 is the function code, bytes 1-4 the float category, byte 5 the
            // sub-category and bytes 6-7 the value.
            byte[] pdu = new byte[5 + 3];

            pdu[0] = functionCode;
            ModbusToolkit.FloatToBytes(commandCategory, pdu, 1);
            pdu[5] = commandSubCategory;
            ModbusToolkit.UShortToBytes(commandValue, pdu, 6);

            try
            {
                // StartTransaction and CommitTransaction bracket the send and the receive so the
                // reply is read as one exchange. The commit runs even when parsing throws.
                stream.StartTransaction();

                byte[] request = ModbusToolkit.SerialAdu(255, pdu);
                console.Debug = ">> " + Toolkit.ToHexaString(request);

                stream.SendBytes(request, 0, request.Length);

                byte[] response = stream.RecvBytes();
                console.Debug = " : " + Toolkit.ToHexaString(response);

                byte[] answerPdu = ModbusToolkit.ParseSerialAdu(255, response);

                // The result is taken from bytes 2-3 of the parsed answer PDU.
                return ModbusToolkit.BytesToUShort(answerPdu, 2);
            }
            finally
            {
                stream.CommitTransaction();
            }
        }

        /// <summary>
        /// Reading 4 bytes at address 1002 or anywhere in fact
        /// </summary>
        internal float ReadOneFloat(int reg)
        {
            // Requests two consecutive 16-bit registers starting at reg, giving the 4 bytes of one
            // float.
            byte[] readHolding = ModbusToolkit.ReadHoldingRegistersRequest(reg, 2);
            byte[] request = ModbusToolkit.SerialAdu(255, readHolding);
            byte[] response;

            // Goes online itself so it can be called on its own as well as from Execute.
            Guid id = stream.GoOnline();
            try
            {
                try
                {
                    stream.StartTransaction();
                    stream.SendBytes(request, 0, request.Length);
                    response = stream.RecvBytes();
                }
                finally
                {
                    stream.CommitTransaction();
                }
            }
            finally
            {
                stream.GoOffline(id);
            }

            // Parsing happens after the stream has gone offline, because only the received bytes
            // are needed.
            byte[] answerPdu = ModbusToolkit.ParseSerialAdu(255, response);

            return ModbusToolkit.BytesToFloat(answerPdu, 2);
        }

        #region Activity

        

        protected override void WriteXML(string dstFile, System.IO.StreamWriter output)
        {
            calibrationUtilityUI.WriteDataGridViewXML(output);
            
            //we could also write our specific "stuff" here about the UI but it has been generalized into the DataGridView
        }

        protected override void ReadXML(string srcFile, XmlReader input)
        {
            String stream;

            // The UI also returns the saved connection's display name. If it is empty, no
            // connection is selected.
            calibrationUtilityUI.ReadDataGridViewXML(input, out stream);

            if (!String.IsNullOrEmpty(stream))
            {
                // The `as` cast yields null when no device has that name or the device is not an
                // InteractiveStream. That null is still passed to selectConnection.
                InteractiveStream theStream = DeviceRegistry.FindDeviceByDisplayName(stream) as InteractiveStream;
                calibrationUtilityUI.selectConnection(theStream);
            }
        }

        protected override string XmlTagName
        {
            get { return ACTIVITY_NAME; }
        }

        public override Control ActivityUI
        {
            get { return calibrationUtilityUI; }
        }

        public override string BaseTitle
        {
            get { return "Calibration utility"; }
        }

        public override string ActivityContext
        {
            get { return null; }
        }

        public override bool MultipleInstancesAllowed
        {
            get { return true; }
        }

        public override bool TiedToAnObject
        {
            get { return true; }
        }

        public override bool IsActivitySafeToClose
        {
            get { return true; }
        }

        public override void Dispose()
        {
            // Drops the stream reference before the UI is disposed.
            Connection = null;
            calibrationUtilityUI.Dispose();
        }

        public override bool IsActivitySafeToSwitch
        {
            get { return true; }
        }

        public override bool RemoveFromActivity(object[] objects, bool vetoable)
        {
            // In a vetoable removal, the activity refuses if any removed object is its current
            // stream. In a forced removal, it clears its connection instead and always accepts.
            if (vetoable)
            {
                foreach (Object o in objects)
                {
                    if ( stream != null && o == stream )
                        return false;
                }

                return true;
            }
            else
            {
                foreach (Object o in objects)
                {       
                    if ( stream != null && o == stream )
                    {
                        Connection = null;
                        break;
                    } 
                }

                return true;
            }
        }

        internal InteractiveStream Connection
        {
            get { return stream; }
            set { this.stream = value; }
        }
        internal ScriptConsole Console
        {
            get { return console; }
        }

        #endregion
    }
}
