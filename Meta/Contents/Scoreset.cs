/*
 * Holds the list of Score definitions read from scoreset.config and finds one by name or by
 * extension name, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Meta.Data;


namespace Meta.Contents
{
    [Serializable]
    [XmlRootAttribute("Scoreset")]
    public class Scoreset : IConfig
    {

        [XmlArray("Items")]
        public List<Score> Items
        {
            get { return items; }
            set { items = value; }
        }
        /// <summary>
        /// Starts as an empty list, so lookups on a fresh instance return null instead of throwing.
        /// </summary>
        private List<Score> items = new List<Score>();

        /// <summary>
        /// 获取配置对象
        /// </summary>
        /// <returns></returns>
        public static Scoreset GetConfig()
        {
            return ConfigManager.GetConfig("scoreset.config", typeof(Scoreset)) as Scoreset;
        }


        /// <param name="name"></param>
        /// <returns></returns>
        public Score this[string name]
        {
            get
            {
                // Returns the first score whose Name equals name ignoring case, or null when none
                // does; a null name throws.
                foreach (var score in Items)
                {
                    if (score.Name.ToLower() == name.ToLower() || score.Name.ToLower() == name.ToLower())
                        return score;
                }
                return null;
            }
        }


        /// <param name="ext"></param>
        /// <returns></returns>
        public Score Get(string ext)
        {
            foreach (var score in Items)
            {
              // Matches either field, so ext may be an extension name or a score name; the first
              // score that matches either one wins.
              if( score.ExtendName.ToLower() == ext.ToLower() ||  score.Name.ToLower() == ext.ToLower())
                  return score;
            }
            return null;
        }
        #region IConfig 成员
        /// <summary>
        /// 获取配置文件
        /// </summary>
        /// <returns></returns>
        public string GetConfigfile()
        {
            return "scoreset.config";
        }
        #endregion
    }
}
