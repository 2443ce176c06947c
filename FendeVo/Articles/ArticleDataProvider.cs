/*
 * Holds one shared article data provider, resolved once in the static constructor under the name
 * 'ContentDataProvider'. It is taken from MCache if present; otherwise ProviderManager creates it
 * and it is stored with MCache.Max. Instance() returns that object.
 */
using System.Web;

using Meta.Web;
using Meta;
using Meta.Web.Configuration;

namespace FendeVo.Articles
{
	public abstract class ArticleDataProvider
	{
		#region Provider
		public static readonly string DataProviderName;
		private static IArticleDataProvider _defaultInstance;

		static ArticleDataProvider()
		{
			DataProviderName = "ContentDataProvider";
			_defaultInstance = null;
			CreateDefaultProvider();
		}

		public static IArticleDataProvider Instance()
		{
			return (IArticleDataProvider)_defaultInstance;
		}

		private static void CreateDefaultProvider()
		{
			_defaultInstance = MCache.Get(DataProviderName) as IArticleDataProvider;
			if (_defaultInstance == null)
			{
				_defaultInstance = ProviderManager.Instance(DataProviderName) as IArticleDataProvider;
				MCache.Max(DataProviderName, _defaultInstance);
			}
		}
		#endregion
	}
}
