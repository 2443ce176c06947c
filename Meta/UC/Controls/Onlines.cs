/*
 * Template control that only sets its skin file. AttachChildControls is empty, so it finds and
 * wires no child controls.
 */
using System.Web;

using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;
using Meta;
using System.Security.Permissions;
using Meta.Web;

namespace Meta.UC.Controls
{
    public class Onlines : BaseTemplateControl
    {
        public Onlines()
        {
            FileUrl = "skins/ucenter/Onlines.ascx";
        }

        protected override void AttachChildControls()
        {
        }
    }
}
