/*
 * Drop-down of post channels that serves as an IValue field, with the channel ID as its integer
 * value. It binds the channel list on the first load only and relies on view state across
 * postbacks. SelectedId and Value read and set the selection by ID.
 */
using System;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using System.Web.UI.WebControls;
using Meta.Web.Configuration;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI;


namespace Meta.UC.Controls
{
    public class ChannelDropDownList : DropDownList,IValue 
    {
        public void SetParam(object o) { }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Binding only on the first load keeps the user's selection on postback.
            if (!Page.IsPostBack)
                DataBind();
        }
        public override void DataBind()
        {
            int userId = MContext.Current.User.UserId;

            List<EnumItem> channels = PostDataProvider.Instance().GetChannels;
            DataSource = channels;
            // Each item shows the channel's text and carries its id as the value.
            DataTextField = "text";
            DataValueField = "id";
            base.DataBind();
        }
        public int SelectedId
        {
            get {
                // -1 means nothing is selected. int.Parse needs every item value to be an integer.
                if (SelectedIndex != -1)
                    return int.Parse(SelectedValue);
                else
                    return -1;
            }
            set {
                // An id not in the list makes SelectedValue throw. The exception is swallowed
                // here, so the selection stays as it was.
                try
                {
                    SelectedValue = value.ToString();
                }
                catch { }
            }
        }

        public Control GetControl()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public object Value
        {
            get
            {
                return SelectedId;
            }
            set
            {
                // The value must be a boxed int; any other type fails the cast.
                SelectedId = (int)value;
            }
        }
    }
}
