<%@ Control Language="C#" Inherits="ZalneLix.MPUS.X.UI.UserControls.Home" %>
<asp:HyperLink ID="_hlnkHome" Text="MPUS-Xtreme" runat="server" />
<asp:Image ID="_image1" runat="server" />
