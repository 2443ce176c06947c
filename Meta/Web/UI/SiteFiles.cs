/*
 * Renders a browser-side file manager over one folder of the web application, chosen through the
 * "cif" query value and kept in the CurrentFilesFolder hidden field as a path relative to the
 * physical application root. AttachChildControls wires up the template controls, and DisplayImages
 * lists subfolders and files in GalleryPanel. Clicking an entry writes its name into SelectFile,
 * with a leading ':' for folders, and the Delete and Download postbacks act on that name. Creating
 * and moving folders or files goes through a client callback to RaiseCallbackEvent. OnPreRender
 * emits the client script and an SWFUpload setup that posts new files for the current folder to a
 * handler. Every disk path built from request input goes through EnsureInSiteRoot before use.
 */
using System;
using System.Text;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


using Meta.Controls;
using Meta.Passport;
using Meta.Contents;




namespace Meta.Web.UI
{
    /// <summary>
    /// 站点文件管理
    /// </summary>
    public class SiteFiles : BaseTemplateControl, ICallbackEventHandler
    {

        /// <summary>
        /// Points the template loader at the sitefiles.ascx skin, whose controls
        /// AttachChildControls looks up by ID.
        /// </summary>
        public SiteFiles()
        {
            FileUrl = UIUtils.ResolveControlUrl("sitefiles.ascx");
        }
        /// <summary>
        ///图片初始名称
        /// </summary>
        public string FileImage
        {
            // Falls back to an empty string when nothing was stored. DisplayImages appends this
            // name to the admin images folder as the last-resort icon for non-image files.
            get
            {
                object o = ViewState["FileImage"];
                if (o != null)
                    return (string)o;
                else
                    return string.Empty;
            }
            set
            {
                ViewState["FileImage"] = value;
            }
        }


        /// <summary>
        /// 根目录
        /// </summary>
        public string RootFilesFolder
        {
            // Reads the ViewState key "RootImagesFolder", not "RootFilesFolder". With nothing
            // stored it returns DefaultFilesFolder, which is an empty string. In this class it
            // only shows up in the "no files" message.
            get
            {
                object o = ViewState["RootImagesFolder"];
                if (o != null)
                    return (string)o;
                else
                    return this.DefaultFilesFolder;
            }
            set { ViewState["RootImagesFolder"] = value; }
        }

        /// <summary>
        /// Holds English text that AttachChildControls replaces with its localized form through
        /// GetLang, so it has to run before these are shown.
        /// </summary>
        private string NoFilesMessage = "this folder does not exist or is empty";
        private string NoFileToDeleteMessage = "You haven't selected files";

        /// <summary>
        /// IsValidFileType compares against these entries exactly, so only lowercase extensions are
        /// treated as images.
        /// </summary>
        string[] AcceptedFileTypes = { "jpg", "jpeg", "jpe", "gif", "png" };

        String DefaultFilesFolder = "";

