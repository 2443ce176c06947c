/*
 * Serves attachment requests through three branches picked by query values. A numeric d downloads
 * a stored attachment. A numeric a redirects to the thumbnail handler. Otherwise the request is
 * treated as an upload, which must match the session and come from the same host. Downloads check
 * read permission and raise the download count, then either redirect or stream the file through
 * ResponseFile. Uploads either save to a site folder named by path, or save under the dated upload
 * folder and then create or update an Attachment record whose id is written back.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Text;
using Meta;
using Meta.Passport;

namespace Meta.Contents
{
    /// <summary>
    /// 异步处理文件上传及下载
    /// </summary>
	public class AttachmentHandler : IHttpHandler, IRequiresSessionState 
	{
        /// <summary>
        /// 重用性
        /// </summary>
		public bool IsReusable
		{
			get { return false; }
		}

        /// <summary>
        /// 输出错误状态并结束请求
        /// </summary>
        /// <param name="context"></param>
        /// <param name="statusCode"></param>
		private void Error(HttpContext context , int statusCode)
		{
			// Sets the status, writes a fixed body and ends the response; callers still return
			// straight after.
			context.Response.StatusCode = statusCode ;
			context.Response.Write("UECMS");
			context.Response.End();
		}


        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="context"></param>
		public void ProcessRequest(HttpContext context)
		{
			
			// The fallback of -1 is what sends control to the thumbnail and upload branches when d
			// is missing.
			int id = TypeParse.ToInt(context.Request["d"],-1);

			
			// 下载文件
			if(id > -1)
			{
				Attachment att = Attachments.GetAttachment(id);
				
				if(att != null)
				{
					
                    bool checkPerm = MetaConfig.GetSection("appsettings").GetBool("aspxcheckpermission");					
					// Only owned attachments are checked: when checking is on, the uploader
					// passes, and anyone else needs Read or Browse on the owner.
					if(att.OwnerId > 0 ){ 
						if(checkPerm && Users.CurrentUser.UserId != att.UserId  && !Permissions.Validate(att.OwnerId , RoleSuffix.Read ) && !Permissions.Validate(att.OwnerId , RoleSuffix.Browse )){
							Error(context , 403);	
						    return;
						}
					}	
					// 下载计数
					att.DvCount += 1;
					// The raised count is saved before any redirect or file output.
					Attachments.AttAccess(att , Meta.Data.ActionType.Update);
					if(att.IsAbsoluteUri)
						context.Response.Redirect( att.FilePath );
					else
					{
						// A FullName holding a scheme separator is treated as an external URL
						// rather than a site path.
						if( att.FullName.Contains("://") ){
							context.Response.Redirect( att.FullName );
						}else{
							// With speed 10240000 and 10240-byte blocks, ResponseFile sleeps
							// 1000*10240/10240000 = 1, plus 1, so 2 ms after each block.
							ResponseFile( context , att.FileName , context.Server.MapPath(att.FullName) , 10240000) ;
						}
					}
					
				}
			}
			else 
			{
				id = TypeParse.ToInt( context.Request["a"] , -2);

				// 缩略图?
				if(id > -2)
				{					
					Attachment att = Attachments.GetAttachment( id );
					if(att != null)
					{
						att.DvCount += 1;
						Attachments.AttAccess(att , Meta.Data.ActionType.Update);
						// The a=id pair in the query is swapped for src=FullName, so the other
						// query values pass through to t.ashx unchanged.
						context.Response.Redirect( "~/t.ashx"+context.Request.Url.Query.Replace("a="+id,"src=" + att.FullName ) );
					}
					else{
						context.Response.Redirect( "~/t.ashx"+context.Request.Url.Query );
					}
				}
				else
				{
					string assessionId = context.Request["ASPSESSID"];
					
					// A missing or wrong ASPSESSID ends the request silently with an empty body.
					if( context.Session.SessionID != assessionId ){ return;}

					// Requests without a referrer pass; only a referrer from another host is
					// rejected.
					if(context.Request.UrlReferrer != null && context.Request.Url.Host != context.Request.UrlReferrer.Host )		
					{
						Error(context , 403);
						return;
					}
					// 文件上传
					string[] imagetypes = new string[]{"jpg","jpeg","jpe","gif","png"};
					
					HttpPostedFile fileData = context.Request.Files["Filedata"];
					
					if(fileData != null){
						// fso上传方式
						string path = context.Request["path"];
						if(!string.IsNullOrEmpty( path ))
						{
							if(!Permissions.HasPermission(Meta.Web.UI.PermissionItem.FileUpload))
							{
								Error(context , 403);
								return;
							}
							// The trailing separator makes the prefix test at 131 reject sibling
							// folders, such as C:\site2 against the root C:\site\.
							string fsoRoot = Path.GetFullPath(MContext.MapPath("~/")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
							string fsoName = Path.GetFileName( fileData.FileName );
							// 存为配置文件，url地址无法访问
							if(StringHelper.InArray( Path.GetExtension( fsoName ) , SiteConfig.GetConfig().Filetypes.Split(',') , true ))
							{
								// A listed extension gets ".config" appended, e.g. "a.aspx"
								// becomes "a.aspx.config", and that suffixed name is what gets
								// written back.
								fsoName = fsoName + ".config";
							}
							// GetFullPath resolves ".." after URL decoding, so the check below
							// compares the real target folder.
							string fsoPath = Path.GetFullPath(MContext.MapPath("~/"+HttpUtility.UrlDecode(path).TrimStart('/')+"/"+fsoName ));
							if(!fsoPath.StartsWith(fsoRoot , StringComparison.OrdinalIgnoreCase))
							{
								Error(context , 403);
								return;
							}
							fileData.SaveAs( fsoPath );
							context.Response.StatusCode = 200 ; 
							context.Response.Write( fsoName );
							context.Response.End();
							return;
						}
						
						// A positive attid reuses that attachment's FilePath, so the new upload
						// overwrites its file.
						int attid = TypeParse.ToInt( context.Request["attid"] );
						
						bool wm = TypeParse.ToInt( context.Request["wm"] ) == 1;

						SiteConfig sconfig = SiteConfig.GetConfig();
						string dir = sconfig.UploadfilesPath ;
						string fname = Path.GetFileName( fileData.FileName );
						string ext = Path.GetExtension( fname );
						// The extension without its dot, or empty when the name has none.
						string filetype = ext.Length > 0 ? ext.Substring(1) : "";
						string fpath="";
						
						Attachment att = null;
						if(attid>0)
						{
							att = Attachments.GetAttachment( attid );
							if(att != null)
								fpath = att.FilePath;
						}
						
						if(string.IsNullOrEmpty( fpath ))
						{
							// New files go to a yyyyMM subfolder under a name made from
							// ToFileTime, e.g. "<yyyyMM>/<filetime>.png"; the folder is created on
							// demand.
							string sub = DateTime.Now.ToString("yyyyMM") ;
							fpath = sub +"/"+ DateTime.Now.ToFileTime().ToString()+"."+ filetype;
							if(!Directory.Exists(MContext.MapPath( dir + "/" + sub )))
								Directory.CreateDirectory(MContext.MapPath( dir + "/" + sub ));
						}
						if(StringHelper.InArray(filetype , imagetypes , true))
						{							
							// Thumbnails require the feature switch and both dimensions above
							// zero.
							bool createThumbnail = sconfig.CreateThumbnail && sconfig.ThumbnailHeight > 0 && sconfig.ThumbnailWidth > 0;
							string upath =  MContext.MapPath(dir+"/"+fpath);
							string f = Path.GetFileName( upath );
							if(wm && Watermarks.Watermark){								
								// 带水印
								System.Drawing.Image img = System.Drawing.Image.FromStream(fileData.InputStream);
								// The thumbnail is cut before DoWatermark runs, so it carries no
								// watermark; it sits beside the image with a "v_" prefix.
								if(createThumbnail){
									PageHelper.CreateThumbnail(img,sconfig.ThumbnailWidth,sconfig.ThumbnailHeight , ThumbnailStyle._1 , upath.Replace( f , "v_" + f) );
								}
								Watermarks.DoWatermark(img);
								img.Save( MContext.MapPath(dir+"/"+fpath) );
								img.Dispose();

							}
							else{
								// Without a watermark, the thumbnail is built from the saved file
								// on disk, so the save must come first.
								fileData.SaveAs( MContext.MapPath(dir+"/"+fpath) );
								if(createThumbnail)
								{		
									PageHelper.CreateThumbnail(upath,sconfig.ThumbnailWidth,sconfig.ThumbnailHeight , ThumbnailStyle._1 , upath.Replace( f , "v_" + f) );
								}
							}
						}
						else{		
							// 存为配置文件，url地址无法访问												
							if(StringHelper.InArray( Path.GetExtension( fpath ) ,  sconfig.Filetypes.Split(',')  , true ))
							{
								// The stored FilePath keeps the suffix, so later downloads map to
								// the suffixed file.
								fpath = fpath + ".config";
							}
							fileData.SaveAs( MContext.MapPath(dir+"/"+fpath ) ) ;
						}
						
						if(att == null)
						{
							att = new Attachment();
							att.FileName = fname ;							
							att.FilePath = fpath;							
							// Message 1000 is raised before the record is created, while att holds
							// only FileName and FilePath.
							Global.OnMessaging(this , new MessagingEventArgs(1000 , att  ));
							// Create returns the new record id, which replaces the zero or stale
							// attid.
							attid = Attachments.AttAccess( att , Meta.Data.ActionType.Create);
						}
						else
						{
							// A reused record keeps its FilePath; only the display name changes.
							att.FileName = fname;
							Attachments.AttAccess( att , Meta.Data.ActionType.Update );
						}
						
						context.Response.StatusCode = 200 ; 
						// The response body is the attachment id, which the uploader reads back.
						context.Response.Write(attid);
						context.Response.End();
						
					}					
				}
			}
		}
		
		

		/// <summary>
		/// 字节流的形式返回文件
		/// </summary>
		/// <param name="fileName">文件名</param>
		/// <param name="fullPath">文件完整路径</param>
		/// <param name="speed">下载速度；数值越大，速度越快</param>
		public static bool ResponseFile(HttpContext context , string fileName, string fullPath, long speed)
		{
			HttpRequest Request = context.Request;
			HttpResponse Response = context.Response;

			try
			{
				// FileShare.ReadWrite lets other processes keep writing the file while it streams.
				FileStream iStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);				
				BinaryReader br = new BinaryReader(iStream);
				try
				{
					//刷新缓冲区
					Response.Clear();

					Response.AddHeader("Accept-Ranges", "bytes");

					//初始化参数
					Response.Buffer = false;

					long FileLength = iStream.Length;
					long StartPosition = 0;
					int once = 10 * 1024;
					// This is long integer division, so any fraction is dropped before Floor; the
					// +1 keeps the sleep at least 1 ms.
					double sleeptime = (1000 * once / speed);
					int sleep = (int)Math.Floor(sleeptime) + 1;

					//如果是续传请求
					if (Request.Headers["Range"] != null)
					{
						//设置状态代码
						Response.StatusCode = 206;
						string[] range = Request.Headers["Range"].Split(new char[] { '=', '-' });
						// "bytes=100-" splits on '=' and '-' into "bytes", "100" and "", so
						// streaming starts at 100 and any end bound is ignored.
						StartPosition = Convert.ToInt64(range[1]);
					}

					//向客户端发送头
					Response.AddHeader("Content-Length", (FileLength - StartPosition).ToString());

					if (StartPosition != 0)
					{
						// Content-Range is only sent for a nonzero start, so "bytes=0-" still gets
						// status 206 without it.
						Response.AddHeader("Content-Range",
							string.Format(" bytes {0}-{1}/{2}", StartPosition, FileLength - 1,
							FileLength));
					}
					Response.AddHeader("Connection", "Keep-Alive");
					Response.ContentType = "application/octet-stream";
					
					//传文件的原始文件名
					Response.AddHeader("Content-Disposition", "attachment;filename=" +  HttpUtility.UrlEncode( fileName,  Encoding.UTF8));

					br.BaseStream.Seek(StartPosition, SeekOrigin.Begin);

					//分块读取文件流并写入客户端
					double blocksTemp = (FileLength - StartPosition) / once;
					// A 25000-byte remainder gives floor(25000/10240)+1 = 3 reads of 10240, 10240
					// and 4520 bytes; an exact multiple ends with an empty read.
					int blocks = (int)Math.Floor(blocksTemp) + 1;
					for (int i = 0; i < blocks; i++)
					{
						if (Response.IsClientConnected)
						{
							Response.BinaryWrite(br.ReadBytes(once));
							System.Threading.Thread.Sleep(sleep);
						}
						else
						{
							// Setting i to blocks ends the loop as soon as the client disconnects.
							i = blocks;//如果客户端中断连接那么结束循环
						}
					}
				}
				catch (Exception ex)
				{
					// Failures while sending are logged and return false; finally still closes the
					// reader and stream.
					Meta.Diagnostics.Log.WriteErrorX( ex.ToString() );
					return false;
				}
				finally
				{
					br.Close();
					iStream.Close();
				}
			}
			catch (Exception ex)
			{
				// Covers failures opening the file, such as a missing path, before the inner try
				// exists.
				Meta.Diagnostics.Log.WriteErrorX( ex.ToString() );
				return false;
			}
			

			return true;
			
		}

		
	}
}
