/*
 * Serializable settings for the Alipay gateway, loaded by ConfigManager from "alipay.config".
 * Field initialisers give defaults for the gateway, payment type, return and notify URLs and
 * charset. Everything else, including the partner, key and ConfigID, must come from the stored
 * file.
 */
using System;
using Meta;
using Meta__ = Meta;

namespace Alipay
{
	[Serializable]
	public class AlipayConfig : IConfig
	{
		#region get/set
		/// <summary>
		/// The notify and return pages use this as the index into PaymentConfig to find the Payment
		/// entry whose callbacks they invoke.
		/// </summary>
		private string cfgId;

		public string ConfigID
		{
			get { return cfgId; }
			set { cfgId = value; }
		}
		/// <summary>
		/// The trailing "?" is needed because CreatUrl and both verification pages append
		/// parameters straight onto this string.
		/// </summary>
		private string gateway = "https://www.alipay.com/cooperate/gateway.do?";
		public string Gateway
		{
			get { return gateway; }
			set { gateway = value; }
		}
		private string service;

		public string Service
		{
			get { return service; }
			set { service = value; }
		}
		private string partner;

		public string Partner
		{
			get { return partner; }
			set { partner = value; }
		}
		private string sign_type;

		public string Sign_type
		{
			get { return sign_type; }
			set { sign_type = value; }
		}
		private string payment_type="1";

		public string Payment_type
		{
			get { return payment_type; }
			set { payment_type = value; }
		}
		
		private string show_url;

		public string Show_url
		{
			get { return show_url; }
			set { show_url = value; }
		}
		private string seller_email;

		public string Seller_email
		{
			get { return seller_email; }
			set { seller_email = value; }
		}
		/// <summary>
		/// Appended to every signed string before hashing, both when building the URL and when
		/// checking callbacks.
		/// </summary>
		private string key;

		public string Key
		{
			get { return key; }
			set { key = value; }
		}
		/// <summary>
		/// Sent as return_url in the signed request, so it must point at the page that runs
		/// AlipayReturn.
		/// </summary>
		private string return_url= "http://domain /api/alipay_return.aspx";

		public string Return_url
		{
			get { return return_url; }
			set { return_url = value; }
		}
		/// <summary>
		/// Sent as notify_url; the server-side notification posted there is handled by
		/// AlipayNotify.
		/// </summary>
		private string notify_url = "http://domain /api/alipay_notify.aspx";

		public string Notify_url
		{
			get { return notify_url; }
			set { notify_url = value; }
		}
		
		/// <summary>
		/// Used as the encoding name for Encoding.GetEncoding when hashing and also sent as
		/// _input_charset, so it must be a name .NET recognises.
		/// </summary>
		private string input_charset="utf-8";

		public string Input_charset
		{
			get { return input_charset; }
			set { input_charset = value; }
		}
		#endregion

		#region IConfig 成员
		public static AlipayConfig GetConfig()
		{
			// The "as" cast returns null if the stored object is not an AlipayConfig.
			return ConfigManager.GetConfig("alipay.config", typeof(AlipayConfig)) as AlipayConfig;
		}

		public string GetConfigfile()
		{
			return "alipay.config";
		}

		#endregion
	}
}
