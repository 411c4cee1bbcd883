<%@ Page Language="C#" Inherits="PlayerHost.LoginPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Campus: вход</title></head>
<body>
    <form id="form1" runat="server">
        <p>Пользователь: <asp:TextBox ID="UserName" runat="server" /></p>
        <p>Номер договора: <asp:TextBox ID="ContractNumber" runat="server" /></p>
        <asp:Button ID="LoginButton" runat="server" Text="Войти" OnClick="Login_Click" />
        <asp:Label ID="Error" runat="server" ForeColor="Red" />
    </form>
</body>
</html>
