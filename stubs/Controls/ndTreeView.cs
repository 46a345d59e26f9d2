// Stand-in for the phone suite's controls, which are not part of this program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PriviZo.Windows.Controls
{
    /// <summary>
    /// The suite's tree: nodes are radio buttons, one checked at a time, children indented under their parent.
    /// </summary>
    public class ndTreeView : Panel
    {
        private const int NodeHeight = 24;
        private const int Indent = 16;
        private bool suspendRefreshUI;

        public ndTreeView()
        {
            this.Nodes = new ndTreeNodeCollection(this.RefreshUI);
        }

        public delegate void SelectedIndexChangedEventHandler(object sender, ndTreeView_SelectedIndexChanged_EventArgs e);

        /// <summary>
        /// Raised when a node's Checked changes.
        /// </summary>
        public event SelectedIndexChangedEventHandler SelectedIndexChanged;

        public ndTreeNodeCollection Nodes { get; private set; }

        public ImageList ImageList { get; set; }

        /// <summary>
        /// Holds the layout while nodes are changed.
        /// </summary>
        public bool SuspendRefreshUI
        {
            get { return this.suspendRefreshUI; }
            set { this.suspendRefreshUI = value; this.RefreshUI(); }
        }

        private void RefreshUI()
        {
            if (this.suspendRefreshUI)
            {
                return;
            }

            this.Controls.Clear();
            int top = 4;
            this.AddNodes(this.Nodes, 0, ref top);
        }

        private void AddNodes(ndTreeNodeCollection nodes, int depth, ref int top)
        {
            foreach (ndTreeNode node in nodes)
            {
                node.CheckedChanged -= this.Node_CheckedChanged;
                node.CheckedChanged += this.Node_CheckedChanged;
                node.ImageList = this.ImageList;
                node.SetBounds(4 + depth * Indent, top, Math.Max(this.Width - 8 - depth * Indent, 40), NodeHeight);
                this.Controls.Add(node);
                top += NodeHeight;
                this.AddNodes(node.ChildNodes, depth + 1, ref top);
            }
        }

        private void Node_CheckedChanged(object sender, EventArgs e)
        {
            ndTreeNode node = (ndTreeNode)sender;
            if (node.Checked)
            {
                foreach (Control other in this.Controls)
                {
                    RadioButton radio = other as RadioButton;
                    if (radio != null && radio != node)
                    {
                        radio.Checked = false;
                    }
                }
            }

            SelectedIndexChangedEventHandler handler = this.SelectedIndexChanged;
            if (handler != null)
            {
                handler(this, new ndTreeView_SelectedIndexChanged_EventArgs(node));
            }
        }
    }

    /// <summary>
    /// A node of the tree.
    /// </summary>
    public class ndTreeNode : RadioButton
    {
        public ndTreeNode(string name, string text)
            : this(name, text, false)
        {
        }

        /// <summary>
        /// A node; a title node is shown bold and can't be checked.
        /// </summary>
        public ndTreeNode(string name, string text, bool isTitle)
        {
            this.Name = name;
            this.Text = text;
            this.AutoCheck = !isTitle;
            this.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            if (isTitle)
            {
                this.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
            }

            this.ChildNodes = new ndTreeNodeCollection(null);
        }

        public ndTreeNodeCollection ChildNodes { get; private set; }
    }

    /// <summary>
    /// Nodes in order; the string indexer finds a node by name at any depth.
    /// </summary>
    public class ndTreeNodeCollection : IEnumerable
    {
        private readonly List<ndTreeNode> nodes = new List<ndTreeNode>();
        private readonly Action changed;

        public ndTreeNodeCollection(Action changed)
        {
            this.changed = changed;
        }

        public ndTreeNode this[string name]
        {
            get
            {
                foreach (ndTreeNode node in this.nodes)
                {
                    ndTreeNode found = node.Name == name ? node : node.ChildNodes[name];
                    if (found != null)
                    {
                        return found;
                    }
                }

                return null;
            }
        }

        public void Add(ndTreeNode node)
        {
            this.nodes.Add(node);
            this.OnChanged();
        }

        public void Clear()
        {
            this.nodes.Clear();
            this.OnChanged();
        }

        public IEnumerator GetEnumerator()
        {
            return this.nodes.GetEnumerator();
        }

        private void OnChanged()
        {
            if (this.changed != null)
            {
                this.changed();
            }
        }
    }

    /// <summary>
    /// The node whose Checked changed.
    /// </summary>
    public class ndTreeView_SelectedIndexChanged_EventArgs : EventArgs
    {
        public ndTreeView_SelectedIndexChanged_EventArgs(ndTreeNode node)
        {
            this.Node = node;
        }

        public ndTreeNode Node { get; private set; }
    }
}
