<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="Help" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Repeater ID="repDocs" runat="server">
        <HeaderTemplate><ul class="docs"></HeaderTemplate>
        <ItemTemplate><li><a href='Help.aspx?id=<%# Uri.EscapeDataString((string)Eval("Caption")) %>'><%# HttpUtility.HtmlEncode((string)Eval("Caption")) %></a></li></ItemTemplate>
        <FooterTemplate></ul></FooterTemplate>
    </asp:Repeater>
</asp:Content>
