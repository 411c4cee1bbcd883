<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="UnfinishedSessions" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:GridView ID="gvUnfinishedSessions" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
        CssClass="DataTable" OnPageIndexChanging="gvUnfinishedSessions_PageIndexChanging" />
    <asp:Label ID="lbNoUnfinishedSessions" runat="server" Text="Незаконченных занятий нет." Visible="false" />
</asp:Content>
