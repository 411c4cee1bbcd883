<%@ Control Language="C#" Inherits="Controls_ucErrorMessage" %>
<div class="error">
    <asp:Image ID="Image1" runat="server" ImageUrl="~/images/error.gif" AlternateText="!" />
    <asp:Label ID="lbError" runat="server" CssClass="errorText" />
</div>
