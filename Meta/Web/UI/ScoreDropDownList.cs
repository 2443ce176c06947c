/*
 * Lists the score set entries from Scoreset, bound once on the first load. Each entry's name
 * serves as both its text and its value, and the selected name is exposed through IValue.
 */
using System;
using Meta.Controls;
using Meta.Contents;

namespace Meta.Web.UI
{
    public class ScoreDropDownList : System.Web.UI.WebControls.DropDownList, IValue
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!this.Page.IsPostBack)
            {
                this.DataSource = Scoreset.GetConfig().Items;
                this.DataTextField = "name";
                this.DataValueField = "name";
                this.DataBind();
            }
        }
        public void SetParam(object o)
        {
        }

        public object Value
        {
            get
            {
                return this.SelectedValue;
            }
            set
            {
                // Null is mapped to the empty string, so ToString is never called on null.
                this.SelectedValue = (value == null ? "" : value.ToString());
            }
        }
    }
}