        /// <summary>
        /// Runs the permission check before any control lookup or file access. The template must
        /// provide every control looked up here, because the casts and event hookups assume each
        /// one exists.
        /// </summary>
        protected override void AttachChildControls()
        {

            Meta.Passport.Permissions.AccessCheck(PermissionItem.FileUpload);
            NoFilesMessage = GetLang(NoFilesMessage);
            NoFileToDeleteMessage = GetLang(NoFileToDeleteMessage);


            txtfolder = (TextBox)FindControl("txtfolder");

            Delete = (Button)FindControl("Delete");
            Delete.Click += new EventHandler(Delete_OnClick);
            // The browser shows a confirm dialog first, and returning false from it cancels the
            // postback.
            Delete.Attributes.Add("onclick", "return confirm('" + GetLang("Are you sure you want to delete", " file") + "?');");
            Download = (Button)FindControl("Download");
            Download.Click += new EventHandler(Download_Click);


            CurrentFilesFolder = (HtmlInputHidden)FindControl("CurrentFilesFolder");
            SelectFile = (HtmlInputHidden)FindControl("SelectFile");
            GalleryPanel = (Panel)FindControl("GalleryPanel");
            gallerymessage = (Label)FindControl("gallerymessage");
            ResultsMessage = (Literal)FindControl("ResultsMessage");

            up = (ImageButton)FindControl("up");
            up.Click += new ImageClickEventHandler(up_Click);

            // A non-empty "cif" in the request becomes the current folder. Without it the view
            // opens at the application root, where there is no parent to climb to, so the up
            // button is hidden.
            string cifFromHidden = Page.Request["cif"] ?? "";
            if (cifFromHidden != "")
            {
                CurrentFilesFolder.Value = cifFromHidden;
            }
            else
            {
                CurrentFilesFolder.Value = DefaultFilesFolder;
                up.Visible = false;
            }
            // On the first load the listing is built here. On postbacks, the Delete and Download
            // handlers rebuild it after they act.
            if (!Page.IsPostBack)
            {
                DisplayImages();
            }
            Personals.Set(GetLang("file", " manage"), Page.Request.Path);


}
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Registers the helper script only once per control type, filling in the client IDs of
            // the folder-name box and the SelectFile field and the callback call. It runs at
            // PreRender because ClientID values are final only then.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName))
            {
                string js = script.Replace("[id]", txtfolder.ClientID).Replace("[file]", SelectFile.ClientID).Replace("[DoCallback]", Page.ClientScript.GetCallbackEventReference(this, "flag", "callback", null));

                this.Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, js);
            }

            // This block is registered under the fixed key "initscript", so only one SWFUpload
            // setup is emitted per page.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + Urls.ResolveUrl("~/[adminpath]/data/swfupload.js") + "\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + Urls.ResolveUrl("~/[adminpath]/data/handlers.js") +"\"></script>");
            sb.AppendLine("<script type=\"text/javascript\">");
            sb.AppendLine("     var swfu;");
            sb.AppendLine("     on(window,'onload',function () {");
            sb.AppendLine("     swfu = new SWFUpload({");
            sb.AppendLine("     upload_url: \"" +Urls.ResolveUrl("~/a.ashx")+"\",");
            sb.AppendLine("     post_params : {");
            // Sends the session ID as a post field so the upload handler can join the request to
            // this session. The "path" field holds the current folder, URL-encoded and prefixed
            // with "/".
            sb.AppendLine("          \"ASPSESSID\":\"" + Page.Session.SessionID + "\",");
            sb.AppendLine("          \"path\":\"/" + HttpUtility.UrlEncode(CurrentFilesFolder.Value) + "\"");
            sb.AppendLine("      },");
            sb.AppendLine("      file_size_limit:\"2097152\",");
            sb.AppendLine("      file_types:\"*.*\",");
            sb.AppendLine("      file_types_description : \"Files\",");
            sb.AppendLine("      file_upload_limit:\"0\",");
            sb.AppendLine("      swfupload_preload_handler : preLoad,");
            sb.AppendLine("      swfupload_load_failed_handler : loadFailed,");
            sb.AppendLine("      file_queue_error_handler : fileQueueError,");
            sb.AppendLine("      file_dialog_complete_handler : fileDialogComplete,");
            sb.AppendLine("      upload_progress_handler : uploadProgress,");
            sb.AppendLine("      upload_error_handler : uploadError,");
            sb.AppendLine("      upload_success_handler : uploadSuccess,");
            sb.AppendLine("      upload_complete_handler : uploadComplete,");
            sb.AppendLine("      button_placeholder_id : \"spanButtonPlaceholder\",");
            sb.AppendLine("      button_width: 60,");
            sb.AppendLine("      button_height: 22,");
            sb.AppendLine("      button_text : '<span>选择文件...</span>',");
            sb.AppendLine("      button_text_left_padding: 2,");
            sb.AppendLine("      flash_url : \"" + Urls.ResolveUrl("~/[adminpath]/data/swfupload.swf") + "\",");
            sb.AppendLine("      flash9_url : \"" + Urls.ResolveUrl("~/[adminpath]/data/swfupload_FP9.swf") + "\",");
            sb.AppendLine("      custom_settings : {");
            sb.AppendLine("        upload_target : \"divFileProgressContainer\",");
            sb.AppendLine("        complete_callback : fileuploadSuccess");
            sb.AppendLine("      },");
            sb.AppendLine("      debug: false");
            sb.AppendLine("    });");
            sb.AppendLine("  })");

