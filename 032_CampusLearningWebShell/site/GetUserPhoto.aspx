<%@ Page Language="C#" Inherits="getUserPhoto" %>
