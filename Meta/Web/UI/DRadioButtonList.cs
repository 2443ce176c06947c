/*
 * Radio button list filled from the data dictionary. It lists either all enum items of a type code
 * or the children of one parent item. The type code and parent id live in view state, and can be
 * set through SetParam from a query-style string. The list binds itself on the first request
 * unless it was already bound, and Value exposes the selected item id as an int.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta;
using Meta.Data;
using Meta.Controls;
using Meta.Web;
using Meta.Contents;
using Meta.Security;

namespace Meta.Web.UI
{
    /// <summary>
    /// 数据字典RadioButtonList
    /// </summary>
    public class DRadioButtonList : RadioButtonList, Meta.Controls.IValue
    {

        #region IValue 成员

        /// <summary>
        /// 获取或设置父级编号
        /// </summary>
        public int ParentId
        {
            get
            {
                object s = ViewState["ParentId"];
                if (s != null)
                {
                    return (int)s;
                }
                // -1 means "no parent", and DataBind then loads the whole type code instead of
                // children.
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
                object s = ViewState["TypeCode"];
                if (s != null)
                {
                    return (string)s;
                }
                // With nothing set, the control's own ID serves as the dictionary type code.
                return ID;
            }
            set
            {
                ViewState["TypeCode"] = value;
            }
        }

        /// <summary>
        /// Set after a bind completes, so that OnLoad does not bind again when a caller already
        /// called DataBind.
        /// </summary>
        private bool dataBind = false;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!Page.IsPostBack && !dataBind)
            {
                DataBind();
            }
        }

        public override void DataBind()
        {
            // Any exception during loading or binding is caught and ignored, leaving the items as
            // they were.
            try
            {
                List<EnumItem> list = null;

                if (ParentId == -1)
                {
                    list = Dictionarys.GetDDEnums(TypeCode);
                }
                else
                {
                    list = Dictionarys.GetChilds(TypeCode, ParentId);
                }

                DataSource = list;
                // Items show the "code" field and post the "id" field.
                DataTextField = "code";
                DataValueField = "id";
                base.DataBind();

                // Preselects the first option, when nothing is selected yet, so the list always
                // posts a value when it has entries.
                if (Items.Count > 0 && SelectedIndex < 0)
                {
                    Items[0].Selected = true;
                }
                dataBind = true;

            }
            catch
            {
            }

        }



        public void SetParam(object o)
        {
            // Parses the object's string form with UrlParams and reads its "typecode" and
            // "parentid" entries.
            UrlParams p = new UrlParams(o.ToString());

            TypeCode = p["typecode"];
            ParentId = TypeParse.ToInt(p["parentid"]);

        }


        public object Value
        {
            get
            {
                // Converts the posted string value to an int through TypeParse.
                return Meta.TypeParse.ToInt(SelectedValue);
            }
            set
            {
                if (value != null)
                {
                    SelectedValue = value.ToString();
                }
            }
        }

        #endregion
    }

}
