<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="LearningProduct" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Label ID="lbAuditoriumTypeName" runat="server" CssClass="auditorium" />
    <div id="LearningProductContainer" runat="server"></div>
</asp:Content>
