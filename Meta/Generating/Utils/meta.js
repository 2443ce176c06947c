// Client side of the template tags' callbacks to tag.ashx (Meta.Generating.Script, MetahodTag, DynamicTag).
// The answer goes into element (an id or an element); "lormetia_fun:code" runs code instead,
// and "#lormetia_fun#code" after the content runs code once the content is in place.
function ___Callback(url, data, element) {
    var xhr = new XMLHttpRequest();
    xhr.open('POST', url, true);
    xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    xhr.onreadystatechange = function () {
        if (xhr.readyState != 4 || xhr.status != 200) return;
        var text = xhr.responseText.replace(/^\s+|\s+$/g, '');
        if (text.indexOf('lormetia_fun:') == 0) {
            eval(text.substring(13));
            return;
        }
        var parts = text.split('#lormetia_fun#');
        var e = typeof element == 'string' ? document.getElementById(element) : element;
        if (e) e.innerHTML = parts[0];
        if (parts.length > 1) eval(parts[1]);
    };
    xhr.send(data);
}

// A value of the page's query string.
function ___GetQuery(name) {
    var m = new RegExp('[?&]' + name + '=([^&]*)', 'i').exec(window.location.search);
    return m ? decodeURIComponent(m[1]) : '';
}
