<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="BelroNoVersion" %>
<%@ Register TagPrefix="uc" TagName="AppVersion" Src="~/Controls/ucAppVersion.ascx" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:AppVersion ID="AppVersionControl" runat="server" />
</asp:Content>
