// Reports the page shown to the online list (track.ashx, Meta.Passport.TrackingHandler) at the site root, found
// from the address this script is served from (WebResource.axd).
(function () {
    var root = '/', s = document.getElementsByTagName('script');
    for (var i = 0; i < s.length; i++) {
        var m = /^(.*\/)WebResource\.axd/i.exec(s[i].getAttribute('src') || '');
        if (m) { root = m[1]; break; }
    }
    new Image().src = root + 'track.ashx?url=' + encodeURIComponent(location.href) + '&tit=' + encodeURIComponent(document.title)
        + '&ref=' + encodeURIComponent(document.referrer) + '&r=' + Math.random();
})();
