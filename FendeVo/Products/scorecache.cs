/*
 * Pending coupon (score) amounts tied to an order number, stored through ProductManager and cached
 * in MCache under "scorecache:{userId}-{number}". Cache computes one row per configured score type
 * with positive Business and stores it. Finish later passes each stored value to the user's score,
 * records it as a gain, clears the rows and refreshes the cache. Both keep the cache entries for
 * the real user and for user -1 in step, and Finish reads the -1 entry.
 */
using Meta.Web;
using Meta;
using Meta.Web.Common;
using System.Collections.Generic;

namespace FendeVo.Products
{
    public class ScoreCache
    {
        int id;
        string number;
        int userId;
        string name;
        string extendName;
        decimal svalue;
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        public string Number
        {
            get { return number; }
            set { number = value; }
        }
        public int UserId
        {
            get { return userId; }
            set { userId = value; }
        }
        public string ExtendName
        {
            get { return extendName; }
            set { extendName = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public decimal ScoreValue
        {
            get { return svalue; }
            set { svalue = value; }
        }

        static public List<ScoreCache> GetScores(int userId, string number)
        {
            // For example, user 5 and order "A1" give "scorecache:5-A1"; Finish uses user -1 in
            // the key.
            string key = string.Format("scorecache:{0}-{1}", userId, number);
            List<ScoreCache> list = MCache.Get(key) as List<ScoreCache>;
            if (list == null)
            {
                list = ProductManager.Instance().GetScores(userId, number);
                MCache.Insert(key, list);
            }
            return list;
        }

        /// <summary>
        /// 缓存订单分数
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="number"></param>
        /// <param name="amount">订单金额</param>
        static public void Cache(int userId, string number, decimal amount, decimal discountsSocre)
        {
            Meta.Passport.User user = Meta.Passport.Users.GetUser(userId);
            // An unknown user gets no rows at all.
            if (user == null) return;
            Configuration.Scoreset ss = Configuration.Scoreset.GetConfig;
            foreach (Configuration.Score s in ss.Items)
            {
                // Every score type's row starts from the same discount value before its own
                // business amount is added.
                decimal v = discountsSocre;
                if (s.Business <= 0) continue;
                // When Amount is 0, Business is a flat bonus. Otherwise Business is earned per
                // whole Amount of the order: amount 250 with Amount 100 and Business 5 gives 5 × 2
                // = 10, plus the discount.
                if (s.Amount == 0)
                {
                    v += s.Business;
                }else
                {
                    v += s.Business * (int)(amount / s.Amount);
                }
                ScoreCache cache = new ScoreCache();
                cache.UserId = userId;
                cache.Number = number;
                cache.ScoreValue = v;
                cache.Name = s.Name;
                cache.ExtendName = s.ExtendName;
                ProductManager.Instance().InserScore(cache);
            }
            // Both cache keys are reloaded from storage, so readers by user and readers by number
            // alone see the new rows.
            Refresh(userId, number);
            Refresh(-1, number);
        }

        private static void Refresh(int userId, string number)
        {
            string key = string.Format("scorecache:{0}-{1}", userId, number);
            MCache.Insert(key, ProductManager.Instance().GetScores(userId, number));
        }

        static public void Finish(int userId, string number)
        {
            List<ScoreCache> list = GetScores(-1,  number);
            Meta.UC.UserScore userscore = Meta.UC.Scores.GetScore(userId);
            foreach (ScoreCache sc in list)
            {
                // Zero-valued rows do not touch the user's score and are not recorded.
                if (sc.ScoreValue == 0) continue;
                userscore.SetExtend(sc.ExtendName, sc.ScoreValue);
                Meta.UC.ScoreRecord record = new Meta.UC.ScoreRecord();
                record.UserId = userId;
                record.ScoreAction = Meta.Contents.ScoreAction.Gain;
                record.ScoreValue = sc.ScoreValue;
                record.Name = sc.Name;
                record.Comment = sc.Number;
                Meta.UC.Scores.Record(record);
            }
            // The user's score is saved once after all extensions are set. The rows are then
            // cleared and both cache entries reloaded, so the credited values are not seen as
            // pending again.
            Meta.UC.Scores.Operate(userscore, ObjectAction.Update);
            ProductManager.Instance().ClearScore(number);
            Refresh(-1, number);
            Refresh(userId, number);
        }
    }
}
