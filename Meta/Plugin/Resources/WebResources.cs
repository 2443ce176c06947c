using System.Web.UI;

[assembly: WebResource("Meta.Plugin.Resources.rotator.js", "text/javascript")]
