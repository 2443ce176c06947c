// SubmitWait: 提交表单时以半透明层遮住页面, 等待服务器响应
function waiting() {
    var mask = document.createElement('div');
    mask.style.cssText = 'position:fixed;left:0;top:0;width:100%;height:100%;background:#fff;opacity:0.5;cursor:wait;z-index:9999';
    document.body.appendChild(mask);
    return true;
}
