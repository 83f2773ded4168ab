<%@ Page Language="C#" Inherits="DotNetNuke.Framework.DefaultPage" %>
<%@ Register TagPrefix="host" Namespace="DotNetNuke.Framework" Assembly="DotNetNuke" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Portal</title>
    <style>
        .ModuleMessage { padding: 8px; margin: 8px 0; border: 1px solid; }
        .GreenSuccess { color: #060; } .YellowWarning { color: #850; } .RedError { color: #a00; } .BlueInfo { color: #036; }
    </style>
</head>
<body id="Body">
<form id="Form" runat="server">
    <h1><asp:Literal ID="PortalName" runat="server" /></h1>
    <host:NamingPanel ID="dnn" runat="server">
        <asp:Panel ID="SignIn" runat="server">
            <host:NamingPanel ID="Login_DNN" runat="server">
                User name <asp:TextBox ID="txtUsername" runat="server" />
                Password <asp:TextBox ID="txtPassword" TextMode="Password" runat="server" />
                <asp:Button ID="cmdLogin" Text="Sign in" OnClick="cmdLogin_Click" runat="server" />
            </host:NamingPanel>
        </asp:Panel>
        <asp:Panel ID="SignedIn" runat="server">
            Signed in as <asp:Literal ID="UserName" runat="server" /> | <a href="Logoff.aspx">Log off</a>
        </asp:Panel>
    </host:NamingPanel>
    <asp:PlaceHolder ID="ModuleMessages" runat="server" />
    <asp:PlaceHolder ID="ModuleControl" runat="server" />
</form>
</body>
</html>
