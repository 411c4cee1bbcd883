<%@ WebHandler Language="C#" Class="ScormPlayer.ContentHandler" %>
