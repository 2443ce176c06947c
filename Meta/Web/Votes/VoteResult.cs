/*
 * Shows a vote's summary in a skin: it looks up the vote named by the voteId query value and
 * writes its title, begin date and total votes into the skin's two labels.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;
using Meta;

using Meta.Web;

namespace Meta.Web.Votes
{
    public class VoteResult : BaseTemplateControl
    {
        private Label title;
        private Label des;

        public VoteResult()
        {
            base.FileUrl = "skins/modules/VoteResult.ascx";
        }
        protected override void AttachChildControls()
        {
            title = this.FindControl("title") as Label;
            des = this.FindControl("des") as Label;
            int voteId = MContext.Current.GetIntFromQueryString("voteId");
            Vote v = VoteAccess.GetVote(voteId);
            // With no such vote the labels keep the skin's own text.
            if (v != null)
            {
                title.Text = v.Title;
                des.Text = v.BeginDate.ToString() + "开始  总票数:  " + v.TotalVote;
            }
            
        }
    }
}
