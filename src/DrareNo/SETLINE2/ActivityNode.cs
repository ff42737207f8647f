/*
 * Shows one activity as a tree node whose text is the activity's title; its handler keeps that
 * text current when the title changes.
 */
using System;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	public class ActivityNode : TreeNode
	{
		private readonly Activity activity;
		
		public ActivityNode(Activity a)
		{
			activity = a;
			Text = a.InstanceTitle;
			ImageKey = "fileNode";
			SelectedImageKey = "fileNode";
		}
		
		public void OnActivityTitleChanged(object sender, EventArgs args)
		{
			// Reference comparison, so a node ignores title changes raised by any other activity
			// sharing the event.
			if (sender == activity)
			{
				Text = activity.InstanceTitle;
			}
		}
		
		public Activity Activity
		{
			get { return activity; }
		}
	}
}
