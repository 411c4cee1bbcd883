<%@ Page Language="C#" Inherits="admin_Default" %>
<%@ Register TagPrefix="uc" TagName="ErrorMessage" Src="~/Controls/ucErrorMessage.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Администрирование</title>
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:ErrorMessage ID="ErrorMessage" runat="server" />
        <div id="dvLogin" runat="server">
            Логин: <asp:TextBox ID="txtLogin" runat="server" />
            Пароль: <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
            <asp:Button ID="btLogin" runat="server" Text="Войти" OnClick="btLogin_Click" />
        </div>
        <div id="dvConfig" runat="server" visible="false">
            FTP сервер: <asp:TextBox ID="txtFTPServer" runat="server" Columns="60" /><br />
            FTP логин: <asp:TextBox ID="txtFTPLogin" runat="server" /><br />
            FTP пароль: <asp:TextBox ID="txtFTPPassword" runat="server" /><br />
            dbProgressRegister: <asp:TextBox ID="txtdbProgressRegister" runat="server" Columns="100" /><br />
            dbCatalog: <asp:TextBox ID="txtdbCatalog" runat="server" Columns="100" /><br />
            dbBELRONOResult: <asp:TextBox ID="txtdbBELRONOResult" runat="server" Columns="100" /><br />
            dbScormPlayer: <asp:TextBox ID="txtdbScormPlayer" runat="server" Columns="100" /><br />
            <asp:Button ID="btSave" runat="server" Text="Сохранить" OnClick="btSave_Click" />
        </div>
    </form>
</body>
</html>
