<%@ Control Language="C#" %>
<h2>安装</h2>
<div id="bar"></div>
<div id="msg"></div>
