<%@ Page Language="C#" Inherits="Meta.Web.UI.Logout" %>
