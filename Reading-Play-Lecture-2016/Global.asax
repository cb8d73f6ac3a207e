<%@ Application Inherits="Reading_Play_Lecture_2016.MvcApplication" Language="C#" %>
