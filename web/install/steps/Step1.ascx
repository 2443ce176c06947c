<%@ Control Language="C#" %>
<h2>欢迎安装</h2>
