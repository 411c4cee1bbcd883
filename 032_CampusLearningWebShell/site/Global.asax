<%@ Application Language="C#" Inherits="Campus.Learning.Web.Shell.Global" %>
