/*
 * Holds one channel parameter as plain data: its own id, the id of the channel it belongs to, a
 * code and a string value, each with a get/set property.
 */
using Meta.Portal.DataProvider;
using Meta.Web;
using Meta;

namespace Meta.Portal.Channels
{
	/// <summary>
	/// 频道参数
	/// </summary>
	public class ChannelParameter
	{
		private int paramId;
		public int ParamId
		{
			get { return paramId; }
			set { paramId = value; }
		}
		private int channelId;
		public int ChannelId
		{
			get { return channelId; }
			set { channelId = value; }
		}
		private string paramCode;
		public string ParamCode
		{
			get { return paramCode; }
			set { paramCode = value; }
		}
		private string paramValue;
		public string ParamValue
		{
			get { return paramValue; }
			set { paramValue = value; }
		}
	}
}
