/*
 * Rebuilds the tag design configuration from the tag types found in every registered tag assembly.
 * An existing entry is kept by type name, so its settings survive, and a new type gets a fresh
 * entry. The item list is then replaced, so entries whose type is no longer found are dropped
 * before saving.
 */
using System;
using System.Collections.Generic;
using Meta.Generating.Tags;
using Meta.Data;  

namespace Meta.Web.UI
{

    public class TagConfigManager
    {
        public static void WritetoConfig()
        {
            TagDesginConfig tdc = TagDesginConfig.GetConfig;
            TagRegister[] trs = TagTool.GetTagAssemblys();
            List<TagDesgin> list = new List<TagDesgin>();

            foreach (TagRegister tr in trs)
            {
                Type[] types = TagTool.GetTagTypes(tr.GetAssembly(), tr.NameSpace);
                foreach (Type type in types)
                {
                    TagDesgin td = tdc[type.Name];
                    if(td==null)
                    {
                        td = new TagDesgin();
                        td.Name = type.Name;
                    }
                    list.Add(td);
                }
            }
            tdc.Items = list.ToArray();
            tdc.Save();
        }
    }
}
