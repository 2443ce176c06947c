/*
 * Describes the article content type for registration: assembly, namespace, code 'Article', editor
 * control, display name and ID 1000, built anew on each read.
 */
using FendeVo.Configuration;
namespace FendeVo.Articles
{
	public class Register : FendeVo.Configuration.IRegister
	{
		#region IRegister 成员

		public object RegisteConfiguration
		{
			get
			{
				ContentType ct = new ContentType();
				ct.Assembly = "FendeVo.Articles";
				ct.Namespace = "FendeVo.Articles";
				ct.Code = "Article";
				ct.ContentMenu = new CommandItemCollection();
				ct.Controls = "ArticleEditor.ascx";
				ct.Name = "$article";
				ct.ID = 1000;
				return ct;
			}
		}

		#endregion
	}
}
