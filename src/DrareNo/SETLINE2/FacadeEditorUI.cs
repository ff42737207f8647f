using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// The facade editor: a list of what can be placed (the kinds of control, then the properties
	/// of the node selected in the workspace and their devices' states) dragged onto the renderer,
	/// and a Save button writing the facade to a .fac file.
	/// </summary>
	public class FacadeEditorUI : UserControl
	{
		/// <summary>
		/// The kinds of control placed without a property, those the program holds.
		/// </summary>
		private static readonly string[,] KINDS = {
			{ "Line", "DrareNo.SETLINE2.LineControl" },
			{ "Picture", "DrareNo.SETLINE2.PictureControl" },
			{ "Link", "DrareNo.SETLINE2.LinkControl" },
			{ "Text", "DrareNo.SETLINE2.TextControl" } };

		private readonly FacadeEditor facadeEditor;
		private readonly FacadeRenderer renderer = new FacadeRenderer();
		private readonly ListView componentsList = new ListView();

		public FacadeEditorUI(FacadeEditor editor)
		{
			facadeEditor = editor;

			componentsList.Dock = DockStyle.Fill;
			componentsList.View = View.List;
			componentsList.ShowItemToolTips = true;
			componentsList.ItemDrag += delegate(object sender, ItemDragEventArgs e) { DoDragDrop(e.Item, DragDropEffects.Copy); };
			for (int i = 0; i < KINDS.GetLength(0); i++)
			{
				Type type = typeof(FacadeControl).Assembly.GetType(KINDS[i, 1]);
				if (type != null)
				{
					componentsList.Items.Add(new ListViewItem(KINDS[i, 0]) { Tag = type });
				}
			}

			renderer.AllowDrop = true;
			renderer.BackColor = System.Drawing.SystemColors.ActiveCaption;
			Panel surface = new Panel();
			surface.AutoScroll = true;
			surface.Dock = DockStyle.Fill;
			surface.Controls.Add(renderer);
			surface.SizeChanged += delegate { renderer.AdjustRendererSize(); };

			ToolStrip tools = new ToolStrip();
			tools.Items.Add("Save...", null, Save);

			SplitContainer split = new SplitContainer();
			split.Dock = DockStyle.Fill;
			split.Panel1.Controls.Add(componentsList);
			split.Panel2.Controls.Add(surface);
			Controls.Add(split);
			Controls.Add(tools);
		}

		public FacadeRenderer Renderer
		{
			get { return renderer; }
		}

		public bool EditionAllowed
		{
			get { return renderer.EditionAllowed; }
			set { renderer.EditionAllowed = value; }
		}

		/// <summary>
		/// Lists the properties given (none for null), each followed by its device's state unless
		/// listed already, after the kinds of control.
		/// </summary>
		public void UpdateComponentsList(InteractiveProperty[] props)
		{
			componentsList.BeginUpdate();
			for (int i = componentsList.Items.Count - 1; i >= 0; i--)
			{
				if (componentsList.Items[i] is IPListViewItem)
				{
					componentsList.Items.RemoveAt(i);
				}
			}
			List<InteractiveProperty> listed = new List<InteractiveProperty>();
			foreach (InteractiveProperty ip in props ?? new InteractiveProperty[0])
			{
				listed.Add(ip);
				if (ip.Device != null && !listed.Contains(ip.Device.StateProperty))
				{
					listed.Add(ip.Device.StateProperty);
				}
			}
			foreach (InteractiveProperty ip in listed)
			{
				componentsList.Items.Add(new IPListViewItem(ip));
			}
			componentsList.EndUpdate();
		}

		internal ListView.ListViewItemCollection Components
		{
			get { return componentsList.Items; }
		}

		private void Save(object sender, EventArgs e)
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = "Facade (*.fac)|*.fac";
				dialog.FileName = facadeEditor.InstanceTitle + ".fac";
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					renderer.Export(dialog.FileName);
				}
			}
		}

		public void FinalizeXML()
		{
			renderer.FinalizeXML();
		}

		public void ToXML(string dstFile, StreamWriter output)
		{
			renderer.ToXML(dstFile, output);
		}

		public void FromXML(string srcFile, XmlReader input)
		{
			renderer.FromXML(srcFile, input);
		}

		public List<FacadeControl> FindControls(InteractiveProperty ip)
		{
			return renderer.FindControls(ip);
		}

		public List<FacadeControl> FindControls(string propName)
		{
			return renderer.FindControls(propName);
		}
	}
}
