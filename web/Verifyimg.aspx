<%@ Page Language="C#" Inherits="Article.Admin.VerifyImg" %>
