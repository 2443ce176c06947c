/*
 * A linkage list whose items come from a LinkageListDataSource selected by TypeCode. It exposes
 * the chosen item through IValue. The stored selection is a comma-separated path from the root
 * item down to the chosen item. Value reads the last entry of that path, and the setter rebuilds
 * the path by walking parent ids through Dictionarys.GetDDItem.
 */
using System;
using Meta.Controls;
using Meta.Data;
using Meta.Contents;
using Meta.Web.UI;

namespace Meta.Web.UI
{
    public class DLinkageList : LinkageList, IValue
    {
        /// <summary>
        /// The data source and field names are set before base.OnLoad so that they are in place
        /// when the base class loads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            LinkageListDataSource ds = new LinkageListDataSource();
            ds.Code = TypeCode;
            DataSource = ds;
            DataTextField = "code";          
            DataValueField = "id";
            base.OnLoad(e);
        }

        /// <summary>
        /// Kept in ViewState. If it was never set, it falls back to the control's ID.
        /// </summary>
        public string TypeCode
        {
            get
            {
                object o = ViewState["TypeCode"];
                if (o != null)
                {
                    return (string)o;
                }
                else
                {
                    return ID;
                }
            }
            set
            {
                ViewState["TypeCode"] = value;
            }
        }

        #region IValue Members

        public void SetParam(object o)
        {
            // Reads the "typecode" entry from the parameter string.
            UrlParams up = new UrlParams(o.ToString());
            TypeCode = up["typecode"];       
        }

        public object Value
        {
            get
            {
                // For a stored path "3,7,12" this returns 12. An empty selection gives -1.
                string catag = GetValue();
                if (string.IsNullOrEmpty(catag))
                {
                    return -1;
                }
                string[] catags = catag.Split(',');               
              
                return catags.Length > 0 ? TypeParse.ToInt(catags[catags.Length - 1]) : -1;
            }
            set
            {
               
                // Null and empty values become -1, which is stored directly without any lookup.
                string val = "-1";
                if (value != null)
                {
                    val = value.ToString();
                    if (val == "")
                    {
                        val = "-1";
                    }
                }
                if (val == "-1")
                {
                    DefaultValue = val;
                    return;
                }
                // int.Parse throws if the value is not a number.
                int cid = int.Parse(val);
                EnumItem category = Dictionarys.GetDDItem(cid);

                // Walks up to the root and puts each ancestor id in front. For item 12 with parent
                // 7, and 7 with parent 3 (whose parent is -1), val goes "12", then "7,12", then
                // "3,7,12". A parent that cannot be found ends the walk.
                while (category != null && category.ParentId > -1)
                {
                    category = Dictionarys.GetDDItem(category.ParentId);
                    if(category != null)
                    {
                        val = category.Id + "," + val;
                    }
                }

                DefaultValue = val;
            }
        }

        #endregion
    }
}
