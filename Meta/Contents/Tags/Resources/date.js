// Time tag: counts down by the server's clock (now) to date; out is the id of the element that shows
// the time left, or a function called each second with the seconds left and args.
var Timer = {
    parse: function (s) {
        var p = s.split(/[-\/ :]/);
        return new Date(p[0], p[1] - 1, p[2], p[3] || 0, p[4] || 0, p[5] || 0).getTime();
    },
    track: function (now, date, out, args) {
        var offset = Timer.parse(now) - new Date().getTime(), end = Timer.parse(date);
        var tick = function () {
            var s = Math.max(0, Math.floor((end - new Date().getTime() - offset) / 1000));
            if (typeof out == 'function') out(s, args);
            else {
                var e = document.getElementById(out);
                if (e) e.innerHTML = Math.floor(s / 86400) + '天' + Math.floor(s % 86400 / 3600) + '小时' + Math.floor(s % 3600 / 60) + '分' + s % 60 + '秒';
            }
            if (s > 0) setTimeout(tick, 1000);
        };
        tick();
    }
};
