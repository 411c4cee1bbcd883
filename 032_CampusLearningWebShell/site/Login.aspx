<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="Login" %>
<%@ Register TagPrefix="uc" TagName="Login" Src="~/Controls/ucLogin.ascx" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:Login ID="LoginControl" runat="server" />
    <asp:Label ID="lbLoginError" runat="server" CssClass="errorText" />
</asp:Content>
