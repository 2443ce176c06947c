/*
 * Defines the abstract data-access contract for channels, channel parameters, specials and side
 * pages, behind one shared instance. The static constructor resolves that instance once. It looks
 * first in the cache under "PortalDataProvider", otherwise asks ProviderManager, and then stores
 * the result with MCache.Max. Instance() only returns the stored object, so the managers can call
 * it on every operation.
 */
using System.Collections.Generic;
using Meta.Web.Configuration;
using Meta;
using Meta.Web;
using Meta.Portal.Channels;
using ChannelParameter = Meta.Contents.ChannelParameter;

namespace Meta.Portal.DataProvider
{
	public abstract class PortalDataProvider
	{
		public abstract List<Channel> GetChannels();
		public abstract Channel ChannelOperate(Channel cn, Operate operate);

		public abstract ChannelParameter GetParameter(int channelId, string paramCode);
		public abstract ChannelParameter GetParameter(int paramId);

		public abstract List<ChannelParameter> GetParams(int channelId);
		public abstract void ParameterOperate(ChannelParameter param, Operate operate);

		public abstract Special GetSpecial(int specialId);
		public abstract void SpecialOperate(Special sp, Operate operate);

		public abstract List<Special> GetSpecials(int channelId,DisplayStyle dispaly);

		public abstract List<Sidepage> GetSidepages();
		public abstract Sidepage SidepageAccess(Sidepage page,Operate operate);

		public static readonly string DataProviderName = "PortalDataProvider";

		/// <summary>
		/// Stays null if neither the cache nor ProviderManager yields a PortalDataProvider, and
		/// Instance() then returns null.
		/// </summary>
		private static PortalDataProvider _defaultInstance = null;

		static PortalDataProvider()
		{
			CreateDefaultProvider();
		}

		public static PortalDataProvider Instance()
		{
			return _defaultInstance;
		}

		private static void CreateDefaultProvider()
		{
			_defaultInstance = MCache.Get(DataProviderName) as PortalDataProvider;
			if (_defaultInstance == null)
			{
				_defaultInstance = ProviderManager.Instance(DataProviderName) as PortalDataProvider;
				MCache.Max(DataProviderName, _defaultInstance);
			}
		}

		/// <summary>
		/// Protected, so only derived provider classes can be instantiated.
		/// </summary>
		protected PortalDataProvider()
		{
		}
	}
}
