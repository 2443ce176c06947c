// The admin window's dialog (DivDialog, PopDialog): a page shown in a frame over the window; the page closes it
// with parent.hidePopWin().
function showPopWin(url, width, height, returnFunc) {
    hidePopWin();
    var div = document.createElement('div');
    div.id = 'popwin';
    div.style.cssText = 'position:fixed;left:50%;top:60px;z-index:1000;background:#fff;border:1px solid #999;margin-left:-' + Math.round(width / 2) + 'px';
    div.innerHTML = '<div style="text-align:right"><a href="javascript:hidePopWin()">X</a></div>'
        + '<iframe name="popframe" frameborder="0" style="width:' + width + 'px;height:' + height + 'px"></iframe>';
    document.body.appendChild(div);
    div.getElementsByTagName('iframe')[0].src = url;
}

function hidePopWin() {
    var div = document.getElementById('popwin');
    if (div) div.parentNode.removeChild(div);
}
