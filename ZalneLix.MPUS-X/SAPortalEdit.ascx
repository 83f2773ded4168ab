<%@ Control Language="C#" AutoEventWireup="false" Inherits="ZalneLix.MPUS.X.UI.UserControls.SAPortalEdit" %>
<%@ Register TagPrefix="ca" Namespace="ZalneLix.MPUS.X.ComponentArt.Web.UI.N35" Assembly="ZalneLix.MPUS.X.ComponentArt.Web.UI.N35" %>
<ca:CallBack ID="_psCallbackCheckboxes" runat="server" />
<div id="rolePanel">
    <h4>Roles shared in the area</h4>
    <asp:DataGrid ID="grdRoles" AutoGenerateColumns="false" runat="server">
        <Columns>
            <asp:TemplateColumn><ItemTemplate><input type="checkbox"<%# Checked(Eval("RoleId").ToString(), true) ? " checked=\"checked\"" : "" %><%# CheckEnable(Eval("RoleId").ToString()) ? "" : " disabled=\"disabled\"" %> onclick="caCallBack('<%# _psCallbackCheckboxes.ClientID %>', 'ROLE<%# Eval("RoleId") %>')" /></ItemTemplate></asp:TemplateColumn>
            <asp:BoundColumn DataField="RoleName" HeaderText="Role" />
            <asp:BoundColumn DataField="Description" HeaderText="Description" />
        </Columns>
    </asp:DataGrid>
</div>
<div id="userInRolePanel">
    <h4>Users in roles shared in the area</h4>
    <asp:DataGrid ID="grdUsersInRole" AutoGenerateColumns="false" runat="server">
        <Columns>
            <asp:TemplateColumn><ItemTemplate><input type="checkbox"<%# CheckedUsersInRole(Eval("RoleId").ToString()) ? " checked=\"checked\"" : "" %><%# CheckEnableUsersInRole(Eval("RoleId").ToString()) ? "" : " disabled=\"disabled\"" %> onclick="caCallBack('<%# _psCallbackCheckboxes.ClientID %>', 'UsersInRole<%# Eval("RoleId") %>')" /></ItemTemplate></asp:TemplateColumn>
            <asp:BoundColumn DataField="RoleName" HeaderText="Role" />
            <asp:BoundColumn DataField="Description" HeaderText="Description" />
        </Columns>
    </asp:DataGrid>
</div>
<h4>Roles whose users are shared</h4>
<asp:DataGrid ID="_grdRolesUSR" AutoGenerateColumns="false" runat="server">
    <Columns>
        <asp:TemplateColumn><ItemTemplate><input type="checkbox"<%# CheckedUSR(Eval("RoleID").ToString()) ? " checked=\"checked\"" : "" %> onclick="caCallBack('<%# _psCallbackCheckboxes.ClientID %>', 'USR<%# Eval("RoleID") %>')" /></ItemTemplate></asp:TemplateColumn>
        <asp:BoundColumn DataField="RoleName" HeaderText="Role" />
        <asp:BoundColumn DataField="Description" HeaderText="Description" />
    </Columns>
</asp:DataGrid>
<h4>Role groups shared in the area</h4>
<asp:DataGrid ID="grdGroup" AutoGenerateColumns="false" runat="server">
    <Columns>
        <asp:TemplateColumn><ItemTemplate><input type="checkbox"<%# CheckedGroup(Eval("RoleGroupID").ToString()) ? " checked=\"checked\"" : "" %><%# CheckEnableGroup(Eval("RoleGroupID").ToString()) ? "" : " disabled=\"disabled\"" %> onclick="caCallBack('<%# _psCallbackCheckboxes.ClientID %>', 'GROUP<%# Eval("RoleGroupID") %>')" /></ItemTemplate></asp:TemplateColumn>
        <asp:BoundColumn DataField="RoleGroupName" HeaderText="Group" />
        <asp:BoundColumn DataField="Description" HeaderText="Description" />
    </Columns>
</asp:DataGrid>
