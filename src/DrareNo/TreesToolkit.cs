using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DrareNo
{
	/// <summary>
	/// This class groups a set of tools to manage TreesView
	/// </summary>
	public class TreesToolkit
	{
		#region Finding Tree nodes
		/// <summary>
		/// Find a node by looking at its "Text"
		/// </summary>
		/// <param name="parent">Root</param>
		/// <param name="text">text of the node</param>
		/// <param name="recursive">if true, search subitems</param>
		/// <returns>Node, if found, or null</returns>
		public static TreeNode FindTreeNodeByText(TreeView parent, String text, Boolean recursive)
		{
			return FindTreeNodeByText(parent.Nodes, text, recursive);
		}
		/// <summary>
		/// Find a node by looking at its "Text"
		/// </summary>
		/// <param name="parent">Root</param>
		/// <param name="text">text of the node</param>
		/// <param name="recursive">if true, search subitems</param>
		/// <returns>Node, if found, or null</returns>
		public static TreeNode FindTreeNodeByText(TreeNode parent, String text, Boolean recursive)
		{
			return FindTreeNodeByText(parent.Nodes, text, recursive);
		}
		/// <summary>
		/// Find a node by looking at its "Text"
		/// </summary>
		/// <param name="nodes">2nd tier node</param>
		/// <param name="text">text of the node</param>
		/// <param name="recursive">if true, search subitems</param>
		/// <returns>Node, if found, or null</returns>
		public static TreeNode FindTreeNodeByText(TreeNodeCollection nodes, String text, Boolean recursive)
		{
			// Children are searched before their parent, so with recursion a matching descendant
			// is returned ahead of a matching ancestor at a higher level.
			foreach (TreeNode item in nodes)
			{
				if (recursive)
				{
					TreeNode found = FindTreeNodeByText(item, text, recursive);
					if (found != null)
					{
						return found;
					}
				}

				// Comparison is ordinal and case-sensitive; the first match in depth-first order
				// wins.
				if (item.Text == text)
				{
					return item;
				}
			}
			return null;
		}
		#endregion
		#region Finding tree nodes by name
		/// <summary>
		/// Find a Node by looking at its "Name"
		/// </summary>
		/// <param name="parent">Root</param>
		/// <param name="name">name of the node</param>
		/// <param name="recursive">if true, search subitems</param>
		/// <returns>Node, if found, or null</returns>
		public static TreeNode FindTreeNodeByName(TreeView parent, String name, Boolean recursive)
		{
			return FindTreeNodeByName(parent.Nodes, name, recursive);
		}
		/// <summary>
		/// Find a Node by looking at its "Name"
		/// </summary>
		/// <param name="parent">Root</param>
		/// <param name="name">name of the node</param>
		/// <param name="recursive">if true, search subitems</param>
		/// <returns>Node, if found, or null</returns>
		public static TreeNode FindTreeNodeByName(TreeNode parent, String name, Boolean recursive)
		{
			return FindTreeNodeByName(parent.Nodes, name, recursive);
		}
		/// <summary>
		/// Find a Node by looking at its "Name"
		/// </summary>
		/// <param name="nodes">2nd tier node</param>
		/// <param name="name">name of the node</param>
		/// <param name="recursive">if true, search subitems</param>
		/// <returns>Node, if found, or null</returns>
		public static TreeNode FindTreeNodeByName(TreeNodeCollection nodes, String name, Boolean recursive)
		{
			// As with the text search, descendants are checked before the node itself.
			foreach (TreeNode item in nodes)
			{
				if (recursive)
				{
					TreeNode found = FindTreeNodeByName(item, name, recursive);
					if (found != null)
					{
						return found;
					}
				}

				// Name is the key of the node, which may be empty when not set.
				if (item.Name == name)
				{
					return item;
				}
			}
			return null;
		}
		#endregion Finding tree nodes by name
		#region Finding ancestors and descendants
		/// <summary>
		/// Tells is node is ancestor of another
		/// </summary>
		/// <param name="node"></param>
		/// <param name="ancestor"></param>
		/// <returns></returns>
		public static Boolean TreeNodeIsAncestorOf(TreeNode node, TreeNode ancestor)
		{
			// A node counts as its own ancestor, since the loop checks node before moving to its
			// parent.
			while (node != null)
			{
				if (node == ancestor)
				{
					return true;
				}
				node = node.Parent;
			}
			return false;
		}
		/// <summary>
		/// Checks if a node is of type t or has some child of type t
		/// </summary>
		/// <param name="node"></param>
		/// <param name="t"></param>
		/// <returns></returns>
		public static Boolean IsOrHasChildOfType(TreeNode node, Type t)
		{
			// Exact type match only; subclasses of t do not count.
			if (node.GetType() == t)
			{
				return true;
			}
			return HasChildOfType(node, t);
		}
		/// <summary>
		/// Checks if a TreeNode has a node of type t in the hierarchy of children
		/// </summary>
		/// <param name="node"></param>
		/// <param name="t"></param>
		/// <returns></returns>
		public static Boolean HasChildOfType(TreeNode node, Type t)
		{
			// Depth-first search that stops at the first descendant of exactly type t.
			foreach (TreeNode child in node.Nodes)
			{
				if (child.GetType() == t)
				{
					return true;
				}
				else
				{
					if (HasChildOfType(child, t))
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Retrieves all children of a parent node, later recursively...
		/// </summary>
		/// <param name="parent"></param>
		/// <returns></returns>
		public static List<TreeNode> FindChildren(TreeNode parent)
		{
			List<TreeNode> list = new List<TreeNode>();
			FindChildren(parent, list);
			return list;
		}
		private static void FindChildren(TreeNode parent, List<TreeNode> list)
		{
			// Pre-order: each child is added before its own descendants; parent itself is not
			// included.
			foreach (TreeNode child in parent.Nodes)
			{
				list.Add(child);
				FindChildren(child, list);
			}
		}
		/// <summary>
		/// Find the set of all nodes including node "parent", which are of type t
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="t"></param>
		/// <returns></returns>
		public static List<TreeNode> FindTreeNodesOfType(TreeNode parent, Type t)
		{
			List<TreeNode> list = new List<TreeNode>();
			// Unlike FindChildren, the starting node is included when its exact type is t.
			if (parent.GetType() == t)
			{
				list.Add(parent);
			}
			FindTreeNodesOfType(parent, t, list);
			return list;
		}
		private static void FindTreeNodesOfType(TreeNode parent, Type t, List<TreeNode> list)
		{
			foreach (TreeNode child in parent.Nodes)
			{
				if (child.GetType() == t)
				{
					list.Add(child);
				}
				FindTreeNodesOfType(child, t, list);
			}
		}
		#endregion Finding ancestors and descendants
		#region Other
		/// <summary>
		/// Expands all the ancestors of the passed TreeNode, optionally selecting it
		/// </summary>
		/// <param name="tn">The node</param>
		/// <param name="select">True if you want to select the node</param>
		public static void ReverseExpand(TreeNode tn, bool select)
		{
			if(select)
			{
				// Throws if the node is not attached to a TreeView, since tn.TreeView is then
				// null.
				tn.TreeView.SelectedNode = tn;
			}

			// Only ancestors are expanded; the node itself keeps its expanded state.
			tn = tn.Parent;
			while (tn != null)
			{
				tn.Expand();
				tn = tn.Parent;
			}
		}
		#endregion Other
	}
}