            // When the upload completes, the page reloads to the same URL so that the new files
            // appear in the listing.
            sb.AppendLine("function fileuploadSuccess(id){");
            sb.AppendLine("    location.href=location.href;");
            sb.AppendLine("}");


            sb.AppendLine("</script>");
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "initscript", sb.ToString());

        }

        /// <summary>
        /// Downloads the selected file as an attachment. It refuses folder entries (a leading ':'),
        /// an empty selection and the literal "undefined" that the client can write when no name
        /// was passed.
        /// </summary>
        void Download_Click(object sender, EventArgs e)
        {
            if (SelectFile.Value != "" && SelectFile.Value[0] != ':' && SelectFile.Value != "undefined")
            {
                try
                {
                    string rootDir = HttpContext.Current.Request.PhysicalApplicationPath;
                    // The relative folder and the file name are appended to the physical root with
                    // backslashes. EnsureInSiteRoot throws if the result resolves outside the
                    // root, and the catch below turns that into an error message.
                    string downloadfileName = EnsureInSiteRoot(rootDir + CurrentFilesFolder.Value + "\\" + SelectFile.Value);
                    Page.Response.Clear();
                    // The content type is the same for every file, whatever its real type.
                    Page.Response.ContentType = "application/x-zip-compressed";
                    Page.Response.AddHeader("Content-Disposition", "attachment;filename=" + SelectFile.Value);
                    Page.Response.TransmitFile(downloadfileName);
                    Page.Response.Flush();
                    // Mono may let the page go on past End (its abort caught below); nothing more is sent.
                    Page.Response.SuppressContent = true;
                    Page.Response.End();
                    // Runs only if End returns normally. When End aborts the request, the catch
                    // below gets the abort instead.
                    ResultsMessage.Text = GetLang("download") + SelectFile.Value;

                }
                catch
                (Exception ex)
                {
                    ResultsMessage.Text = GetLang("download", " error") + ex.Message;
                }
            }
            else
            {
                ResultsMessage.Text = GetLang("please select a", " file");
            }
            DisplayImages();
        }
        /// <summary>
        /// Moves to the parent folder by cutting the current relative path at its last backslash.
        /// For example, "a\b" becomes "a", and "a" becomes "" (the root). It then redirects with
        /// that value as "cif".
        /// </summary>
        void up_Click(object sender, ImageClickEventArgs e)
        {
            string folder = CurrentFilesFolder.Value.LastIndexOf("\\") > -1 ? CurrentFilesFolder.Value.Substring(0, CurrentFilesFolder.Value.LastIndexOf("\\")) : "";
            MContext.Redirect("sitefiles.aspx?&cif=" + folder);
        }

        /// <summary>
        /// Deletes the selected entry in the current folder. A leading ':' marks a folder, which is
        /// removed with all of its contents; any other name is deleted as a file. Any failure,
        /// including a path rejected by EnsureInSiteRoot, is shown as the exception message, and
        /// the listing is rebuilt afterwards.
        /// </summary>
        public void Delete_OnClick(Object sender, EventArgs e)
        {

            if (SelectFile.Value != "" && SelectFile.Value != "undefined")
            {

                try
                {
                    string rootDir = HttpContext.Current.Request.PhysicalApplicationPath;
                    string fileName = SelectFile.Value;
                    if (fileName[0] == ':')
                    {
                        fileName = fileName.Substring(1);
                        // The second argument, true, makes the delete recursive, so a folder that
                        // is not empty is deleted together with everything inside it.
                        Directory.Delete(EnsureInSiteRoot(rootDir + CurrentFilesFolder.Value + "\\" + fileName), true);
                    }
                    else
                    {
                        File.Delete(EnsureInSiteRoot(rootDir + CurrentFilesFolder.Value + "\\" + SelectFile.Value));
                    }
                    ResultsMessage.Text = GetLang("Delete") + fileName;
                }
                catch (Exception ex)
                {
                    ResultsMessage.Text = ex.Message;
                }
            }
            else
            {
                ResultsMessage.Text = NoFileToDeleteMessage;
            }
            DisplayImages();
        }

        /// <summary>
        /// Resolves the path to its absolute form and compares it with the resolved application
        /// root, without regard to case. A path that is neither the root itself nor under "root"
        /// plus a separator raises UnauthorizedAccessException. For example, with root "C:\site",
        /// the path "C:\site\..\other" resolves to "C:\other" and is rejected. "C:\siteX" is
        /// rejected too, because the separator is part of the prefix. The path is returned with its
        /// separators converted but not resolved.
        /// </summary>
        private static string EnsureInSiteRoot(string path)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Converts backslashes first because callers join parts with "\\". Without this,
            // GetFullPath would keep them as plain characters on platforms that use '/'.
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            // Trailing separators are trimmed on both sides so that "C:\site\" and "C:\site"
            // compare as equal.
            string root = Path.GetFullPath(HttpContext.Current.Request.PhysicalApplicationPath).TrimEnd(separators);
            string full = Path.GetFullPath(path).TrimEnd(separators);
            if (!string.Equals(full, root, StringComparison.OrdinalIgnoreCase)
                && !full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException();
            }
            return path;
        }

        /// <summary>
        /// Takes the text after the last '.' as the extension. With no dot, LastIndexOf returns -1
        /// and the whole name is compared. The match is case-sensitive, so "photo.JPG" does not
        /// count as an image here.
        /// </summary>
        bool IsValidFileType(string FileName)
        {
            string CurrentFileType;

            CurrentFileType = FileName.Substring(FileName.LastIndexOf(".") + 1, FileName.Length - FileName.LastIndexOf(".") - 1);

            for (int i = 0; i < AcceptedFileTypes.Length; i++)
            {
                if (CurrentFileType == AcceptedFileTypes[i])
                {
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// Any failure, such as a missing folder or a path outside the root, returns null instead
        /// of throwing. DisplayImages reads null from both lists as an empty or missing folder.
        /// </summary>
        string[] ReturnFilesArray()
        {
            try
            {
                string rootDir = HttpContext.Current.Request.PhysicalApplicationPath;
                string currentDir = EnsureInSiteRoot(rootDir + CurrentFilesFolder.Value);

                return Directory.GetFiles(currentDir, "*");
            }
            catch
            {
                return null;
            }

        }
        /// <summary>
        /// Works like ReturnFilesArray, but for subfolders, and returns null on any exception.
        /// </summary>
        string[] ReturnDirectoriesArray()
        {
            try
            {
                string rootDir = HttpContext.Current.Request.PhysicalApplicationPath;
                string currentDir = EnsureInSiteRoot(rootDir + CurrentFilesFolder.Value);
                return Directory.GetDirectories(currentDir, "*");
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Rebuilds GalleryPanel from scratch: first one tile per subfolder, then one per file.
        /// Each entry sits in its own try, so an entry that fails, such as a corrupt image, is left
        /// out without stopping the rest.
        /// </summary>
        public void DisplayImages()
        {
            string[] fileArray = ReturnFilesArray();
            string[] dirArray = ReturnDirectoriesArray();

            string rootDir = HttpContext.Current.Request.PhysicalApplicationPath;


            string applicationPath;
            // Makes sure the application path ends in '/' so that relative parts can be appended.
            // For example, "/app" becomes "/app/", and "/" stays as it is.
            if (Page.Request.ApplicationPath.EndsWith("/"))
                applicationPath = Page.Request.ApplicationPath;
            else
                applicationPath = Page.Request.ApplicationPath + "/";

            //清理Panel对象
            GalleryPanel.Controls.Clear();
            //如果路径下无文件
            if (fileArray == null && dirArray == null)
            {
                // Stops here without drawing any tiles when both listings failed.
                gallerymessage.Text = NoFilesMessage + ": " + RootFilesFolder;
                return;
            }




            string theFile = "";
            string theFilePath = "";
            int imageWidth = 94;//限制文件缩略图的最大宽度
            int imageHeight = 94;//限制文件缩略图的最大高度
            System.Drawing.Image theImage;



            // Folder tiles do not use thumbnails. Each one shows the shared folder icon.
            foreach (string d in dirArray)
            {
                try
                {
                    string path = d.ToString();
                    HtmlImage iconImage = new HtmlImage();
                    iconImage.Src = applicationPath + Locations.Get("adminpath") + "/images/folder.gif";
                    iconImage.Attributes["unselectable"] = "on";
                    iconImage.Attributes["align"] = "absmiddle";



                    {
                        //文件夹
                        Panel fileHolder = new Panel();

                        

                        fileHolder.CssClass = "fileholder";
                        fileHolder.Attributes["unselectable"] = "on";
                        // The single-click handler stores the folder name with a ':' prefix.
                        // Delete and the move callback read that prefix to tell a folder from a
                        // file. The name is JavaScript-encoded because it sits inside a quoted
                        // string.
                        fileHolder.Attributes["onclick"] = "divClick(this,':" + HttpUtility.JavaScriptStringEncode(Path.GetFileName(path)) + "');";
                        // Double-clicking opens the folder. The absolute disk path has the
                        // physical root stripped off, and what is left is passed as the new "cif".
                        fileHolder.Attributes["ondblclick"] = "window.location.href='" + Page.Request.Url.AbsolutePath + "?cif=" + HttpUtility.JavaScriptStringEncode(path.Replace(rootDir, "")) + "';";
                        //添加子对象
                        fileHolder.Controls.Add(iconImage);
                    
                        Panel filespacer = new Panel();
                        filespacer.CssClass = "filespacer";
                        filespacer.Controls.Add(fileHolder);


                        Panel titleHolder = new Panel();
                        titleHolder.CssClass = "titleHolder";
                        // Strips the root plus the current folder and its trailing separator, so
                        // the caption shows only the folder's own name. At the root, only the root
                        // prefix is stripped.
                        string IdentifyStr = string.IsNullOrEmpty(CurrentFilesFolder.Value) ? rootDir : rootDir + CurrentFilesFolder.Value + Path.DirectorySeparatorChar;
                        titleHolder.Controls.Add(new LiteralControl(path.Replace(IdentifyStr, "")));
                        filespacer.Controls.Add(titleHolder);

                        GalleryPanel.Controls.Add(filespacer);
                    }
                }
                catch
                {
                }



            }

            // Shows a tile for each file, with a thumbnail for images and an icon for other types.
            foreach (string f in fileArray)
            {
                try
                {
                    theFile = f.ToString();
                    theFile = Path.GetFileName(theFile);

                    // web.config is never listed, whatever its letter case.
                    if (theFile.ToLower() == "web.config")
                    {
                        continue;
                    }

                    // Builds the file's web URL as the application path, then the current folder
                    // plus "/" when it is not empty, then the file name.
                    theFilePath = applicationPath;
                    theFilePath += CurrentFilesFolder.Value;
                    if (!string.IsNullOrEmpty(CurrentFilesFolder.Value))
                        theFilePath += @"/";
                    theFilePath += theFile;


                    HtmlImage filething = new HtmlImage();
                    filething.Src = theFilePath;

                    theImage = null;

                    // For a file that is not an image, a blank 94x94 bitmap stands in for the
                    // image, so the sizing below produces a 94x94 tile. The icon is "<ext>.gif"
                    // from the admin images folder if that file exists, and FileImage otherwise.
                    if (!this.IsValidFileType(theFile))
                    {

                        // Nothing is drawn into this bitmap; only its size is read below.
                        theImage = new System.Drawing.Bitmap(imageWidth, imageHeight);
                        string ext = Path.GetExtension(theFile);
                        if (ext.Length > 0)
                        {
                            ext = ext.Substring(1);
                        }
                        // Path.GetExtension includes the dot, which is removed above. A file with
                        // no extension looks up ".gif".
                        string url = applicationPath + Locations.Get("adminpath") + @"/images/" + ext+".gif";
                        if (System.IO.File.Exists(Page.Server.MapPath(url)))
                        {
                            filething.Src = url;
                        }
                        else
                        {
                            filething.Src = applicationPath + Locations.Get("adminpath") + @"/images/" + this.FileImage;
                        }
                    }
                    else
                        theImage = System.Drawing.Image.FromFile(f.ToString());
                    filething.Attributes["unselectable"] = "on";

                    // Scales the larger side down to 94 and keeps the aspect ratio, using integer
                    // division. Images already within 94x94 keep their own size.
                    if (theImage.Width > theImage.Height)
                    {
                        if (theImage.Width > imageWidth)
                        {
                            filething.Width = imageWidth;
                            // For example, a 200x100 image gives width 94 and height 100*94/200 =
                            // 47. The centering step then sets vspace to 94/2 - 47/2 = 47 - 23 =
                            // 24.
                            filething.Height = Convert.ToInt32((theImage.Height * imageWidth) / theImage.Width);
                        }
                        else
                        {
                            filething.Width = theImage.Width;
                            filething.Height = theImage.Height;
                        }
                    }
                    else
                    {
                        if (theImage.Height > imageHeight)
                        {
                            filething.Height = imageHeight;
                            // For example, a 50x300 image gives height 94 and width 50*94/300 =
                            // 15, truncated.
                            filething.Width = Convert.ToInt32((theImage.Width * imageHeight) / theImage.Height);
                        }
                        else
                        {
                            filething.Width = theImage.Width;
                            filething.Height = theImage.Height;
                        }
                    }

                    //使图片居中显示
                    if (filething.Height < imageHeight)
                        filething.Attributes["vspace"] = Convert.ToInt32(imageHeight / 2 - filething.Height / 2).ToString();

                    //文件
                    {
                        Panel fileHolder = new Panel();
                        fileHolder.CssClass = "fileholder";
                        fileHolder.Attributes["onclick"] = "divClick(this,'" + HttpUtility.JavaScriptStringEncode(theFile) + "');";
                        fileHolder.Controls.Add(filething);

                        Panel filespacer = new Panel();
                        filespacer.CssClass = "filespacer";
                        filespacer.Controls.Add(fileHolder);


                        Panel titleHolder = new Panel();
                        titleHolder.CssClass = "titleHolder";
                        titleHolder.Controls.Add(new LiteralControl(theFile));
                        filespacer.Controls.Add(titleHolder);

                        GalleryPanel.Controls.Add(filespacer);
                    }

                    // Releases the image or placeholder bitmap. For real images this frees the
                    // file that FromFile opened.
                    theImage.Dispose();
                }
                catch
                {
                }
            }
            // Clears any earlier "no files" text once the listing has been drawn.
            gallerymessage.Text = "";
        }



        private TextBox txtfolder;
        private Button Delete;

        private Button Download;

        private ImageButton up;
        private HtmlInputHidden CurrentFilesFolder;
        private HtmlInputHidden SelectFile;

        private Panel GalleryPanel;
        private Label gallerymessage;
        private Literal ResultsMessage;

        #region ICallbackEventHandler 成员
        /// <summary>
        /// Holds the text that GetCallbackResult returns. It is set only on a failed move or when
        /// the folder already exists, and it starts empty for each request.
        /// </summary>
        string msg = "";
        public string GetCallbackResult()
        {
            return msg;
        }

        /// <summary>
        /// Takes the argument from the client. "name|||target" moves the entry called name from the
        /// current folder into target; any other value is a new folder name to create in the
        /// current folder. Both client functions store this value in a variable named "flag", which
        /// the generated callback reference reads.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            // Builds the current folder as an app-relative "~/" path for MContext.MapPath.
            string currentDir = CurrentFilesFolder.Value;
            if (!string.IsNullOrEmpty(currentDir))
            {
                currentDir = @"~/" + currentDir;
            }
            if (eventArgument.IndexOf("|||") > -1)
            {
                string[] s = eventArgument.Split(new string[] { "|||" }, StringSplitOptions.None);
                // An empty target means the application root. The target is always made into a
                // "~/..." path.
                string toName = s[1].Length > 0 ? s[1] : "/";
                if (!toName.StartsWith("/"))
                {
                    toName = "/" + toName;
                }
                toName = "~" + toName;
                try
                {
                    // A ':' prefix marks a folder, which is moved into the target under its own
                    // name. For example, with current folder "docs" and argument ":old|||archive",
                    // "~/docs/old" is moved to "~/archive/old".
                    if (s[0][0] == ':')
                    {
                        currentDir = currentDir + "/" + s[0].Substring(1);
                        toName = toName + "/" + s[0].Substring(1);
                        Directory.Move(EnsureInSiteRoot(MContext.MapPath(currentDir)), EnsureInSiteRoot(MContext.MapPath(toName)));
                    }
                    else
                    {
                        currentDir = currentDir + "/" + s[0];
                        // A target with no '.' is treated as a folder, and the file keeps its own
                        // name inside it. A target that contains a dot is used as the full new
                        // file path, so "a.txt|||b.txt" renames the file to "~/b.txt".
                        if (toName.IndexOf('.') < 0)
                        {
                            toName = toName + "/" + s[0];
                        }
                        // Both ends are checked against the site root. Any failure sends its
                        // message back to the client through msg.
                        File.Move(EnsureInSiteRoot(MContext.MapPath(currentDir)), EnsureInSiteRoot(MContext.MapPath(toName)));
                    }
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                }

            }
            else
            {
                // The new folder is always created under the current folder, and its mapped path
                // must stay inside the site root.
                currentDir = currentDir + "/" + eventArgument;
                currentDir = EnsureInSiteRoot(MContext.MapPath(currentDir));
                // If the folder already exists, a warning is sent back to the client and nothing
                // is created.
                if (Directory.Exists(currentDir))
                {
                    msg = "已存在名称为“" + eventArgument + "”的文件夹！";

                    return;
                }
                Directory.CreateDirectory(currentDir);

                ResultsMessage.Text = "创建文件夹:" + eventArgument;

            }
        }

        #endregion

        /// <summary>
        /// Client helpers whose placeholders are filled in OnPreRender. "[id]" becomes the
        /// folder-name box, "[file]" the SelectFile field, and "[DoCallback]" the callback call.
        /// createfolder disables the element with ID "createFolder" before making the call, and it
        /// alerts instead when the name is empty.
        /// </summary>
        private static string script = @"
<script type ='text/javascript'> 
 function createfolder(){
       var flag = document.getElementById('[id]').value;
       if ( flag=='')
          alert('必须高置文件夹名称！'); 
       else{
           document.getElementById('createFolder').disabled='disabled';
           [DoCallback];  
       }
}
 function divClick(e,name){
       document.getElementById('[file]').value=name;
}
 function moveFiles(from,to){
       var flag =from+'|||'+to;  
       [DoCallback];  
}
</script>";
    }
}
