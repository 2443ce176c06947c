<%@ Control Language="C#" %>
<h2>检测系统环境</h2>
<ul id="checkresult"></ul>
<div id="msg"></div>
