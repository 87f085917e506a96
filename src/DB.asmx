<%@ WebService Language="C#" Class="DB" %>
