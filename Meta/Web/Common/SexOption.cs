/*
 * A two-choice sex selector: a horizontal flow radio list with values "1" and "0", built in the
 * constructor so that Selected works before the page lifecycle runs. In edit mode the list itself
 * renders; otherwise only the localized label for the selected value is written. Value maps any
 * input to 1 or 0 for IValue callers.
 */
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI;
using System.ComponentModel;


namespace Meta.Web.Common
{
    public class SexOption : WebControl,INamingContainer,IValue
    {
        public void SetParam(object o) { }
        RadioButtonList list;

        public bool EditMode
        {
            get {
                object o=this.ViewState["EditMode"];
                // Edit mode is on unless it has been set to false.
                return o == null || (bool)o;
            }
            set {
                this.ViewState["EditMode"] = value;
            }
        }

        public SexOption()
        {
            this.EnsureChildControls();
        }

        protected override void CreateChildControls()
        {

            this.Controls.Clear();
            this.ClearChildViewState();
            list = new RadioButtonList();
            list.RepeatLayout = RepeatLayout.Flow;
            list.RepeatDirection = RepeatDirection.Horizontal;
            // If the localized captions cannot be fetched, fixed labels with the same values are
            // used instead.
            try
            {
                list.Items.Add(new ListItem(MContext.GetString("cpt_man"), "1"));
                list.Items.Add(new ListItem(MContext.GetString("cpt_woman"), "0"));
            }
            catch
            {
                list.Items.Add(new ListItem("男", "1"));
                list.Items.Add(new ListItem("女", "0"));
            }
            // The first item, value "1", is preselected to match the default of 1.
            list.Items[0].Selected = true;
            this.Controls.Add(list);
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            this.EnsureChildControls();
            if (EditMode)
            {
                base.Render(writer);
                return;
            }
            // Read-only rendering writes only the label text with no markup: Selected 1 shows
            // cpt_man, and anything else shows cpt_woman.
            writer.Write(this.Selected == 1 ? MContext.GetString("cpt_man") : MContext.GetString("cpt_woman"));

        }

        //"1"男

        [DefaultValue(1)]
        public int Selected
        {
            get { return int.Parse(list.SelectedValue); }
            set
            {
                // Any value other than 1 selects "0".
                this.list.SelectedValue = value == 1 ? "1" : "0";
            }
        }

        #region IValue 成员

        public Control GetControl()
        {
            return this;
        }

        [DefaultValue("1")]
        public object Value
        {
            get
            {
                return this.Selected;
            }
            set
            {
                // Null and anything but "0" become 1, so 2 or "x" select the first item.
                string val = value == null ? "1" : value.ToString();
                val = val == "0" ? "0" : "1";
                this.Selected = int.Parse(val);
            }
        }

        #endregion
    }
}
