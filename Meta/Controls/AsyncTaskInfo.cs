/*
 * Shows a live status of background tasks on a page by polling the server through ASP.NET client
 * callbacks. During prerender it registers a script that calls back every DueTime milliseconds. On
 * the server, RaiseCallbackEvent builds HTML from AsyncTaskRuntime.Instance() into the info field,
 * and GetCallbackResult then returns that string. The client handler get_asyntaskinfo writes the
 * returned text into the element whose id is this control's ClientID. InfoStyle picks the form of
 * the text: a task count, a list with progress and elapsed time per task, or one of two images.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

using Meta.Tasking;


namespace Meta.Controls
{
    [ToolboxData("<{0}:AsyncTaskInfo runat=server></{0}:AsyncTaskInfo>")]
    [System.Drawing.ToolboxBitmap(typeof(AsyncTaskInfo), "Resource.Control.bmp")]
    public class AsyncTaskInfo : Label, ICallbackEventHandler
    {
        /// <summary>
        /// Holds the text built by RaiseCallbackEvent until GetCallbackResult returns it, since
        /// ASP.NET calls them in that order for each callback. A style matching none of the
        /// branches leaves it as it was, empty at start.
        /// </summary>
        private string info = "";

        #region 公共属性

        [Bindable(true)]
        [DefaultValue(false)]
        [Category("Appearance")]
        public string ClientOnClick
        {
            get
            {
                object o = ViewState["ClientOnClick"];
                if (o != null)
                {
                    return (string)o;
                }
                return "";
            }
            set
            {
                ViewState["ClientOnClick"] = value;
            }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue(false)]
        public AsyncTaskInfoStyle InfoStyle
        {
            get
            {
                object o = ViewState["InfoStyle"];
                if (o != null)
                {
                    return (AsyncTaskInfoStyle)o;
                }
                return AsyncTaskInfoStyle.Least;
            }
            set
            {
                ViewState["InfoStyle"] = value;
            }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue(false)]
        public long DueTime
        {
            get
            {
                object o = ViewState["DueTime"];
                if (o != null)
                {
                    return (long)o;
                }
                return 1000;
            }
            set
            {
                ViewState["DueTime"] = value;
            }
        }

        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string TaskImageUrl
        {
            get
            {
                object o = ViewState["TaskImageUrl"];
                if (o != null)
                {
                    return (string)o;
                }
                return string.Empty;
            }
            set
            {
                ViewState["TaskImageUrl"] = value;
            }
        }

        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string TaskEmptyImageUrl
        {
            get
            {
                object o = ViewState["TaskEmptyImageUrl"];
                if (o != null)
                {
                    return (string)o;
                }
                return string.Empty;
            }
            set
            {
                ViewState["TaskEmptyImageUrl"] = value;
            }
        }
        #endregion

        #region 事件

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The label gets an onclick and a pointer cursor only when a client handler is set, so
            // a plain status label keeps the default cursor.
            if (!string.IsNullOrEmpty(ClientOnClick))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, ClientOnClick);
                writer.AddStyleAttribute(HtmlTextWriterStyle.Cursor, "pointer");
            }
            base.AddAttributesToRender(writer);

        }
        #endregion

        #region 内部
        /// <summary>
        /// Template whose placeholders [DoCallback], [DueTime] and [id] are replaced in OnPreRender
        /// with the callback call, the interval and the ClientID.
        /// </summary>
        private static string script = @"
<script type ='text/javascript'> 
 function ___asyntask(){     
       [DoCallback]; 
 }
window.setInterval('___asyntask()',[DueTime]);
function get_asyntaskinfo(args,context){
  document.getElementById('[id]').innerHTML=args;
}
</script>";


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // A disabled control registers no script, so the page never polls the server for it.
            if (!Enabled)
            {
                return;
            }
            string key = "___asyntask";
            // The block is registered under one fixed key, so only the first enabled instance on a
            // page emits the script, and its ClientID and DueTime are the ones used.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(key))
            {
                
                // GetCallbackEventReference sends the literal empty string as the argument and
                // names get_asyntaskinfo as the client function that receives the result.
                Page.ClientScript.RegisterClientScriptBlock(
                    GetType(), key,
                    script.Replace("[id]", ClientID)
                    .Replace("[DueTime]", DueTime.ToString())
                    .Replace("[DoCallback]", Page.ClientScript.GetCallbackEventReference(this, "''", "get_asyntaskinfo", null))
                    );
            }
        }
        #region ICallbackEventHandler 成员

        public string GetCallbackResult()
        {
            return info;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            AsyncTaskRuntime at = AsyncTaskRuntime.Instance();
            if (InfoStyle == AsyncTaskInfoStyle.Least)
            {
                info = "有" + at.CurrentTasks.Count + "个任务在执行";
            }
            else if (InfoStyle == AsyncTaskInfoStyle.Detailed)
            {
                info = "<dl><dt>有" + at.CurrentTasks.Count + "个任务在执行</dt>";

                // Enumerates a snapshot copy of the task values rather than the live collection.
                foreach (AsyncTask at2 in new System.Collections.ArrayList(at.CurrentTasks.Values))
                {   
                    TimeSpan ts = DateTime.Now - at2.StartedTime;
                    string usedtime = "";
                    // Hours appear only when nonzero, and once they do, minutes are always
                    // written, even as zero: 1 h 0 m 5 s gives 1时0分5秒, 3 m 2 s gives 3分2秒, and 7 s
                    // gives 7秒.
                    if (ts.Hours > 0)
                    {
                        usedtime = ts.Hours.ToString() + "时";
                    }
                    if (usedtime.Length > 0)
                    {
                        usedtime += ts.Minutes + "分";
                    }
                    else if (ts.Minutes > 0)
                    {
                        usedtime += ts.Minutes + "分";
                    }
                    usedtime += ts.Seconds + "秒";

                    // Each task becomes a dd entry holding its name, the text from TaskProgress()
                    // and the elapsed time, inside the dl opened above.
                    info += "<dd>" + at2.Name + ": " + at2.TaskProgress() + " (用时" + usedtime + ")</dd>";
                }
                info += "</dl>";
            }
            else if (InfoStyle == AsyncTaskInfoStyle.Image)
            {
                if(at.CurrentTasks.Count>0)
                {
                    info = "<img src='" + TaskImageUrl + "' border='0'/>";
                }
                else
                {
                    info = "<img src='" + TaskEmptyImageUrl + "' border='0'/>";
                }
            }
        }
        #endregion
        #endregion
    }
}
