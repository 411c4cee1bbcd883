<%@ Page Language="C#" Inherits="getblob" %>
