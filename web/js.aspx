<%@ Page Language="C#" Inherits="Article.ArticleScriptPage" ContentType="application/x-javascript" %><% JsList("<img src=pic/bullet.gif align=absmiddle>"); %>
