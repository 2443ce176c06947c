/*
 * Parses the score rule text of a content type and uses it to award or take away user points. The
 * rule text has the form "ruleGuid,post,comment,poll". The Guid selects a ScoreRule from
 * ScoreRuleSet, and each number is the key of the entry within that rule for one kind of action.
 * SetScore ties these steps together: it finds the plugin, parses its rule, picks the entry for
 * the action and sends the signed score to UserScoreset.
 */
using System;

namespace Meta.Contents
{
    /// <summary>
    /// 内容积分
    /// </summary>
    public class ContentScore
    {
        Guid ruleId;
        int post;
        public int Post
        {
            get { return post; }
            set { post = value; }
        }
        int comment;
        public int Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        int poll;
        public int Poll
        {
            get { return poll; }
            set { poll = value; }
        }

        public Guid RuleId
        {
            get { return ruleId; }
            set { ruleId = value; }
        }

        public int GetValue(ScoreType type)
        {
         
            if (type == ScoreType.Post)
            {
                return post;
            }
            else if (type == ScoreType.Comment)
            {
                return comment;
            }
            else if (type == ScoreType.Poll)
            {
                return poll;
            }
            // A ScoreType other than Post, Comment or Poll yields -1, which SetScore treats as no
            // score.
            return -1;
        }
        /// <summary>
        /// 是否为空
        /// </summary>
        public bool Empty
        {
            get { return ruleId == Guid.Empty; }
        }

        /// <summary>
        /// 获取指定的积分方案
        /// </summary>
        public ScoreRule ScoreRule
        {
            get 
            {
                if (!this.Empty)
                {
                    // ScoreRuleSet.Get returns an empty ScoreRule instead of null when the id is
                    // unknown.
                    return ScoreRuleSet.GetConfig().Get(this.RuleId);
                }
                return null;
            }
        }


        /// <summary>
        /// 创建积分规则设置
        /// </summary>
        /// <param name="rule"></param>
        private ContentScore(string rule)
        {
            // "G,5,3" sets ruleId to G, post to 5, comment to 3 and poll to -1; any missing or
            // non-numeric item becomes -1.
            string[] items = rule.Split(',');
            
            try
            {
                // A first item that is not a valid Guid leaves ruleId as Guid.Empty, which makes
                // Empty true.
                ruleId = new Guid(items[0]);
            }
            catch { }
            post = items.Length>1? TypeParse.ToInt(items[1],-1):-1;
            comment = items.Length > 2 ? TypeParse.ToInt(items[2], -1) : -1;
            poll = items.Length > 3 ? TypeParse.ToInt(items[3], -1) : -1;

        }

        /// <summary>
        /// 创建内容对应的积分规则实例
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        public static ContentScore FromRule(string rule)
        {
            return new ContentScore(rule);
        }

        /// <summary>
        /// 更据指定方案和操作设置用户积分
        /// </summary>
        public static void SetScore(int userId, string contenttype, ScoreType type, string des)
        {

            // Awards points; this overload never deducts.
            SetScore(userId, contenttype, type, des, false);
        }

        public static void SetScore(int userId, string contenttype, ScoreType type, string des,bool deduct)
        {
           
            PluginItem pi= ContentConfig.GetConfig().Get(contenttype);

            // The plugin's ScoreRule text is parsed again on every call, with no caching.
            ContentScore cs = ContentScore.FromRule(pi.ScoreRule);

            if (!cs.Empty)
            {
                int value = cs.GetValue(type);
                if (value != -1)
                {
                    // The value taken from GetValue is the key of an entry in the rule, and that
                    // entry's Value gives the points: 10 is awarded as 10, or passed as -10 when
                    // deduct is true.
                    int score = (deduct) ? -cs.ScoreRule.Get(value).Value : cs.ScoreRule.Get(value).Value;
                    // Always uses ScoreAction.Gain; a deduction is carried only by the negative
                    // sign of the score.
                    UserScoreset.SetScore(userId, cs.ScoreRule, ScoreAction.Gain, score, des);
                }
            }
        }
    }
}
