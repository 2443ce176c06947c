/*
 * XML-serialized configuration, with root element scoreruleset, that lists the available score
 * rules. GetConfig loads it through ConfigManager from "scoreruleset.config". Get searches the
 * rules one by one in list order and returns the first match.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Meta.Data;
namespace Meta.Contents
{
    /// <summary>
    /// 积分规则设置
    /// </summary>
    [Serializable]
    [XmlRoot("scoreruleset")]
    public class ScoreRuleSet : IConfig
    {
        List<ScoreRule> items = new List<ScoreRule>();

        /// <summary>
        /// 积分规则
        /// </summary>
        [XmlArray("Items")]
        public List<ScoreRule> Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// 获取配置对象
        /// </summary>
        /// <returns></returns>
        public static ScoreRuleSet GetConfig()
        {
            // The file name given here must stay the same as the one GetConfigfile returns.
            return ConfigManager.GetConfig("scoreruleset.config", typeof(ScoreRuleSet)) as ScoreRuleSet;
        }

     
        /// <summary>
        /// 获取指定的规则
        /// </summary>
        /// <param name="gid"></param>
        /// <returns></returns>
        public ScoreRule Get(Guid gid)
        {
            foreach (ScoreRule sr in Items)
            {
                if (sr.RuleId == gid)
                {
                    return sr;
                }
            }
            // An unknown id returns a new, empty ScoreRule instead of null, so callers can use the
            // result without a null check.
            return new ScoreRule();
        }

        #region IConfig 成员

        public string GetConfigfile()
        {
            return "scoreruleset.config";
        }
        #endregion
    }
}
