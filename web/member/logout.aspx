<%@ Page Language="C#" Inherits="Meta.Member.Logout" %>
