<%@ Control Language="C#" AutoEventWireup="false" Inherits="ZalneLix.MPUS.X.UI.UserControls.SAPortalAlias" %>
<%@ Register TagPrefix="ca" Namespace="ZalneLix.MPUS.X.ComponentArt.Web.UI.N35" Assembly="ZalneLix.MPUS.X.ComponentArt.Web.UI.N35" %>
<h3>SA Portal Alias</h3>
<p>Click an alias to share it or not.</p>
<asp:DropDownList ID="_ddlRuleHttpStatus" Visible="false" runat="server" />
<ca:CallBack ID="_pagesCallback" runat="server">
    <asp:PlaceHolder ID="_phPages" runat="server">
        <asp:Panel ID="_pnlError" runat="server">
            <asp:Image ID="_imgInfoError" runat="server" /> <asp:Label ID="_lblErrorMesage" runat="server" />
        </asp:Panel>
        <ca:TreeView ID="_tvTabs" ClientNodeSelect="spaNodeSelect" runat="server" />
    </asp:PlaceHolder>
</ca:CallBack>
<script type="text/javascript">
    function spaNodeSelect(node) {
        caCallBack('<%= _pagesCallback.ClientID %>', 'TREENODE_ID' + node);
    }
</script>
