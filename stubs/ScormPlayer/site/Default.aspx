<%@ Page Language="C#" Inherits="ScormPlayer.PlayerPage" %>
