<%@ Application Language="C#" Inherits="PlayerHost.Global" %>
