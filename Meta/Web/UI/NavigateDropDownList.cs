/*
 * Lists channels for picking, with each name indented by depth. On the first load only, it walks
 * the channel tree from the root (parent -1), and an optional "none" item with value -1 can head
 * the list. A channel is skipped if the "p" permission denies it, if it is index-only, or if it
 * doesn't match ContentType, and its whole subtree is skipped with it. Settings live in ViewState
 * so they survive postbacks. The selection is exposed as an int through SelectedId and Value.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Data;
using Meta.Controls;
using Meta.Passport;

namespace Meta.Web.UI
{
    public class NavigateDropDownList : System.Web.UI.WebControls.DropDownList,IValue
    {
        /// <summary>
        /// Permission code read from the "p" query parameter on every load; when it is below 0,
        /// InsertItem applies no permission filter.
        /// </summary>
        private int p;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            p = MContext.GetIntFromQueryString("p");
            // Items are built only on the first request; on a postback the list's items come back
            // from view state, so building them again would add them twice.
            if (!this.Page.IsPostBack)
            {
                this.DataTextField = "channelname";
                this.DataValueField = "channelid";
                List<Channel> cns = Channels.GetChannels(-1, this.ChannelDisplayStyle);
                InsertItem(cns, "");
                if (InsertNull)
                {
                    // Inserted after the tree is filled so it lands at index 0; its value -1 is
                    // the same value SelectedId returns for an empty selection.
                    this.Items.Insert(0, new ListItem(ResourceLoader.Replace(NoneText), "-1"));
                }
            }
        }
        public string NoneText
        {
            get
            {
                object o = ViewState["NoneText"];
                if (o != null)
                {
                    return (string)o;
                }
                return "noselected";
            }
            set
            {
                this.ViewState["NoneText"] = value;
            }
        }
        public bool InsertNull
        {
            get
            {
                object o = ViewState["InsertNull"];
                return (o != null && (bool)o);
            }
            set
            {
                this.ViewState["InsertNull"] = value;
            }
        }
        public string QueryKey
        {
            get
            {
                object o = ViewState["QueryKey"];
                if (o != null)
                {
                    return (string)o;
                }
                return "t";
            }
            set
            {
                this.ViewState["QueryKey"] = value;
            }
        }
        public bool FromQuery
        {
            get
            {
                object o = ViewState["FromQuery"];
                return (o != null && (bool)o);
            }
            set
            {
                ViewState["FromQuery"] = value;
            }
        }
        /// <summary>
        /// An explicit or cached value wins; otherwise, with FromQuery set, it reads the QueryKey
        /// parameter each time without caching it. Failing that, it takes the content type of the
        /// channel named by "cid" and caches it, or returns -1, which turns the type filter off.
        /// </summary>
        public int ContentType
        {
            get
            {
                object o = ViewState["ContentType"];
                if (o == null)
                {
                    if (FromQuery)
                    {
                        return MContext.GetIntFromQueryString(this.QueryKey);
                    }
                    int cid = MContext.GetIntFromQueryString("cid");
                    Channel c = Channels.GetChannel(cid);
                    if (c != null)
                    {
                        this.ViewState["ContentType"] = c.ContentType;
                        return c.ContentType;
                    }
                    return -1;
                }
                return (int)o;
            }
            set
            {
                this.ViewState["ContentType"] = value;
            }
        }
        public DisplayStyle ChannelDisplayStyle
        {
            get
            {
                object o = this.ViewState["ChannelDisplayStyle"];
                if (o != null)
                {
                    return (DisplayStyle)o;
                }
                return DisplayStyle.Manage;
            }
            set
            {
                this.ViewState["ChannelDisplayStyle"] = value;
            }
        }
        /// <summary>
        /// Recursive depth-first fill where sp is the indent prefix, so a channel two levels below
        /// the root gets six non-breaking spaces before its name. Children are fetched only for
        /// channels that passed the filters above.
        /// </summary>
        private void InsertItem(List<Channel> cns,string sp)
        {
           
            foreach (Channel c in cns)
            {
                if (p > -1 && ! Validator.HasAllow(c.ChannelId, p))
                {
                    continue;
                }
                if (c.OnlyIndex)
                {
                    continue;
                }
                // A channel passes if its own type matches or if Validator.HasType allows the
                // wanted type for it.
                if (this.ContentType != -1 && c.ContentType != this.ContentType && !Validator.HasType(c.ChannelId, this.ContentType))
                {
                    continue;
                }
                this.Items.Add(new ListItem((sp + c.ChannelName), c.ChannelId.ToString()));
                List<Channel> childs = Channels.GetChannels(c.ChannelId, ChannelDisplayStyle);
                if (childs.Count > 0)
                {
                    InsertItem(childs, sp + System.Web.HttpUtility.HtmlDecode("&nbsp;&nbsp;&nbsp;"));
                }
            }
        }
        public int SelectedId
        {
            get
            {
                string s = this.SelectedValue;
                if (!string.IsNullOrEmpty(s))
                {
                    return int.Parse(s);
                }
                return -1;
            }
            set
            {
                this.SelectedValue = value.ToString();
            }
        }


        public void SetParam(object o)
        {
            
        }

        public object Value
        {
            get
            {
                return this.SelectedId;
            }
            set
            {
                this.SelectedId = (int)value;
            }
        }
    }
}
