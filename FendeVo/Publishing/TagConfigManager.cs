/*
 * Rebuilds the tag design configuration from the tag types found in every registered tag assembly,
 * then saves it. Each type keeps its existing design entry, looked up by type name, or gets a new
 * entry holding only the name. Items is replaced wholesale, so entries for types no longer found
 * are dropped.
 */
using System;
using System.Collections.Generic;
using Meta.Portal.Tags;

namespace FendeVo.Publishing
{
    public class TagConfigManager
    {
        /// <summary>
        /// 将已注册的标签写入配置文件
        /// </summary>
        public static void WritetoConfig()
        {
            TagDesginConfig config = TagDesginConfig.GetConfig;

            TagRegister[] registers = TagTool.GetTagAssemblys();

            List<TagDesgin> datas = new List<TagDesgin>();

            foreach (TagRegister item in registers)
            {
                Type[] types = TagTool.GetTagTypes(item.GetAssembly(), item.NameSpace);
                foreach (Type t in types)
                {
                    TagDesgin desgin= config[t.Name];
                    if (desgin == null)
                    {
                        desgin = new TagDesgin();
                        desgin.Name = t.Name;
                    }
                    datas.Add(desgin);
                    
                }
            }

            config.Items = datas.ToArray();
            config.Save();
        }
    }
}
