/*
 * Final step: both buttons are disabled, the toadmin link in its user control is pointed at the
 * admin login URL, and StepNum is set to 0 so a later visit to the wizard starts again at Step1.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace Meta.Install
{
    public class Step8 : Step
    {
        HyperLink toadmin;
         
        public override bool PreviousEnabled
        {
            get
            {
                return false;
            }
        }

        public override bool NextEnabled
        {
            get
            {
                return false;
            }
        }

        public override void Next()
        {

            
        }

        public override void Previous()
        {

        }
         
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            toadmin = this.FindControl("toadmin") as HyperLink;
            toadmin.NavigateUrl = Urls.GetUrl("adminlogin");
            InstallPage.StepNum = 0;
        }
    }
}
