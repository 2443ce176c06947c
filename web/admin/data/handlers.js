// The upload handlers that the attachment field (AttachmentControl) and the site files screen (SiteFiles) give to
// SWFUpload (swfupload.js beside this file), and on(), with which their scripts start it on the page's load.
function on(target, name, handler) {
    target.addEventListener(name.replace(/^on/, ''), handler, false);
}

function preLoad() {
}

function loadFailed() {
}

function fileQueueError(file, code, message) {
    alert(file.name + ': ' + message);
}

function fileDialogComplete(selected, queued) {
    if (queued > 0) this.startUpload();
}

function uploadProgress(file, loaded, total) {
    var target = document.getElementById(this.customSettings.upload_target);
    target.style.display = '';
    target.innerHTML = file.name + ' ' + Math.round(loaded * 100 / total) + '%';
}

function uploadSuccess(file, serverData) {
    if (this.customSettings.upload_callback) this.customSettings.upload_callback(serverData);
}

function uploadError(file, code, message) {
    alert(file.name + ': ' + message);
}

function uploadComplete(file) {
    document.getElementById(this.customSettings.upload_target).style.display = 'none';
    if (this.customSettings.complete_callback) this.customSettings.complete_callback(file);
}
