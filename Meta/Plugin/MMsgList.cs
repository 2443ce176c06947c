/*
 * Supplies a multi-list tag with one entry per "msggroup" dictionary item, pairing each item with
 * the list from its page of messages.
 */
using System.Collections.Generic;
using Meta.Data;
using Meta.Generating.Tags;
namespace Meta.Plugin
{
    public class MMsgList: MultiList
    {
        public MMsgList(string expression)
            : base(expression)
        {

        }
        public MMsgList(string att, string par)
            : base(att, par)
        {
        }
        protected override object[] GetProvider()
        {
            List<EnumItem> items= Dictionarys.GetDDEnums("msggroup");
            object[] objs = new object[items.Count];
            // Page index and size below 1 are raised to 1, so 0 or -2 both become 1. Every group
            // is queried with the same page settings, and with no groups the result array is
            // empty.
            int pageindex = this.Attributes.GetInt("pageindex");
            if (pageindex < 1) pageindex = 1;
            int pagesize = this.Attributes.GetInt("pagesize");
            if (pagesize < 1) pagesize = 1;
            for (int i = 0; i < items.Count; i++)
            {
                object[] parmas= new object[2];
                parmas[0] = items[i];
                ObjectSet set = MessageAccess.GetMessages(items[i].Id, 1,1, pageindex, pagesize);
                parmas[1] = set.List;
                objs[i] = parmas;
            }

            return objs;
       }
    }
}
