<%@ Control Language="C#" %>
<h2>许可协议</h2>
<input type="checkbox" id="agree" onclick="document.getElementById('btNext').disabled = !this.checked;" /><label for="agree">我同意</label>
