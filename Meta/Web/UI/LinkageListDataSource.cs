/*
 * Supplies the rows of cascading drop-downs built from dictionary entries of the type in Code.
 * GetList returns the level that holds a selected item, GetChildList returns the level below it,
 * and GetDefaultData returns the top level. Each returned list is a fresh copy with a placeholder
 * item at the front (Id -1, NoneText stored in Code), except for empty child or sibling levels.
 */
using System.Collections.Generic;
using System.Text;
using Meta.Data;
using Meta.Controls;

namespace Meta.Web.UI
{
    public class LinkageListDataSource : ILinkageDataSource
    {
        private string code;

        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        string none;

        public string NoneText
        {
            get
            {
                // An empty or null value falls back to the localized "NoSelected" text, which is
                // then cached in the field.
                if (string.IsNullOrEmpty(none))
                {
                    none = ResourceLoader.GetString("NoSelected");
                }
                return none;
            }
            set
            {
                none = value;
            }
        }

        /// <summary>
        /// Returns a new list so that inserting the placeholder never changes the list from
        /// Dictionarys.
        /// </summary>
        List<EnumItem> Copy(List<EnumItem> list)
        {
            List<EnumItem> newlist = new List<EnumItem>();
            foreach (EnumItem ei in list)
            {
                newlist.Add(ei);
            }
            return newlist;
        }

        public object GetChildList(string val)
        {
            int v = TypeParse.ToInt(val);
            // Only the exact string "-1" means "no selection" here; any other value, even one that
            // does not parse, goes on to the child lookup.
            if (val == "-1")
            {
                return new List<EnumItem>();
            }
                       
            List<EnumItem> childs = Copy(Dictionarys.GetChilds(Code, v));
            if (childs.Count > 0)
            {
                EnumItem ei = new EnumItem();
                ei.Id = -1;
                // The placeholder's display text is stored in Code, so the drop-down presumably
                // shows Code as its item text.
                ei.Code = NoneText;
                childs.Insert(0, ei);
            }
            return childs;            
        }

        public object GetDefaultData()
        {
            // The top level always gets the placeholder, even when it has no entries, so the first
            // drop-down is never empty.
            List<EnumItem> ets = Copy(Dictionarys.GetDDEnums(Code));
            EnumItem ei = new EnumItem();
            ei.Id = -1;
            ei.Code = NoneText;
            ets.Insert(0, ei);
            return ets;
        }

        public object GetList(string val)
        {
            int v = TypeParse.ToInt(val);
            // -1 means nothing is selected, so the top level is returned.
            if (v == -1)
            {
                return GetDefaultData();
            }
            EnumItem et = Dictionarys.GetDDItem(v);
            List<EnumItem> list = new List<EnumItem>();
            if (et == null)
            {
                return list;
            }
            // An item with a parent is listed with its siblings under that parent; a top-level
            // item is listed with the top level of its own EnumType.
            if (et.ParentId > -1)
            {
                list = Copy(Dictionarys.GetChilds(Code, et.ParentId));
            }
            else
            {
                list = Copy(Dictionarys.GetDDEnums(et.EnumType));
            }

            if (list.Count > 0)
            {
                EnumItem ei = new EnumItem();
                ei.Id = -1;
                ei.Code = NoneText;
                list.Insert(0, ei);
            }
            return list;
        }
    }
}
