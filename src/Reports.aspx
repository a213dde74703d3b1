<%@ Page Language="C#" CodeFile="Reports.aspx.cs" Inherits="Reports" %>
<form runat="server">
<h2><%= GlobalParam.glo_message_Title %></h2>
<asp:TextBox ID="SNlist" TextMode="MultiLine" Rows="15" runat="server" /><br />
<asp:CheckBox ID="Common" Text="Common" Checked="true" runat="server" />
<asp:CheckBox ID="Russia" Text="Russia" runat="server" />
<asp:Button ID="export" Text="Export" OnClick="submit_Click" runat="server" />
<asp:LinkButton ID="lnkOut" Text="Log out" OnClick="lnkOut_Click" runat="server" />
</form>
