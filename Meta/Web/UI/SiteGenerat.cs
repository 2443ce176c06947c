/*
 * Starts regeneration of the site's static output through an ASP.NET client callback instead of a
 * postback. The button runs doGenerat in the browser, which packs the checkbox and textbox values
 * into a key=value string and fires the callback. RaiseCallbackEvent parses that string into a
 * Hashtable, and GeneratContents registers one asynchronous task per selected part: contents,
 * channel indexes, specials, side pages and the home page. GetCallbackResult then returns the
 * message kept in retmsg to doMsg, which shows it and re-enables the button. The message reports
 * only that tasks were registered, not that they finished.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Contents;
using Content = Meta.Contents.Content;
using Meta.Controls;
using Meta.Tasking;

namespace Meta.Web.UI
{
    public class SiteGenerat : Meta.Controls.BaseTemplateControl, ICallbackEventHandler
    {
        /// <summary>
        /// gcontent through gindex choose which parts are regenerated. cbtop with txtcount limits
        /// contents, cbsptop with txtspcount limits specials, and cbdate with destart and deend
        /// sets a date range.
        /// </summary>
        CheckBox cbsptop, cbtop, cbdate
            , gcontent, gchannel, gsp, gside, gindex;

        TextBox txtspcount, txtcount;

        DropDownCalendar destart, deend;

        Button btindex;

        /// <summary>
        /// Written by RaiseCallbackEvent and read by GetCallbackResult within the same callback
        /// request, which runs them in that order.
        /// </summary>
        string retmsg = "";
        public SiteGenerat()
        {
            FileUrl = UIUtils.ResolveControlUrl("sitegenerat.ascx");
        }


        protected override void AttachChildControls()
        {
            gcontent = this.FindControl("gcontent") as CheckBox;
            gchannel = this.FindControl("gchannel") as CheckBox;
            gsp = this.FindControl("gsp") as CheckBox;
            gside = this.FindControl("gside") as CheckBox;
            gindex = this.FindControl("gindex") as CheckBox;



            cbsptop = this.FindControl("cbsptop") as CheckBox;
            txtspcount = this.FindControl("txtspcount") as TextBox;

            cbtop = this.FindControl("cbtop") as CheckBox;
            cbdate = this.FindControl("cbdate") as CheckBox;
            txtcount = this.FindControl("txtcount") as TextBox;

            destart = this.FindControl("destart") as DropDownCalendar;
            deend = this.FindControl("deend") as DropDownCalendar;


            btindex = this.FindControl("btindex") as Button;

            // doGenerat returns false, so the click never submits a normal postback; the work goes
            // through the callback only.
            btindex.Attributes.Add("onclick", "return doGenerat();");


        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The key is the type's full name plus "do", so the script is registered once per page
            // even if OnPreRender runs for several instances.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName + "do"))
            {
                // [id] and [DoCallback] are placeholders replaced below. Every key added to flag
                // has to match a key read in GeneratContents.
                string js = @"
<script type ='text/javascript'> 
 function doGenerat(){       
     var flag ='&top='+ document.getElementById('" + cbtop.ClientID + @"').checked;    
     flag +='&count='+ document.getElementById('" + txtcount.ClientID + @"').value;  
     flag +='&stop='+ document.getElementById('" + cbsptop.ClientID + @"').checked;    
     flag +='&scount='+ document.getElementById('" + txtspcount.ClientID + @"').value;    
     flag +='&date='+ document.getElementById('" + cbdate.ClientID + @"').checked;   
     flag +='&start='+ document.getElementById('" + destart.ClientID + @"').value;  
     flag +='&end='+ document.getElementById('" + deend.ClientID + @"').value;  
    flag +='&gcontent='+ document.getElementById('" + gcontent.ClientID + @"').checked;  
    flag +='&gchannel='+ document.getElementById('" + gchannel.ClientID + @"').checked;  
    flag +='&gsp='+ document.getElementById('" + gsp.ClientID + @"').checked;  
    flag +='&gside='+ document.getElementById('" + gside.ClientID + @"').checked;  
    flag +='&gindex='+ document.getElementById('" + gindex.ClientID + @"').checked;  
      document.getElementById('[id]').disabled='disabled';    
     [DoCallback];  
      return false;       
 }
function doMsg(args,context){
    alert(args);
     document.getElementById('[id]').disabled=false;   
}
</script>";
                // GetCallbackEventReference sends the client variable flag as the argument and
                // routes the server's reply to doMsg.
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName + "do"
                      , js.Replace("[id]", btindex.ClientID).Replace("[DoCallback]", Page.ClientScript.GetCallbackEventReference(this, "flag", "doMsg", null)));
            }
        }

        /// <summary>
        /// Each section runs when its key is true or cannot be parsed, because ToBoolean falls back
        /// to true. Example: with gcontent=false and every other part true, four tasks are
        /// registered and the contents task is skipped.
        /// </summary>
        private string GeneratContents(Hashtable args)
        {
            List<Channel> clist = Channels.GetChannels(-1);
            if (TypeParse.ToBoolean(args["gcontent"], true))
            {
                // Example: top=true&count=50 gives 50. An empty count falls back to 20, and
                // top=false gives 0.
                int top = TypeParse.ToBoolean(args["top"], true) ? TypeParse.ToInt(args["count"], 20) : 0;
                DateTime cstart = TypeParse.ToDateTime(args["start"], DateTime.Now.AddDays(-1));
                DateTime cend = TypeParse.ToDateTime(args["end"], DateTime.Now);

                // With the date box unticked, both bounds become DateTime.MinValue before they
                // reach the task. The fallbacks of yesterday and now apply only when the box is
                // ticked but a date does not parse.
                if (!TypeParse.ToBoolean(args["date"], false))
                {
                    cstart = DateTime.MinValue;
                    cend = DateTime.MinValue;
                }

                TaskGeneratContents tgc = new TaskGeneratContents(clist, top, cstart, cend);
                AsyncTaskRuntime.Instance().RegistTask(tgc, base.GetLang("Site", " update", " contents"));
            }
            if (TypeParse.ToBoolean(args["gchannel"], true))
            {
                // The channels are copied one by one because a List<Channel> cannot be passed
                // where a List<IChannel> is expected.
                List<IChannel> iclist = new List<IChannel>();
                foreach (Channel c in clist)
                {
                    iclist.Add(c);
                }
                TaskGeneratCnIndex tgci = new TaskGeneratCnIndex(iclist, true);
                AsyncTaskRuntime.Instance().RegistTask(tgci, base.GetLang("Site", " update", " channels"));

            }
            if (TypeParse.ToBoolean(args["gsp"], true))
            {
                // Specials are read as page 1 of the top-level list (-1). The page size is scount
                // (default 20) when stop is ticked, otherwise 1000.
                int count = TypeParse.ToBoolean(args["stop"], true) ? TypeParse.ToInt(args["scount"], 20) : 1000;

                List<object> speciallist = Specials.GetSpecials(-1, 1, count).List;
                List<IChannel> iclist = new List<IChannel>();
                foreach (Special c in speciallist)
                {
                    iclist.Add(c);
                }
                TaskGeneratCnIndex tgci = new TaskGeneratCnIndex(iclist, true);
                AsyncTaskRuntime.Instance().RegistTask(tgci, base.GetLang("Site", " update", " special"));
            }
            if (TypeParse.ToBoolean(args["gside"], true))
            {
                // Side pages are converted to their Content items, because that is the form the
                // side-contents task takes.
                List<Sidepage> page = Channels.GetSidepages();
                List<Content> list = new List<Content>();
                foreach (Sidepage p in page)
                    list.Add(p.GetContent());

                TaskGeneratSideContents tgsc = new TaskGeneratSideContents(list);
                AsyncTaskRuntime.Instance().RegistTask(tgsc, base.GetLang("Site", " update", " singlepage"));
            }
            if (TypeParse.ToBoolean(args["gindex"], true))
            {
                AsyncTaskRuntime.Instance().RegistTask(new TaskIndexGenerator(), base.GetLang("Site", " update", " home"));
            }

            // The same message is returned whichever parts were selected, even when none were.
            return base.GetLang("Site", " update", " tasks executed");
        }
        #region ICallbackEventHandler 成员

        public string GetCallbackResult()
        {
            return retmsg;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            // eventArgument is the flag string built by doGenerat in the browser.
            Hashtable args = UIUtils.ToArray(eventArgument);
            retmsg = GeneratContents(args);
        }

        #endregion
    }
}
