// Reports the page shown to the online-user tracker (track.ashx: Meta.Passport.TrackingHandler), which fills the
// admin's list of users online.
(function () {
    var src = document.currentScript ? document.currentScript.src : '';
    var root = src.substring(0, src.indexOf('WebResource.axd'));
    new Image().src = root + 'track.ashx?url=' + encodeURIComponent(location.href)
        + '&tit=' + encodeURIComponent(document.title) + '&ref=' + encodeURIComponent(document.referrer);
})();
