namespace DrareNo.SETLINE2
{
 using System;
 using System.Windows.Forms;
 using System.IO;
 using System.Xml;

 using global::SETLINE2.Activities;


 /// <summary>
 /// Shows a facade built from either a file or a device.
 /// </summary>
 public class FacadeViewer :
Activity
 {
  public  const string ACTIVITY_NAME = "facade_viewer";
  readonly FacadeViewerUI facadeViewerUI;

  string facadeFile = null;

  // Only one of the following variables is not null. It is set only after
  // internal import of definitions
  InteractiveObject facadeDevice = null;
  string facadeName = null;

  public FacadeViewer() : base()
  {
   facadeViewerUI = new FacadeViewerUI(this);
   facadeViewerUI.Renderer.Title = InstanceTitle;
   base.TitleChanged += new EventHandler(ActivityTitleChanged);
  }

  public FacadeViewer(string path) : this()
  {
   facadeFile = path;
   Renderer.Import(facadeFile);
  }

  public FacadeViewer(InteractiveObject io, string facadeName) : this()
  {
   this.facadeDevice = io;   
   this.facadeName = facadeName;
   Renderer.Import(io, facadeName);
  }

  private void ActivityTitleChanged(object sender, EventArgs args)
  {
   Activity activity = (Activity) sender;
   facadeViewerUI.Renderer.Title = activity.InstanceTitle;
  }

  /// <summary>
  /// ReadXML only records the source, and the import happens here once the whole element has been
  /// read. A file takes precedence over a device.
  /// </summary>
  public override void FinalizeXML()
  {
   // Finalize import of the resource
   if ( facadeFile != null )
   {
    Renderer.Import(facadeFile);
   }
   else if ( facadeDevice != null )
   {
    Renderer.Import(facadeDevice, facadeName);
   }
   facadeViewerUI.FinalizeXML();
  }

  protected override void WriteXML(string dstFile, StreamWriter output)
  {
   if ( facadeFile != null )
   {
    // Rework file attribute
    string relativeFile =
     XMLToolkit.FileToXML(Path.GetDirectoryName(dstFile), facadeFile, "file");

    output.WriteLine(relativeFile);
   }
   else if ( facadeDevice != null )
   {
    // The device is saved by display name. On reload it is found again only if a device with that
    // name is registered.
    string dev = string.Format(
      "<device name=\"{0}\" facade=\"{1}\" />", facadeDevice.DisplayName, facadeName);
    output.WriteLine(dev);
   }
  }

  protected override void ReadXML(string srcFile, XmlReader input)
  {
   switch ( input.Name )
   {
    case "file":
    {
     // Rework file attribute
     facadeFile = XMLToolkit.XMLToFile(Path.GetDirectoryName(srcFile), input);
    }
    break;

    case "device":
    {
     string name = input.GetAttribute("name");
     facadeDevice = DeviceRegistry.FindDeviceByDisplayName(name);
     facadeName = input.GetAttribute("facade");
    }
    break;
   }
  }

  //****************************************************************************
  // Rewritten stuff
  //****************************************************************************
  public override Control ActivityUI
  {
   get
   {
    return facadeViewerUI;
   }
  }

  public override string BaseTitle
  {
   get
   {
    return "Facade";
   }
  }

  protected override string XmlTagName
  {
   get
   {
    return ACTIVITY_NAME;
   }
  }

  public override bool MultipleInstancesAllowed
  {
   get
   {
    return true;
   }
  }

  public override string ActivityContext
  {
   get
   {
    return null;
   }
  }

  public override bool IsActivitySafeToClose
  {
   get
   {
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

  public override void Dispose( )
  {
  }

  /// <summary>
  /// Holds no device, so it never vetoes a removal.
  /// </summary>
  public override bool RemoveFromActivity(object[] objects, bool vetoable)
  {
   if ( vetoable )
   {
    return true;
   }
   else
   {
    return true;
   }
  }

  public override bool TiedToAnObject
  {
   get
   {
    return false;
   }
  }

  public FacadeRenderer Renderer
  {
   get
   {
    return facadeViewerUI.Renderer;
   }
  }
 }
}
