/*
 * Opening step: Previous is disabled, and Next raises the stored step number by one and transfers
 * to the same page to show step 2.
 */
namespace Meta.Install
{
    public class Step1 : Step
    {
        public override bool PreviousEnabled
        {
            get
            {
                return false;
            }
        }

        public override void Next()
        {
            InstallPage.StepNum++;
            Page.Server.Transfer(Page.Request.Path);
        }

        public override void Previous()
        {

        }
    }
}
