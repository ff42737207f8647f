/*
 * A list view row that holds an InteractiveProperty, shows it by its display name and hands it
 * back through Property.
 */
using System;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
  class IPListViewItem : ListViewItem
  {
    readonly InteractiveProperty interactiveProperty;

    internal IPListViewItem(InteractiveProperty ip)
    {
      interactiveProperty = ip;
      Text = ip.DisplayName;
      // The tooltip shows the name, then the description on the next line.
      ToolTipText = string.Format("{0}{1}{2}", ip.DisplayName, Environment.NewLine, ip.Description);
    }

    internal InteractiveProperty Property
    {
      get { return interactiveProperty; }
    }
  }
}
