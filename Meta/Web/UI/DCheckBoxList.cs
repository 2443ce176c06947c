/*
 * A CheckBoxList filled from dictionary enum items, usable as an IValue field whose value is a
 * comma-separated list of the checked item ids. TypeCode and ParentId, kept in ViewState, choose
 * what DataBind loads: the top-level items of the type when ParentId is -1, otherwise the children
 * of that parent. SetParam sets both of these, plus the layout, from a parameter string. The
 * private dataBind flag records a successful bind, so OnLoad and the selection setters bind only
 * when the items have not been loaded yet.
 */
using System.Web.UI.WebControls;
using Meta.Data;
using Meta.Controls;
using System.Collections.Generic;
namespace Meta.Web.UI
{
    public class DCheckBoxList : CheckBoxList, IValue
    {
        /// <summary>
        /// -1, the default when unset, selects the top-level items of TypeCode.
        /// </summary>
        public int ParentId
        {
            get
            {
                object o = ViewState["ParentId"];
                if (o != null) return (int)o;
                return -1;
            }
            set
            {
                ViewState["ParentId"] = value;
            }
        }
        public string TypeCode
        {
            get
            {
                object o = ViewState["TypeCode"];
                if (o != null) return (string)o;
                // Falls back to the control's ID when no type code has been set.
                return this.ID;
            }
            set
            {
                ViewState["TypeCode"] = value;
            }
        }


        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // Binds only on the first request; on postback the items and their checked state come
            // back from ViewState, and rebinding here would replace the posted items.
            if (!(Page.IsPostBack || dataBind))
            {
                DataBind();
            }
        }
        private bool dataBind = false;
        public override void DataBind()
        {
            // Any failure while loading is swallowed and leaves dataBind false, so the list keeps
            // its current items and a later setter tries again.
            try
            {
                List<EnumItem> list = null;
                if (ParentId == -1)
                {
                    list = Dictionarys.GetDDEnums(this.TypeCode);
                }
                else
                {
                    list = Dictionarys.GetChilds(this.TypeCode, this.ParentId);
                }
                this.DataSource = list;
                // Each item displays the enum's code and posts its id.
                this.DataTextField = "code";
                this.DataValueField = "id";
                base.DataBind();
                dataBind = true;
            }
            catch { }
        }
        public int[] SelectedIds
        {
            get
            {
                List<int> ids = new List<int>();
                foreach (ListItem item in Items)
                {
                    if (item.Selected)
                    {
                        ids.Add(TypeParse.ToInt(item.Value));
                    }
                }
                return ids.ToArray();
            }
            set
            {
                // Setting only adds checks to items whose value matches; items that were already
                // checked stay checked, and ids with no matching item are ignored.
                if (!dataBind) DataBind();
                foreach (int id in value)
                {
                    foreach (ListItem item in Items)
                    {
                        if (item.Value == id.ToString())
                            item.Selected = true;
                    }
                }
            }
        }

        public string[] SelectedValues
        {
            get
            {
                List<string> ids = new List<string>();
                foreach (ListItem item in Items)
                {
                    if (item.Selected)
                    {
                        ids.Add(item.Value);
                    }
                }
                return ids.ToArray();
            }
            set
            {
                if (!dataBind) DataBind();
                foreach (string id in value)
                {
                    foreach (ListItem item in Items)
                    {
                        if (item.Value == id)
                            item.Selected = true;
                    }
                }
            }
        }
        #region 实现接口IValue
        public void SetParam(object o)
        {
            // Reads typecode, parentid, RepeatDirection and RepeatLayout from the parameter
            // string; the two layout values match without regard to case, and any other value
            // leaves the current setting.
            UrlParams urlParams = new UrlParams(o.ToString());
            this.TypeCode = urlParams["typecode"];
            this.ParentId = TypeParse.ToInt(urlParams["parentid"]);
            string rd = urlParams["RepeatDirection"];
            if (!string.IsNullOrEmpty(rd))
            {
                rd = rd.ToLower();
                if (rd == "horizontal")
                {
                    this.RepeatDirection = RepeatDirection.Horizontal;
                }
                else if (rd == "vertical")
                {
                    this.RepeatDirection = RepeatDirection.Vertical;
                }
            }
            rd = urlParams["RepeatLayout"];
            if (!string.IsNullOrEmpty(rd))
            {
                rd = rd.ToLower();
                if (rd == "flow")
                {
                    this.RepeatLayout = RepeatLayout.Flow;
                }
                else if (rd == "table")
                {
                    this.RepeatLayout = RepeatLayout.Table;
                }
            }
        }

        /// <summary>
        /// Reads as the checked values joined by commas, so items 2 and 5 checked give "2,5";
        /// setting splits the same form, and a null value changes nothing.
        /// </summary>
        public object Value
        {
            get
            {
                return string.Join(",", this.SelectedValues);
            }
            set
            {
                if (value != null)
                    this.SelectedValues = value.ToString().Split(',');
            }
        }

        #endregion
    }
}
