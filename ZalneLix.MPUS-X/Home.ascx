<%@ Control Language="C#" AutoEventWireup="false" Inherits="ZalneLix.MPUS.X.UI.UserControls.Home" %>
<h3>MPUS-Xtreme</h3>
<p>Shares users, roles, role groups, memberships and profile lists between the portals of this
installation through shared areas, with single sign-on across their aliases.</p>
<p><asp:Image ID="_image1" Visible="false" runat="server" /><asp:HyperLink ID="_hlnkHome" Text="MPUS-Xtreme" runat="server" /></p>
