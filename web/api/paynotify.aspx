<%@ Page Language="C#" Inherits="Meta.Web.UI.PayNotify" %>
