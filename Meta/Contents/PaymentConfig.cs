/*
 * Holds the list of Payment entries that is read from and written to the XML file "payment.config"
 * through ConfigManager. Entries are found by a case-insensitive id, and CreateId returns the
 * smallest positive integer id not yet in use.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Meta.Contents
{
	/// <summary>
	/// 票据系统
	/// </summary>
	[System.Serializable()  ]
	[XmlRoot("Payments")]
	public class PaymentConfig : IConfig
	{
		[XmlArray("Items")]
		public List<Payment> Items
		{
			get
			{
				return items ;
			}
			set
			{
				items = value ;
			}
		}
		
		public static PaymentConfig GetConfig()
		{
			return ConfigManager.GetConfig("payment.config" , typeof(PaymentConfig)) as PaymentConfig;
		}
		
		public string CreateId()
		{
			// The search starts at 1: with ids "1", "2" and "4" present, it returns "3".
			int id = 1;
			Payment p = this[ id.ToString() ];
			while(p!=null)
			{
				id++;
				p  = this[ id.ToString() ];
			}
			return id.ToString();
		}
		
		public Payment this[string id]
		{
			get
			{
				// A null or empty id always yields null; otherwise both sides are lower-cased, so
				// "A1" matches "a1".
				if(string.IsNullOrEmpty( id ))
					return null;
				foreach( Payment pm in Items )
				{
					if(pm.ID.ToLower() == id.ToLower() )
						return pm;
				}
				return null;
			}
		}
		
		public string GetConfigfile()
		{
			return "payment.config";
		}
			
		List<Payment> items = new List<Payment>();
	}
}
