/*
 * Describes a serializable score rule: an id, a name, an enabled flag, the name of the score it
 * affects, and items that each pair an id and name with an integer value. GetScore looks that
 * score up by name in the Scoreset configuration, and ExtendName reads through it. Get finds an
 * item by id.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using Meta.Data;

namespace Meta.Contents {
	///<summary>
	///积分规则
	///</summary>
	[Serializable]
	public class ScoreRule {
		[Serializable]
		public class ScoreRuleItem {
			#region constructors
			public ScoreRuleItem() {}
			#endregion

			#region private members
			private int id;
			private string name;
			private int val;
			#endregion

			#region public properties
			[XmlAttribute("Id")]
			public int Id {
				get { return id; }
				set { id=value; }
			}
			[XmlAttribute("Name")]
			public string Name {
				get { return name; }
				set { name=value; }
			}
			[XmlAttribute("Value")]
			public int Value {
				get { return val; }
				set { val=value; }
			}
			#endregion
		}

		#region constructors
		public ScoreRule() {
		}
		#endregion

		#region private members
		private Guid ruleId;
		private string name;
		private bool enabled;
		private string scorename;
		/// <summary>
		/// Starts as an empty list, so Get can iterate before any items are assigned.
		/// </summary>
		private List<ScoreRuleItem> rules=new List<ScoreRuleItem>();
		#endregion

		#region public properties

		[XmlAttribute("RuleId")]
		public Guid RuleId {
			get { return ruleId; }
			set { ruleId=value; }
		}

		[XmlAttribute("ScoreName")]
		public string ScoreName {
			get { return scorename; }
			set { scorename=value; }
		}

		[XmlAttribute("Name")]
		public string Name {
			get { return name; }
			set { name=value; }
		}

		[XmlAttribute("Enabled")]
		public bool Enabled {
			get { return enabled; }
			set { enabled=value; }
		}

		[XmlArray("Rules")]
		public List<ScoreRuleItem> Rules {
			get { return rules; }
			set { rules=value; }
		}

		public string ExtendName {
			get {
				Score sr=GetScore;
				if(sr!=null)
					return sr.ExtendName;
				// An empty string when no score name is set or Scoreset has no score by that name.
				return "";
			}
		}

		public Score GetScore {
			get {
				// Null when no score name is set; otherwise whatever Scoreset returns for that
				// name.
				return (!string.IsNullOrEmpty(scorename)) ? (Scoreset.GetConfig().Get(scorename)) : null;
			}
		}
		#endregion

		public ScoreRuleItem Get(int id) {
			foreach(ScoreRuleItem sri in Rules) {
				if(sri.Id==id)
					return sri;
			}
			// A missing id yields a new empty item rather than null, so callers read Value 0
			// without a null check.
			return new ScoreRuleItem();
		}
	}
}
