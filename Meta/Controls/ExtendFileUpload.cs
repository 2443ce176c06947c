/*
 * Renders a div holding a numbered list of file inputs, an add button and a server upload button.
 * On postback the upload button saves each posted file under FilePath and collects the saved
 * names. OnLoad adds the button, starts a new name list and switches the form to multipart
 * encoding. OnPreRender registers the script that appends more file inputs, and after each upload
 * the empty OnSaved hook runs.
 */
namespace Meta.Controls {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	[ToolboxData("<{0}:ExtendFileUpload runat=server></{0}:ExtendFileUpload>"), ToolboxBitmap(typeof(ExtendFileUpload), "Resource.Control.bmp")]
	public class ExtendFileUpload : WebControl {

		Button upload = new Button();
		List<String> fileArray;

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// The button is added on every request, before postback events are raised, so its
			// Click can fire.
			this.Controls.Add(upload);
			upload.Text = "上传";
			upload.Click += new EventHandler(upload_Click);

			fileArray = new List<string>();

			// Without multipart encoding the browser sends no file contents and Request.Files
			// stays empty.
			this.Page.Form.Enctype = "multipart/form-data";
		}

		/// <summary>
		/// 上传目录
		/// </summary>
		public virtual String FilePath {
			get {
				object path = this.ViewState["FilePath"];
				return (path == null) ? "~/upload/" : (String)path;
			}
			set {
				this.ViewState["FilePath"] = value;
			}
		}

		/// <summary>
		/// 生成新的文件名
		/// </summary>
		public bool Rechristen {
			get {
				object b = this.ViewState["Rechristen"];
				// An unset value counts as true.
				return b == null || (bool)b;
			}
			set {
				this.ViewState["Rechristen"] = value;
			}
		}

		protected override HtmlTextWriterTag TagKey {
			get {
				return HtmlTextWriterTag.Div;
			}
		}

		public string[] FilesName {
			get {
				return fileArray.ToArray();
			}
		}

		/// <summary>
		/// 上传文件方法，类似asp里面的Upload类。
		/// </summary>
		protected virtual void Upload() {
			HttpFileCollection uploadedFiles = Page.Request.Files;
			try {
				// Reads every file posted with the request, not only this control's inputs.
				for (int i = 0; i < uploadedFiles.Count; i++) {
					HttpPostedFile postedFile = uploadedFiles[i];
					string fileName = System.IO.Path.GetFileName(postedFile.FileName);
					
					if (!String.IsNullOrEmpty(fileName)) {//如果不为空
						// The new name is the current file time followed by the original
						// extension, so "photo.JPG" keeps ".JPG".
						if(Rechristen) fileName = DateTime.Now.ToFileTime().ToString() + System.IO.Path.GetExtension(postedFile.FileName);
						// 存为配置文件，url地址无法访问
						if(StringHelper.InArray(System.IO.Path.GetExtension(fileName), Meta.Contents.SiteConfig.GetConfig().Filetypes.Split(','), true)) fileName = fileName + ".config";
						fileArray.Add(SaveFile(postedFile, fileName));
					}
				}
			} catch (Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// 保存文件
		/// </summary>
		protected virtual String SaveFile(HttpPostedFile pf, String fileName) {
			pf.SaveAs(MContext.MapPath(FilePath + "/" + fileName));
			return fileName;
		}

		protected override void RenderContents(HtmlTextWriter writer) {
			StringBuilder contents = new StringBuilder();
			contents.Append(@"<ul id='" + ClientID + @"_files' style='list-style-type: decimal;'>");
			contents.Append(@"<li><input type='file' name='File'></li>");
			contents.Append(@"</ul>");
			contents.Append(@"<p style='text-align:center'>");
			// Passing this control's list id lets __addfile append inputs to the right list when
			// several controls share a page.
			contents.Append("<button type='button' id='add' onclick='__addfile(\"" + ClientID + @"_files"")'>增加</button>&nbsp;");
			writer.Write(contents);

			// Renders the child upload button inside the paragraph closed on the next line.
			base.RenderContents(writer);
			writer.Write("</p>");
		}

		void upload_Click(object sender, EventArgs e) {
			Upload();
			OnSaved();
		}

		protected virtual void OnSaved() {
		}

		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			// The key is the type's full name, so the script is registered only once for all
			// instances.
			if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName)) {
				string script = "<script type='text/javascript'>function __addfile(id){var li = document.createElement('li');li.innerHTML= \"<input type='file' name='File'>\"; document.getElementById(id).appendChild(li); }</script>";
				Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, script);
			}
		}
	}
}
