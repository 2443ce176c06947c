/*
 * Renders an admin file browser over folders under the web application's physical root, and lets
 * the user download or delete entries, go up a folder, and open upload and new-folder dialogs. The
 * folder comes from the "cif" request value and is held in the CurrentFilesFolder hidden field.
 * The client-side divClick handler writes the chosen entry into the SelectFile hidden field, with
 * a leading ':' marking a folder. Every disk path built from these fields passes through
 * MapInsideApplication before use. DisplayImages rebuilds the tile gallery on first load and after
 * each action that changes the folder's contents.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;

namespace FendeVo.Publishing
{
	/// <summary>
	///		文件管理面板
	/// </summary>
	public class ManageFiles : BaseTemplateControl
	{
		private System.Web.UI.WebControls.Button Upload;
		private System.Web.UI.WebControls.Button Delete;
		private System.Web.UI.WebControls.Button Download;
		private System.Web.UI.WebControls.Button up;
		private System.Web.UI.WebControls.Button CreateFolder;

		/// <summary>
		/// 指针对应的文件路径
		/// </summary>
		private System.Web.UI.HtmlControls.HtmlInputHidden CurrentFilesFolder;

		/// <summary>
		/// 选中的文件或目录名
		/// </summary>
		private System.Web.UI.HtmlControls.HtmlInputHidden SelectFile;

		/// <summary>
		/// 文件视图
		/// </summary>
		private System.Web.UI.WebControls.Panel GalleryPanel;

		/// <summary>
		/// 状态
		/// </summary>
		private System.Web.UI.WebControls.Label gallerymessage;

		/// <summary>
		/// 操作消息
		/// </summary>
		private System.Web.UI.WebControls.Literal ResultsMessage;

		/// <summary>
		/// 构造函数
		/// </summary>
		public ManageFiles()
		{
			// AttachChildControls looks up each of these controls by ID, so the skin must define
			// them with matching types, or the casts and the Click wiring fail.
			this.FileUrl = "skins/managefiles.ascx";
		}

		/// <summary>
		///		初始化控件
		/// </summary>
		protected override void AttachChildControls()
		{
			// The permission check runs before any control is wired or any path is read.
			Validator.Check(PermissionAccess.Admin,ConsolePermissions.SystemConsole); 

			Upload=(System.Web.UI.WebControls.Button)this.FindControl("Upload");
			Upload.Click+=new EventHandler(Upload_OnClick);
			CreateFolder=(System.Web.UI.WebControls.Button)this.FindControl("CreateFolder");
			CreateFolder.Click+=new EventHandler(CreateFolder_Click);
			
			Delete=(System.Web.UI.WebControls.Button)this.FindControl("Delete");
			Delete.Click+=new EventHandler(Delete_OnClick);
			Delete.Attributes.Add("onclick","return confirm('确定要删除选择的文件?');");
			Download=(System.Web.UI.WebControls.Button)this.FindControl("Download");
			Download.Click+=new EventHandler(Download_Click);


			// The two hidden fields carry the current folder and the selected entry across
			// postbacks, and the client script fills them in.
			CurrentFilesFolder=(System.Web.UI.HtmlControls.HtmlInputHidden)this.FindControl("CurrentFilesFolder");
			SelectFile=(System.Web.UI.HtmlControls.HtmlInputHidden)this.FindControl("SelectFile");
			GalleryPanel=(Panel)this.FindControl("GalleryPanel");
			gallerymessage=(Label)this.FindControl("gallerymessage");
			ResultsMessage=(Literal)this.FindControl("ResultsMessage");

			up=(Button)this.FindControl("up");
			up.Click+=new EventHandler(up_Click);


			// Obtain  directory information to display
			string curDir=Page.Request["cif"]+"";
			// Adding "" turns a missing "cif" value into an empty string. An empty value selects
			// DefaultFilesFolder and disables Up, since there is no parent folder.
			if(curDir!="")
			{
				CurrentFilesFolder.Value=curDir;
			}
			else
			{
				CurrentFilesFolder.Value=DefaultFilesFolder;
				up.Enabled=false;
			}

			// The Upload and CreateFolder buttons first open a modal dialog for the current
			// folder, encoded for the JavaScript string. Their server Click handlers then only
			// refresh the gallery.
			Upload.Attributes.Add("onclick","window.showModalDialog('../utility/modalpage.aspx?src=UploadFilesa.aspx?path=/"+HttpUtility.JavaScriptStringEncode(CurrentFilesFolder.Value)+"/|f=1','','dialogWidth=360px;dialogHeight=120px;status=No;resizable=No;scroll=No')");
			CreateFolder.Attributes.Add("onclick","window.showModalDialog('../utility/modalpage.aspx?src=CreateFolder.aspx?path=/"+HttpUtility.JavaScriptStringEncode(CurrentFilesFolder.Value)+"/','','dialogWidth=360px;dialogHeight=120px;status=No;resizable=No;scroll=No')");
			
			// Postbacks skip this call; each handler redraws the gallery itself when it needs to.
			if(!this.Page.IsPostBack)
			{
				DisplayImages();				
			}

			// Adds a site-map node whose resource key is "title_" followed by the current page
			// title.
			Meta.Web.Common.SiteMap.AddNode(ResourceManager.GetString("title_"+PageHeader.CurrentPageTitle));

		}

		/// <summary>
		/// 新建目录
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CreateFolder_Click(object sender, System.EventArgs e)
		{
			DisplayImages();
		}

		/// <summary>
		/// 下载
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Download_Click(object sender, System.EventArgs e)
		{
			// A selection starting with ':' is a folder, which cannot be downloaded. "undefined"
			// is what the client sends when nothing was clicked.
			if(SelectFile.Value!=""&&SelectFile.Value[0]!=':'&&SelectFile.Value!="undefined")
			{
				try
				{
					string smapp=System.Web.HttpContext.Current.Request.PhysicalApplicationPath;
					// The folder and file name are joined with a backslash and checked against the
					// application root, so a name such as "..\x" throws and ends up in the error
					// message.
					string fullPath=MapInsideApplication(smapp,CurrentFilesFolder.Value+"\\"+SelectFile.Value);
					Page.Response.Clear();
					// Every download is sent with the zip content type, and the file name in the
					// header is the selection exactly as given.
					Page.Response.ContentType="application/x-zip-compressed";		//指定文件头信息
					Page.Response.AddHeader("Content-Disposition","attachment;filename="+SelectFile.Value);
					Page.Response.TransmitFile(fullPath);
					Page.Response.Flush();
					Page.Response.End();
					ResultsMessage.Text="下载了: "+SelectFile.Value;
				} 
				catch(Exception EE)
				{
					ResultsMessage.Text="下载失败。"+EE.Message; 
				}
				
			}
			else
			{
				ResultsMessage.Text="未选择要下载的文件";
			}

		}

		/// <summary>
		/// 返回上级目录
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void up_Click(object sender, System.EventArgs e)
		{
			// Drops the last backslash segment. For example, "upload\pics" becomes "upload", and a
			// folder with no backslash becomes "" (the default folder).
			string upperLevel=(CurrentFilesFolder.Value.LastIndexOf("\\")>-1?CurrentFilesFolder.Value.Substring(0,CurrentFilesFolder.Value.LastIndexOf("\\")):"");
			MContext.Current.Redirect("managefiles.aspx?&cif="+upperLevel);
		}

		/// <summary>
		/// 默认文件夹路径
		/// </summary>
		private string DefaultFilesFolder="";

		/// <summary>
		/// 文件图像
		/// </summary>
		public string FileImage
		{
			get
			{
				// Backed by ViewState, and empty when unset. DisplayImages uses it as the fallback
				// icon name under images/.
				object o=ViewState["FileImage"];
				return o==null?string.Empty:(string)o;
			}
			set
			{
				ViewState["FileImage"]=value;
			}
		}


		/// <summary>
		/// 根目录
		/// </summary>
		public  string RootFilesFolder
		{
			get
			{
				// Stored under the "RootImagesFolder" key, and falls back to DefaultFilesFolder.
				// Here it is read only for the empty-folder message.
				object o=ViewState["RootImagesFolder"];
				return o==null?DefaultFilesFolder:(string)o;
			}
			set
			{
				ViewState["RootImagesFolder"]=value;
			}
		}

		/// <summary>
		/// 没有文件
		/// </summary>
		private string NoFilesMessage="该文件夹不存在或者是空的";
		/// <summary>
		/// 没有指定要删除的文件
		/// </summary>
		private string NoFileToDeleteMessage="您没有选中要删除的文件。";

		/// <summary>
		/// Only these lowercase extensions are loaded as pictures. IsValidFileType compares
		/// case-sensitively, so "a.JPG" is treated as a plain file.
		/// </summary>
		private string[] AcceptedFileTypes={"jpg","jpeg","jpe","gif","png"};

		/// <summary>
		///		上传图片
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void Upload_OnClick(object sender, System.EventArgs e)
		{
			DisplayImages();
		} 

		/// <summary>
		///		删除文件或目录
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void Delete_OnClick(object sender, System.EventArgs e)
		{
			if(SelectFile.Value!=""&&SelectFile.Value!="undefined")
			{
				try
				{
					string smapp=System.Web.HttpContext.Current.Request.PhysicalApplicationPath;
					//根据底下的选择判断是否为目录和文件
					string fileName=SelectFile.Value;
					// A leading ':' marks a folder, which is deleted with all of its contents.
					// Otherwise the name is deleted as a single file.
					if(fileName[0]==':')
					{
						fileName=fileName.Substring(1);
						Directory.Delete(MapInsideApplication(smapp,CurrentFilesFolder.Value+"\\"+fileName),true);
					}
					else
					{
						File.Delete(MapInsideApplication(smapp,CurrentFilesFolder.Value+"\\"+SelectFile.Value));
					}

					ResultsMessage.Text="已删除: "+fileName;
						
				} 
				catch(Exception EE)
				{
					ResultsMessage.Text="删除失败:"+EE.Message; 
				}
				
			}
			else
			{
				ResultsMessage.Text=NoFileToDeleteMessage;
			}
			// The gallery is redrawn whether the delete succeeded, failed or had nothing selected.
			DisplayImages();
		}

		/// <summary>
		/// 组合应用程序目录下的路径，并确认其未超出应用程序目录
		/// </summary>
		private static string MapInsideApplication(string smapp,string relative)
		{
			// The root gets a trailing separator so that a sibling such as "C:\app2" cannot pass
			// as being inside "C:\app".
			string root=Path.GetFullPath(smapp);
			if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				root+=Path.DirectorySeparatorChar;
			}
			string combined=smapp+relative;
			string full=Path.GetFullPath(combined);
			if(!(full+Path.DirectorySeparatorChar).StartsWith(root,StringComparison.OrdinalIgnoreCase))
			{
				throw new UnauthorizedAccessException("路径超出应用程序目录");
			}
			// Returns the unnormalized combined path; the resolved form is used only for the
			// check.
			return combined;
		}

		private bool IsValidFileType(string FileName)
		{	
			// Takes the text after the last dot. With no dot, LastIndexOf gives -1, so the whole
			// name is compared. For example, "readme" stays "readme" and matches nothing.
			string Extension=FileName.Substring(FileName.LastIndexOf(".")+1,FileName.Length-FileName.LastIndexOf(".")-1);
			for(int i=0; i<AcceptedFileTypes.Length; i++)
			{
				if(Extension==AcceptedFileTypes[i])
				{
					return true;
				}
			}
			return false;
	   }




		private string[] ReturnFilesArray()
		{
			try
			{
				string smapp=System.Web.HttpContext.Current.Request.PhysicalApplicationPath;
				string sm=MapInsideApplication(smapp,CurrentFilesFolder.Value);
				// Any failure, including a folder outside the application root or a missing one,
				// returns null instead of throwing.
				string[] filePath=Directory.GetFiles(sm,"*");
				return filePath;
			}
			catch
			{
				return null;
			}
		}

		private string[] ReturnDirectoriesArray()
		{
			try
			{
				string smapp=System.Web.HttpContext.Current.Request.PhysicalApplicationPath;
				string sm=MapInsideApplication(smapp,CurrentFilesFolder.Value);
				string[] DirctoryPath=Directory.GetDirectories(sm,"*");
				return DirctoryPath;
			}
			catch
			{
				return null;
			}
		}


		/// <summary>
		///		显示图像
		/// </summary>
		public void DisplayImages()
		{	


			string[] filePath=ReturnFilesArray();		//存放文件夹下面的所有信息
			string[] DirctoryPath=ReturnDirectoriesArray();		//存放文件夹下面的所有信息

			string smapp=System.Web.HttpContext.Current.Request.PhysicalApplicationPath;
			
			string imagepathname;
			if(Page.Request.ApplicationPath.EndsWith("/"))
			{
				imagepathname=Page.Request.ApplicationPath;
			}
			else
			{
				imagepathname=Page.Request.ApplicationPath+"/";	
			}
			GalleryPanel.Controls.Clear();

			// Only the case where both listings failed shows the message; an existing empty folder
			// just renders no tiles.
			if(filePath==null&&DirctoryPath==null)
			{
				gallerymessage.Text=NoFilesMessage+": "+RootFilesFolder;
				return;
			}


			string File1="";
			string URL="";
			// Each tile fits inside a 94×94 box.
			int imgWidth=94;
			int imgHeight=94;

			// 目录
			foreach(string dir in DirctoryPath)
			{
				try
				{
					// 目录
					string FullPath=dir.ToString();
					HtmlImage image=new HtmlImage();
					image.Src=imagepathname+"images/folder.big.gif";
					image.Attributes["unselectable"]="on";
					image.Attributes["align"]="absmiddle";
					image.Attributes["vspace"]="29";

					Panel FileDiv=new Panel();
					FileDiv.CssClass="fileholder";
					FileDiv.Attributes["unselectable"]="on";
					// Passes the folder name with a ':' prefix, so Download and Delete can tell it
					// is a folder.
					FileDiv.Attributes["onclick"]="divClick(this,':"+HttpUtility.JavaScriptStringEncode(FullPath.Substring(FullPath.LastIndexOf("\\")+1))+"');";
					FileDiv.Attributes["ondblclick"]="window.navigate('"+Page.Request.Url.AbsolutePath+"?cif="+HttpUtility.JavaScriptStringEncode(FullPath.Replace(smapp,""))+"');";
					
					FileDiv.Controls.Add(image);
					
					Panel FileHolderTable=new Panel();
					FileHolderTable.CssClass="filespacer";
					FileHolderTable.Controls.Add(FileDiv);
					
					Panel FileTitle=new Panel();
					FileTitle.CssClass="titleHolder";
					// The title strips the current folder's physical prefix so that only the
					// folder's own name is shown.
					string curDir=(string.IsNullOrEmpty(CurrentFilesFolder.Value)?smapp:smapp+CurrentFilesFolder.Value+"\\");
					FileTitle.Controls.Add(new LiteralControl(FullPath.Replace(curDir,"")));
					FileHolderTable.Controls.Add(FileTitle);
					
					GalleryPanel.Controls.Add(FileHolderTable);
				}
				catch
				{
				}
				
			}

			//文件
			foreach(string path in filePath)
			{				
				try
				{
					File1=path.ToString();
					// Keeps only the file name after the last backslash.
					File1=File1.Substring((File1.LastIndexOf("\\")+1));
					URL=imagepathname;											//得到该文件的路径
					// The application path normally has no backslash, so LastIndexOf gives -1 and
					// the whole path is kept. The current folder and file name are then appended.
					URL=URL.Substring(URL.LastIndexOf("\\")+1);				//获取程序的执行根目录地址
					URL+=CurrentFilesFolder.Value;
					URL+="/";
					URL+=File1;

					HtmlImage image=new HtmlImage();
					image.Src=URL;
					System.Drawing.Image img=null;
					//判断是否是图片
					if(!IsValidFileType(File1))
					{
						// Non-picture files get a blank 94×94 bitmap, so the sizing below yields a
						// full-box icon with no vspace.
						img=new Bitmap(imgWidth,imgHeight);
						string extension=Path.GetExtension(File1);
						if(extension.Length>0)
						{
							extension=extension.Substring(1);
						}
						
						string imageURL=imagepathname+"images/"+extension+".gif";
						
						// Uses images/<extension>.gif when it exists on disk, and the FileImage
						// fallback otherwise.
						if(File.Exists(Page.Server.MapPath(imageURL)))
						{
							//存在类型的图片，就显示类型的图片，否则显示默认的图片
							image.Src=imageURL;
						}
						else
						{
							image.Src=imagepathname+"images/"+FileImage;
						}
					}
					else
					{
						img=System.Drawing.Image.FromFile(path.ToString());
					}
					
					image.Attributes["unselectable"]="on";
			
					// Scales the longer side down to 94 and keeps the aspect ratio. For example, a
					// 200×100 image becomes 94×47, and a 60×40 one keeps its size.
					if(img.Width>img.Height)
					{
						if(img.Width>imgWidth)
						{
							image.Width=imgWidth;
							image.Height=Convert.ToInt32((img.Height*imgWidth)/img.Width);
						}
						else
						{
							image.Width=img.Width;
							image.Height=img.Height;
						}
					}
					else if(img.Height>imgHeight)
					{
						image.Height=imgHeight;
						image.Width=Convert.ToInt32((img.Width*imgHeight)/img.Height);
					}
					else
					{
						image.Width=img.Width;
						image.Height=img.Height;
					}
							
					if(image.Height<imgHeight)
					{
						// Centres the image vertically with integer division. For example, with a
						// height of 47: 94/2 − 47/2 = 47 − 23 = 24.
						image.Attributes["vspace"]=Convert.ToInt32((imgHeight/2)-(image.Height/2)).ToString();
					}
					
					
					Panel FileDiv=new Panel();
					FileDiv.CssClass="fileholder";
					// Files are passed without the ':' prefix, which marks them as files for
					// Delete and Download.
					FileDiv.Attributes["onclick"]="divClick(this,'"+HttpUtility.JavaScriptStringEncode(File1)+"');";
					FileDiv.Controls.Add(image);
					
					Panel FileHolderTable=new Panel();
					FileHolderTable.CssClass="filespacer";
					FileHolderTable.Controls.Add(FileDiv);
					
					Panel FileTitle=new Panel();
					FileTitle.CssClass="titleHolder";
					FileTitle.Controls.Add(new LiteralControl(File1));
					FileHolderTable.Controls.Add(FileTitle);
					
					GalleryPanel.Controls.Add(FileHolderTable);
					// Any failure while building a tile is swallowed, so that entry is simply left
					// out of the gallery.
					img.Dispose();
				}
				catch
				{
				}

			}
			// Clears any earlier empty-folder message once tiles have been built.
			gallerymessage.Text="";
		}
	}
}
