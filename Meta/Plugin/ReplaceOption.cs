using System;
using Meta.Generating.Tags;
using System.Web.UI.WebControls;
using Meta.Controls;

namespace Meta.Plugin
{
    /// <summary>
    /// Radio list for the replace mode: 0 none, 1 one-way, 2 two-way; Value is that number as an
    /// int.
    /// </summary>
    public class ReplaceOption : RadioButtonList, IValue
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Items are added only on first load, unless an editor set Value before; on postback
            // they come back from view state, and adding them again would double the list.
            if (!Page.IsPostBack && Items.Count == 0)
                Value = null;
        }

        public void SetParam(object o)
        {
            
        }

        public object Value
        {
            get
            {
                // Throws if nothing is selected or the value is not numeric; OnLoad selects "0"
                // for that reason.
                return int.Parse(SelectedValue);
            }
            set
            {
                if (Items.Count == 0)
                {
                    Items.Add(new System.Web.UI.WebControls.ListItem("不使用", "0"));
                    Items.Add(new System.Web.UI.WebControls.ListItem("单向替换", "1"));
                    Items.Add(new System.Web.UI.WebControls.ListItem("双向替换", "2"));
                }
                // Null resets to "0", the no-replacement choice.
                if (value != null)
                    SelectedValue = value.ToString();
                else
                    SelectedValue = "0";

            }
        }
    }
}
