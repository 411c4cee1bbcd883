<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="LogOut" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>Вы вышли из системы. <a href="Login.aspx">Войти снова</a></p>
</asp:Content>
