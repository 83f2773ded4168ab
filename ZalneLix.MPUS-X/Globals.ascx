<%@ Control Language="C#" AutoEventWireup="false" Inherits="ZalneLix.MPUS.X.UI.UserControls.Globals" %>
<h3>Globals</h3>
<asp:RadioButtonList ID="_rblConfiguration" RepeatDirection="Horizontal" runat="server">
    <asp:ListItem Value="Standard">Standard</asp:ListItem>
    <asp:ListItem Value="SSO">Single sign-on (SSO)</asp:ListItem>
</asp:RadioButtonList>
<p><asp:CheckBox ID="_chkWebconfigBackup" Text="Back up web.config first" runat="server" /></p>
<p><asp:Button ID="_cmdEnableMPUS" runat="server" /></p>
<p><asp:Button ID="_btnSwitchSSOStandard" runat="server" /> <asp:Label ID="_lblswitchSSOStandardWarning" runat="server" /></p>
<p><asp:Button ID="_btnEnableDisableLinkClickHandler" runat="server" /> <asp:Label ID="_lblEnableDisableLinkClickWarning" runat="server" /></p>
<p><asp:Button ID="_btnEnableDisableProfileListSharing" runat="server" /> <asp:Label ID="_lblEnableDisableProfileListSharingWarning" runat="server" /></p>
<asp:LinkButton ID="_cmdSave" runat="server" />
