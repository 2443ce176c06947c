/*
 * Template tag that writes HTML for up to count votes from the cached full list. Each vote gets a
 * div holding a checkbox or radio input per option and a vote button. The registered script
 * collects the positions of the checked inputs in a group and posts them with the vote id through
 * the Ajax helper.
 */
using System.Collections.Generic;
using Meta.Portal.Tags ;

namespace Meta.Web.Votes
{
    public class VoteTag : Tag 
    {
        /// <summary>
        /// Checked positions are joined with commas; for example, options 0 and 2 checked on vote 5
        /// post id=5&amp;s=0,2.
        /// </summary>
        private string script =
@"
<script type='text/javascript'>
function __dovote(id,vid)
{  
     var v='';      
     var e= window.document.getElementsByName(id);  
     
     for( i=0;i<e.length;i++)
    { 
      if ( e[i].checked){          
          if( v.length>0)
               v+=',';
          v += i;
      }            
    }   
   
   ___AjaxPostData('/utility/vote.aspx?id='+vid+'&s='+v,'',null);
}

</script>
";
        public VoteTag(string expression) : base(expression) { }
        public VoteTag(string att, string par) : base(att, par) { }
        public override string ToHtmlText()
        {
            int count = this.Attributes.GetInt("count");
            string tagid=this.Attributes["tagid"];
            // The rd value defaults to 1, which adds a line break after each option; any other
            // value keeps the options on one line.
            int rd = this.Attributes.GetInt("rd", 1);
            List < Vote >  votes = VoteAccess.GetVotes();
            string result = "" ;
            int k = 1;
            foreach (Vote v in votes)
            {
                // Div ids are tagid_k and input group names are tagid followed by k, with k
                // counting from 1. With tagid v, the second vote's group is v2 and its third
                // input's id is v2_2.
                result += "<div id='"+tagid+"_"+ k +"'>"  ;
                int j =0;
                foreach ( string s in v.Contents )
                {
                    if (v.Mode == VoteMode.Check)
                    {
                        result += "<input id='"+ tagid+ k.ToString() +"_" + j  +             
                        "' type='checkbox' name='" + tagid + k +
                        "' value='"
                        +s 
                        +"' /><label for='" + tagid + k.ToString() + "_" + j + "'>"
                        +s
                        +"</label>";    
                    }
                    else
                    {
                        result += "<input id='" + tagid + k.ToString() + "_" + j +
                        "' type='radio'  name='" + tagid + k +
                        "' value='"
                        + s
                        + "' /><label for='" + tagid + k .ToString () + "_" + j + "'>"
                        + s
                        + "</label>"; 
                    }
                    j++;
                    if (rd == 1)
                    {
                        result += "<br/>";
                    }
                }                
                // The button passes the group name and vote id, which the script uses to find the
                // inputs and build its request.
                result += " <input type=\"button\" value=\"投票\" onclick=\"__dovote('"+tagid+ k.ToString() +"',"+v.VoteId +")\" />";
                result += "</div>";
                k++;
                // The check comes after the increment, so at most count votes are written; a count
                // of 0 or less still writes one.
                if (k > count) break;
            }
            this.Template.Script.RegisterAjaxMethod(true);
            // The Ajax support and the __dovote script are registered once the HTML is built, so
            // the button's handler exists on the page.
            this.Template.Script.RegisterScript("__dovote",script );
            return result;
        }
    }
}
