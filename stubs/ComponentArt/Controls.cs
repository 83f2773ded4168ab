// Stand-in for the ComponentArt Web.UI controls (ZalneLix.MPUS.X.ComponentArt.Web.UI.N35),
// which cannot be had: the tree, the callback and the grid the module's screens use. The tree
// renders nested lists whose nodes call the view's script function with their value and their
// parent's; a callback posts the page's form back with its id and parameter (caCallBack) and puts
// the HTML its Callback event writes in place of its content; the grid renders its rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Web;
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
            Expanded = true;
            foreach (TreeViewNode node in Nodes)
                node.ExpandAll();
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

    /// <summary>The script the controls share, written once per page.</summary>
    internal static class Script
    {
        private const string Text = @"<script type=""text/javascript"">
function caNode(span, fn) {
  var ul = span.parentNode.lastChild;
  if (ul.tagName == 'UL') ul.style.display = ul.style.display ? '' : 'none';
  if (fn) window[fn](span.getAttribute('data-value'), span.getAttribute('data-parent'));
}
function caCallBack(id, param) {
  var div = document.getElementById(id), data = new URLSearchParams(new FormData(document.forms[0]));
  data.set('__EVENTTARGET', ''); data.set('CallBackId', div.getAttribute('data-callback')); data.set('CallBackParam', param);
  var request = new XMLHttpRequest();
  request.open('POST', location.href);
  request.onload = function () { div.innerHTML = request.responseText; };
  request.send(data);
}
</script>";

        public static void Register(Control control)
        {
            control.Page.ClientScript.RegisterClientScriptBlock(typeof(Script), "ca", Text);
        }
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

        /// <summary>The view's script function a click on a node calls with the node's value and its parent's ("" for a root).</summary>
        public string ClientNodeSelect { get; set; }

        public void ExpandAll()
        {
            foreach (TreeViewNode node in Nodes)
                node.ExpandAll();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Script.Register(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"" + ClientID + "\">");
            renderNodes(writer, Nodes, "", true);
            writer.Write("</div>");
        }

        /// <summary>Whether the node is the selected one or holds it: its branch shows expanded.</summary>
        private bool holdsSelected(TreeViewNode node)
        {
            if (node == SelectedNode)
                return true;
            foreach (TreeViewNode child in node.Nodes)
                if (holdsSelected(child))
                    return true;
            return false;
        }

        private void renderNodes(HtmlTextWriter writer, TreeViewNodeCollection nodes, string parent, bool shown)
        {
            writer.Write("<ul" + (shown ? "" : " style=\"display:none\"") + ">");
            foreach (TreeViewNode node in nodes)
            {
                writer.Write("<li><span style=\"cursor:pointer" + (node == SelectedNode ? ";font-weight:bold" : "") + "\" onclick=\"caNode(this, '" + ClientNodeSelect
                    + "')\" data-value=\"" + HttpUtility.HtmlAttributeEncode(node.Value) + "\" data-parent=\"" + HttpUtility.HtmlAttributeEncode(parent) + "\">");
                if (node.ShowCheckBox)
                    writer.Write("<input type=\"checkbox\"" + (node.Checked ? " checked=\"checked\"" : "") + " /> ");
                writer.Write(HttpUtility.HtmlEncode(node.Text) + "</span>");
                if (node.Nodes.Count > 0)
                    renderNodes(writer, node.Nodes, node.Value, node.Expanded || holdsSelected(node));
                writer.Write("</li>");
            }
            writer.Write("</ul>");
        }
    }

    public class CallBackEventArgs : EventArgs
    {
        public string Parameter { get; set; }
        public HtmlTextWriter Output { get; set; }
    }

    /// <summary>
    /// Renders its child controls in an element whose content caCallBack(ClientID, parameter)
    /// replaces. On such a request the page runs as a postback; when it comes to render its form,
    /// the callback raises Callback instead and answers with only the HTML the handler wrote.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    public class CallBack : WebControl
    {
        public delegate void CallbackEventHandler(object sender, CallBackEventArgs e);

        public event CallbackEventHandler Callback;

        public string AppKey { get; set; }

        public bool IsCallback
        {
            get { return Page.Request.Form["CallBackId"] == UniqueID; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsCallback)
                Page.Form.SetRenderMethodDelegate(renderCallback);
        }

        /// <summary>Rendered in the form's place, so that the controls the handler renders are inside the server form.</summary>
        private void renderCallback(HtmlTextWriter writer, Control form)
        {
            var html = new StringWriter();
            Callback(this, new CallBackEventArgs { Parameter = Page.Request.Form["CallBackParam"], Output = new HtmlTextWriter(html) });
            Page.Response.Clear();
            // A fragment for the script, not a page: it is not sent as text/html.
            Page.Response.ContentType = "text/plain";
            Page.Response.Write(html.ToString());
            Page.Response.End();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Script.Register(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"" + ClientID + "\" data-callback=\"" + UniqueID + "\">");
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }

    /// <summary>Renders the rows of its data source as a table of the named columns.</summary>
    public class Grid : WebControl
    {
        private readonly List<string[]> rows = new List<string[]>();

        public string AppKey { get; set; }
        public object DataSource { get; set; }

        /// <summary>The data source's fields to show, separated by commas.</summary>
        public string Columns { get; set; } = "";

        public override void DataBind()
        {
            string[] columns = Columns.Split(',');
            rows.Clear();
            foreach (object item in DataSource is IListSource ? ((IListSource)DataSource).GetList() : (IEnumerable)DataSource)
                rows.Add(Array.ConvertAll(columns, column => Convert.ToString(DataBinder.Eval(item, column))));
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<table id=\"" + ClientID + "\"><tr><th>" + Columns.Replace(",", "</th><th>") + "</th></tr>");
            foreach (string[] row in rows)
                writer.Write("<tr><td>" + string.Join("</td><td>", Array.ConvertAll(row, HttpUtility.HtmlEncode)) + "</td></tr>");
            writer.Write("</table>");
        }
    }

    public class TabStripTabEventArgs : EventArgs
    {
    }
}
