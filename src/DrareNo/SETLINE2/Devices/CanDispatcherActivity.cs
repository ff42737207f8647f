/*
 * Presents a CanDispatcher as an activity with a single, object-bound instance. Its UI control is
 * created on first request and then cached. It writes and reads no XML of its own and never blocks
 * closing, switching or removal.
 */
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Devices
{
  #region CanDispatcherActivity
  public class CanDispatcherActivity : Activity
  {
    #region members
    readonly CanDispatcher dispatcher;
    CanDispatcherActivityUI dispatcherUI;
    #endregion
    public
    CanDispatcherActivity( CanDispatcher dispatcher )
    {
      this.dispatcher= dispatcher;
    }

    internal CanDispatcher
    Dispatcher
    { get{ return dispatcher; } }

    /// <summary>
    /// Nothing is persisted for this activity.
    /// </summary>
    protected override void
    WriteXML( string dstFile, StreamWriter output )
    {
    }

    protected override void
    ReadXML( string srcFile, XmlReader input )
    {
    }

    public static readonly string ACTIVITY_TITLE= "can_dispatcher";

    protected override string
    XmlTagName
    { get { return ACTIVITY_TITLE; } }

    /// <summary>
    /// Built on first access and kept, so every caller gets the same control.
    /// </summary>
    public override Control
    ActivityUI
    { get
      { if( dispatcherUI == null )
          dispatcherUI= new CanDispatcherActivityUI(this);
        return dispatcherUI;
      }
    }

    public override string
    BaseTitle
    { get
      { return ACTIVITY_TITLE;
      }
    }

    public override string
    ActivityContext
    { get
      { return null;
      }
    }

    public override bool
    MultipleInstancesAllowed
    { get{ return false; }
    }

    public override bool
    TiedToAnObject
    { get{ return true; }
    }

    public override bool
    IsActivitySafeToClose
    { get{ return true; }
    }

    public override void
    Dispose()
    {
    }

    public override bool
    IsActivitySafeToSwitch
    { get{ return true; }
    }

    public override bool
    RemoveFromActivity( object[] objects, bool vetoable )
    { return true;
    }
  }
  #endregion
}
