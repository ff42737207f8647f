/*
 * Routes CAN frames given to Push into filtered mailboxes and keeps two DataTables holding the
 * latest received and sent frame for each identifier. Push offers a frame to every registered
 * mailbox whose mask and value match. When none accepts it, the frame goes to the default mailbox,
 * and then the receive table row for that identifier is updated. Send only records the frame in
 * the transmit table. The connection stream is written to XML by display name, and the name read
 * back is resolved in FinalizeXML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DrareNo;
using DrareNo.SETLINE2;

namespace DrareNo.SETLINE2.Devices
{
  #region CanDispatcher
  public class CanDispatcher : InteractiveObject
  {
    #region Mail
    /// <summary>
    /// An identifier and payload pair; the data array is stored by reference, so the caller and
    /// every mailbox holding this frame share one array.
    /// </summary>
    public class Mail
    {
      uint identifier;
      byte[] data;

      internal Mail( uint identifier, byte[] data )
      {
        this.identifier= identifier;
        this.data= data;
      }

      public uint Identifier{ get{ return identifier; } }
      public byte[]  Data    { get{ return data;       } }
    }
    #endregion
    #region Mailbox
    /// <summary>
    /// A FIFO queue of frames. Push and Pull both lock the list, so producer and consumer threads
    /// can use it at the same time.
    /// </summary>
    public class Mailbox
    {
      readonly uint identifierFilter;
      readonly uint identifierValue;
      readonly List<Mail> mails= new List<Mail>();

      /// <summary>
      /// A filter of 0 masks every identifier to 0, which equals the value 0, so this mailbox
      /// accepts every frame.
      /// </summary>
      public Mailbox() // default mailbox
      {
        identifierFilter= 0u;
        identifierValue=  0u;
      }

      /// <summary>
      /// The value is pre-masked so Push can compare directly. For example, filter 0x7F0 and
      /// identifier 0x123 give value 0x120; frame 0x12A matches because 0x12A &amp; 0x7F0 = 0x120,
      /// while 0x130 does not.
      /// </summary>
      public Mailbox( uint filter, uint identifier )
      {
        this.identifierFilter= filter;
        this.identifierValue=  identifier & filter;
      }

      internal bool Push( uint identifier, byte[] data )
      {
        uint maskedIdentifier= identifier;
        maskedIdentifier&= identifierFilter;
        if( (identifier & identifierFilter) != identifierValue )
        {
          return false;
        }

        lock( mails )
        {
          mails.Add( new Mail( identifier, data ) );
          // Wakes one thread blocked in Pull on this list.
          Monitor.Pulse( mails );
        }
        return true;
      }

      public Mail Pull()
      {
        return Pull(-1);
      }

      /// <summary>
      /// Waits once, up to the timeout (-1 waits without limit). It returns null if the list is
      /// still empty after the wake-up or timeout; otherwise it removes and returns the oldest
      /// frame.
      /// </summary>
      public Mail Pull( int millisecondsTimeout )
      {
        lock( mails )
        {
          if( mails.Count == 0 )
          {
            Monitor.Wait( mails, millisecondsTimeout );
            if( mails.Count == 0 ) return null;
          }

          Mail mail= mails[0];
          mails.RemoveAt(0);
          return mail;
        }
      }
    }
    #endregion
    #region private members
    readonly DataTable rxDataTable;
    /// <summary>
    /// Maps each identifier to its row, so an identifier keeps a single row that is overwritten in
    /// place instead of growing the table.
    /// </summary>
    readonly Hashtable rxRows;
    readonly DataTable txDataTable;
    readonly Hashtable txRows;
    InteractiveStream connection;
    readonly Mailbox defaultMailbox;
    readonly List<Mailbox> mailboxes= new List<Mailbox>();
    #endregion
    #region jit attributes
    /// <summary>
    /// Holds the stream display name read from XML until FinalizeXML can look up the device.
    /// </summary>
    string _jit_stream_identifier_= null;
    #endregion
    public
    CanDispatcher()
    {
      defaultMailbox=         new Mailbox();
      rxDataTable=            new DataTable();
      rxRows=                 new Hashtable();
      txDataTable=            new DataTable();
      txRows=                 new Hashtable();
      InitDataTables();
    }

    private void
    InitDataTables()
    {
      rxDataTable.Columns.Add("ID");
      rxDataTable.Columns.Add("Data");
      rxDataTable.Columns.Add("When");

      txDataTable.Columns.Add("ID");
      txDataTable.Columns.Add("Data");
      txDataTable.Columns.Add("When");
    }

    public DataTable
    TxData
    { get
      { return txDataTable;
      }
    }

    public DataTable
    RxData
    { get
      { return rxDataTable;
      }
    }

    public InteractiveStream
    Connection
    { get{ return connection; }
      set{ connection= value;
         }
    }

    #region Dispatcher
    protected string
    Now
    { get
      { return DateTime.Now.ToString("HH:mm:ss tt");
      }
    }

    /// <summary>
    /// Only records the frame and always returns true; derived classes can override it to transmit.
    /// Sending 0x123 twice updates the same row, with ID shown as hex "123".
    /// </summary>
    public virtual bool
    Send( uint identifier, byte[] data )
    {
      DataRow row= txRows[identifier] as DataRow;
      if( row==null )
      { row= txDataTable.NewRow();
        txRows[identifier]= row;
        txDataTable.Rows.Add( row );
      }
      row["ID"  ]= identifier.ToString("X");
      row["Data"]= Toolkit.ToHexaString(data);
      row["When"]= Now;
      return true;
    }

    protected bool
    Push( uint identifier, byte[] data )
    {
      bool pushed= false;
      foreach( Mailbox mb in mailboxes )
      {
        // The or-assignment lets every matching mailbox receive the frame, not just the first one.
        pushed|= mb.Push( identifier, data );
      }
      // The default mailbox matches any identifier, so this method always returns true.
      if( ! pushed ) pushed|= defaultMailbox.Push( identifier, data );

      DataRow row= rxRows[identifier] as DataRow;
      if( row==null )
      { row= rxDataTable.NewRow();
        rxRows[identifier]= row;
        rxDataTable.Rows.Add( row );
      }
      row["ID"  ]= identifier.ToString("X");
      row["Data"]= Toolkit.ToHexaString(data);
      row["When"]= Now;
      return pushed;
    }

    public Mailbox
    CreateMailbox( uint filter, uint identifier )
    {
      Mailbox mb= new Mailbox(filter,identifier);
      mailboxes.Add( mb );
      return mb;
    }

    /// <summary>
    /// Registers a catch-all mailbox; while one is registered, the default mailbox receives
    /// nothing.
    /// </summary>
    public Mailbox
    CreateMailbox()
    {
      Mailbox mb= new Mailbox();
      mailboxes.Add( mb );
      return mb;
    }

    public void
    DeleteMailbox( Mailbox mb )
    {
      mailboxes.Remove(mb);
    }
    #endregion
    #region InteractiveObject Members
    #region abstract methods implementations

    protected override void
    Disconnect()
    {
    }

    protected override void
    Connect()
    {
    }
    #endregion
    public override string
    Manufacturer
    { get
      { return "Generic";
      }
    }

    public override string
    ProductDesignation
    { get
      { return "CAN dispatcher";
      }
    }

    public override ToolStripItem[]
    MenuItems
    { get { return null; } }

    protected override void
    XMLTags( string dstFile, StreamWriter output )
    {
      base.XMLTags(dstFile,output);
      if( Connection != null )
      { string text= string.Format( "<stream identifier=\"{0}\" />", Connection.DisplayName );
        output.WriteLine( text );
      }
    }

    protected override void
    XMLTag( string srcFile, XmlReader input )
    {
      switch( input.Name )
      {
        case "stream":  this._jit_stream_identifier_= input.GetAttribute("identifier");
                        break;
      }
      base.XMLTag(srcFile,input);
    }

    public override void
    FinalizeXML()
    {
      base.FinalizeXML();
      if( _jit_stream_identifier_ != null )
      { this.Connection= DeviceRegistry.FindDeviceByDisplayName(_jit_stream_identifier_) as InteractiveStream;
      }
    }
    #endregion
    #region Activity Member
    CanDispatcherActivity rxTxActivity= null;

    /// <summary>
    /// Reuses one cached activity and adds it to the base list on each call.
    /// </summary>
    public override List<Activity>
    GetActivities()
    { List<Activity> activities= base.GetActivities();
      if( rxTxActivity == null )
        rxTxActivity= new CanDispatcherActivity( this );
      activities.Add( rxTxActivity );
      return activities;
    }
    #endregion
  }
  #endregion
}
