/*
 * Hosts a facade editing surface as an activity and forwards almost all of its work to
 * FacadeEditorUI: XML saving and loading, finalization, control lookup and the edit-permission
 * flag. It listens to workspace tree selection so that the component list follows the selected
 * property node. It also copies the activity title into the renderer, first in the constructor and
 * then on every TitleChanged event.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	public class FacadeEditor : Activity, IWorkspaceEventsListener
	{
		public	const string ACTIVITY_NAME = "facade_editor";
		private readonly FacadeEditorUI facadeEditorUI;
		
		public FacadeEditor() : base()
		{
			this.facadeEditorUI = new FacadeEditorUI(this);
			// The renderer starts with the current title, because the handler below only reacts to
			// later changes.
			this.facadeEditorUI.Renderer.Title = InstanceTitle;
			this.facadeEditorUI.EditionAllowed = true;
			TitleChanged += new EventHandler(ActivityTitleChanged);
		}

		public void WorkspaceNodeSelectionChanged(TreeNode newNode, TreeNode oldNode)
		{
			// Choosing a property node fills the list with its properties. Leaving a property node
			// for any other kind of node clears the list with null. A change between two
			// non-property nodes leaves the list as it is.
			if (newNode != null && newNode is PropertyNode) 
			{
				InteractiveProperty[] props = ((PropertyNode)newNode).Properties.Properties.ToArray();
				this.facadeEditorUI.UpdateComponentsList(props);
			}
			else if (oldNode != null && oldNode is PropertyNode) 
			{
				this.facadeEditorUI.UpdateComponentsList(null);
			}
		}

		private void ActivityTitleChanged(object sender, EventArgs args)
		{
			// The sender must be an Activity, otherwise this cast throws InvalidCastException.
			Activity acti = (Activity)sender;
			facadeEditorUI.Renderer.Title = acti.InstanceTitle;
		}
		
		public override void FinalizeXML()
		{
			facadeEditorUI.FinalizeXML();
		}
		
		protected override void WriteXML(string dstFile, StreamWriter output)
		{
			// The UI writes the whole editor state, while FinalizeXML above lets it complete any
			// work left over from a read.
			this.facadeEditorUI.ToXML(dstFile, output);
		}
		
		protected override void ReadXML(string srcFile, XmlReader input)
		{
			facadeEditorUI.FromXML(srcFile, input);
		}
		
		public override Control ActivityUI
		{
			get { return this.facadeEditorUI; }
		}
		
		public override string BaseTitle
		{
			get { return "Facade"; }
		}
		
		protected override string XmlTagName
		{
			get { return ACTIVITY_NAME; }
		}
		
		public override bool MultipleInstancesAllowed
		{
			get { return true; }
		}
		
		public override string ActivityContext
		{
			get { return null; }
		}
		
		public override bool IsActivitySafeToClose
		{
			get { return true; }
		}
		
		public override bool IsActivitySafeToSwitch
		{
			get { return true; }
		}
		
		public override void Dispose()
		{
		}
		
		public override bool RemoveFromActivity(object[] objects, bool vetoable)
		{
			// Both branches return true, so this editor never refuses a removal, whether or not it
			// can be vetoed.
			if (vetoable)
			{
				return true;
			}
			return true;
		}
		
		public override bool TiedToAnObject
		{
			get { return false; }
		}

		public bool EditionAllowed
		{
			get { return this.facadeEditorUI.EditionAllowed; }
			set { facadeEditorUI.EditionAllowed = value; }
		}

		public FacadeRenderer Renderer
		{
			get { return this.facadeEditorUI.Renderer; }
		}

		public List<FacadeControl> FindControls(InteractiveProperty ip)
		{
			return this.facadeEditorUI.FindControls(ip);
		}
		
		public List<FacadeControl> FindControls(string propName)
		{
			return this.facadeEditorUI.FindControls(propName);
		}
	}
}
