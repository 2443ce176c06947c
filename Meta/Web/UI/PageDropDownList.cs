/*
 * Dropdown of side pages bound at init with name as text and pageId as value, exposing the
 * selection as an int through SelectedId and IValue.Value.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Controls;

namespace Meta.Web.UI
{
    public class PageDropDownList : DropDownList, IValue
    {
        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            DataTextField = "name";
            DataValueField = "pageId";
            DataSource = Channels.GetSidepages();
            DataBind();
        }


        public int SelectedId
        {
            get 
            {
                string id = base.SelectedValue;
                // An empty selection gives -1; a non-numeric value makes int.Parse throw.
                if (!string.IsNullOrEmpty(id))
                    return int.Parse(id);

                return -1;
            }
            set { base.SelectedValue = value.ToString(); }
        }

        public void SetParam(object o)
        { }

        #region IValue 成员

        public object Value
        {
            get { return SelectedId; }
            // The value must be a boxed int; any other type throws on the cast.
            set { SelectedId = (int)value; }
        }
        #endregion
    }
}
