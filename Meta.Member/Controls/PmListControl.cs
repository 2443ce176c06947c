/*
 * Lists private messages of the type given by the "t" query-string value (default -1), paged
 * through a sibling Pagination control, and handles per-message actions through an ASP.NET
 * callback. The emitted fun(id,s,b) joins its arguments with '-' and calls back.
 * RaiseCallbackEvent either deletes the message or calls Pm.Get, and echoes the action code to cb,
 * which shows or hides elements for that id.
 */
namespace Meta.Member.Controls
{
    #region Imports

    using System;
    using System.Collections.Generic;
    using System.Web.UI.WebControls;
    using Meta.Controls;
    using Meta.Passport;
    using Meta.Data;

    #endregion

    /// <summary>
    /// 短信列表控件
    /// </summary>
    public class PmListControl : Meta.Controls.MetaDataList, System.Web.UI.ICallbackEventHandler
    {
        #region Method

        /// <summary>
        /// Set by RaiseCallbackEvent and returned by GetCallbackResult in the same callback
        /// request; stays empty when the argument is rejected.
        /// </summary>
        private string ret = "";

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Pagination topage = Parent.FindControl(PageControl) as Pagination;

            int pageIndex = -1;
            int pageSize = -1;
            if (topage != null)
            {
                pageIndex = topage.PageIndex;
                pageSize = topage.PageSize;
            }

            int type = MContext.GetIntFromQueryString("t", -1);

            ObjectSet os = Pm.GetList( type, pageIndex, pageSize);

            if (topage != null)
            {
                topage.TotalData = os.TotalCount;
            }

            this.ItemFormatString = ResourceLoader.Replace(this.ItemFormatString);
            this.DataSource = os.List;
            this.DataBind();
        }

        public string PageControl
        {
            set { this.ViewState["PageControl"] = value; }
            get
            {
                object obj = this.ViewState["PageControl"];
                if (obj != null)
                    return (string)obj;

                return "topage";
            }
        }

        string js = @"
<script type='text/javascript'>
    function fun(id,s,b){ var args=id+'-'+s+'-'+b;[DoCallback];}
    function cb(s,c){ if ( s=='0') document.getElementById('s'+c).style.display='';else if(s=='1') document.getElementById('p'+c).style.display='none'; }
</script>";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The id is passed as the callback context, so cb receives it as c and targets the
            // elements 's'+id or 'p'+id.
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(),
                          "_delpm",
                          js.Replace("[DoCallback]", this.Page.
                          ClientScript.GetCallbackEventReference(this, "args", 
                           "cb", "id")));
        }

        public string GetCallbackResult()
        {
            return ret;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            // Expects "id-action-flag": "42-1-true" deletes message 42 and returns "1", which
            // hides element p42; "42-0-false" calls Pm.Get(42) and returns "0", which shows
            // element s42.
            string[] arr = eventArgument.Split('-');

            if (arr.Length == 3)
            {
                int id = TypeParse.ToInt(arr[0], -1);

                if (id > 0)
                {
                    this.ret = arr[1];

                    if (arr[1] == "1")
                    {
                        Pm.Delete(id);
                    }
                    else
                    {
                        // For any action other than "1", Pm.Get runs only when the flag is "false"
                        // in any letter case, but the action code is echoed either way.
                        if (arr[2].ToLower() == "false")
                        {
                            Pm.Get(id);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
