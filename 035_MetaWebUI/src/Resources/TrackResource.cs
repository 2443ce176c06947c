using System.Web.UI;

[assembly: WebResource("Meta.Web.UI.Resources.track.js", "text/javascript")]
