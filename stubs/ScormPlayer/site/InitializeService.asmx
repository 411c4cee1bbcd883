<%@ WebService Language="C#" Class="ScormPlayer.InitializeService" %>
