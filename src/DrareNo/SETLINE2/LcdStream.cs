namespace DrareNo.SETLINE2
{
 using System;
 using System.Windows.Forms;
 using System.IO;
 using System.Xml;
 using System.Threading;
 using System.Diagnostics;
 using System.ComponentModel;

 using global::SETLINE2.Activities;

 using DrareNo.SETLINE2.Devices;


 /// <summary>
 ///  LCD stream activity.
 /// </summary>
 public class LcdStream : Activity
 {
  public    const string ACTIVITY_NAME = "lcd_stream";
  readonly  LcdStreamUI  lcdStreamUI;
  readonly  object   _lock_ = new object( );
  readonly  object   _sync_ = new object( );
  int    addressForButton  = -1;
  byte   codeForButton;
  InteractiveStream stream  = null;

  ScriptConsole console;

  Thread _sinkThread_ = null;
  bool  _runThread_ = false;

  public LcdStream( )
  {
   console = new ScriptConsole( );
   lcdStreamUI = new LcdStreamUI(this);
  }


  //*****************************************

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

  /// <summary>
  /// Hard stop that waits for the thread to take the stream offline. Dispose and forced removal
  /// use it.
  /// </summary>
  internal void Abort()
  {
   lock ( _lock_ )
   {
    if ( _sinkThread_ != null )
     if ( _sinkThread_.IsAlive )
     {
      _sinkThread_.Abort();
      _sinkThread_.Join();
     }
   }
  }

  internal void Start()
  {
   lock ( _lock_ )
   {
    if ( !_runThread_ )
    {
     _runThread_ = true;

     _sinkThread_ = new Thread(SinkThread);
     _sinkThread_.Name = XmlTagName;
     _sinkThread_.Start();
    }
   }
  }

  /// <summary>
  /// The loop has no sleep, so the cleared flag is seen at the end of the current frame. No
  /// Interrupt: it can't wake a stream read, and left pending it was thrown by GoOffline's wait in
  /// the finally block, which then never ran.
  /// </summary>
  internal void Stop()
  {
   lock ( _lock_ )
   {
    if ( _runThread_ )
    {
     _runThread_ = false;

     _sinkThread_.Join();
    }
   }
  }

  /// <summary>
  /// All keys go to the same coil address, 0x998 + 8 = 2464, with different codes.
  /// </summary>
  internal void Up()
  {
   PressButton(0x998 + 8, (byte) 0x1E);
  }

  internal void Down()
  {
   PressButton(0x998 + 8, (byte) 0x1B);
  }

  internal void Left()
  {
   PressButton(0x998 + 8, (byte) 0x1D);
  }

  internal void Right()
  {
   PressButton(0x998 + 8, (byte) 0x17);
  }

  internal void Center()
  {
   PressButton(0x998 + 8, (byte) 0x0F);
  }

  /// <summary>
  /// Only queues the key press; the sink thread sends it after the next screen read. A second press
  /// before that replaces the first. Nothing is sent unless the stream is running.
  /// </summary>
  private void PressButton(int address, byte keyCode)
  {
   lock ( _sync_ )
   {
    addressForButton = address;
    codeForButton = keyCode;
   }
  }

  private void SinkThread()
  {
   Guid goGuid = Guid.Empty;
   OnSinkStarted();

   try
   {
    goGuid = Connection.GoOnline();

    byte[] request = ModbusToolkit.ReadHoldingRegistersRequest(0x2710, 0x01);
    byte[] pdu = ModbusToolkit.SerialAdu(255, request);
    stream.SendBytes(pdu, 0, pdu.Length);
    byte[] response = stream.RecvBytes(ModbusToolkit.SerialAduOverhead + ModbusToolkit.ReadHoldingRegistersReplyLength(0x01));
    byte[] payload = ModbusToolkit.ParseSerialAdu(
      255, response);

    int width = 39;
    // 40 - 9 + 10 = 41.
    int height = 40 - 9 + 10; // = 0x29   29 fin d'écran LCD

    lcdStreamUI.LCD.ScreenSize(width, height, 0.5m);

    // do until stop flag raised
    do
    {
     // 99 registers give 198 bytes. The five 39-byte rows start at payload offset 4 and end at
     // offset 198.
     request = ModbusToolkit.ReadHoldingRegistersRequest(0x2710, 0x63);
     pdu = ModbusToolkit.SerialAdu(255, request);
     stream.SendBytes(pdu, 0, pdu.Length);
     response = stream.RecvBytes(ModbusToolkit.SerialAduOverhead + ModbusToolkit.ReadHoldingRegistersReplyLength(0x63));
     payload = ModbusToolkit.ParseSerialAdu(255, response);

     // On an exception reply the whole frame is skipped, and a pending key press stays queued for
     // the next frame.
     if ( !ModbusToolkit.IsModbusException(payload) )
     {
      byte leds   = payload[3];

      // Bit 0 of the LED byte drives the backlight.
      lcdStreamUI.LCD.Backlight = (byte) (
       ((leds & 1)   == 0) ? 0 : 1) != 0;

      lcdStreamUI.LCD.SetData(0, payload, 4,     width);
      lcdStreamUI.LCD.SetData(1, payload, 4 + width,   width);
      lcdStreamUI.LCD.SetData(2, payload, 4 + 2 * width,  width);
      lcdStreamUI.LCD.SetData(3, payload, 4 + 3 * width,  width);
      lcdStreamUI.LCD.SetData(4, payload, 4 + 4 * width,  width);

      // send press button request
      {
       // Write this value on address 2464
       lock ( _sync_ )
       {
        // The key is sent and cleared under the lock, so a press arriving meanwhile cannot be lost
        // between the send and the reset to -1. Eight coils carry the one-byte key code.
        if ( addressForButton != -1 )
        {
         request = ModbusToolkit.ForceMultipleCoilsRequest(
          addressForButton, 8, new byte[] { codeForButton } );
         pdu = ModbusToolkit.SerialAdu(255, request);
         stream.SendBytes(pdu, 0, pdu.Length);
         response = stream.RecvBytes(ModbusToolkit.SerialAduOverhead + ModbusToolkit.ForceMultipleCoilsReplyLength());
         payload = ModbusToolkit.ParseSerialAdu(
          255, response);

         addressForButton = -1;
         lcdStreamUI.EnableButtons();
        }
       }
      }
     }
    } while ( _runThread_ );
   }

   catch ( ThreadAbortException )
   {
   }

   catch ( Exception e )
   {
    console.Exception = e.Message;
   }

   finally
   {
    // Reached on a stop or on any error, which the console shows. Either way the flag is
    // cleared (so a failed start can be started again), the device goes offline and the checkbox
    // is reset.
    _runThread_ = false;
    Connection.GoOffline(goGuid);
    OnSinkStopped();
   }
  }

  private void OnSinkStarted()
  {
   // BeginInvoke queues the UI update without waiting for the UI thread.
   lcdStreamUI.BeginInvoke(new MethodInvoker(() => {
       lcdStreamUI.startStopCheckBox.Checked = true;
       lcdStreamUI.startStopCheckBox.Enabled = true;
   }));
   console.Status = "Running.";
  }

  private void OnSinkStopped()
  {
   lcdStreamUI.BeginInvoke(new MethodInvoker(() => {
    lcdStreamUI.startStopCheckBox.Checked = false;
    lcdStreamUI.startStopCheckBox.Enabled = true;
   }));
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
    return lcdStreamUI;
   }
  }

  public override string BaseTitle
  {
   get
   {
    return "LCD stream";
   }
  }

  /// <summary>
  /// Requires a connection; stream is dereferenced directly.
  /// </summary>
  public override string ActivityContext
  {
   get
   {
    return stream.DisplayName;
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

  public override bool IsActivitySafeToClose
  {
   get
   {
    lock ( _lock_ )
    {
     if ( _sinkThread_ != null )
      if ( _sinkThread_.IsAlive )
       return false;
    }

    return true;
   }
  }

  public override void Dispose( )
  {
   Abort();

   Connection = null;
   lcdStreamUI.Dispose();
  }

  public override bool IsActivitySafeToSwitch
  {
   get
   {
    return true;
   }
  }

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

   else
   {
    foreach ( object o in objects )
    {
     io = o;
     if ( stream != null )
     {
      if ( io == stream )
      {
       // Drop stream !
       Abort();
       Connection = null;
       break;
      }
     }
    }

    return true;
   }
  }
 }
}
