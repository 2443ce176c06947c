/*
 * A drop-down of approved contents for one content type and channel, which exposes the selected
 * content id as an integer through IValue. Items are bound only on the first request; on later
 * postbacks they are kept through view state.
 */
using System;
using System.Collections.Generic;
using Meta.Contents;
using Meta.Data;

namespace Meta.Web.UI
{
    public class ContentDropDownList : System.Web.UI.WebControls.DropDownList, Meta.Controls.IValue
    {
        public ContentDropDownList()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Binding only when the request is not a postback keeps the posted selection from
            // being reset by a fresh DataBind.
            if (!this.Page.IsPostBack)
            {
                ObjectSet set = Accessor.GetContents(this.ContentType, this.ChannelId, ApproveState.Approved, 1, 100);
                this.DataTextField = "subject";
                this.DataValueField = "id";
                this.DataSource = set.List;
                this.DataBind();
            }
        }

        /// <summary>
        /// Stored in view state, and defaults to "prote" when never set.
        /// </summary>
        public string ContentType
        {
            get
            {
                object o = this.ViewState["ContentType"];
                if (o != null)
                    return (string)o;
                return "prote";
            }

            set
            {
                this.ViewState["ContentType"] = value;
            }
        }

        /// <summary>
        /// Stored in view state, and defaults to -1 when never set.
        /// </summary>
        public int ChannelId
        {
            get
            {
                object o = this.ViewState["ChannelId"];
                if (o != null)
                    return (int)o;
                return -1;
            }

            set { this.ViewState["ChannelId"] = value; }
        }
#region IValue 成员

        public void SetParam(object o)
        {

        }

        public object Value
        {
            get
            {
                // The selected value string is converted to an int by TypeParse.ToInt.
                return TypeParse.ToInt(this.SelectedValue);
            }
            set
            {
                // A null value leaves the current selection unchanged.
                if (value != null)
                {
                    this.SelectedValue = value.ToString();
                }
            }
        }

        #endregion
    }
}
