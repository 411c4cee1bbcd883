<%@ Control Language="C#" Inherits="Campus.Learning.Web.Shell.Controls.ucLogin" %>
<table class="login">
    <tr><td>Номер договора</td><td><asp:TextBox ID="txtLogin" runat="server" /></td></tr>
    <tr><td>Пароль</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
    <tr id="trLastName" runat="server">
        <td>Фамилия, группа</td>
        <td><asp:TextBox ID="txtLastName" runat="server" /> <asp:TextBox ID="txtStudyGroup" runat="server" /></td>
    </tr>
    <tr><td></td><td><asp:Button ID="btLogin" runat="server" Text="Войти" OnClick="btLogin_Click" /></td></tr>
</table>
<asp:GridView ID="gvContracts" runat="server" AutoGenerateColumns="false" Visible="false" CssClass="DataTable"
    OnSelectedIndexChanged="gvContracts_SelectedIndexChanged">
    <Columns>
        <asp:CommandField ShowSelectButton="true" SelectText="Выбрать" />
        <asp:BoundField DataField="ContractNumber" HeaderText="Договор" />
        <asp:BoundField DataField="FullName" HeaderText="ФИО" />
        <asp:BoundField DataField="StudyGroup" HeaderText="Группа" />
    </Columns>
</asp:GridView>
