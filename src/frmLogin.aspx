<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmLogin.aspx.cs" Inherits="frmLogin" %>
<!DOCTYPE html>
<html>
<head><title>Sign In</title></head>
<body>
    <form id="form1" runat="server">
        User Name <asp:TextBox ID="txtUserName" runat="server" /><br />
        Password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /><br />
        <asp:Button ID="btnLogin" runat="server" Text="Sign In" OnClick="btnLogin_Click" />
        <asp:Label ID="lblMsg" runat="server" ForeColor="Red" />
    </form>
</body>
</html>
