// DropDownCalendar: 获得焦点时改为浏览器的日期输入框 (值为 yyyy-MM-dd), 限定在 min 与 max 之间
function show_cele_date(el, min, max) {
    if (el.type != 'date') {
        el.type = 'date';
        el.min = min;
        el.max = max;
    }
}
