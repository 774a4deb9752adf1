<%@ Page Language="C#" Inherits="Article.TempTrans" %><% Trans("index"); %>
