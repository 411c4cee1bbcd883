<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="LearningResult" %>
<%@ Register TagPrefix="uc" TagName="SessionResult" Src="~/Controls/ucSessionResult.ascx" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Panel ID="plResult" runat="server">
        <uc:SessionResult ID="SessionResult" runat="server" />
    </asp:Panel>
    <a href="SelectProduct.aspx">К списку занятий</a>
</asp:Content>
