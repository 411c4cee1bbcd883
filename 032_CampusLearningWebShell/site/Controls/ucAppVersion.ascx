<%@ Control Language="C#" Inherits="Controls_ucAppVersion" %>
<table class="appVersion">
    <tr><td><asp:Localize ID="Localize1" runat="server" Text="Версия программы" />:</td><td><%= BelroNoVersion %></td></tr>
    <tr><td><asp:Localize ID="Localize2" runat="server" Text="Версии баз данных" />:</td><td></td></tr>
    <tr><td>dbProgressRegister</td><td><%= dbProgressRegisterVersion %></td></tr>
    <tr><td>dbBELRONOResult</td><td><%= dbBELRONOResultVersion %></td></tr>
    <tr><td>dbCatalog</td><td><%= dbCatalogVersion %></td></tr>
</table>
