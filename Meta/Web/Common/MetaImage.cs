/*
 * Image control that exposes its picture as an IValue. Reading Value returns only the file name of
 * ImageUrl. Setting Value builds ImageUrl from Path, or from DefaultImageUrl when the value is
 * null or empty. Path and DefaultImageUrl persist in ViewState.
 */
using System;
using System.Web;
using System.Web.UI;
using Meta.Web.Configuration;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
namespace Meta.Web.Common
{
	public class MetaImage : System.Web.UI.WebControls.Image, IValue
	{
	    public void SetParam(object o) { }
		public string Path
		{
			get
			{
				object obj = this.ViewState["path"]  ;
				if (obj != null)
				{
					return (string)obj;
				}
				return "/images/";
			}
			set
			{
				this.ViewState["path"] = value;
			}
		}

		public string DefaultImageUrl
		{
			get
			{
				object obj = this.ViewState["DefaultImageUrl"];
				if (obj != null)
				{
					return (string)obj;
				}
				return "";
			}
			set
			{
				this.ViewState["DefaultImageUrl"] = value;
			}
		}

		private string GetDefaultImageUrl()
		{
			string url = DefaultImageUrl;
			if (DefaultImageUrl.IndexOf(".") == -1)
			{
				url = Urls.GetUrl(DefaultImageUrl);
			}
			if (url.IndexOf("http://") == -1)
			{
				url = ResolveUrl(url);
			}
			return url;
		}

		public Control GetControl()
		{
			return this;
		}

		public object Value
		{
			get
			{
				return System.IO.Path.GetFileName(ImageUrl);
			}
			set
			{
				if (value != null)
				{
					string v = value.ToString();
					if (!string.IsNullOrEmpty(v))
					{
						// A bare file name gets Path prepended, with a slash added if Path lacks
						// one; for example, Path /pics and value a.png give /pics/a.png. A value
						// that contains a slash is used unchanged.
						if (v.IndexOf("/") == -1)
						{
							string path = this.Path;
							if (this.Path == "" || this.Path[this.Path.Length - 1] != '/')
							{
								path = this.Path + "/";
							}
							v = path + v;
						}
						ImageUrl = v;
					}
					else
					{
                        ImageUrl = GetDefaultImageUrl();
					}
				}
				else
				{
					ImageUrl =GetDefaultImageUrl();
				}
 
			}
		}
 
	}
}
