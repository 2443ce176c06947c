// Win tag: a floating window at the bottom right of the page; min shows or hides its content con, clo closes it.
var popAD = {
    init: function (win, min, clo, con) {
        var w = document.getElementById(win), m = document.getElementById(min);
        var c = document.getElementById(clo), b = document.getElementById(con);
        if (!w) return;
        w.style.position = 'fixed';
        w.style.right = '0';
        w.style.bottom = '0';
        w.style.display = '';
        if (m && b) m.onclick = function () { b.style.display = b.style.display == 'none' ? '' : 'none'; };
        if (c) c.onclick = function () { w.style.display = 'none'; };
    }
};
