/*
 * Drop-down of the channel tree for a content type, filled once on the first load. Channels are
 * added depth-first, indented by two non-breaking spaces per level. Only channels whose Display
 * equals Visible are added, so a hidden channel hides its whole branch. An optional none item with
 * value -1 goes first. The selection is read as an integer id through SelectedId, which backs the
 * IValue Value.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using System.Collections.Generic;
using Meta.Portal.Channels;

namespace FendeVo.Controls
{
    /// <summary>
    /// 网站地图DropDownList
    /// </summary>
    public class NavigateDropDownList : DropDownList, IValue
    {
        public void SetParam(object o) { }
        protected override void OnLoad(EventArgs e)
        {
            // Fills only on the first request; postbacks restore the items from view state.
            if (!Page.IsPostBack)
            {
                DataTextField = "channelname";
                DataValueField = "channelid";
                // Starts from root -1; ContentType and ChannelDisplayStyle filter the channels
                // returned.
                List<Channel> channels = ChannelManager.GetChannels(-1, ContentType,ChannelDisplayStyle);
                InsertItem(channels, "");
                if (InsertNull)
                {
                    // Inserted after filling, so it becomes index 0.
                    Items.Insert(0, new ListItem(NoneText, "-1"));
                }
            }
            base.OnLoad(e);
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
                // The default text is the localized selectnone string.
                return MContext.GetString("selectnone");
            }
            set
            {
                ViewState["NoneText"] = value;
            }
        }
        public bool InsertNull
        {
            get
            {
                object o = ViewState["InsertNull"];
                return o != null && (bool)o;
            }
            set
            {
                ViewState["InsertNull"] = value;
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
                ViewState["QueryKey"] = value;
            }
        }

        public bool FromQuery
        {
            get
            {
                object o = ViewState["FromQuery"];
                return o != null && (bool)o;
            }
            set
            {
                ViewState["FromQuery"] = value;
            }
        }
        
        public int ContentType
        {
            get
            {
                object o = ViewState["ContentType"];
                // Without a set value, the query key (default t) is read only when FromQuery is
                // on; otherwise the result is -1.
                if (o == null)
                {
                    if (FromQuery)
                    {
                        return MContext.Current.GetIntFromQueryString(QueryKey);
                    }
                    else
                    {
                        return -1;
                    }
                }
                return (int)o;
            }
            set
            {
                ViewState["ContentType"] = value;
            }
        }

        public DisplayStyle ChannelDisplayStyle
        {
            get
            {
                object o = ViewState["ChannelDisplayStyle"];
                if (o != null)
                {
                    return (DisplayStyle)o;
                }
                return DisplayStyle.Visible;
            }
            set
            {
                ViewState["ChannelDisplayStyle"] = value;
            }
        }

        /// <summary>
        /// sp is the prefix for the current depth, so a grandchild gets four spaces.
        /// </summary>
        private void InsertItem(List<Channel> cns,string sp)
        {
            foreach (Channel c in cns)
            {
                // A channel that isn't Visible is skipped together with all its children.
                if (c.Display == (int)DisplayStyle.Visible)
                {
                    Items.Add(new ListItem(sp + c.ChannelName, c.ChannelId.ToString()));
                    if (c.Childs.Count > 0)
                    {
                        // HtmlDecode turns the entity text into real non-breaking space
                        // characters, so the encoded item text shows them as spaces rather than as
                        // literal entities.
                        InsertItem(c.Childs,sp+HttpUtility.HtmlDecode("&nbsp;&nbsp;"));
                    }            
                }
            }
        }


        #region IValue 成员

        public int SelectedId
        {
            get
            {
                string s = SelectedValue;
                if (!string.IsNullOrEmpty(s))
                {
                    // Throws for a non-integer value; returns -1 when nothing is selected, for
                    // example in an empty list.
                    return int.Parse(s);
                }
                return -1;
            }
            set
            {
                SelectedValue = value.ToString();
            }
        }
        public Control GetControl()
        {
            return this;
        }
        #endregion
        #region IValue 成员

        public object Value
        {
            get
            {
                return SelectedId;
            }
            set
            {
                SelectedId = (int)value;
            }
        }

        #endregion
    }
}
