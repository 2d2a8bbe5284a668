/*
 * A right-click menu for one filter-tree node, offering Edit, Exclude and Count. Exclude and Count
 * each flip a flag on the clicked node and push that same value down to every descendant. Along
 * the way they add or strip a marker character ("^" or "°") in each node's text and tooltip. Edit
 * turns on label editing and starts editing the node. Finishing the edit, by choosing Edit again
 * or clicking the tree, copies the edited text into the node's RegularExpression.
 */
namespace Galrotro.MisaliaDebug
{
    using System;
    using System.Windows.Forms;

    public sealed class NodeMenu : System.Windows.Forms.ContextMenu
    {
        private Node node;

        /// <summary>
        /// Stays true until the first Edit click, so the tree Click handler that ends editing is
        /// attached only once per menu.
        /// </summary>
        private bool isFirstEdited;
        /// <summary>
        /// Target value taken from the clicked node before recursing, so every descendant receives
        /// the same value instead of each being toggled on its own.
        /// </summary>
        private bool isExcluded;
        private bool isiterated;
        private MenuItem exclude;
        private MenuItem edit;
        private MenuItem iteration;

        /// <summary>Initializes a new instance of the NodeMenu class.
        /// Method NodeMenu .ctor
        /// </summary>
        public NodeMenu(Node node)
        {
            this.node = node;
            this.exclude = new MenuItem("Exclude");
            this.exclude.Name = "Exclude";
            this.exclude.Click += (sender, e) => { OnExclude(); };
            this.edit = new MenuItem("Edit");
            this.edit.Name = "Edit";
            this.edit.Click += (sender, e) => { OnEdit(); };
            this.iteration = new MenuItem("Count");
            this.iteration.Name = "Count";
            this.iteration.Click += (sender, e) => { OnIterate(); };
            this.MenuItems.Add(this.edit);
            this.MenuItems.Add(this.exclude);
            this.MenuItems.Add(this.iteration);
            this.isFirstEdited = true;
            this.PreventRecursion = false; // default value
        }

        public bool PreventRecursion
        {
            get;
            set;
        }

        private void ResetEdit()
        {
            if (this.node == null || this.node.TreeView == null)
            {
                return;
            }

            // Passing false commits rather than cancels the edit, so node.Text already holds the
            // new label when it is copied into RegularExpression below.
            this.node.EndEdit(false);
            this.node.TreeView.LabelEdit = false;
            this.node.RegularExpression = this.node.Text;
        }

        private void ExcludeRecursive(Node subNode)
        {
            subNode.Exclusion = this.isExcluded;
            if (subNode.Exclusion)
            {
                // Any existing marker is removed and the text trimmed before prefixing, so exactly
                // one marker results. For example, "^ error" becomes "error" and then "^error",
                // and repeated excludes never stack markers.
                int indexOfExclamation = subNode.Text.IndexOf("^");
                if (indexOfExclamation >= 0)
                {
                    int lenOfExclamation = "^".Length;
                    subNode.Text = subNode.Text.Remove(indexOfExclamation, lenOfExclamation).Trim();
                }
                
                subNode.Text = "^" + subNode.Text;
                subNode.ToolTipText = subNode.Text;
                // All nodes in the subtree get the same value, so the menu check ends up matching
                // the clicked node's new state.
                this.exclude.Checked = true;
            }
            else
            {
                int indexOfExclamation = subNode.Text.IndexOf("^");
                if (indexOfExclamation >= 0)
                {
                    int lenOfExclamation = "^".Length;
                    subNode.Text = subNode.Text.Remove(indexOfExclamation, lenOfExclamation).Trim();
                }
                subNode.ToolTipText = subNode.Text;
                this.exclude.Checked = false;
            }

            // Depth-first walk applying the same state to every child, grandchild and so on.
            if (subNode.Nodes.Count > 0)
            {
                foreach (Node currentSubNode in subNode.Nodes)
                {
                    this.ExcludeRecursive(currentSubNode);
                }
            }
        }

        private void IterateRecursive(Node subNode)
        {
            subNode.Counter = this.isiterated;
            if (subNode.Counter)
            {
                // Same marker handling as exclusion, using "°": for example, "° count" becomes
                // "count" and then "°count".
                int indexOfExclamation = subNode.Text.IndexOf("°");
                if (indexOfExclamation >= 0)
                {
                    int lenOfExclamation = "°".Length;
                    subNode.Text = subNode.Text.Remove(indexOfExclamation, lenOfExclamation).Trim();
                }

                subNode.Text = "°" + subNode.Text;
                subNode.ToolTipText = subNode.Text;
                this.iteration.Checked = true;
            }
            else
            {
                int indexOfExclamation = subNode.Text.IndexOf("°");
                if (indexOfExclamation >= 0)
                {
                    int lenOfExclamation = "°".Length;
                    subNode.Text = subNode.Text.Remove(indexOfExclamation, lenOfExclamation).Trim();
                }

                subNode.ToolTipText = subNode.Text;
                this.iteration.Checked = false;
            }

            if (subNode.Nodes.Count > 0)
            {
                foreach (Node currentSubNode in subNode.Nodes)
                {
                    this.IterateRecursive(currentSubNode);
                }
            }
        }

        private void OnExclude()
        {
            if (this.node == null)
            {
                return;
            }

            // A node that is not excluded makes its whole subtree excluded, and an excluded node
            // clears the whole subtree.
            this.isExcluded = !this.node.Exclusion;
            this.ExcludeRecursive(this.node);
            // Repaints the tree so the changed texts and markers appear.
            this.node.TreeView.Refresh();
        }

        private void OnIterate()
        {
            if (this.node == null)
            {
                return;
            }

            // Inverts the clicked node's Counter flag; IterateRecursive then applies it to the
            // whole subtree.
            this.isiterated = !this.node.Counter;
            this.IterateRecursive(this.node);
            this.node.TreeView.Refresh();
        }

        private void OnEdit()
        {
            if (this.isFirstEdited)
            {
                // Lets a click anywhere on the tree end the edit and store the text as the node's
                // expression.
                this.node.TreeView.Click += (sender, e) => { this.ResetEdit(); };
                this.isFirstEdited = false;
            }

            if (this.node == null)
            {
                return;
            }

            // Choosing Edit again while already editing finishes the edit instead of restarting
            // it.
            if (this.node.IsEditing)
            {
                this.ResetEdit();
                return;
            }

            // TreeNode.BeginEdit requires the tree's LabelEdit to be enabled, so it is switched on
            // first.
            this.node.TreeView.LabelEdit = true;
            this.node.BeginEdit();
        }
    }
}
