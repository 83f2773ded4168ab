<%@ Control Language="C#" AutoEventWireup="false" Inherits="ZalneLix.MPUS.X.UI.UserControls.MPUSLicense" %>
<h3>MPUS-Xtreme licence</h3>
<p><asp:Literal ID="_litEvaldDaysInUse" runat="server" /></p>
<asp:Panel ID="_pnlBuyLicense" runat="server"><p><asp:HyperLink ID="_hlBuyLicense" Text="Buy a licence" runat="server" /></p></asp:Panel>
<table>
    <tr><td>Licence key</td><td><asp:TextBox ID="_txtLicenseKey" runat="server" /></td></tr>
    <tr><td></td><td><asp:CheckBox ID="_chkOffline" Text="Register offline" runat="server" /></td></tr>
    <tr><td>Offline key</td><td><asp:TextBox ID="_txtLicenseOfflineKey" runat="server" /></td></tr>
    <tr><td>Verify key</td><td><asp:TextBox ID="_txtEnterVerifyKey" runat="server" /></td></tr>
    <tr id="_trRegisterLinkPanel" runat="server"><td colspan="2"><asp:Label ID="_lblRegisterInfo" runat="server" /> <asp:HyperLink ID="_hlRegisterLink" runat="server" /></td></tr>
    <tr id="_trProperLicense" runat="server"><td colspan="2"><asp:Label ID="_lblProperLicense" runat="server" /> <asp:HyperLink ID="_hlProperLicense" runat="server" /></td></tr>
</table>
<asp:Button ID="_btnCheck" Text="Check" runat="server" />
