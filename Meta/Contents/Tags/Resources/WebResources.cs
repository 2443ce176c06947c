using System.Web.UI;

[assembly: WebResource("Meta.Contents.Tags.Resources.popad.js", "text/javascript")]
[assembly: WebResource("Meta.Contents.Tags.Resources.date.js", "text/javascript")]
