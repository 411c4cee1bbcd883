<%@ Page Language="C#" Inherits="PlayerHost.PlayerPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Campus: занятие</title>
    <script type="text/javascript" src="jquery/jquery.min.js"></script>
    <script type="text/javascript" src="jquery/jquery-ui.js"></script>
    <script type="text/javascript" src="scripts/multipleProduct.js"></script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:ScriptManager ID="ScriptManager" runat="server" EnablePartialRendering="false" />
        <p><a href="Default.aspx">Занятия</a></p>
        <asp:PlaceHolder ID="Content" runat="server" />
    </form>
</body>
</html>
