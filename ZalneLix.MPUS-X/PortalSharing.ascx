<%@ Control Language="C#" AutoEventWireup="false" Inherits="ZalneLix.MPUS.X.UI.UserControls.PortalSharing" %>
<%@ Register TagPrefix="ca" Namespace="ZalneLix.MPUS.X.ComponentArt.Web.UI.N35" Assembly="ZalneLix.MPUS.X.ComponentArt.Web.UI.N35" %>
<%@ Register TagPrefix="dnn" Namespace="DotNetNuke.UI.UserControls" Assembly="DotNetNuke" %>
<h3>Portal Sharing</h3>
<ca:TreeView ID="_tvPortals" ClientNodeSelect="psNodeSelect" runat="server" />
<ca:CallBack ID="_psCallback" runat="server">
    <asp:PlaceHolder ID="_phPS" runat="server">
        <asp:Panel ID="pnlPortalInfo" runat="server">
            <p>Portal <asp:Label ID="lbPortalID" runat="server" />: <asp:Label ID="lbPortalName" runat="server" />,
                <asp:Label ID="lbPortalUsers" runat="server" /> users</p>
        </asp:Panel>
        <dnn:LabelControl ID="MessageDnn" Visible="false" runat="server" />
        <asp:Panel ID="pnlSharedAreaList" runat="server">
            <asp:DataList ID="dlSAlist" OnDeleteCommand="btnSharedAreaDelete_Click" runat="server">
                <HeaderTemplate>Shared areas of this portal</HeaderTemplate>
                <ItemTemplate>
                    <%# HttpUtility.HtmlEncode(Eval("Name")) %> (shares its users: <%# Eval("SharePortalUser") %>, gets the area's users: <%# Eval("ShareSAUser") %>)
                    <asp:LinkButton ID="btnSharedAreaDelete" CommandName="Delete" CommandArgument='<%# Eval("SharedAreaID") %>' Text="Remove" runat="server" />
                </ItemTemplate>
            </asp:DataList>
        </asp:Panel>
        <asp:Panel ID="pnlAddShareArea" runat="server">
            <asp:LinkButton ID="cmdAddSharedArea" runat="server" /> <asp:LinkButton ID="cmdBack" Visible="false" runat="server" />
        </asp:Panel>
    </asp:PlaceHolder>
</ca:CallBack>
<script type="text/javascript">
    function psNodeSelect(node) {
        caCallBack('<%= _psCallback.ClientID %>', 'PID' + node);
    }
</script>
