/*
 * Template control that loads plugin/voteresult.ascx and fills its "title" and "des" labels from
 * the vote whose Id is in the query string. The description line is the vote's date, the localized
 * "Begin" and "Votes" strings, and the total vote count.
 */
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Web.UI;

namespace Meta.Plugin
{
    public class VoteResult : BaseTemplateControl
    {
        private Label title;
        private Label des;

        public VoteResult()
        {
            base.FileUrl = UIUtils.ResolveControlUrl("plugin/voteresult.ascx");
        }

        protected override void AttachChildControls()
        {
            // If the template has no Label with these ids, these fields are null and setting Text
            // below throws whenever a vote is found.
            title = this.FindControl("title") as Label;
            des = this.FindControl("des") as Label;
            int id = MContext.GetIntFromQueryString("Id");
            Vote vote = VoteAccess.GetVote(id);
            if (vote != null)
            {
                title.Text = vote.Subject;
                des.Text = vote.Dateline.ToString()+ResourceLoader.GetString("Begin") + "  " + ResourceLoader.GetString("Votes") + ":  " + vote.TotalVote;
            }
        }
    }
}
