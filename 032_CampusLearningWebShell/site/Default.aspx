<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="_Default" %>
<%@ Register TagPrefix="uc" TagName="UserInfo" Src="~/Controls/ucUserInfo.ascx" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:UserInfo ID="UcUserInfo1" runat="server" />
</asp:Content>
