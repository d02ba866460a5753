<%@ Application Inherits="asp.net.MvcApplication" Language="C#" %>
