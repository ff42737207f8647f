namespace DrareNo.SETLINE2
{
 using System;
 using System.Text;
 using System.Windows.Forms;
 using System.IO;
 using System.Xml;
 using System.Threading;
 using System.Diagnostics;

 using global::SETLINE2.Activities.Modbus;

 using DrareNo.SETLINE2.Devices;


 /// <summary>
 ///  Modbus master activity.
 /// </summary>
 public class ModbusMaster : Activity
 {
  public const string ACTIVITY_NAME = "modbus_master";
  readonly ModbusMasterUI modbusMasterUI;
  readonly object   _lock_ = new object( );
  InteractiveStream stream = null;

  Thread _modbusThread_ = null;
  bool  _runThread_ = false;

  ScriptConsole console;

  public ModbusMaster( )
  {
   console = new ScriptConsole( );
   modbusMasterUI = new ModbusMasterUI(this);
  }

  internal InteractiveStream Connection
  {
   get
   {
    return stream;
   }

   set
   {
    stream = value;
   }
  }

  internal ScriptConsole Console
  {
   get
   {
    return console;
   }
  }


  //********************************************************************
  // Implementation of abstract methods from base Activity class
  //********************************************************************
  protected override void WriteXML(string dstFile, StreamWriter output)
  {
  }

  protected override void ReadXML(string srcFile, XmlReader input)
  {
  }

  protected override string XmlTagName
  {
   get
   {
    return ACTIVITY_NAME;
   }
  }

  public override Control ActivityUI
  {
   get
   {
    return modbusMasterUI;
   }
  }

  public override string BaseTitle
  {
   get
   {
    return "Modbus master";
   }
  }

  public override string ActivityContext
  {
   get
   {
    return null;
   }
  }

  public override bool MultipleInstancesAllowed
  {
   get
   {
    return true;
   }
  }

  public override bool TiedToAnObject
  {
   get
   {
    return true;
   }
  }

  /// <summary>
  /// Closing is refused while the polling thread is alive. The check takes the same lock that
  /// StartMaster and StopMaster use.
  /// </summary>
  public override bool IsActivitySafeToClose
  {
   get
   {
    lock ( _lock_ )
    {
     if ( _modbusThread_ != null )
      if ( _modbusThread_.IsAlive )
       return false;
    }

    return true;
   }
  }


  public override bool IsActivitySafeToSwitch
  {
   get
   {
    return true;
   }
  }


  /// <summary>
  /// A running polling thread is aborted here rather than stopped and joined.
  /// </summary>
  public override void Dispose( )
  {
   lock ( _lock_ )
   {
    if ( _modbusThread_ != null )
     if ( _modbusThread_.IsAlive )
      _modbusThread_.Abort( );
   }

   Connection = null;
   modbusMasterUI.Dispose( );
  }

  /// <summary>
  /// When vetoable, the activity refuses only if its own stream is among the objects. Otherwise it
  /// drops the stream and always agrees.
  /// </summary>
  public override bool RemoveFromActivity(object[] objects, bool vetoable)
  {
   object io;

   if ( vetoable )
   {
    foreach ( object o in objects )
    {
     io = o;
     if ( stream != null )
      if ( io == stream )
       return false; // Activity is not willing to release the device !
    }

    // All-right !
    return true;
   }

   else {

    foreach ( object o in objects )
    {
     io = o;
     if ( stream != null )
     {
      if ( io == stream )
      {
       // Drop stream !
       Connection = null;
       break;
      }
     }
    }

    return true;
   }
  }

  /// <summary>
  /// Setting the flag under the lock means a second call while running starts no second thread.
  /// </summary>
  internal void StartMaster( )
  {
   lock ( _lock_ )
   {
    if (!_runThread_)
    {
     _runThread_ = true;

     _modbusThread_ = new Thread(ModbusMasterThread);
     _modbusThread_.Name = XmlTagName;
     _modbusThread_.Start( );
    }
   }
  }

  /// <summary>
  /// Interrupt wakes the thread from its sleep so it sees the cleared flag without waiting a full
  /// period. Join then blocks until the thread has left its loop.
  /// </summary>
  internal void StopMaster( )
  {
   lock ( _lock_ )
   {
    if (_runThread_)
    {
     _runThread_ = false;

     _modbusThread_.Interrupt( );
     _modbusThread_.Join( );
    }
   }
  }

  /// <summary>
  /// Polling loop. The period is read once, so changing the interframe value takes effect only
  /// after a restart. Because the loop is do/while, execute runs at least once even if a stop comes
  /// in at once.
  /// </summary>
  private void ModbusMasterThread( )
  {
   Guid goGuid = Guid.Empty;
   MethodInvoker actionStart = null;
   int period ;

   OnMasterStarted( );

   period = (int) modbusMasterUI.interframeUpDown.Value;

   try
   {
    goGuid = Connection.GoOnline( );

    do
    {
      // execute must run on the UI thread. Invoke blocks this thread until execute completes, so
      // frames never overlap.
      if ( modbusMasterUI.InvokeRequired )
      {
        if ( actionStart == null )
          actionStart = delegate() {
            modbusMasterUI.execute();
          };
        modbusMasterUI.Invoke(actionStart);
      }
      else {
        modbusMasterUI.execute();
      }

      // An interrupt raised during this sleep, or during the Invoke above, leaves the loop
      // through the catch and the finally block.
      Thread.Sleep(period);
    } while ( _runThread_ );
   }

   catch ( ThreadInterruptedException )
   {
   }

   finally
   {
    Connection.GoOffline(goGuid);
    OnMasterStopped( );
   }
  }

  private void OnMasterStarted( )
  {
   // BeginInvoke: the UI thread may be blocked in StopMaster's Join.
   modbusMasterUI.BeginInvoke(new MethodInvoker(
     delegate ()
     {
      modbusMasterUI.startStopCheckBox.Checked = true;
     }
   ));
   console.Status = "Running.";
  }

  private void OnMasterStopped( )
  {
   modbusMasterUI.BeginInvoke(new MethodInvoker(
     delegate ()
     {
      modbusMasterUI.startStopCheckBox.Checked = false;
     }
   ));
  }

  /// <summary>
  /// Builds an 8-byte request: byte 0 is the function code, bytes 1-4 the float category, byte 5
  /// the sub-category and bytes 6-7 the value. It is sent to unit 255. It does not go online
  /// itself, so callers bracket it with GoOnline/GoOffline.
  /// </summary>
  internal void SendCalibrationCommand(byte functionCode, float commandCategory,
    byte commandSubCategory, ushort commandValue)
  {
   console.Comment = string.Format(
     "FC={0}, CMD={1}, STEP={2}, VAL={3}",
     functionCode, commandCategory, commandSubCategory, commandValue);

   byte[] request;

   request = new byte[8];

   request[0] = functionCode;
   ModbusToolkit.FloatToBytes(commandCategory, request, 1);
   request[5] = commandSubCategory;
   ModbusToolkit.UShortToBytes(commandValue, request, 6);

   try
   {
    Connection.StartTransaction( );

    byte[] pdu = ModbusToolkit.SerialAdu(255, request);
    console.Debug = ">> " + Toolkit.ToHexaString(pdu);

    Connection.SendBytes(pdu, 0, pdu.Length);

    byte[] response;
    response = Connection.RecvBytes();

    console.Debug = " : " + Toolkit.ToHexaString(response);
    byte[] payload = ModbusToolkit.ParseSerialAdu(
      255, response);
   }

   finally
   {
    // The transaction is committed even when sending or receiving throws.
    Connection.CommitTransaction();
   }
  }

  /// <summary>
  /// Each float spans two registers, and values start at payload offset 2. Example: 3 floats from
  /// register 17 request 6 registers and are read at payload offsets 2, 6 and 10. The caller must
  /// already be online.
  /// </summary>
  internal float[] ReadFloats(int startingRegister, int quantityOfFloats)
  {
   byte[] request = ModbusToolkit.ReadHoldingRegistersRequest(
     startingRegister, 2 * quantityOfFloats);
   byte[] pdu = ModbusToolkit.SerialAdu(255, request);
   byte[] response;

   try
   {
    Connection.StartTransaction( );
    Connection.SendBytes(pdu, 0, pdu.Length);
    response = Connection.RecvBytes();
   }

   finally
   {
    Connection.CommitTransaction();
   }

   byte[] payload = ModbusToolkit.ParseSerialAdu(
     255, response);

   float[] values = new float[quantityOfFloats];
   for ( int i = 0; i < quantityOfFloats; i++ )
   {
    values[i] = ModbusToolkit.BytesToFloat(payload, 2 + 4 * i);
   }

   return values;
  }

  /// <summary>
  /// Four bytes per float, two registers per float. Example: 3 values give 12 bytes and 6
  /// registers.
  /// </summary>
  internal void WriteFloats(int startingRegister, params float[] values)
  {
   int lenWords = values.Length;

   byte[] multiFloats = new byte[4 * lenWords ];

   for ( int j = 0; j < lenWords; j++ )
   {
    ModbusToolkit.FloatToBytes(values[j], multiFloats, j * 4);
   }

   byte[] request = ModbusToolkit.WriteMultipleRegistersRequest(
     startingRegister, 2 * lenWords, multiFloats, 0);

   byte[] pdu = ModbusToolkit.SerialAdu(255, request);

   try
 {
  Connection.StartTransaction( );

  Connection.SendBytes(pdu, 0, pdu.Length);
  // The reply is read at a fixed length: the reply length plus 3 bytes of serial framing.
  Connection.RecvBytes(ModbusToolkit.WriteMultipleRegistersReplyLength() + ModbusToolkit.SerialAduOverhead);
 }

 finally
 {
  Connection.CommitTransaction();
 }
  }

  /// <summary>
  /// Coils are addressed by byte, 8 coils per byte. Example: startingByte 2 with two bytes writes
  /// coils 16 to 31.
  /// </summary>
  internal void WriteBytes(int startingByte, params byte[] values)
  {
   int lenBytes = values.Length;

   byte[] relaisSetting = ModbusToolkit.ForceMultipleCoilsRequest(
     startingByte * 8, lenBytes * 8, values, 0);

   byte[] pdu = ModbusToolkit.SerialAdu(255, relaisSetting);

   try
  {
   Connection.StartTransaction( );

   Connection.SendBytes(pdu, 0, pdu.Length);
   Connection.RecvBytes(ModbusToolkit.ForceMultipleCoilsReplyLength() + ModbusToolkit.SerialAduOverhead);
  }

  finally
  {
   Connection.CommitTransaction();
  }
 }

  /// <summary>
  /// Unlike ReadFloats, this method brackets its own online session. It reads the two registers of
  /// one float.
  /// </summary>
  internal float ReadOneFloat(int reg)
  {
   bool isException = false;
   byte[] request;
   byte[] pdu;
   byte[] response;

   {
    request = ModbusToolkit.ReadHoldingRegistersRequest(reg, 2);
    pdu = ModbusToolkit.SerialAdu(255, request);
    Guid goGuid = Connection.GoOnline();

    try
    {
     try
     {
      Connection.StartTransaction( );

      Connection.SendBytes(pdu, 0, pdu.Length);
      response = Connection.RecvBytes();

      isException = false;
     }

     finally
     {
      Connection.CommitTransaction();
     }
    }

    finally
    {
     Connection.GoOffline(goGuid);
    }
   }
   isException = false;

   byte[] payload = ModbusToolkit.ParseSerialAdu(
     255, response);

   return ModbusToolkit.BytesToFloat(payload, 2);
  }

  /// <summary>
  /// Spaces are stripped before the hex decode, so "03 00 10" and "030010" are the same request.
  /// The input is a bare request, framed here for unit 255.
  /// </summary>
  internal string ExecuteRequest(string request)
  {
   request = request.Replace(" ", "");

   byte[] req = Toolkit.HexaStringToBytes(request);

   bool isException = false;
   byte[] pdu;
   byte[] response;

   {
    pdu = ModbusToolkit.SerialAdu(255, req);
    Guid goGuid = Connection.GoOnline();

    try
    {
     try
     {
      Connection.StartTransaction( );

      Connection.SendBytes(pdu, 0, pdu.Length);
      response = Connection.RecvBytes();

      isException = false;
     }

     finally
     {
      Connection.CommitTransaction();
     }
    }

    finally
    {
     Connection.GoOffline(goGuid);
    }
   }
   isException = false;

   byte[] payload = ModbusToolkit.ParseSerialAdu(
     255, response);

   return Toolkit.ToHexaString(payload);
  }


  internal void ResetLineEEPROM()
  {
   Guid goGuid = Connection.GoOnline();

   try
   {
    SendCalibrationCommand(30, 0, 36, 0xFFFF);
   }

   finally
   {
    Connection.GoOffline(goGuid);
   }
  }

  /// <summary>
  /// A cancelled dialog returns null without touching the device. Year goes in the high byte and
  /// month in the low byte. Example: year 5, month 3 gives 5*256+3 = 1283.
  /// </summary>
  internal string SetLineIdentity()
  {
   DateTime now = DateTime.Now;

   int year, month, rank;

   string serial;

   using ( SerialNumber sn = new SerialNumber() )
   {
    DialogResult result = sn.ShowDialog();
    if ( result != DialogResult.OK )
     return null;

    serial = sn.Serial;

    year  = sn.Year;
    month = sn.Month;
    rank  = sn.Rank;
   }


   Guid goGuid = Connection.GoOnline();

   try
   {
    // The cast keeps only 16 bits, so a year above 255 loses its high bits.
    SendCalibrationCommand(30, 0, 30, (ushort) (year * 256 + month));
    SendCalibrationCommand(30, 0, 31, (ushort) rank);
   }

   finally
   {
    Connection.GoOffline(goGuid);
   }

   return serial;
  }

  /// <summary>
  /// A cancelled dialog returns without writing anything. The order is model, options, then the two
  /// serial words.
  /// </summary>
  internal void SetIdentity(ushort model, ushort options)
  {
   DateTime now = DateTime.Now;
   int year  = (65 + (now.Year - 1991) % 26);
   int month = (65 + (now.Month - 1));
   int rank  = now.DayOfYear * 24 + now.Hour;

   using ( SerialNumber sn = new SerialNumber() )
   {
    DialogResult result = sn.ShowDialog();
    if ( result != DialogResult.OK )
     return;

    year  = sn.Year;
    month = sn.Month;
    rank  = sn.Rank;
   }


   Guid goGuid = Connection.GoOnline();

   try
   {
    console.Status = "Set identity";
    // write model number
    SendCalibrationCommand(30, 305, 0x1, model);
    // write options mask
    SendCalibrationCommand(30, 305, 0x0, options);

    // write line serial number
    SendCalibrationCommand(30, 305, 0x2, (ushort) (year * 256 + month));
    SendCalibrationCommand(30, 305, 0x3, (ushort) rank);
   }

   finally
   {
    Connection.GoOffline(goGuid);
   }
  }

  /// <summary>
  /// The first two characters of serial become year and month as ASCII codes, and the rest is
  /// parsed as rank. Example: "AB123" gives 65*256+66 = 16706 and rank 123. A serial shorter than 2
  /// characters, or a tail that is not a number within ushort range, throws before the device is
  /// contacted.
  /// </summary>
  internal void SetIdentity(string serial, ushort model, byte options, byte extendedOptions)
  {
   byte[] tmp = Encoding.ASCII.GetBytes(serial);
   ushort year = tmp[0];
   ushort month = tmp[1];
   ushort rank = ushort.Parse(serial.Substring(2));

   Guid goGuid = Connection.GoOnline();

   try
   {
    console.Status = "Set identity";
    // write model number
    SendCalibrationCommand(30, 305, 0x1, model);
    // write options mask
    SendCalibrationCommand(30, 305, 0x0, options);

    // write line serial number
    SendCalibrationCommand(30, 305, 0x2, (ushort) (year * 256 + month));
    SendCalibrationCommand(30, 305, 0x3, rank);
   }

   finally
   {
    Connection.GoOffline(goGuid);
   }
  }

  /// <summary>
  /// Outputs 1 to 3 map to step pairs (0,1), (2,3) and (4,5). Any other index falls back to output
  /// 1's steps. Each button press goes online only for its single command.
  /// </summary>
  internal virtual void Wk6000_output_calibration(int aoIndex)
  {
   byte etapeOffset;
   byte etapePente;

   switch ( aoIndex
   ) {
     case 1:
      etapeOffset = 0; etapePente = 1; break;
     case 2:
      etapeOffset = 2; etapePente = 3; break;
     case 3:
      etapeOffset = 4; etapePente = 5; break;
     default:
      etapeOffset = 0; etapePente = 1; break;
   }

   using (AnalogOutputCalibration aoc = new AnalogOutputCalibration(  ))
   {
    aoc.OffsetButtonClicked +=
     delegate(object sender, EventArgs args)
     {
      Guid goGuid = Connection.GoOnline();
      try
      {
       SendCalibrationCommand(30, 9511, etapeOffset, (ushort) aoc.Offset);
      }
      finally
      {
       Connection.GoOffline(goGuid);
      }
     };

    aoc.SlopeButtonClicked +=
     delegate(object sender, EventArgs args)
     {
      Guid goGuid = Connection.GoOnline();
      try
      {
       SendCalibrationCommand(30, 9511, etapePente,  (ushort) aoc.Slope);
      }
      finally
      {
       Connection.GoOffline(goGuid);
      }
     };

    aoc.ShowDialog();
   }
  }

  /// <summary>
  /// Steps are 2*aoIndex and 2*aoIndex+1. Example: index 1 gives steps 2 and 3, where WK 6000 gives
  /// 0 and 1.
  /// </summary>
  internal virtual void Telis9000_output_calibration(int aoIndex)
  {
   byte etapeOffset = (byte) (aoIndex * 2);
   byte etapePente = (byte) (etapeOffset + 1);

   using (AnalogOutputCalibration aoc = new AnalogOutputCalibration(  ))
   {
    aoc.OffsetButtonClicked +=
     delegate(object sender, EventArgs args)
     {
      Guid goGuid = Connection.GoOnline();
      try
      {
       SendCalibrationCommand(30, 9511, etapeOffset, (ushort) aoc.Offset);
      }
      finally
      {
       Connection.GoOffline(goGuid);
      }
     };

    aoc.SlopeButtonClicked +=
     delegate(object sender, EventArgs args)
     {
      Guid goGuid = Connection.GoOnline();
      try
      {
       SendCalibrationCommand(30, 9511, etapePente,  (ushort) aoc.Slope);
      }
      finally
      {
       Connection.GoOffline(goGuid);
      }
     };

    aoc.ShowDialog();
   }
  }

  internal virtual void Ulcos800_output_calibration(int aoIndex)
  {
   Telis9000_output_calibration(aoIndex);
  }

  /// <summary>
  /// Any failure in the sequence is shown on the console by the outer catch, as the results are.
  /// </summary>
  internal void Wk6000_input_calibration(byte step, float refVoltage, float refCurrent)
  {
   try
   {
    Guid goGuid = Connection.GoOnline();
    try
    {
     console.Status = string.Format("WK 6000 input calibration -- Step {0} --", step);

     // Three reference voltages fill registers 480-485 and three reference currents fill 486-491.
     // Both must be written before the step command is sent.
     int register = 480;
     WriteFloats(register, refVoltage, refVoltage, refVoltage);

     register = 486;
     WriteFloats(register, refCurrent, refCurrent, refCurrent);

     SendCalibrationCommand(30, 7001, step, 0);

     // The measured values are read back only after the step command, from 3 floats at register 17
     // and 3 at register 25.
     float[] volts = ReadFloats(17, 3);
     float[] currs = ReadFloats(25, 3);

     console.Debug = string.Format("VR={0}", volts[0]);
     console.Debug = string.Format("VS={0}", volts[1]);
     console.Debug = string.Format("VT={0}", volts[2]);

     console.Debug = string.Format("IR={0}", currs[0]);
     console.Debug = string.Format("IS={0}", currs[1]);
     console.Debug = string.Format("IT={0}", currs[2]);
    }

    finally
    {
     Connection.GoOffline(goGuid);
    }
   }
   catch ( Exception e )
   {
    console.Exception = e.Message;
   }
  }
 }
}
