/*
 * Represents one search hit as a Content that loads the underlying content on first use from its
 * type code and ContentId, and reads fields and page URLs through it.
 */
using System;
using Meta.Data;

namespace Meta.Contents {
	public class SearchItem:Content {
		private int type;
		private Content ct;

		public int Type {
			get { return type; }
			set { type = value; }
		}

		public override string ContentType {
			get { return ContentConfig.GetCode(Type); }
		}

		public override bool AllowExtend {
			get { return false; }
		}

		public override string this[string name] {
			get {
				// Reads the named member on the loaded content through ObjectAgent, turning null
				// into an empty string; the base indexer is used only when no content can be
				// loaded.
				if(ContentData!=null) {
					ObjectAgent agent=new ObjectAgent(ContentData);
					object value=agent[name];
					if(value!=null)
						return value.ToString();
					return "";
				}
				return base[name];
			}
		}

		public Content ContentData {
			get {
				if(ct==null)
					ct=Accessor.GetContent(ContentType,ContentId);
				return ct;
			}
		}

		public override string PageUrlB {
			get {
				return PageUrl;
			}
		}

		public override string PageUrl {
			get {
				// With aspx pages on, a loaded content whose type is configured links to
				// /view-{plugin id}-{content id}.aspx, e.g. /view-3-42.aspx; otherwise the stored
				// URL is returned. With them off, an empty stored URL falls back to the do.aspx
				// search link.
				if(SiteConfig.GetConfig().AspxPage) {
					if(ContentData!=null) {
						PluginItem pi=ContentConfig.GetConfig().Get(ContentType);
						if(pi!=null)
							return ("/view-"+pi.ID+"-"+ContentData.Id+".aspx");
						return pageUrl;
					} else {
						return pageUrl;
					}
				} else {
					if(string.IsNullOrEmpty(pageUrl))
						return "/do.aspx?key=search&id="+ContentId.ToString()+"&t="+ContentType;
					return pageUrl;
				}
			}
			set {
				pageUrl=value;
			}
		}
	}
}
