using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Web.UI;
using System;

[assembly: ComVisible(false)]
[assembly: CLSCompliant(false)]
[assembly: AssemblyVersion("2.3.9.20428")]
[assembly: AssemblyDelaySign(true)]
[assembly: AllowPartiallyTrustedCallers]
[assembly: WebResource("meta.js", "text/javascript")]
[assembly: WebResource("Meta.Controls.NameValueControl.js", "text/javascript")]
[assembly: WebResource("Resource.Control.bmp", "image/bmp")]
[assembly: WebResource("Meta.Controls.Resources.load.js", "text/javascript")]
[assembly: WebResource("Meta.Controls.Resources.mask.js", "text/javascript")]
[assembly: WebResource("Meta.Controls.Resources.menulayer.js", "text/javascript")]
[assembly: WebResource("Meta.Controls.Resources.calendar.js", "text/javascript")]
[assembly: WebResource("Meta.Controls.Resources.validator2.js", "text/javascript")]
