/*
 * Reads score definitions from the Scoreset configuration and applies them to users. Lookups match
 * a score's extend name without regard to case. SetScore changes every configured score for one
 * action, scaled by group and channel ratios, and ScoreExchange deducts from one named score. Both
 * writers skip unknown and anonymous users, write a ScoreRecord, and then save the user's score.
 */
#region Using
using ScoreAction = Meta.Contents.ScoreAction;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using FendeVo.Configuration;
using Meta.UC;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
#endregion

namespace FendeVo
{
    public class UCScoreset:IScoreset
    {
        /// <summary>
        /// This and the next two lookups return the first score whose ExtendName matches ignoring
        /// case, and "" or 0 when none does. Scores with no extend name never match.
        /// </summary>
        public string ExtendName(string extend)
        {
            Scoreset set = Scoreset.GetConfig;
            foreach (Score s in set.Items)
            {
                if (s.ExtendName != null && s.ExtendName.ToLower() == extend.ToLower())
                {
                    return s.Name;
                }
            }
            return "";
        }

        public string Unit(string extend)
        {
            Scoreset set = Scoreset.GetConfig;
            foreach (Score s in set.Items)
            {
                if (s.ExtendName != null && s.ExtendName.ToLower() == extend.ToLower())
                {
                    return s.Unit;
                }
            }
            return "";
        }

        public decimal Initial(string extend)
        {
            Scoreset set = Scoreset.GetConfig;
            foreach (Score s in set.Items)
            {
                if (s.ExtendName != null && s.ExtendName.ToLower() == extend.ToLower())
                {
                    return s.Initial;
                }
            }
            return 0;
        }

        /// <summary>
        /// 积分设置
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="channelId"></param>
        /// <param name="type">0:发表:1:评论:2:下载:3:交易:4:投票</param>
        /// <param name="ext">type为3时必填</param>
        /// <returns></returns>
        public static void SetScore(int userId, int channelId, int type, decimal ext, string comment)
        {

            User user = Users.GetUser(userId);
            if (user == null || user.UserName == Users.AnonymousUser)
                return;

            Scoreset set = Scoreset.GetConfig;

            Scoreratioset scoreratioset = Scoreratioset.GetConfig;

            // The ratio starts at 1 and is multiplied by the group ratio (lookup kind 0, keyed by
            // group id) and the channel ratio (kind 1, keyed by channel id). A group ratio of 1.5
            // and a channel ratio of 2 give 3.
            decimal ratio = 1;
            Scoreratio ratioset = scoreratioset.GetScoreratio(user.GroupId, 0);
            if (ratioset != null)
                ratio *= ratioset.Reta;//添加组倍率

            ratioset = scoreratioset.GetScoreratio(channelId, 1);
            if (ratioset != null)
                ratio *= ratioset.Reta;//添加栏目倍率


            Meta.UC.UserScore score = Scores.GetScore(userId);
            foreach (Score s in set.Items)
            {
                // A type outside 0 to 4 leaves v at 0, yet a record is still written and the score
                // saved for each configured score.
                decimal v = 0;//本次变化值
                ScoreRecord record = new ScoreRecord();
                record.UserId = userId;
                // The type is cast straight to ScoreAction, so the values match that enum by
                // number.
                record.ScoreAction = (ScoreAction)(int)type;
                record.Name = s.Name;
                record.Comment = comment;
                if (type == 0)
                {
                    v = ratio * s.Post;
                }
                else if (type == 1)
                {
                    v = ratio * s.Comment;
                }
                else if (type == 2)
                {
                    v = ratio * s.Download;
                }
                else if (type == 3)
                {
                    // Trades multiply Business by the number of whole Amount units in ext. With
                    // Amount 100 and ext 250 there are 2 units, so ratio 1 and Business 5 give 10.
                    // An Amount of 0 counts a flat Business.
                    if (s.Amount == 0)       //表示不作计算
                        v = ratio * s.Business;
                    else
                        v = ratio * s.Business * (int)(ext / s.Amount);
                }
                else if (type == 4)
                {
                    v = ratio * s.Vote;

                }
                record.ScoreValue = v;
                Scores.Record(record);

                // SetExtend receives the change v, and the save runs inside the loop, so each
                // configured score triggers its own update.
                score.SetExtend(s.ExtendName, v);

                Meta.UC.Scores.Operate(score, Meta.Web.Common.ObjectAction.Update);
            }

        }

        public static void ScoreExchange(int userId, decimal ext, string extname,

            string comment)
        {
            User user = Users.GetUser(userId);
            if (user == null || user.UserName == Users.AnonymousUser)
                return;
            Scoreset set = Scoreset.GetConfig;
            Score score = set[extname];
            // A null lookup for extname ends without any change.
            if (score == null)
                return;
            Meta.UC.UserScore userScore = Meta.UC.Scores.GetScore(userId);

            ScoreRecord record = new ScoreRecord();
            record.UserId = userId;
            record.ScoreAction = Meta.Contents.ScoreAction.Exchange;
            // The record stores the positive amount, while the user score receives its negation:
            // ext 10 passes -10 to SetExtend.
            record.ScoreValue = ext;
            record.Name = score.Name;
            record.Comment = comment;
            Meta.UC.Scores.Record(record);

            userScore.SetExtend(score.ExtendName, 0 - ext);

            Meta.UC.Scores.Operate(userScore, Meta.Web.Common.ObjectAction.Update);

        }
    }
}
