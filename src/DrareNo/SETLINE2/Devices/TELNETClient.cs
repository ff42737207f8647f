using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DrareNo;

namespace DrareNo.SETLINE2.Devices
{
  public class
  TelnetClient : TcpClient
  { DrareNo.ByteBuffer receiveBuffer;
    bool keepReceiving;
    Thread receiveThread;
    public readonly InteractiveBoolean EchoEnabledProperty;
    public readonly InteractiveBoolean GoAheadEnabledProperty;

    public 
    TelnetClient() : base()
    { receiveBuffer= new ByteBuffer();
      // Starts with the buffer's own pop timeout, so ReadTimeout and the buffer agree before any
      // change.
      this.ReadTimeoutProperty.Update( receiveBuffer.PopTimeout );
      ReadTimeoutProperty.PropertyUpdated+=  new EventHandler(ReadTimeoutProperty_PropertyUpdated);
      EchoEnabledProperty=  new InteractiveBoolean( this, "Echo",       false, true  );
      // Echo defaults to true and go ahead to false.
      GoAheadEnabledProperty= new InteractiveBoolean( this, "Go Ahead", false, false ); // We don't want "go ahead" (1 byte, 3) after prompts.

    }

    public override void
    Dispose()
    { try
      { // Release event handlers
        ReadTimeoutProperty.PropertyUpdated-= new EventHandler(ReadTimeoutProperty_PropertyUpdated);
        // Dispose owned objects.

        EchoEnabledProperty.Dispose();
        GoAheadEnabledProperty.Dispose();
      }
      finally
      { base.Dispose();
      }
    }

      protected override void
      Connect()
      { 
        base.Connect();
        // Option replies and short commands go out without waiting to be combined with other data.
        socket.NoDelay= true;
        // Clears bytes left from a previous connection before the new thread starts.
        receiveBuffer.Clear();
        receiveThread= new Thread( new ParameterizedThreadStart( ReceiveThread ) );
        receiveThread.IsBackground= true;
        keepReceiving= true;
        receiveThread.Start();
      }

      protected override void
      Disconnect()
      { try
        { keepReceiving= false;
          if( receiveThread != null )
          { receiveThread.Interrupt();
          }
        }
        finally
        { base.Disconnect();
        }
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
    { get{ return "TELNET client"; }
    }
    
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
    protected override void
    ReadTimeoutProperty_PropertyUpdated(object sender, EventArgs e)
    { try
      { receiveBuffer.PopTimeout= (int)ReadTimeoutProperty.Value;
      }
      finally
      { base.ReadTimeoutProperty_PropertyUpdated( sender, e );
      }
    }
    #region receive command
    private void 
    ReceiveThread(object arg)
    { try
      { while( keepReceiving )
        { if( socket.Available < 1 )
          { Thread.Sleep(100);
        }
          else
          { byte[] buf= new byte[ 1 ];
            int r= 0;
            try
            { r= socket.Receive( buf, 1, SocketFlags.None );
            }
            catch( SocketException )
            { // this is normal in case we are awakened after a timeout.
              // Minus one skips the byte handling below and the loop goes on.
              r= -1;
            }
            if( r == 1 )
            { if( buf[0] == (byte)TelnetCommands.IAC )
              { try
                { ReceiveCommand();
                }
                catch( UnsupportedFeatureException )
                { // Unhandled commands and options are ignored and receiving goes on.
                }
              }
              else
              { if( buf[0] == 0 )
                {
                  // Zero bytes are dropped and never reach ReadLine.
                  continue;
                }
              receiveBuffer.Push(buf);
              }
            }
          }
        }
      }
      catch{}
    }

    private void 
    ReceiveCommand()
    {
      byte[] buf= new byte[ 1 ];
      // Each command is read as IAC, verb and option; only WILL, DO, WONT and DONT are handled,
      // and IAC IAC is the data byte 255.
      int r= socket.Receive( buf, 1, SocketFlags.None );
      if( r == 1 )
      { switch( (TelnetCommands)buf[0] )
        { case TelnetCommands.WILL:
          case TelnetCommands.DO:
            EnableOption();
            break;
          case TelnetCommands.WONT:
          case TelnetCommands.DONT:
            DisableOption();
            break;
          case TelnetCommands.IAC:
            receiveBuffer.Push(buf);
            break;
          default:
            // Thrown on the receive thread and ignored there, so receiving goes on.
            throw new UnsupportedFeatureException( String.Format("TELNET command {0}", (int)buf[0] ) );
        }
      }
      else
        throw new Exception( "command not received" );
    }

    private void
    EnableOption()
    { byte[] buf= new byte[ 1 ];
      int r= socket.Receive( buf, 1, SocketFlags.None );
      if( r == 1 )
      { switch( (TelnetOptions)buf[0] )
        { case TelnetOptions.ECHO:
            EchoEnabledProperty.Write( true ); break;
          case TelnetOptions.SUPPRESSGOAHEAD:
            GoAheadEnabledProperty.Write( true ); break;
          default:
            throw new UnsupportedFeatureException( String.Format("TELNET option {0} cannot be enabled", (int)buf[0] ) );
        }
      }
      else
        throw new Exception( "command not received" );
    }

    private void
    DisableOption()
    { byte[] buf= new byte[ 1 ];
      int r= socket.Receive( buf, 1, SocketFlags.None );
      if( r == 1 )
      { switch( (TelnetOptions)buf[0] )
        { case TelnetOptions.ECHO:
            EchoEnabledProperty.Write( false ); break;
          case TelnetOptions.SUPPRESSGOAHEAD:
            GoAheadEnabledProperty.Write( false ); break;
          default:
            throw new UnsupportedFeatureException( String.Format("TELNET option {0} cannot be disabled", (int)buf[0] ) );
        }
      }
      else
        throw new Exception( "command not received" );
    }
    #endregion
    #region custom API methods

    public string
    ReadLine() // one line of text won't wait, if timeout occurs you may declare the conversation closed.
    { string line= "";
      bool CRisInLine= false;
      byte[] b;
      string L;
      while(true)
      {
        b= receiveBuffer.Pop();
        // A timeout with text pending returns that partial text as a line; with nothing pending it
        // returns null.
        if( b == null ) { return string.IsNullOrEmpty(line) ? null : line; } // we suspect peer has been disconnected and we cant the proper thing to do is to return whats waiting and assume the connection has been closed. No exception, closing the connection will throw if it remains open. We are at the right place to decide that the conversation (a single: command->reply) has closed.
        // find out how many bytes constitute an "end-of-line" in "this" instance. "CR" / "CR LF" / "LF CR" / "LF"
        int crPosition= -1;
        int nextByte= -1;
        for( int k=0; k<b.Length; k++ )
        { if(b[k]==13 && !CRisInLine) { crPosition= k; CRisInLine= true; continue; }
          // When a CR was already seen in this chunk, crPosition keeps its position, so the text
          // before it is added to the line.
          if(b[k]==10) { if(crPosition < 0) crPosition= k; nextByte= k+1; break; }
          // A lone CR followed by another byte ends the line; that byte starts the next line.
          if(CRisInLine) { if(crPosition < 0) crPosition= k; nextByte= k; break; }
        }
        if(crPosition >= 0)
        { L= Encoding.ASCII.GetString( b, 0, crPosition );
          line+= L;
        }
        else
        { L= Encoding.ASCII.GetString( b );
          line+= L;
        }
        if( nextByte >= 0 ) // stack back unused bytes
        { int rest= b.Length - ( nextByte + 0 );
          if( rest > 0 )
          { byte[] next= new byte[ rest ];
            Array.Copy( b, nextByte, next, 0, rest );
            receiveBuffer.Stack( next );
          }
          return line;
        }
      }
    }

    /// <summary>
    /// Attemps to read all available data and converts this data into an array of strings
    /// </summary>
    /// <returns>an array of strings or null if no line was read</returns>
    public string[]
    ReadAllLines()
    { List<string> ls= new List<string>();
      // Reads until a pop times out, so this always waits at least one read timeout.
      for( string li=ReadLine(); li != null; li= ReadLine() )
      { ls.Add(li);
      }
      if( ls.Count == 0 ) return null;
      return ls.ToArray();
    }

    /// <summary>
    /// Waits for a line to be received and check if it matches with one of the specified regular expressions.
    /// </summary>
    /// <param name="patterns">A list of regular expressions.</param>
    /// <returns>The match of the first expression that matches a received line</returns>
    public Match
    WaitForAnyLineAmong(params string[] patterns)
    { while(true)
      { string line= ReadLine();
        // A null line throws instead of looping forever on a closed or silent peer.
        if( line == null ) { throw new NullReferenceException(); } // We need to fail here to avoid a loop triggering a return ERROR, which manages device, which empties the buffer...
        Console.WriteLine( line );
        // Patterns are tried in order, so the first pattern that matches a line wins, and lines
        // that match none are dropped.
        foreach(string pattern in patterns)
        { Match match= Regex.Match(line, pattern);
          if(match.Success)
          { return match;
          }
        }
      }
    }

    /// <summary>
    /// Waits for a line to be received and check if it matches with the specified regular expression.
    /// </summary>
    /// <param name="pattern">A regular expression.</param>
    /// <returns>The match of the expression on a received line</returns>
    [Obsolete("Please use WaitForAnyLineAmong() instead")]
    public Match
    WaitForLine(string pattern)
    { return this.WaitForAnyLineAmong(pattern);
    }

    #endregion
  }
}
