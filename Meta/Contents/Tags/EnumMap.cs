/*
 * A dynamic list that renders the ancestor path of a dictionary item, breadcrumb style.
 * SetAttributes expands the tag-body format against the template, posts it, and registers an
 * onload call to the generated enummap function. That function requests the data with the qid list
 * in the query. CreateObject returns each parent of the item followed by a separator entry, then
 * the item itself.
 */
namespace Meta.Contents.Tags
{
    using System;
    using System.Collections.Generic;
    using Meta.Generating;
    using System.Web;
    using Meta.Data;
    using Meta.Generating.Tags;

    public class EnumMap : DynamicDataList
    {
        private string format;
        #region constructor and destructor
        public EnumMap() : base("") { }

        public EnumMap(string expression) : base(expression) { }

        public EnumMap(string att, string par)
            : base(att, par)
        {
            // Only this constructor stores the format; the other constructors leave it null.
            format = par;
        }
        protected override string GetClientElement()
        {
            return Attributes["client"];
        }
        #endregion

        protected override void SetAttributes()
        {
            format = Meta.Generating.Contexts.Replace(format, Template);
            PostData.Add("format", format);
            Template.Script.RegisterBodyOnLoad("enummap_" + ID, "enummap" + ID + "()");
        }
        protected override string GetPostPage()
        {
            string key = Attributes["qid"];
            return base.GetPostPage() + "?qid=" + key;
        }
        protected override Meta.Generating.Script CreateFunction()
        {
            return new Meta.Generating.Script("enummap" + ID, new string[] { });
        }
        protected override void SetDataList(DataList dl)
        {
            // Alternating items render only their code, which is how the separator entries show up
            // between path items.
            dl.AlternatingItemFormat = "{code}";
        }
        protected override object CreateObject(DynamicQuery query, ref string errMsg)
        {
            string val = query.CurrentRequest["qid"];
            int id = -1;
            // qid is a comma list of parameter names, for example "city,province". The first one
            // whose value parses to a non-negative id wins; if none does, id stays -1.
            string[] d = val.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string a in d)
            {
                id = TypeParse.ToInt(query.Get(a), -1);
                if (id > -1) break;
            }
            List<EnumItem> list = new List<EnumItem>();
            EnumItem item = Dictionarys.GetDDItem(id);
            // An unknown id yields an empty list.
            if (item == null) return list;
            EnumItem[] items = Dictionarys.GetParentList(item);
            foreach (EnumItem pt in items)
            {
                list.Add(pt);
                // Separator entries carry id -1 and a code of "&nbsp;>&nbsp;".
                EnumItem ex = new EnumItem();
                ex.Id = -1;
                ex.Code = "&nbsp;>&nbsp;";
                list.Add(ex);
            }
            list.Add(item);
            return list;
        }
    }
}
