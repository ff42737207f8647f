/*
 * Splits the control into top and bottom halves showing the dispatcher's RxData and TxData tables.
 * Each table is in a read-only grid whose columns fill the width, framed by a titled group box.
 */
using System.Data;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Devices
{
  /// <summary>
  /// The dispatcher's received frames above, its sent frames below: one row per identifier
  /// with its latest data and time.
  /// </summary>
  public class CanDispatcherActivityUI : UserControl
  {
    public
    CanDispatcherActivityUI( CanDispatcherActivity activity )
    {
      SplitContainer split= new SplitContainer();
      split.Dock= DockStyle.Fill;
      split.Orientation= Orientation.Horizontal;
      split.Panel1.Controls.Add( NewTableView( "Received", activity.Dispatcher.RxData ) );
      split.Panel2.Controls.Add( NewTableView( "Sent", activity.Dispatcher.TxData ) );
      Controls.Add( split );
    }

    private static Control
    NewTableView( string title, DataTable table )
    {
      DataGridView grid= new DataGridView();
      grid.Dock= DockStyle.Fill;
      grid.ReadOnly= true;
      grid.AllowUserToAddRows= false;
      grid.AutoSizeColumnsMode= DataGridViewAutoSizeColumnsMode.Fill;
      // The grid binds to the table itself, so rows added to or changed in it show up without more
      // code. Users cannot add rows.
      grid.DataSource= table;
      GroupBox box= new GroupBox();
      box.Text= title;
      box.Dock= DockStyle.Fill;
      box.Controls.Add( grid );
      return box;
    }
  }
}
