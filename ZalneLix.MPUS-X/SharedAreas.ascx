<%@ Control Language="C#" AutoEventWireup="false" Inherits="ZalneLix.MPUS.X.UI.UserControls.SharedAreas" %>
<%@ Register TagPrefix="ca" Namespace="ZalneLix.MPUS.X.ComponentArt.Web.UI.N35" Assembly="ZalneLix.MPUS.X.ComponentArt.Web.UI.N35" %>
<%@ Register TagPrefix="dnn" Namespace="DotNetNuke.UI.UserControls" Assembly="DotNetNuke" %>
<%@ Register TagPrefix="mpus" TagName="SAPortalEdit" Src="SAPortalEdit.ascx" %>
<h3>Shared Areas</h3>
<ca:TreeView ID="_tvAreas" ClientNodeSelect="saNodeSelect" runat="server" />
<ca:CallBack ID="_saCallback" runat="server">
    <asp:PlaceHolder ID="_phSA" runat="server">
        <p>Name <asp:TextBox ID="_txtSAName" runat="server" /> Description <asp:TextBox ID="_txtSADescription" runat="server" /></p>
        <p><asp:LinkButton ID="_cmdCreate" runat="server" />&nbsp;<asp:LinkButton ID="_cmdSave" Visible="false" runat="server" />&nbsp;<asp:LinkButton ID="_cmdDelete" Visible="false" runat="server" /></p>
        <asp:Panel ID="_pnlSA" Visible="false" runat="server">
            <dnn:LabelControl ID="lblSAPortals" Text="Portals in this area" runat="server" />
            <ca:Grid ID="_grdPortals" Columns="Name,SharePortalUser,ShareSAUser" runat="server" />
        </asp:Panel>
        <asp:Panel ID="_pnlPortalInfo" Visible="false" runat="server">
            <p>Portal <asp:Label ID="lbPortalID" runat="server" />: <asp:Label ID="lbPortalName" runat="server" />,
                <asp:Label ID="lbPortalUsers" runat="server" /> users</p>
            <mpus:SAPortalEdit ID="_ctlSAPortalEdit" runat="server" />
        </asp:Panel>
    </asp:PlaceHolder>
</ca:CallBack>
<asp:Label ID="_lblSaWarning" runat="server" />
<script type="text/javascript">
    function saNodeSelect(node, parent) {
        caCallBack('<%= _saCallback.ClientID %>', 'SA_ID' + node + ';PARENT' + (parent || -1));
    }
</script>
