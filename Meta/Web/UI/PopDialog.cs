/*
 * Image that opens a popup dialog page when clicked, used for search. Size and page URL are kept
 * in view state with defaults of 300×120 and about:blank. OnPreRender fills in a built-in search
 * icon if no image is set and registers the shared dialog script. It then formats and resolves the
 * page URL, optionally adds the client id of a target control as "c", and writes the onclick that
 * opens the dialog.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;

using Meta;
using Meta.Contents;
using System.Security;

namespace Meta.Web.UI
{
    /// <summary>
    /// 弹出对话框（搜索)
    /// </summary>
    public class PopDialog : Image
    {
       
        /// <summary>
        /// 设置或返回Dialog页高度
        /// </summary>
        public int DlgHeight
        {
            get
            {
                object s = ViewState["DlgHeight"];
                if (s != null)
                {
                    return (int)s;
                }
                return 120;
            }
            set
            {
                ViewState["DlgHeight"] = value;
            }
        }

        /// <summary>
        /// 设置或返回Dialog页宽度
        /// </summary>
        public int DlgWidth
        {
            get
            {
                object s = ViewState["DlgWidth"];
                if (s != null)
                {
                    return (int)s;
                }
                return 300;
            }
            set
            {
                ViewState["DlgWidth"] = value;
            }
        }

        /// <summary>
        /// 设置或返回Dialog显示的页面
        /// </summary>
        public string DlgPageUrl
        {
            get
            {
                object s = ViewState["DlgPageUrl"];
                if (s != null)
                {
                    return (string)s;
                }
                return "about:blank";
            }
            set
            {
                ViewState["DlgPageUrl"] = value;
            }
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // With no ImageUrl set, the embedded "search.png" resource is served instead.
            if (string.IsNullOrEmpty(this.ImageUrl))
            {
                ImageUrl = ResourceLoader.GetWebResourceUrl(typeof(PopDialog),  "Meta.Web.UI.Resources.search.png");
            }

            DivDialog.RegistDialogScript(Page);
            string url = DlgPageUrl;
            url = Locations.Fomat(url);

            // Relative URLs such as "~/search.aspx" are resolved against this control. Absolute
            // ones are used as they are.
            if (!StringHelper.IsAbsoluteUrl(url))
            {
                url = ResolveUrl(url);
            }

            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName))
            {
                string id = "";
                // ValueControl is looked up among the parent's controls. If found, its client id
                // is added as "c": "find.aspx" becomes "find.aspx?c=<id>" and "find.aspx?t=1"
                // becomes "find.aspx?t=1&c=<id>".
                if (!string.IsNullOrEmpty(ValueControl))
                {
                    Control c = Parent.FindControl(ValueControl);
                    if (c != null)
                    {
                        id = c.ClientID;
                        if (url.IndexOf("?") > 0)
                        {
                            url += "&c=" + id;
                        }
                        else
                        {
                            url += "?c=" + id;
                        }
                    }
                }
             
            }
            Attributes.Add("onclick", DivDialog.GetDialogScript(url, DlgWidth, DlgHeight));
        }




        /// <summary>
        /// Server ID of the control the dialog page should receive as "c". An empty string adds
        /// nothing.
        /// </summary>
        public string ValueControl
        {
            get
            {
                object s = ViewState["ValueControl"];
                if (s != null)
                {
                    return (string)s;
                }
                return "";
            }
            set
            {
                ViewState["ValueControl"] = value;
            }
        }
    }
}
