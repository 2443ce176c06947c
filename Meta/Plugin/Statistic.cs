/*
 * Builds a summary of message counts per group for the user, one anchor per message group they
 * pass the permission check for (type ID plus 20000). The counts are kept in a Hashtable cached
 * under "messagecount" for MCache.Minute, so repeated calls within that time reuse them.
 */
using System.Collections.Generic;
using System.Data;
using Meta.Contents;
using Meta.Data;
using Meta.Passport;
using System.Collections;

namespace Meta.Plugin
{
    public class Statistic : IStatistic
    {
        public string HtmlText()
        {
            Hashtable table = MCache.Get("messagecount") as Hashtable;
            // A missing table is created and cached at once. Counts are then added to that same
            // cached object as groups are first seen.
            if (table == null) MCache.Insert("messagecount", table = new Hashtable(), MCache.Minute);
            List<EnumItem> groups = Dictionarys.GetDDEnums("msggroup");
            string result = "";
            EnumType et = Dictionarys.GetDDType("msggroup");
            foreach(EnumItem group in groups)
            {
                if (Permissions.Validate(et.ID + 20000, group.Id))
                {
                    object count = table[group.Id];
                    if (count == null)
                    {
                        // Only TotalCount is used, so a page size of 1 keeps the returned list
                        // small.
                        table.Add(group.Id, MessageAccess.GetMessages(group.Id, -1, 0, 1, 1).TotalCount);
                        count = table[group.Id];
                    }
                    result += "<a>" + group.Code + ":" + TypeParse.ToInt(count, 0) + ResourceLoader.GetString("Unsettled") + "</a>";
                }
            }
            return result;
        }

        public string Title()
        {
            return ResourceLoader.GetString("Message");
        }
    }
}
