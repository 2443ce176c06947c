/*
 * Looks up configured score kinds by their extend name and applies score changes to users. The
 * three lookups scan the Scoreset configuration case-insensitively and return an empty string or 0
 * when nothing matches. SetScore and ScoreExchange skip missing and anonymous users, write one or
 * more ScoreRecord entries through Scores, apply the change to the user's UserScore and then
 * persist it with one update.
 */
using System;

using Meta.Passport;
using Meta.Data;

namespace Meta.Contents
{
	/// <summary>
	/// ScoreSet配置管理
	/// </summary>
	public class UserScoreset
	{			
		public static string ExtendName(string extend)
		{
			Scoreset set = Scoreset.GetConfig();
			foreach(Score s in set.Items)
			{
				// Matching lower-cases both sides, so "Ext1" and "ext1" refer to the same score.
				if(s.ExtendName.ToLower() == extend.ToLower())
					return s.Name;
			}
			return "";
		}
		
		public static string Unit(string extend)
		{
			Scoreset set = Scoreset.GetConfig();
			foreach(Score s in set.Items)
			{
				if(s.ExtendName.ToLower() == extend.ToLower())
					return s.Unit;
			}
			return "";
		}
		
		public static int Initial(string extend)
		{
			Scoreset set = Scoreset.GetConfig();
			foreach(Score s in set.Items)
			{
				if(s.ExtendName.ToLower() == extend.ToLower())
					return s.Initial;
			}
			return 0;
		}
		
		/// <summary>
		/// 根据评分类，用户积分方式记录积分信息，通常由系统调用
		/// </summary>
		/// <param name="userId">用户Id</param>
		/// <param name="rule">积分参数</param>
		/// <param name="action">积分行为方式</param>
		/// <param name="ext">积分</param>
		/// <param name="comment">积分说明</param>
		public static void SetScore(int userId , ScoreRule rule ,ScoreAction action  , int ext , string comment )
		{
			// A disabled rule changes nothing: no record and no score update.
			if(!rule.Enabled)
				return;
			
			User user = Meta.Passport.Users.GetUser( userId );
			if(user == null || user.UserName == Users.AnonymousUser)
				return ;

			UserScore us = Scores.GetScore( userId );

			// If the rule has no score attached, nothing is recorded or changed.
			Score s = rule.GetScore;
			if(s!=null)
			{
				
				// The history entry is written before the user's score is changed and saved.
				Scores.Record( new ScoreRecord(){UserId= userId , ScoreAction = action ,  Name = s.Name , Comment = comment ,ScoreValue = ext } );
				us.SetExtend(s.ExtendName , ext  );

				Scores.ScoresAltering( us , ActionType.Update );
			}
		}
		
		/// <summary>
		/// 兑换积分
		/// </summary>
		/// <param name="userId"></param>
		/// <param name="exname"></param>
		/// <param name="ext"></param>
		/// <param name="comment"></param>
		public static void ScoreExchange(int userId ,string exname, int ext , string comment )
		{
			User user = Meta.Passport.Users.GetUser( userId );
			if(user == null || user.UserName == Users.AnonymousUser)
				return ;
							
			// c is the score being spent; its Exchange names the score b that is received, and
			// both must exist or nothing happens.
			Score c  = Scoreset.GetConfig().Get(exname);
			if(c == null)
				return;
			Score b = Scoreset.GetConfig().Get( c.Exchange);
			if(b == null)
				return ;

			UserScore us = Scores.GetScore( userId );
			
			ScoreRecord rd = new ScoreRecord();
			rd.UserId= userId ;
			rd.ScoreAction = ScoreAction.Exchange ;
			rd.ScoreValue = ext;
			rd.Name = c.Name;
			rd.Comment = comment;
			Scores.Record( rd );
						
			// The cast truncates: spending 3 at a rate of 0.5 gives 1, and 100 gives 50.
			int ns = (int)(ext*c.Rate);			
			rd = new ScoreRecord();
			rd.UserId= userId ;
			rd.ScoreAction = ScoreAction.Exchange ;
			rd.ScoreValue = ns ;
			rd.Name = b.Name;
			rd.Comment = comment;
			Scores.Record( rd );
			
			// The source score gets -ext and the target gets the converted amount, and both
			// changes are saved by the single update below.
			us.SetExtend(c.ExtendName , -ext  );
			us.SetExtend(b.ExtendName , ns  );

			Scores.ScoresAltering( us , ActionType.Update );
			
		}
	}

}
