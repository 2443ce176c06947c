/*
 * Looks up existing content with a given subject through an ASP.NET client callback and returns an
 * HTML list of links to their editors. RaiseCallbackEvent builds the text into msg, then
 * GetCallbackResult returns it; the client script writes it into the element with ID "showsubject"
 * and shows that element.
 */
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI;
namespace FendeVo.Controls
{
    public class SubjectValidator : CallbackValidator, ICallbackEventHandler
    {
       
       public string ContentType
       {
           get 
           {
               object val = ViewState["ContentType"];
               if (val != null)
                   return (string)val;
               // Falls back to the "code" query value.
               return MContext.Current.QueryString["code"];
           }
           set { ViewState["ContentType"] = value; }
       }
        string msg = "";
       protected override string GetClientScript()
       {
           return "var e=document.getElementById('showsubject');e.innerHTML=args; e.style.display='';";
       }

        #region ICallbackEventHandler 成员

        public string GetCallbackResult()
        {
            return msg;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            var res = Contents.GetContents(ContentType, eventArgument);

            if (res.Count == 0)
            {
                // An empty result returns a single not-found message instead of the list.
                msg = "没有标题为[" + eventArgument + "]的内容!";
                return;
            }
            int i = 1;
            foreach (var item in res)
            {
                // Entries are numbered from 1, e.g. two hits give lines starting "1:" and "2:",
                // each with date and user name.
                msg += i + ":<a href='" + ResolveUrl(Meta.Urls.FormatUrl("contentedit",item.ContentType, item.ContentId)) + "'>" + item.Subject + "</a>(" + item.Dateline + " by " + item.UserName + ")<br/>";
                i++;
            }

        }
        #endregion
    }
}
