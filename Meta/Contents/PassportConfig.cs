/*
 * Holds the passport settings read from passport.config through ConfigManager, with an Enable flag
 * and a list of named passports.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Meta.Contents {
	[Serializable,XmlRoot("Passports")]
	public class PassportConfig:IConfig {
		private List<Passport> items;
		private bool enable;

		[XmlArray("Items")]
		public List<Passport> Items {
			get { return items; }
			set { items=value; }
		}

		[XmlAttribute("Enable")]
		public bool Enable {
			get { return enable; }
			set { enable=value; }
		}

		public Passport Get(string name) {
			// Matches names case-insensitively by lowering both sides and returns null when none
			// match; Items must be set before this is called.
			foreach(Passport ps in Items) {
				if(ps.Name.ToLower()==name.ToLower()) {
					return ps;
				}
			}
			return null;
		}

		public static PassportConfig GetConfig() {
			return ConfigManager.GetConfig("passport.config",typeof(PassportConfig)) as PassportConfig;
		}

		public string GetConfigfile() {
			return "passport.config";
		}
	}
}
