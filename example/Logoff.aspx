<%@ Page Language="C#" Inherits="DotNetNuke.Framework.LogoffPage" %>
