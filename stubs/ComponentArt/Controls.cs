// Stand-in for the ComponentArt Web.UI controls (ZalneLix.MPUS.X.ComponentArt.Web.UI.N35),
// which cannot be had: the tree, the callback and the grid the module's screens use.
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ZalneLix.MPUS.X.ComponentArt.Web.UI.N35
{
    public class NavigationNode
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public string ImageUrl { get; set; }
    }

    public class TreeViewNode : NavigationNode
    {
        public bool Expanded { get; set; }
        public bool ShowCheckBox { get; set; }
        public bool Checked { get; set; }
        public TreeViewNodeCollection Nodes { get; } = new TreeViewNodeCollection();

        public void ExpandAll()
        {
            throw new NotImplementedException();
        }
    }

    public class TreeViewNodeCollection : CollectionBase
    {
        public TreeViewNode this[int index]
        {
            get { return (TreeViewNode)List[index]; }
        }

        public void Add(TreeViewNode node)
        {
            List.Add(node);
        }
    }

    public class TreeViewNodeEventArgs : EventArgs
    {
        public TreeViewNode Node { get; set; }
    }

    public class TreeView : WebControl
    {
        public delegate void NodeSelectedEventHandler(object sender, TreeViewNodeEventArgs e);

        public event NodeSelectedEventHandler NodeSelected;

        public string AppKey { get; set; }
        public string LineImagesFolderUrl { get; set; } = "";
        public bool AutoScroll { get; set; }
        public TreeViewNodeCollection Nodes { get; } = new TreeViewNodeCollection();
        public TreeViewNode SelectedNode { get; set; }

        public void ExpandAll()
        {
            throw new NotImplementedException();
        }
    }

    public class CallBackEventArgs : EventArgs
    {
        public string Parameter { get; set; }
        public HtmlTextWriter Output { get; set; }
    }

    public class CallBack : WebControl
    {
        public delegate void CallbackEventHandler(object sender, CallBackEventArgs e);

        public event CallbackEventHandler Callback;

        public string AppKey { get; set; }

        public bool IsCallback
        {
            get { throw new NotImplementedException(); }
        }
    }

    public class Grid : WebControl
    {
        public string AppKey { get; set; }
        public object DataSource { get; set; }

        public override void DataBind()
        {
            throw new NotImplementedException();
        }
    }

    public class TabStripTabEventArgs : EventArgs
    {
    }
}
