/*
 * Implements a byte stream over a TCP socket. Connect parses DeviceIdentifier as host[:port] and
 * opens an IPv4 connection, while the internal constructor wraps a socket already accepted by a
 * server. Read and write timeout property changes are copied onto the live socket. Each receive
 * copies data into a right-sized array, and StateProperty records errors and clears states on
 * success.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml;
using DrareNo.SETLINE2;

namespace DrareNo.SETLINE2.Devices
{
    public class
    TcpClient : InteractiveStream
    { protected Socket socket= null;
      /// <summary>
      /// Fixed at 1024 bytes; each RecvBytes call returns at most this many bytes, and
      /// PreferredPacketSize reports this length.
      /// </summary>
      private byte[] readBuffer= null;

      public 
      TcpClient() : base()
      { readBuffer= new byte[1024];
        ReadTimeoutProperty.PropertyUpdated+=  new EventHandler(ReadTimeoutProperty_PropertyUpdated);
        WriteTimeoutProperty.PropertyUpdated+= new EventHandler(WriteTimeoutProperty_PropertyUpdated);
        this.PollingEnabled= true;
      }

      internal
      TcpClient( Socket s ) : this()
      { // This is when we are a server.
        // The identifier is built from the remote endpoint as "address:port".
        IPEndPoint rep= (IPEndPoint)s.RemoteEndPoint;
        this.ReadTimeoutProperty.Update( s.ReceiveTimeout );
        this.WriteTimeoutProperty.Update( s.SendTimeout );
        this.DeviceIdentifierProperty.Update( string.Format("{0}:{1}", rep.Address.ToString(), rep.Port.ToString() ) );
        this.OnlineProperty.Update( true ); // we are connected already.
        this.socket= s; // it's the job of the server to trigger s.Connect(), either async (+callback) or wait.
        this.StartPolling();
      }

      public override void
      Dispose()
      {
        // Release event handlers
        WriteTimeoutProperty.PropertyUpdated-= new EventHandler(WriteTimeoutProperty_PropertyUpdated);
        ReadTimeoutProperty. PropertyUpdated-= new EventHandler(ReadTimeoutProperty_PropertyUpdated);
        base.Dispose();
      }

      protected virtual void
      WriteTimeoutProperty_PropertyUpdated(object sender, EventArgs e)
      {
        // Without a socket nothing is changed; Connect applies the current timeouts when it
        // creates one.
        if( socket != null )
          socket.SendTimeout= WriteTimeout;
      }

      protected virtual void
      ReadTimeoutProperty_PropertyUpdated(object sender, EventArgs e)
      {
        if( socket != null )
          socket.ReceiveTimeout= ReadTimeout;
      }

      protected override void
      Connect()
      {
        // "host" alone uses port 80 and "host:8080" uses 8080; parts after the second are ignored,
        // and a non-numeric port makes int.Parse throw.
        string[] sa= DeviceIdentifier.Split(new char[]{':'});
        string host=  sa[0];
        int port= 80;
        if( sa.Length > 1 ) port = int.Parse( sa[1] );
        socket= new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
        socket.SendTimeout= WriteTimeout;
        socket.ReceiveTimeout=  ReadTimeout;
        socket.Connect( host, port );
      }

      /// <summary>
      /// Expects a connected socket; setting it to null afterwards makes the timeout handlers skip
      /// it.
      /// </summary>
      protected override void
      Disconnect()
      { socket.Shutdown( SocketShutdown.Both );
        socket.Close();
        socket= null;
      }

      protected override void
      DoPoll( bool tasking)
      { base.DoPoll(tasking);
      }

      protected override void
      XMLTags(string dstFile, StreamWriter output)
      { base.XMLTags(dstFile, output);
      }

      protected override void
      XMLTag(string srcFile, XmlReader input)
      { base.XMLTag(srcFile, input);
      }

      #region InteractiveObject Members
      public override string
      Manufacturer
      { get{ return "Generic";  }
      }

    public override string
    ProductDesignation
    { get{ return "TCP/IP client"; }
    }

    /// <summary>
    /// Returns the same image for every name.
    /// </summary>
    public override Image
    GetPicture(string name)
    { switch( name )
      { case "Icon":
        {
          break;
        }
      }
      return DevicesResources.TcpClient;
    }

    public override List<ConfigurationPanel>
    GetConfigurationPanels()
    { List<ConfigurationPanel> panels= base.GetConfigurationPanels();
      panels.Add( new TcpClientPanel() );
      return panels;
    }

    public override ToolStripItem[]
    MenuItems
    { get { return null; } }
    #endregion

      #region InteractiveStream implementation
      public bool SendBytes( params byte[] bytes )
      { return SendBytes( bytes, 0, bytes.Length );
      }

      /// <summary>
      /// Returns true only when the whole range was sent. On failure, the error state is set and
      /// the exception rethrown.
      /// </summary>
      public override bool
      SendBytes( byte[] array, int offset, int length )
      { try
        { int r= socket.Send( array, offset, length, SocketFlags.None );
          StateProperty.Reset( InteractiveStreamStates.WRITING );
          return r==length;
        }
        catch( Exception ex )
        { StateProperty.Set( IOStateLevels.ERROR, InteractiveStreamStates.WRITING, ex.Message );
          throw;
        }
      }

      public override void
      Flush()
      {
      }

      /// <summary>
      /// Returns null both on timeout and when Receive yields 0 bytes; other failures set the
      /// reading error state and rethrow.
      /// </summary>
      public override byte[]
      RecvBytes()
      { try
        { int r= socket.Receive( readBuffer );
          StateProperty.Reset( InteractiveStreamStates.READING );
          if( r>0 )
          { byte[] rcvd= new byte[r];
            Array.Copy( readBuffer, rcvd, r );
            return rcvd;
          }
          return null;
        }
        catch( SocketException ex ) when( ex.SocketErrorCode==SocketError.TimedOut || ex.SocketErrorCode==SocketError.WouldBlock )
        { // Nothing came within ReadTimeout (Mono says WouldBlock): null, as the other streams answer.
          return null;
        }
        catch( Exception ex )
        { StateProperty.Set( IOStateLevels.ERROR, InteractiveStreamStates.READING, ex.Message );
          throw;
        }
      }

      /// <summary>
      /// Uses a single Receive call, which may return fewer bytes; with 8 expected and 5 arriving,
      /// the warning reads "5 on 8 bytes received". Exceptions propagate without a state change.
      /// </summary>
      public override byte[]
      RecvBytes(int expected)
      { byte[] buf= new byte[expected];
        int r= socket.Receive( buf, expected, SocketFlags.None );
        byte[] rcvd= new byte[r];
        Array.Copy( buf, rcvd, r );
        if( rcvd!=null && rcvd.Length != expected )
        { string msg= string.Format( "{0} on {1} bytes received", rcvd.Length, expected );
          StateProperty.Set( IOStateLevels.WARNING, InteractiveStreamStates.RXDATANOTREADY, msg );
        }
        else
        { StateProperty.Reset( InteractiveStreamStates.RXDATANOTREADY );
        }
        return rcvd;
      }

      public override string
      LastError
      { get{ return StateProperty.StateString; }
      }

      public int
      ReadBufferSize
      { get{ return readBuffer.Length;  }
      }

      public override int
      PreferredPacketSize
      { get{ return ReadBufferSize; }
      }
      #endregion
      /// <summary>
      /// Multiple instances of this stream can exist side by side.
      /// </summary>
      public override bool
      SupportsMultipleDevices
      { get{ return true; }
      }
    }
}
