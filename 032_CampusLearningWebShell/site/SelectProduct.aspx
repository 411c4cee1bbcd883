<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="SelectProduct" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div id="SelectProductContainer" runat="server"></div>
</asp:Content>
