<%@ Page Language="C#" Inherits="adminZ_Mapp_Login" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>管理员登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <table align="center">
            <tr><td>公司编号</td><td><input type="text" id="TxtCoNo" runat="server" /></td></tr>
            <tr><td>管理员帐号</td><td><input type="text" id="TxtAdminId" runat="server" /></td></tr>
            <tr><td>密码</td><td><input type="password" id="TxtPassword" runat="server" /></td></tr>
            <tr><td colspan="2" align="center"><asp:Button ID="ButLogin" runat="server" Text="登录" OnClick="ButLogin_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
