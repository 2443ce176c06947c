/*
 * Step that disables both page buttons; its Next, if called, raises the stored step number by one
 * and reloads the same path through Server.Transfer.
 */
namespace Meta.Install
{
    public class Step2 : Step
    {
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
            InstallPage.StepNum++;
            Page.Server.Transfer(Page.Request.Path);
        }

        public override void Previous()
        {

        }
    }
}
