<%@ Control Language="C#" AutoEventWireup="false" Inherits="ZalneLix.MPUS.X.UI.UserControls.PortalSharingWizard" %>
<h3>Add a shared area to <asp:Label ID="_lblPortalName" runat="server" /></h3>
<p>Shared area <asp:DropDownList ID="_ddlSharedAreas" runat="server" /></p>
<p><asp:CheckBox ID="_chkSharePortalUser" Text="Share this portal's users into the area" runat="server" /></p>
<p><asp:CheckBox ID="_chkShareSAUser" Text="Share the area's users into this portal" runat="server" /></p>
<p><asp:LinkButton ID="_cmdFinish" Text="Finish" runat="server" /> <asp:LinkButton ID="_cmdCancel" Text="Cancel" runat="server" /></p>
