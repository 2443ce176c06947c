// Menulayer/Helpicon: 元素上发生 event (默认 mouseover) 时在其下方弹出内容层
// ContextMenuPanel: owner 上发生 event (默认 contextmenu) 时在鼠标处显示 ContextMenu 面板
var menulayer = {
    css: '',
    create: function (css) { this.css = css; },
    set: function (id, text, event, callback) {
        var el = document.getElementById(id), css = this.css, layer = null;
        if (!el) return;
        var hover = !event || event == 'mouseover';
        el['on' + (hover ? 'mouseover' : event)] = function () {
            if (!layer) {
                layer = document.createElement('div');
                layer.className = css;
                layer.style.position = 'absolute';
                layer.innerHTML = text;
                document.body.appendChild(layer);
                if (!hover) document.addEventListener('click', function (e) { if (e.target != el) layer.style.display = 'none'; });
            }
            var r = el.getBoundingClientRect();
            layer.style.left = (r.left + window.pageXOffset) + 'px';
            layer.style.top = (r.bottom + window.pageYOffset) + 'px';
            layer.style.display = '';
            if (callback) callback(el, layer);
            return false;
        };
        if (hover) el.onmouseout = function () { if (layer) layer.style.display = 'none'; };
    }
};
var contextmenu = {
    create: function (ownerId, menuId, event, callback, argument) {
        var owner = document.getElementById(ownerId), menu = document.getElementById(menuId);
        if (!owner || !menu) return;
        owner['on' + (event || 'contextmenu')] = function (e) {
            e = e || window.event;
            menu.style.position = 'absolute';
            menu.style.left = e.pageX + 'px';
            menu.style.top = e.pageY + 'px';
            menu.style.display = 'block';
            if (callback) callback(owner, menu, argument);
            return false;
        };
        document.addEventListener('click', function () { menu.style.display = 'none'; });
    }
};
