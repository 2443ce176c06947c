/*
 * Creates a folder, named by the user, below the site-relative folder given in the path request
 * value, then closes the browser window. AttachChildControls reads that path (the site root when
 * it is missing) and wires the button, so it must run before the click handler.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;

namespace FendeVo.Publishing
{
	/// <summary>
	/// 新建文件夹
	/// </summary>
	public class CreateFolder : BaseTemplateControl
	{
		private Button btOK;
		private string path;
		private TextBox name;
		public CreateFolder()
		{
			FileUrl = "skins/CreateFolder.ascx";
		}

		#region 重载方法
		protected override void AttachChildControls()
		{
			path = Context.Request["path"];
			if(string.IsNullOrEmpty(path))
			{
				path = "/";
			}
			btOK = FindControl("btOK") as Button;
			btOK.Click += new EventHandler(btOK_Click);
			name = FindControl("name") as TextBox;
		}
		#endregion

		private void btOK_Click(object sender, EventArgs e)
		{
			// Refuses empty names, the . and .. references and any character in
			// Path.GetInvalidFileNameChars (slashes included), so the name adds exactly one level;
			// a refused name returns silently and leaves the window open.
			if(name.Text=="" || name.Text=="." || name.Text==".." || name.Text.IndexOfAny(System.IO.Path.GetInvalidFileNameChars())>=0)
			{
				return;
			}
			string fullpath = Page.Server.MapPath(path);
			// The parent folder is created first when it does not exist.
			if(!System.IO.Directory.Exists(fullpath))
			{
				System.IO.Directory.CreateDirectory(fullpath);
			}
			fullpath = fullpath + @"\" +name.Text;
			if(!System.IO.Directory.Exists(fullpath))
			{
				System.IO.Directory.CreateDirectory(fullpath);
			}
			Page.Response.Write("<script>javascript:window.close();</script>");
		}
	}
}
