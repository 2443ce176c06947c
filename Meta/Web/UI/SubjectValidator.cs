/*
 * A validator that looks up existing content with a given subject through a client callback and
 * shows the matches in the element "showsubject". RaiseCallbackEvent queries Accessor.GetContents
 * with ContentType and the typed subject, and builds an HTML message in msg. GetCallbackResult
 * returns that message, and the script from GetClientScript writes it into the element and makes
 * it visible.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Data;
using Meta.Web;
using Meta.Generating;
using Meta.Contents;
using Content = Meta.Contents.Content;
using System.Web.UI;

namespace Meta.Web.UI
{
    public class SubjectValidator : CallbackValidator, ICallbackEventHandler
    {
        private string msg = "";

        public string ContentType
        {
            get
            {
                object o = ViewState["ContentType"];
                // The fallback comes from the channel named by the cid query value and is not
                // saved to ViewState, so it is looked up again on every read; an unknown channel
                // gives an empty type.
                if (o == null)
                {
                    int cid = MContext.GetIntFromQueryString("cid");
                    Channel channel = Channels.GetChannel(cid);
                    if (channel != null)
                        return channel.ContentTypeCode;
                    else
                        return "";
                }
                else
                    return (string)o;
            }
            set
            {
                ViewState["ContentType"] = value;
            }
        }

        protected override string GetClientScript()
        {
            return "var e=document.getElementById('showsubject');e.innerHTML=args; e.style.display='';";
        }

        #region ICallbackEventHandler Members

        public string GetCallbackResult()
        {
            return msg;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            List<Content> resultList = Accessor.GetContents(ContentType,eventArgument);
            if (resultList.Count == 0)
            {
                // The subject is HTML-encoded before it goes into the not-found message, because
                // the message is inserted as innerHTML.
                msg = "没有标题为[" + System.Web.HttpUtility.HtmlEncode(eventArgument) + "]的内容!";
                return;
            }

            // Matches are numbered from 1, so two results give lines starting "1:" and "2:"; each
            // line is appended to msg, and the URL, subject and user name are encoded for HTML.
            int i = 1;
            foreach (Content r in resultList)
            {
                msg += i.ToString() + ":<a target='_blank' href='" + System.Web.HttpUtility.HtmlAttributeEncode(r.PageUrl) + "'>" + System.Web.HttpUtility.HtmlEncode(r.Subject) + "</a>(" + r.Dateline + " by " + System.Web.HttpUtility.HtmlEncode(r.UserName) + ")<br/>";
                i++;
            }
        }

        #endregion
    }
}
