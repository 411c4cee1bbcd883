<%@ Control Language="C#" Inherits="Controls_ucUserInfo" %>
<table class="userInfo">
    <tr>
        <td rowspan="3"><asp:Image ID="imPhoto" runat="server" ImageUrl="~/GetUserPhoto.aspx" AlternateText="Фото" /></td>
        <td>ФИО:</td><td><asp:Label ID="lbFIO" runat="server" /></td>
    </tr>
    <tr><td>Номер договора:</td><td><asp:Label ID="lbContractNumber" runat="server" /></td></tr>
    <tr><td>Группа:</td><td><asp:Label ID="lbGroupName" runat="server" /></td></tr>
</table>
