<%@ Application Inherits="ActivityManage.MvcApplication" Language="C#" %>
