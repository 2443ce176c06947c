/*
 * Builds the option lists for a linked dropdown over dictionary enum items, where the code
 * attribute names the enum. A selected id is turned into the list of its siblings, and
 * GetChildList lists the items under a chosen parent. Every non-empty list starts with a "-1"
 * entry showing the localized noselected text, followed by id/code pairs. An empty list gets no
 * placeholder.
 */
namespace Meta.Contents.Tags
{
    using Meta;
    using Meta.Contents;
    using Meta.Data;
    using Meta.Generating.Tags;
    using System;
   using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Web;
    using System.Web.UI;

    public class EnumSelect : LinkageList
    {

        public EnumSelect() : base("")
        {

        }

        public EnumSelect(string expression) : base(expression)
        {

        }

        public EnumSelect(string att, string par) : base(att, par)
        {

        }

        /// <summary>
        /// Returns the code attribute, which is used as the enum param for the lists.
        /// </summary>
        protected override string GetParam()
        {
            return base.Attributes["code"];
        }

        /// <summary>
        /// Builds a new list holding the same item references. Items are shared, not cloned, but
        /// later changes to the returned list never touch the list Dictionarys handed back.
        /// </summary>
        private  List<EnumItem> Copy(List<EnumItem> list)
        {
            List<EnumItem> items = new List<EnumItem>();
            foreach (EnumItem item in list)
            {
                items.Add(item);
            }
            return items;
        }

        protected override NameValueCollection GetChildList(string value, string param)
        {
          
            // When the parsed id is -1, no children are fetched and an empty collection is
            // returned. For example, value "12" lists the children of item 12 within param.
            int id = TypeParse.ToInt(value);
            NameValueCollection list = new NameValueCollection();
            if (id != -1)
            {
                List<EnumItem> items =Copy( Dictionarys.GetChilds(param, id));
                if (items.Count > 0)
                {
                    // Key "-1" marks the no-selection option. NameValueCollection.Add appends, so
                    // a repeated id would become one key with comma-joined values.
                    list.Add("-1", "- " + ResourceLoader.Replace("noselected") + " -");
                    foreach (EnumItem item in items)
                    {
                        list.Add(item.Id.ToString(), item.Code);
                    }
                }
            }
            return list;
        }

        public NameValueCollection GetDefaultData(string param)
        {
            List<EnumItem> items =Copy( Dictionarys.GetDDEnums(param));
            NameValueCollection list = new NameValueCollection();
            if (items.Count > 0)
            {
                list.Add("-1", "- " + ResourceLoader.Replace("noselected") + " -");
                foreach (EnumItem item in items)
                {
                    list.Add(item.Id.ToString(), item.Code);
                }
            }
            return list;
        }

        protected override NameValueCollection GetList(string value, string param)
        {
           
            int id = TypeParse.ToInt(value);
            // An id of -1 means nothing is selected, so the top-level items of param are offered.
            if (id == -1)
            {
                return GetDefaultData(param);
            }
            NameValueCollection list = new NameValueCollection();
            EnumItem item = Dictionarys.GetDDItem(id);
            List<EnumItem> items = new List<EnumItem>();
            // An unknown id yields an empty list with no placeholder.
            if (item == null)
            {
                return list;
            }
            // A selected item is shown among its siblings. When ParentId is above -1, those are
            // the parent's children; otherwise they are the top-level items of the item's own
            // EnumType rather than of param.
            if (item.ParentId > -1)
            {
                items =Copy( Dictionarys.GetChilds(param, item.ParentId));
            }
            else
            {
                items =Copy( Dictionarys.GetDDEnums(item.EnumType));
            }
            if (items.Count > 0)
            {
                list.Add("-1", "- " + ResourceLoader.Replace("noselected") + " -");
                foreach (EnumItem eitem in items)
                {
                    list.Add(eitem.Id.ToString(), eitem.Code);
                }
            }
            return list;
        }
    }
}
