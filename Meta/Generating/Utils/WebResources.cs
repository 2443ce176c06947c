using System.Web.UI;

[assembly: WebResource("Meta.Generating.Utils.meta.js", "text/javascript")]
