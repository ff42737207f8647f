using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo
{
	/// <summary>
	/// Tabs reorder live while a tab is dragged over them, and the optional Tabless mode hides the
	/// tab headers.
	/// </summary>
	[ToolboxBitmap(typeof(DraggableTabControl))]
	public class DraggableTabControl : TabControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set from OnSelected, so it always holds the page of the latest Selected event.
		/// </summary>
		private TabPage currentlySelected = null;

		public DraggableTabControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		/// <summary>
		/// The tab order is rebuilt on every drag-over event, not on drop, so the tabs move while
		/// the pointer is still moving.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
			Point pt = new Point(e.X, e.Y);
			// DragEventArgs gives screen coordinates, but GetTabRect works in client coordinates.
			pt = this.PointToClient(pt);
			TabPage tbp = this.GetTabPageByTab(pt);

			if (tbp != null) {

				TabPage draggedTab = null;
				// A dragged page is accepted either as a TabPage type or under the custom format
				// name, so both kinds of drag source can reorder tabs.
				if (e.Data.GetDataPresent(typeof(TabPage)))
					draggedTab = (TabPage)e.Data.GetData(typeof(TabPage));
				else if (e.Data.GetDataPresent("DrareNo.SETLINE2.ActivityTab"))
					draggedTab = (TabPage)e.Data.GetData("DrareNo.SETLINE2.ActivityTab");

				if (draggedTab != null)
				{
					e.Effect = DragDropEffects.Move;

					int nIndex1 = this.FindIndex(draggedTab);
					int nIndex2 = this.FindIndex(tbp);
					// Equal indices mean the dragged tab already sits under the pointer, so
					// repeated drag-over events over the same tab leave the order alone.
					if (nIndex1 != nIndex2) {
	
						// Convert to arraylist to change order
						ArrayList tabpages = new ArrayList();  
						for(int i = 0; i < this.TabPages.Count; i++)
							if (i != nIndex1)
								tabpages.Add(this.TabPages[i]);
				
						// Insert dragged tab into new location
						tabpages.Insert(nIndex2, draggedTab);      
				
						// Clear tab control and add new tab order
						TabPages.Clear();
						// The dragged page is removed and then inserted at the target's old index.
						// For A B C D, dragging A onto C gives B C A D.
						TabPages.AddRange((TabPage[])tabpages.ToArray(typeof(TabPage)));   

						// Restore display to dragged tab
						this.SelectedTab = draggedTab;
					}
				}
			}
			else {
				// Over the strip but outside any tab, the drop is refused. Over a tab with unknown
				// data, Effect keeps its default.
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Any left press on a tab starts a drag. DoDragDrop does not return until the drag ends,
		/// so a plain click also runs through it.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left) {
				Point pt = new Point(e.X,e.Y);
				// Mouse coordinates are already client-relative here, unlike in OnDragOver.
				TabPage tbp = GetTabPageByTab(pt);
				if (tbp != null)
					this.DoDragDrop(tbp, DragDropEffects.All);
			}
		}

		/// <summary>
		/// Retrieve TabPage based on x,y coordinates from from TabControl
		/// </summary>
		/// <param name="pt">Client coordinates to test for</param>
		/// <returns>TabPage containing coordinates or NULL</returns>
		private TabPage GetTabPageByTab(Point pt) 
		{
			TabPage ret = null;

			for(int i = 0; i <this.TabPages.Count; i++) 
			{
				// Scan all tabs in this TabControl to see if we
				// find the one we are searching for
				Rectangle r = this.GetTabRect(i);
				if( r.Contains( pt ) ) 
				{
					ret = this.TabPages[i];
					break;
				}
			}

			return ret;
		}

		/// <summary>
		/// Get index of TabPage i collection
		/// </summary>
		/// <param name="page">Page to find</param>
		/// <returns>Index or -1</returns>
		private int FindIndex(TabPage page) 
		{
			int ret = -1;
			for(int i = 0;i < this.TabPages.Count; i++) 
			{
				if (this.TabPages[i] == page) 
				{
					ret = i;
					break;
				}
			}
			return ret;
		}


		/// <summary>
		/// Fixed size mode makes ItemSize apply to every tab, so 0x1 collapses the headers to a
		/// one-pixel strip. Assigning false changes nothing.
		/// </summary>
		public bool Tabless
		{
			set
			{
				if (value) {
					this.Appearance = System.Windows.Forms.TabAppearance.Buttons;
					this.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
					this.ItemSize = new System.Drawing.Size(0, 1);
					this.Alignment = System.Windows.Forms.TabAlignment.Top;
				}
			}
		}
    #region TabPage restoration tracking
    /// <summary>
    /// The field is updated before base.OnSelected raises Selected, so Selected handlers already
    /// read the new page through PreviouslySelected.
    /// </summary>
    protected override void OnSelected(TabControlEventArgs e)
    {
      currentlySelected = e.TabPage;
      base.OnSelected(e);
    }

    public TabPage PreviouslySelected
    {
      get
      {
        return currentlySelected;
      }
    }
    #endregion
  }
}
