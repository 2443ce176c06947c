// Stand-in for SWFUpload (swfupload.js and its Flash movie), the upload library that the admin's attachment field
// (AttachmentControl) and site files screen (SiteFiles) load from ~/admin/data/swfupload.js; no registry serves it and
// Flash can't run. The build copies it there. Only what those controls and admin/data/handlers.js use: new
// SWFUpload(settings) puts a plain file input in place of the element button_placeholder_id; a file chosen there is
// checked against file_types and file_size_limit (file_queue_error_handler, with SWFUpload's codes: -130 type,
// -110 size), then file_dialog_complete_handler runs, and startUpload posts it as Filedata, with post_params, to
// upload_url, reporting to the upload_progress_, upload_success_ (with the answer), upload_error_ and
// upload_complete_handler. Handlers run with the SWFUpload as this.
function SWFUpload(settings) {
    var self = this, place = document.getElementById(settings.button_placeholder_id);
    this.settings = settings;
    this.customSettings = settings.custom_settings || {};
    this.postParams = settings.post_params || {};
    this.input = document.createElement('input');
    this.input.type = 'file';
    this.input.onchange = function () { self.select(); };
    place.parentNode.replaceChild(this.input, place);
    if (settings.swfupload_preload_handler) settings.swfupload_preload_handler.call(this);
}

SWFUpload.prototype.addPostParam = function (name, value) {
    this.postParams[name] = value;
};

SWFUpload.prototype.select = function () {
    var f = this.input.files[0], s = this.settings;
    if (!f) return;
    this.file = { name: f.name, size: f.size, data: f };
    var types = (s.file_types || '*.*').toLowerCase().split(';'), ext = '*' + (/\.[^.]*$/.exec(f.name.toLowerCase()) || [''])[0];
    var limit = parseInt(s.file_size_limit, 10) || 0, queued = 1;
    if (types.indexOf('*.*') < 0 && types.indexOf(ext) < 0) {
        queued = 0;
        s.file_queue_error_handler.call(this, this.file, -130, ext);
    } else if (limit > 0 && f.size > limit) {
        queued = 0;
        s.file_queue_error_handler.call(this, this.file, -110, f.size + ' > ' + limit);
    }
    s.file_dialog_complete_handler.call(this, 1, queued, queued);
};

SWFUpload.prototype.startUpload = function () {
    var self = this, s = this.settings, file = this.file, form = new FormData(), xhr = new XMLHttpRequest();
    for (var name in this.postParams) form.append(name, this.postParams[name]);
    form.append('Filename', file.name);
    form.append('Filedata', file.data, file.name);
    xhr.upload.onprogress = function (e) { s.upload_progress_handler.call(self, file, e.loaded, e.total); };
    xhr.onload = function () {
        if (xhr.status == 200) s.upload_success_handler.call(self, file, xhr.responseText, true);
        else s.upload_error_handler.call(self, file, -200, xhr.status);
        s.upload_complete_handler.call(self, file);
    };
    xhr.onerror = function () {
        s.upload_error_handler.call(self, file, -220, 'IO error');
        s.upload_complete_handler.call(self, file);
    };
    xhr.open('POST', s.upload_url);
    xhr.send(form);
    this.input.value = '';
};
