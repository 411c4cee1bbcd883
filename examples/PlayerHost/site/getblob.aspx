<%@ Page Language="C#" Inherits="PlayerHost.BlobPage" %>
