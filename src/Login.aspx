<%@ Page Language="C#" CodeFile="Login.aspx.cs" Inherits="Login" %>
<form runat="server">
User <asp:TextBox ID="user" runat="server" />
Password <asp:TextBox ID="password" TextMode="Password" runat="server" />
<asp:Button ID="login" Text="Log in" OnClick="login_Click" runat="server" />
<asp:Label ID="message" runat="server" />
</form>
