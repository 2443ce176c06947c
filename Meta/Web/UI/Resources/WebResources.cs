using System.Web.UI;

[assembly: WebResource("Meta.Web.UI.Resources.track.js", "text/javascript")]
[assembly: WebResource("Meta.Web.UI.Resources.dialog.js", "text/javascript")]
[assembly: WebResource("Meta.Resources.modal.js", "text/javascript")]
