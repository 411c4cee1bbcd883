<%@ WebService Language="C#" Class="StudySession" %>
