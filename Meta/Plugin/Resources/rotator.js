// Image rotator of the rotator tags: Init(width, height, element id, [index class, current index class]),
// add(title, image, link) once per slide, play() shows the slides in turn every 4 seconds with numbered index links.
var ImageRotator = {
    Init: function (w, h, id, cls) {
        var box = document.getElementById(id);
        if (!box) { document.write('<div id="' + id + '"></div>'); box = document.getElementById(id); }
        var ro = { items: [], index: 0, cls: cls || [] }, link, img, text, nav;
        ro.add = function (title, src, url) { ro.items.push({ title: title, src: src, url: url }); };
        ro.show = function (i) {
            var it = ro.items[i];
            ro.index = i;
            link.href = it.url || '#';
            img.src = it.src;
            img.alt = img.title = it.title;
            text.innerHTML = '';
            text.appendChild(document.createTextNode(it.title));
            for (var k = 0; k < nav.childNodes.length; k++) nav.childNodes[k].className = ro.cls[k == i ? 1 : 0] || '';
        };
        ro.play = function () {
            if (!box || ro.items.length == 0) return;
            link = document.createElement('a');
            img = document.createElement('img');
            img.width = w;
            img.height = h;
            img.style.border = '0';
            text = document.createElement('div');
            nav = document.createElement('div');
            link.appendChild(img);
            box.appendChild(link);
            box.appendChild(text);
            box.appendChild(nav);
            for (var i = 0; i < ro.items.length; i++) {
                var a = document.createElement('a');
                a.href = 'javascript:void(0)';
                a.innerHTML = String(i + 1);
                a.onclick = (function (n) { return function () { ro.show(n); }; })(i);
                nav.appendChild(a);
            }
            ro.show(0);
            setInterval(function () { ro.show((ro.index + 1) % ro.items.length); }, 4000);
        };
        return ro;
    }
};
