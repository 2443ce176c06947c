/*
 * Renders a voting box as a div from a skin template, showing the first vote that
 * VoteAccess.GetVotes returns. Once the template is loaded, AttachChildControls binds the title,
 * the option list and two buttons, and passes the vote id to the option control. The vote button
 * submits through VoteOption.DoVote and shows a dialog. The result button redirects to a results
 * page for the same vote id.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Web.Configuration;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Common;

namespace Meta.Web.Votes
{
    public class Activote : BaseTemplateControl
    {
        private Label title;
        private VoteOption vote;
        private Button btVote, btResult;

        public Activote()
            : base()
        {
            this.FileUrl = "skins/modules/Activote.ascx";
        }

        protected override HtmlTextWriterTag TagKey
        {
            get{return HtmlTextWriterTag.Div;}
        }

        public string ResultUrl
        {
            get
            {
                object result = this.ViewState["ResultUrl"];
                if (result != null)
                    return (string)result;
                else return "";
            }

            set { this.ViewState["ResultUrl"] = value; }
        }

        protected override void AttachChildControls()
        {
            title = this.FindControl("lbTitle") as Label;
            vote = this.FindControl("vote") as VoteOption;
            btVote = this.FindControl("btVote") as Button;
            btResult = this.FindControl("btResult") as Button;

            List<Vote> list = VoteAccess.GetVotes();
            // With no votes, the click handlers are never attached and VoteId stays unset, so
            // neither button acts.
            if (list.Count > 0)
            {
                Vote v = list[0];
                title.Text = v.Title;
                btVote.Click += new EventHandler(btVote_Click);
                btResult.Click += new EventHandler(btResult_Click);
                vote.VoteId = v.VoteId;
            }
        }

        private void btResult_Click(object sender, EventArgs e)
        {
            string url = "";
            if (!string.IsNullOrEmpty(ResultUrl))
            {
                // ResultUrl is a format string where {0} is the vote id. For example,
                // "~/result.aspx?id={0}" with VoteId 7 becomes "~/result.aspx?id=7", and
                // ResolveUrl then maps the tilde to the application root.
                url = string.Format(ResultUrl, this.vote.VoteId);
                url = ResolveUrl(url);
            }else
            {
                url = Urls.FormatUrl("voteresult", this.vote.VoteId);
            }
            Context.Response.Redirect(url);
        }

        private void btVote_Click(object sender, EventArgs e)
        {
            // msg starts as the success text, and DoVote may replace it by reference before it is
            // shown.
            string msg = MContext.GetString("votesuccess");
            this.vote.DoVote(ref msg);
            Meta.Web.Messages.ShowDialog (msg );
        }
    }
}
