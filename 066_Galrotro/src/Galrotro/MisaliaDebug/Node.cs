namespace Galrotro.MisaliaDebug
{
    using System.Windows.Forms;

    /// <summary>
    /// Topic of the log filter tree: a tree node with its filter expression and the Exclude and
    /// Count marks that <see cref="NodeMenu"/> sets.
    /// </summary>
    public class Node : TreeNode, INode
    {
        public bool IsTimeInterval { get; set; }

        public string RegularExpression { get; set; }

        public bool Exclusion { get; set; }

        public bool Counter { get; set; }
    }
}
