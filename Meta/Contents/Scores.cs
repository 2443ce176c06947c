/*
 * Wraps the content data provider for user score records. It reads a user's score, creates one
 * with initial values when none exists, changes scores, and lists score history through a cache.
 * GetScore is the entry point for the other helpers. Get(ext) and Get(ext, val) both read the
 * current user's score through it, and the second saves the change through ScoresAltering.
 */
using System;
using Meta.Data;
using System.Reflection;
using Meta;

namespace Meta.Contents
{
    /// <summary>
    /// 积分动作类
    /// </summary>
   public  class Scores
   {
       #region static UserScore ScoresAltering(UserScore score, ActionType action)
       /// <summary>
       /// 用户积分
       /// </summary>
       /// <param name="score">积分对象</param>
       /// <param name="action">操作</param>
       /// <returns>改变积分总数</returns>
       public static int ScoresAltering(UserScore score, ActionType action)
       {
           object p = score;
           // A delete sends only the UserId to the provider; every other action sends the whole
           // score object.
           if (action == ActionType.Delete)
               p = score.UserId;//删除只需用户ID
           return   ContentDataProvider.Instance().ScoresAltering(p, action);
       } 
       #endregion
       /// <summary>
       /// 用户积分获取
       /// </summary>
       /// <param name="userID"></param>
       /// <returns></returns>
       public static UserScore GetScore(int userID)
       {
           // When the provider has no row, a new one is created only while a user is signed in. It
           // is created for the userID argument, which need not be that user. With nobody signed
           // in, the result is null.
           UserScore score = ContentDataProvider.Instance().GetScore(userID);
           if (score != null) return score;
           //如果没有积分对象，为新用户创建积分信息
           Meta.Passport.User user = Meta.Passport.Authentication.User;
           if (user != null)
           {
               score = new UserScore();
               score.UserId = userID;
               foreach (PropertyInfo p in typeof(UserScore).GetProperties())
               {
                   // Every public property except one named exactly "Userid" gets the value
                   // UserScoreset.Initial returns for its name; the comparison is case-sensitive.
                   if (p.Name != "Userid")
                   {
                       int val = UserScoreset.Initial(p.Name);
                       score.SetExtend(p.Name, val);
                   }
               }
               // The new score is stored with an add before it is returned.
               ScoresAltering(score, ActionType.Add);
               return score;
           }
           return null;
       }

       /// <summary>
       /// 积分增减记录
       /// </summary>
       /// <param name="record"></param>
       public static void Record(ScoreRecord record)
       {
           ContentDataProvider.Instance().Record(record);          
       }
       /// <summary>
       /// 获取积分增减记录
       /// </summary>
       /// <param name="userId">用户ID</param>
       /// <param name="action">积分行为</param>
       /// <param name="sdate">起始时间</param>
       /// <param name="edate">终止时间</param>
       /// <param name="pageIndex">页码</param>
       /// <param name="pageSize">页大小</param>
       /// <returns></returns>
       public static ObjectSet GetScoreRecords(int userId,ScoreAction action,DateTime sdate,DateTime edate,int pageIndex,int pageSize)
       {
           // The cache key joins all six arguments, with dates in their default string form, so
           // each distinct filter and page is cached separately.
           string key = string.Format("scorerecords-{0}-{1}-{2}-{3}-{4}-{5}", userId, action, sdate, edate, pageIndex, pageSize);
           ObjectSet set = MCache.Get(key) as ObjectSet;
           if (set == null)
           {
               set = ContentDataProvider.Instance().GetScoreRecords(userId, action, sdate, edate, pageIndex, pageSize);
               MCache.Insert(key, set);
           }
           return set;
       }

       /// <summary>
       /// 获取指定积分值
       /// </summary>
       /// <param name="ext"></param>
       /// <returns></returns>
       public static int Get(string ext)
       {
           UserScore score = GetScore(Meta.Passport.Users.CurrentUser.UserId);
           return score.GetExtend(ext);
       }

       /// <summary>
       /// 设置指定积分值
       /// </summary>
       /// <param name="ext"></param>
       /// <param name="val"></param>
       public static void Get(string ext,int val)
       {
           // Despite its name, this overload writes: it sets the value and saves the whole score
           // with an update.
           UserScore score = GetScore(Meta.Passport.Users.CurrentUser.UserId);
           score.SetExtend(ext, val);
           ScoresAltering(score, ActionType.Update);
       }
    }
}
