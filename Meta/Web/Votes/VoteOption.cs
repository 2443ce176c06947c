/*
 * Shows the options of one vote and records a ballot. A Check-mode vote gets a checkbox list; any
 * other mode gets a radio list. DoVote builds the list if needed, rejects an empty selection, and
 * uses a cookie of voted ids to refuse a repeat vote from the same browser. It then adds one to
 * the count of each selected option and saves the vote through VoteAccess.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;

namespace Meta.Web.Votes
{
    public class VoteOption : WebControl,INamingContainer
    {
        /// <summary>
        /// Holds the CheckBoxList or RadioButtonList built in CreateChildControls; it stays null
        /// until then, and also when no vote is found.
        /// </summary>
        WebControl control;

        public RepeatLayout RepeatLayout
        {
            get
            {
                object  o = ViewState["RepeatLayout"];
                if (o != null) return (RepeatLayout) o;
                return RepeatLayout.Table;
            }
            set
            {
                ViewState["RepeatLayout"] = value;
            }
        }

        public int VoteId 
        {
            get 
            {
                object  o = ViewState["voteid"];
                if (o != null) return (int) o;
                // Returns -1 when no id has been set.
                return -1;
            }
            set
            {
                ViewState["voteid"] = value;
            }
        }

        protected override void CreateChildControls()
        {
            Vote v = VoteAccess.GetVote(this.VoteId);
            if (v != null)
            {
                ListItemCollection li ;
                if (v.Mode == VoteMode.Check)
                {
                    this.control = new CheckBoxList();
                    ((CheckBoxList)control).RepeatLayout = this.RepeatLayout;
                    li = ((CheckBoxList)control).Items;
                }
                else
                {
                    this.control = new RadioButtonList();
                    ((RadioButtonList)control).RepeatLayout = this.RepeatLayout;
                    li = ((RadioButtonList)control).Items;
                }
                for (int i = 0; i < v.Contents.Length; i++)
                {
                    // Each item's value is its index, so the third option gets value 2, and the
                    // item's position lines up with the same slot in Results.
                    li.Add(new ListItem(v.Contents[i], i.ToString()));
                }
                this.Controls.Add(this.control);
            }
        }
        //cookie - voteitem
        public bool DoVote(ref string message)
        {       
            // DoVote can run before child controls are built, so it builds them here to have the
            // list to read.
            if (control == null)
            {
                this.CreateChildControls();
            }
            ListItemCollection items = null;
            int selectedIndex=1;
            if (control.GetType() == typeof(CheckBoxList))
            {
                CheckBoxList cbl = (CheckBoxList)control;
                selectedIndex = cbl.SelectedIndex;
                items = cbl.Items;
            }
            else
            {
                RadioButtonList rbl = (RadioButtonList)control;
                selectedIndex=rbl.SelectedIndex;
                items = rbl.Items;
            }
            // SelectedIndex is -1 when nothing is chosen; for a checkbox list it is the first
            // checked item, so any checked box passes.
            if (selectedIndex == -1)
            {
                message="出错：请选择投票项！";
                return false;
            }
            // A new cookie is written in place of the browser's; it carries the earlier VoteItem
            // list plus this id.
            HttpCookie newcookie = new HttpCookie("___FendeVo_Vote");
            
            HttpCookie vote = this.Context.Request.Cookies["___FendeVo_Vote"];
            if (vote == null)
            {                
                newcookie .Values.Add("VoteItem","<" + this.VoteId+">");
            }
            else
            {
                string temp =vote.Values["VoteItem"].ToString() ;
                // Ids are wrapped in angle brackets so that 1 does not match inside 12; after
                // votes on 3 and 12 the value is <3><12>.
                if (temp.IndexOf("<" + this.VoteId + ">") == -1)
                {
                    newcookie.Values.Add("VoteItem", vote.Values["VoteItem"]+ "<" + this.VoteId+">"  );
                }
                else
                {
                    message="出错：你已投过票！";
                    return false;
                }
            }
            // The cookie is added to the response before the counts are saved.
            this.Context.Response.AppendCookie(newcookie);
            Vote v = VoteAccess.GetVote(this.VoteId);
            if (v != null)
            {
                int[] results= v.Results ;
                // Results and items are matched by index, and each selected item adds one; for
                // example, Results {4,2,0} with item 1 selected become {4,3,0}.
                for (int i = 0; i < results.Length ; i++)
                {
                    if (items[i].Selected)
                    {
                        results[i]++;
                    }
                }
                v.Results = results;
                // Saving also clears this vote's cache entry, so the next read shows the new
                // counts.
                VoteAccess.Access(v, Meta.Web.Common.ObjectAction.Update );
            }
            return true;
        }
    }
}
