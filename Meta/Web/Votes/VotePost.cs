/*
 * Handles a vote posted through the query string and writes the outcome text as the literal's
 * output. OnLoad reads the vote id and the selected option string and passes them to DoVote.
 * DoVote first rejects repeat votes using a cookie that lists the ids already voted on. It then
 * increments the chosen counters on the stored vote and saves it through VoteAccess.
 */
using System;
using System.Collections.Generic;
using Meta.Web.Configuration;
using Meta;
using Meta.Web.Common;

namespace Meta.Web.Votes
{
    public class VotePost : System.Web.UI.WebControls.Literal 
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            int id = MContext.Current.GetIntFromQueryString("id");
            string s = MContext.Current.QueryString["s"];
            this.Text = DoVote(id, s);
        }

        public string DoVote(int id, string index)
        {
            if (string.IsNullOrEmpty(index))
                return "error:出错：请选择投票项！";
            System.Web.HttpCookie lcookie = new System.Web.HttpCookie("___FendeVo_Vote");
            System.Web.HttpCookie rcookie = Context.Request.Cookies["___FendeVo_Vote"];
            if (rcookie == null)
            {
                // Ids are stored wrapped in angle brackets, so id 1 is not matched inside "<11>".
                // Voting on 5 after "<3>" stores "<3><5>".
                lcookie.Values.Add("VoteItem", "<" + id + ">");
            }
            else
            {
                string russer = rcookie.Values["VoteItem"].ToString();
                if (russer.IndexOf("<" + id + ">") == -1)
                {
                    lcookie.Values.Add("VoteItem", rcookie.Values["VoteItem"] + "<" + id + ">");
                }
                else
                {
                    return "error:出错：你已投过票！";
                }
            }
            Context.Response.AppendCookie(lcookie);

            Vote vote = VoteAccess.GetVote(id);
            if (vote != null)
            {
                int[] results = vote.Results;
                if (vote.Mode == VoteMode.Radio)
                {
                    int item = Utils.ToInt(index);
                    if (item > -1 && item < results.Length)
                        results[item]++;
                }
                else
                {
                    // Check mode takes a comma-separated list. The set counts each index once and
                    // skips indexes out of range, so "1,3,1" with four options adds one to
                    // results[1] and one to results[3].
                    HashSet<int> chosen = new HashSet<int>();
                    foreach (string part in index.Split(','))
                    {
                        int item = Utils.ToInt(part);
                        if (item > -1 && item < results.Length && chosen.Add(item))
                            results[item]++;
                    }
                }
                vote.Results = results;
                VoteAccess.Access(vote, ObjectAction.Update);
            }

            return "error:感谢您的参与!";
        }

    }
}
