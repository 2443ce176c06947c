// The admin window's message and confirmation boxes (DivDialog.ShowDialog, RegistDialog, RegistPostBackConfirm).
function showmodal(title, msg, width, height) {
    alert(title + '\n' + msg);
}

// After confirmation, posts back as the control named target in whichever frame holds it.
function showconfirm(msg, target) {
    if (!confirm(msg)) return;
    var wins = [window];
    for (var i = 0; i < frames.length; i++) wins.push(frames[i]);
    for (var j = 0; j < wins.length; j++) {
        try {
            var form = wins[j].document.forms[0];
            if (form && form.innerHTML.indexOf(target) >= 0) {
                form.__EVENTTARGET ? wins[j].__doPostBack(target, '') : wins[j].document.getElementsByName(target)[0].click();
                return;
            }
        } catch (e) { }
    }
}
