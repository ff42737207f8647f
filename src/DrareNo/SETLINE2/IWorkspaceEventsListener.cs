/*
 * Declares a callback that receives the new and the previous workspace tree node on a selection
 * change.
 */
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
    interface IWorkspaceEventsListener
    {
        void WorkspaceNodeSelectionChanged(TreeNode newNode, TreeNode oldNode);
    }
}
