<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="Campus.Learning.Web.Shell.IUPRequired" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p><asp:Localize runat="server" Text="<%$ Resources:rsMessages, IUPReqMessage %>" /></p>
    <a href="<%= GetIUPLink() %>"><asp:Localize runat="server" Text="<%$ Resources:rsMessages, IUPLink %>" /></a>
</asp:Content>
