<%@ Control Language="C#" Inherits="Controls_ucSessionResult" %>
<table class="sessionResult">
    <tr><td>Студент:</td><td><asp:Label ID="lbFIO" runat="server" /></td></tr>
    <tr><td>Код:</td><td><asp:Label ID="lbCode" runat="server" /></td></tr>
    <tr><td>Занятие:</td><td><asp:Label ID="lbProduct" runat="server" /></td></tr>
    <tr><td>Время:</td><td><asp:Label ID="lbTime" runat="server" /></td></tr>
    <tr><td>Оценка:</td><td><asp:Label ID="lbMark" runat="server" /> <asp:Label ID="lbProc" runat="server" /></td></tr>
    <tr id="additionalRow" runat="server" visible="false"><td colspan="2"><asp:Label ID="additionalText" runat="server" /></td></tr>
</table>
