<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="FinishedSessions" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:GridView ID="gvFinishedSessions" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
        CssClass="DataTable" OnPageIndexChanging="gvFinishedSessions_PageIndexChanging" />
    <asp:Label ID="lbNoFinishedSessions" runat="server" Text="Законченных занятий нет." Visible="false" />
</asp:Content>
