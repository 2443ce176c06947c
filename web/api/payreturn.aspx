<%@ Page Language="C#" Inherits="Meta.Web.UI.PayReturn" %>
