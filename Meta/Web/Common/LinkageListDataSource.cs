/*
 * Supplies the lists for linked drop-downs built on the Enumerations store. GetDefaultData gives
 * the top-level items of Code, GetChildList gives the children of a chosen item, and GetList gives
 * the siblings of a chosen item. Each result is a copy, headed by a -1 placeholder that shows
 * NoneText when the list has items.
 */
using System.Collections.Generic;
using System.Text;

namespace Meta.Web.Common
{
    public class LinkageListDataSource : Meta.Controls.ILinkageDataSource
    {
        private string code;

        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        private string none = ResourceManager.GetString("selectnone");
        public string NoneText
        {
            get
            {
                return none;
            }
            set
            {
                none = value;
            }
        }

        private int IntParse(string value)
        {
            try
            {
                return int.Parse(value);
            }
            catch
            {
            }
            // Text that is not a number, or that overflows, gives -1, the same id the placeholder
            // uses.
            return -1;
        }

        /// <summary>
        /// Returns a new list holding the same items, so inserting the placeholder leaves the list
        /// from Enumerations unchanged.
        /// </summary>
        private List<EnumItem> Copy(List<EnumItem> list)
        {
            List<EnumItem> result = new List<EnumItem>();
            foreach (EnumItem item in list)
            {
                result.Add(item);
            }
            return result;
        }

        public object GetChildList(string val)
        {
            int parentId = IntParse(val);
            // Only the literal "-1" returns an empty list here; other text that fails to parse
            // still asks for the children of -1.
            if (val == "-1")
            {
                return new List<EnumItem>();
            }

            List<EnumItem> list = Copy(Enumerations.GetEnumChilds(parentId));
            if (list.Count > 0)
            {
                EnumItem none = new EnumItem();
                none.Id = -1;
                none.Text = NoneText;
                list.Insert(0, none);
            }

            return list;
        }

        public object GetDefaultData()
        {
            List<EnumItem> items = Copy(Enumerations.GetEnums(Code));
            EnumItem none = new EnumItem();
            none.Id = -1;
            none.Text = NoneText;
            // Here the placeholder is added even when the list is empty, unlike the other two
            // methods.
            items.Insert(0, none);

            return items;
        }

        public object GetList(string val)
        {
            int id = IntParse(val);
            if (id == -1)
            {
                return GetDefaultData();
            }

            EnumItem item = Enumerations.GetEnumItem(id);

            List<EnumItem> list = new List<EnumItem>();

            if (item == null)
            {
                return list;
            }

            // A Parent above -1 means the item is nested, so its siblings are that parent's
            // children; otherwise they are the top-level items of its own enumeration type.
            if (item.Parent > -1)
            {
                list = Copy(Enumerations.GetEnumChilds(item.Parent));
            }
            else
            {
                list = Copy(Enumerations.GetEnums(item.EnumType));
            }

            if (list.Count > 0)
            {
                EnumItem none = new EnumItem();
                none.Id = -1;
                none.Text = NoneText;
                list.Insert(0, none);
            }

            return list;
        }
    }
}
