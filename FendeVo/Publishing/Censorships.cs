/*
 * All output comes from the skin file, because this class adds no events, data binding or
 * permission checks of its own, unlike the other publishing controls.
 */
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.UI;

namespace FendeVo.Publishing
{
    /// <summary>
    /// Loads skins/censorships.ascx and wires no child controls.
    /// </summary>
    public class Censorships : BaseTemplateControl
    {
        public Censorships()
        {
            this.FileUrl = "skins/censorships.ascx";
        }

        protected override void AttachChildControls()
        {
        }
        
    }
}
