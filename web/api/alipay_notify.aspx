<%@ Page Language="C#" Inherits="Alipay.AlipayNotify" %>
