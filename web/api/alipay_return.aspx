<%@ Page Language="C#" Inherits="Alipay.AlipayReturn" %>
