using System.Windows.Forms;

using DrareNo;

namespace DrareNo.SETLINE2
{
    /// <summary>
    /// A node in the tree view that is refreshable since tied to a particular subobject of the whole system.
    /// </summary>
    public class PropertyNode : TreeNode
    {
        readonly PropertyStub propertyStub;

        public PropertyNode(PropertyStub ps)
        {
            propertyStub = ps;
            // Text is copied once here; it does not follow later DisplayName changes.
            this.Text = ps.DisplayName;
        }

        public PropertyStub Properties
        {
            get { return propertyStub; }
        }
    }
}
