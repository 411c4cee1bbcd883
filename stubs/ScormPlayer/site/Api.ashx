<%@ WebHandler Language="C#" Class="ScormPlayer.ApiHandler" %>
