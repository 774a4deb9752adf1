<%@ Page Language="C#" Inherits="Article.Logout" %>
