/*
 * Returns dictionary items for a list tag, taken from the ids attribute or, when that is empty,
 * from the template's sortid. When no id resolves, a single item is built from the dictionary type
 * named by the type attribute, so the tag still has one entry to render.
 */
using System;
using System.Collections.Generic;
using Meta.Data;

namespace Meta.Contents.Tags
{
    /// <summary>
    /// 枚举数据列表
    /// </summary>
    public class Enums : Generating.Tags.DataList
    {
        public Enums(string expression)
            : base(expression)
        {
        }
        public Enums(string att, string par)
            : base(att, par)
        {
        }
        protected override object GetProvider()
        {
            string ids = this.Attributes["ids"];
            if (string.IsNullOrEmpty(ids))
            {
                ids = this.Template.Attributes.GetString("sortid");
            }
            List<EnumItem> enumList = new List<EnumItem>();
            // Empty entries are dropped, so "3,,5" yields 3 and 5.
            string[] idsStr = ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string idStr in idsStr)
            {
                EnumItem enumItem = Dictionarys.GetDDItem(TypeParse.ToInt(idStr));
                // Ids with no dictionary item are skipped.
                if (enumItem != null)
                    enumList.Add(enumItem);
            }
            if (enumList.Count == 0)
            {
                string name = this.Attributes["type"];
                if (!string.IsNullOrEmpty(name))
                {
                    // The built item takes its Code from the type's name and its Id from the
                    // type's ID.
                    EnumType enumType = Dictionarys.GetDDType(name);
                    EnumItem ei = new EnumItem();
                    ei.ParentId = ei.Id;
                    ei.Code = enumType.Name;
                    ei.Id = enumType.ID;
                    enumList.Add(ei);
                }
            }
            return enumList;
        }
    }
}
