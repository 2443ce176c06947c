/*
 * Saves a file posted from a dialog page into a web directory and writes a script that hands the
 * stored name back to the opener and closes the window. AttachChildControls works out the target
 * directory from the request's "path" value and wires the OK button. The click handler checks
 * permissions, keeps the directory under GeneralConfig.FileUrl, creates it and calls Upload.
 * Upload checks the extension, picks the stored name, then either watermarks an image or copies
 * the raw bytes. The query flag "f" changes the behaviour of every step.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using System.IO;
using Meta.Web.Configuration;

using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Controls
{
	/// <summary>
	/// Summary description for UploadFiles.
	/// </summary>
	public class UploadFilesA:BaseTemplateControl
	{
		FileUpload fileUpload;
		Button btOK;
		string path;
		/// <summary>
		/// Validate compares these without the leading dot and ignoring case, and only for users
		/// outside the admin groups.
		/// </summary>
		private string[] valiExe = {".asp",".aspx",".html",".htm",".js",".exe",".dll",".ashx",".asmx",".ascx",".axd",".svc",".soap",".rem",".xamlx",".config",".cshtml",".vbhtml",".master",".asa",".asax",".cer",".cdx",".shtml",".shtm",".stm",".xhtml",".svg",".svgz",".xml",".xsl",".xslt",".hta",".vbs",".wsf",".bat",".cmd",".com",".php",".jsp",".cgi",".pl" };	
		string acceptedFileTypes;
		public UploadFilesA():base()
		{
			this.FileUrl = "views/UploadFiles.ascx";

		}

		protected override void AttachChildControls()
		{
			this.path = Context.Request["path"];
			if(MContext.Current.GetIntFromQueryString("f")!=1)
			{
				this.path  = GeneralConfig.FileUrl + this.path;
			}

			// The default is used only when the result is empty, for example with f=1 and no path
			// given, or when both FileUrl and path are empty.
			if(string.IsNullOrEmpty(path)) path = "/images/";

			
			this.btOK = this.FindControl("btOK") as Button;
			this.fileUpload = this.FindControl("fileUpload") as FileUpload;

			// FindControl must find both controls in the views/UploadFiles.ascx template, or this
			// line fails.
			this.btOK.Click +=new System.EventHandler(this.btOK_Click);

		}


		private void btOK_Click(object sender, System.EventArgs e)
		{
			if(!fileUpload.HasFile)return ;
			// 指定目录上传(文件管理)需文件管理的权限
			if(MContext.Current.GetIntFromQueryString("f")==1) Validator.Check(PermissionAccess.Admin,FendeVo.Publishing.ConsolePermissions.SystemConsole);

			string path = Page.Server.MapPath(this.path);
			if(MContext.Current.GetIntFromQueryString("f")!=1 && !string.IsNullOrEmpty(GeneralConfig.FileUrl))
			{
				string root = System.IO.Path.GetFullPath(Page.Server.MapPath(GeneralConfig.FileUrl)).TrimEnd('\\') + "\\";
				string full = System.IO.Path.GetFullPath(path).TrimEnd('\\') + "\\";
				if(!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
				{
					Messages.RedirectErrorPage(MContext.GetString("msg_invalidfiletype"));
					return;
				}
			}
			// CreateDirectory also creates any missing parent folders.
			if(!System.IO.Directory.Exists(path))
			{
				System.IO.Directory.CreateDirectory(path);
			}

			string filename = Upload(fileUpload,path);
			// The dialog reads the stored name through window.returnValue.
			Page.Response.Write("<script>javascript:window.returnValue='" + filename + "'; window.close();</script>");	

		}
		//接受的文件
		public string AcceptedFileTypes
		{
			get{
				if(this.acceptedFileTypes==null)
					acceptedFileTypes = MContext.Current.QueryString["type"];
				return this.acceptedFileTypes;
			}
			
		}
		/// <summary>
		/// ext comes without the dot. Anonymous users fail before any other test. If a "type" list
		/// is given, ext must equal one entry ignoring case, so type=jpg,png accepts "PNG". Entries
		/// are not trimmed.
		/// </summary>
		private bool Validate(string ext)
		{
		    if(!MContext.Current.IsAuthenticated)return false;
			//Admin user can pass validation
			if(!Validator.InAdminUserGroups(MContext.Current.User.GroupId ))
			{ 
			    foreach(string e in this.valiExe)
			    {
				    if(ext.ToLower()==e.TrimStart('.').ToLower())
				    {
					    return false;	
				    }
			    }
			}
			if(!string.IsNullOrEmpty(AcceptedFileTypes))
			{
				string[] types = AcceptedFileTypes.Split(',');
				foreach(string type in types)
				{
					if(ext.ToLower() == type.ToLower())
					{
						return true;
					}
				}
				return false;
			}
			
			return true;
		}

		private bool IsValidFileName(string name)
		{
			// Any directory part makes the name differ from GetFileName, so "a/b.txt" is rejected.
			if(string.IsNullOrEmpty(name) || name != System.IO.Path.GetFileName(name)) return false;
			// Rejects drive or stream colons and trailing dots or spaces.
			if(name.IndexOf(':')>=0 || name.EndsWith(".") || name.EndsWith(" ")) return false;
			string ext = System.IO.Path.GetExtension(name);
			// A name with no extension returns true without calling Validate.
			return ext.Length == 0 || Validate(ext.Substring(1));
		}
		
		public string Upload( System.Web.UI.WebControls.FileUpload upload,string path)
		{
			if(upload.HasFile)
			{
				string ext = System.IO.Path.GetExtension(upload.FileName).TrimStart('.');
				if(!Validate(ext))
				{
					//invalid file
					Messages.RedirectErrorPage(MContext.GetString("msg_invalidfiletype"));
					return "";
				}

				string filename = System.IO.Path.GetFileName(upload.FileName);
				int isImage = MContext.Current.GetIntFromQueryString("f");
                // With f=1 the client's own file name is kept, with any directory part removed.
                if(isImage!=1)
				{
					
					string fn = MContext.Current.QueryString["fn"];
					if(string.IsNullOrEmpty(fn))
					{
						// The file-time count gives a numeric name that keeps the uploaded
						// extension.
						filename = DateTime.Now.ToFileTime().ToString() + System.IO.Path.GetExtension(upload.FileName);
				    
					}
					else
					{
						if(!IsValidFileName(fn))
						{
							//invalid file
							Messages.RedirectErrorPage(MContext.GetString("msg_invalidfiletype"));
							return "";
						}
						filename = fn;
					}
				}
				string extention  = System.IO.Path.GetExtension(upload.FileName).ToLower();

				int watermark = MContext.Current.GetIntFromQueryString("w");
				if(watermark ==1 )
				{
					// With w=1 other extensions fall through to the plain byte copy below.
					if(extention ==".gif" || extention ==".jpg" || extention ==".jpeg" || extention ==".bmp" || extention ==".png")
					{
						System.Drawing.Image image = System.Drawing.Image.FromStream(upload.FileContent);
						Watermarks.DoWatermark(image);
						image.Save(path+"\\" +filename);
						image.Dispose();
						return filename;
					}

				}
				// File.Create overwrites any existing file with the same name.
				System.IO.FileStream stream = System.IO.File.Create(path+"\\" +filename);
				byte[] data = new byte[upload.FileContent.Length];
				// The buffer holds the whole upload and is filled by a single Read call.
				upload.FileContent.Read(data,0,data.Length);
				stream.Write(data,0,data.Length);
				stream.Close();
				return filename;
			}
			return "";
		}

	
	}
}
