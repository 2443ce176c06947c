/*
 * Routes article create, update and delete through Contents.Access, and serves paged lists of
 * image articles or of a user's articles in a channel. Each list method builds a cache key from
 * its arguments and returns the cached ObjectSet when one exists. Otherwise it asks the configured
 * article data provider and stores the result under that key.
 */
using Meta.Web;
using Meta;
using Meta.Web.Common;

namespace FendeVo.Articles
{
	/// <summary>
	/// 内容访问类
	/// </summary>
	public class ArticleAccess
	{
		#region 接口
		public static int Create(Article article)
		{
			return Contents.Access(article, ObjectAction.Create);
		}
		public static void Update(Article article)
		{
			Contents.Access(article, ObjectAction.Update);
		}
		public static void Delete(Article article)
		{
			Contents.Access(article, ObjectAction.Delete);
		}

		public static ObjectSet GetImageArticles(int channelId, int pageIndex, int pageSize)
		{
			SortOrder sortOrder = new SortOrder();
			// Wraps the channel in an array and passes -1 as the special id and an empty recommend
			// array to the full overload.
			return GetImageArticles(-1, new int[] { channelId }, new int[] { }, pageIndex, pageSize, sortOrder);
		}

		public static ObjectSet GetImageArticles(int channelId, int recommend, int pageIndex, int pageSize)
		{
			SortOrder sortOrder = new SortOrder();
			return GetImageArticles(-1, new int[] { channelId }, new int[] { recommend }, pageIndex, pageSize, sortOrder);
		}

		public static ObjectSet GetImageArticles(int specialId, int[] channelIds, int[] recommends, int pageIndex, int pageSize, SortOrder sortOrder)
		{
			// Array members are joined with '|', so channels {3,7} give '3|7'. The sort order
			// enters the key through its string form, so two orders share a cache entry when their
			// strings match.
			string key = string.Format("contents-imagearticles-{0}-{1}-{2}-{3}-{4}-{5}", specialId, Util.Join("|", channelIds), Util.Join("|", recommends), pageIndex, pageSize, sortOrder);
			ObjectSet set = MCache.Get(key) as ObjectSet;
			if (set == null)
			{
				set = ArticleDataProvider.Instance().GetImageArticles(specialId, channelIds, recommends, pageIndex, pageSize, sortOrder);
				MCache.Insert(key, set);
			}
			return set;
		}



		public static ObjectSet GetArticles(int userID, int channelId, int pageIndex, int pageSize)
		{
			string key = string.Format("articles-{0}-{1}-{2}-{3}", userID, channelId, pageIndex, pageSize);
			ObjectSet os = MCache.Get(key) as ObjectSet;
			// The sort is fixed to created date, so it is left out of the key.
			SortOrder sortOrder = new SortOrder(SortOrderFlags.CreatedDate);
			if (os == null)
			{
				os = ArticleDataProvider.Instance().GetArticles(userID, channelId, pageIndex, pageSize, sortOrder);
				MCache.Insert(key, os);
			}
			return os;
		}
		#endregion
	}
}
