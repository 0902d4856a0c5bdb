<%@ Page Language="C#" Inherits="User_login" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>会员登录</title></head>
<body>
<form id="form1" runat="server">
<p>用户名：<asp:TextBox ID="TxtUserName" runat="server" /></p>
<p>密　码：<asp:TextBox ID="TxtPassword" runat="server" TextMode="Password" /></p>
<p><asp:Button ID="BtnLogin" runat="server" Text="登录" OnClick="BtnLogin_Click" /> <asp:Label ID="LblMessage" runat="server" ForeColor="Red" /></p>
</form>
</body>
</html>
