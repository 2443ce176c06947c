/*
 * An ASP.NET page for browsing images in a folder under the application's physical root, and for
 * picking one of them. The current folder travels as a relative path in the `cif` query value and
 * the `currentFilesFolder` input. `OnLoad` wires the handlers and hides the editing controls from
 * users without the permission. The upload, create-folder and delete handlers each change the disk
 * after an `IsInApplicationFolder` check, then call `DisplayImages` to rebuild the gallery.
 * `DisplayImages` lists sub-folders and then image files. The client script lets a double-click
 * copy the chosen image's URL into a field named by the `c` query value in the parent frames.
 */
using System;
using System.IO;
using Meta.Controls;
using System.Web;
using System.Web.UI;
using Meta.Passport;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing;

namespace Meta.Web.UI
{
    public class ImageFiles : FormPage
    {

        protected global::System.Web.UI.WebControls.Button upload;

        protected global::System.Web.UI.WebControls.Button createFolder;

        protected global::System.Web.UI.WebControls.Button delete;

        protected global::System.Web.UI.WebControls.ImageButton up;

        protected global::System.Web.UI.WebControls.TextBox txtfolder;

        protected global::System.Web.UI.WebControls.FileUpload fileupload;

        /// <summary>
        /// Holds the current folder path relative to the application root. Every handler rebuilds
        /// physical paths from this value, so it must be set in `OnLoad` before any handler runs.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlInputText currentFilesFolder;

        /// <summary>
        /// Filled on the client by `divClick` with the name of the clicked folder or file.
        /// `Delete_OnClick` reads it on postback.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlInputText selectFile;

        protected global::System.Web.UI.WebControls.Panel galleryPanel;

        protected global::System.Web.UI.WebControls.Label gallerymessage;

        protected global::System.Web.UI.WebControls.Literal resultsMessage;

        private string NoFilesMessage = "this folder does not exist or is empty";
        private string NoFileToDeleteMessage = "You haven't selected files";

        /// <summary>
        /// Extensions, without the dot, that count as images; the comparison ignores case. A name
        /// whose extension is not listed is not shown in the gallery, is refused on upload, and is
        /// treated as a folder on delete.
        /// </summary>
        private string[] AcceptedFileTypes = new string[] { "jpg", "jpeg", "jpe", "gif", "png" };

        private string DefaultFilesFolder = "";

        /// <summary>
        /// Kept in ViewState under "RootImagesFolder", so a value set on one request survives
        /// postbacks. It is only read to label the empty-folder message, and falls back to
        /// `DefaultFilesFolder` when unset.
        /// </summary>
        public string RootFilesFolder
        {
            get
            {
                Object o = ViewState["RootImagesFolder"];
                if (o != null)
                {
                    return (string)o;
                }
                return DefaultFilesFolder;
            }
            set
            {
                ViewState["RootImagesFolder"] = value;
            }
        }

        /// <summary>
        /// Set in `OnLoad` from the permission check and read again in `OnPreRender`, where it
        /// decides whether the client click handlers are attached.
        /// </summary>
        bool dataAdmin = false;

        protected override void OnLoad(EventArgs e)
        {
            // Runs the base load first, then the admin check, before any handler is wired or any
            // file is listed.
            base.OnLoad(e);
            Meta.Web.UI.Validator.AdminCheck();
            // Both messages are replaced by their resource-loaded text, using the English text as
            // the lookup key.
            NoFilesMessage = ResourceLoader.GetString(NoFilesMessage);
            NoFileToDeleteMessage = ResourceLoader.GetString(NoFileToDeleteMessage);
            upload.Click += new EventHandler(Upload_OnClick);
            delete = FindControl("Delete") as Button;
            delete.Click += new EventHandler(Delete_OnClick);
            createFolder.Click += new EventHandler(createfolder_Click);
            delete.Attributes.Add("onclick", "return confirm('" + ResourceLoader.GetString("Are you sure you want to delete") + "?');");
            // With submit behaviour off, these buttons post back through script, so the
            // `uploadimg` and `createfolder` client functions can disable them first and block a
            // second click.
            upload.UseSubmitBehavior = false;
            createFolder.UseSubmitBehavior = false;
            dataAdmin = Permissions.Validate(9002, 3);
            if (!dataAdmin)
            {
                upload.Visible = false;
                txtfolder.Visible = false;
                fileupload.Visible = false;
                delete.Visible = false;
                createFolder.Visible = false;
            }
            up.Click += new global::System.Web.UI.ImageClickEventHandler(up_Click);
            // A non-empty `cif` selects the folder to show. Without it the page shows
            // `DefaultFilesFolder`, and the Up button is greyed out and disabled because there is
            // no parent to go to.
            string cif = Page.Request["cif"] ?? "";
            if (cif != "")
            {
                currentFilesFolder.Value = cif;               
            }
            else
            {
                currentFilesFolder.Value = DefaultFilesFolder;
                up.ImageUrl = "../styles/up2.gif";
                up.Enabled = false;
            }

            // Listing runs here only on the first request. On postbacks each click handler calls
            // `DisplayImages` itself after its disk change, so the gallery reflects the change.
            if (!Page.IsPostBack)
            {
                DisplayImages();
            }
        }

        /// <summary>
        /// Creates a sub-folder named by `txtfolder` inside the current folder. An empty name does
        /// nothing but redisplay the gallery.
        /// </summary>
        void createfolder_Click(object sender, EventArgs e)
        {
            if (txtfolder.Text != "")
            {
                // For example, folder "img" and name "logos" give "~/img/logos", which is mapped
                // to a physical path and then checked. Passing false to the check rejects the
                // application root itself.
                string newFolder = "~/" + currentFilesFolder.Value + "/" + txtfolder.Text;
                newFolder = MContext.MapPath(newFolder);
                if (!IsInApplicationFolder(newFolder, false))
                {
                    resultsMessage.Text = ResourceLoader.GetString("error");
                }
                else if (System.IO.Directory.Exists(newFolder))
                {
                    // An existing folder is not recreated; a fixed message that includes the
                    // entered name is shown instead.
                    resultsMessage.Text = "已存在名称为“" + txtfolder.Text + "”的文件夹！";
                }
                else
                {
                    System.IO.Directory.CreateDirectory(newFolder);
                    string folderName = txtfolder.Text;
                    // The text box is cleared only after a successful create, so a rejected name
                    // stays in place for editing.
                    txtfolder.Text = "";
                    resultsMessage.Text = ResourceLoader.GetString("New") + folderName;
                }
            }
            DisplayImages();
        }

        /// <summary>
        /// Client script registered once per page. `[id]` and `[file]` are replaced in
        /// `OnPreRender` with the client ids of `txtfolder` and `selectFile`. `divClick` remembers
        /// the clicked tile and stores its name for delete. `app` takes the `src` of the selected
        /// tile's image, writes it into every element with id `c` found in the parent's frames,
        /// then calls `parent.hidePopWin`.
        /// </summary>
        static string script = @"
<script type ='text/javascript'> 
 function createfolder(e){
       var flag = document.getElementById('[id]').value;
       if ( flag==''){
          alert('必须高置文件夹名称！');         
       }else{     
         e.disabled='disabled';
          __doPostBack(e.name,'');
       }
 }  

function uploadimg(e)
{
   e.disabled='disabled';  
   __doPostBack(e.name,'');
}

var selected;
function divClick(e,name)
{
   selected=e;
   document.getElementById('[file]').value=name;
}

function app(c)
{
   var src=selected.getElementsByTagName('img')[0].getAttribute('src');
   for(var i=0;i<parent.frames.length;i++)
   {
      try{ var field=parent.frames[i].document.getElementById(c); if(field) field.value=src; }catch(ex){}
   }
   parent.hidePopWin();
}
 
</script>";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The script block is keyed by the page type's full name, so it is emitted only once
            // per page.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName))
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, script.Replace("[id]",txtfolder.ClientID).Replace("[file]",selectFile.ClientID));
            }
            // Non-admins get the script but no button handlers; their buttons are already hidden
            // in `OnLoad`.
            if (!dataAdmin)
            {
                return;
            }
            upload.Attributes.Add("onclick", "uploadimg(this);");
            createFolder.Attributes.Add("onclick", "createfolder(this)");
        }

        /// <summary>
        /// Goes to the parent folder by cutting the path at its last directory separator. For
        /// example "img\logos" becomes "img", while "img" with no separator becomes "".
        /// </summary>
        private void up_Click(object sender, global::System.Web.UI.ImageClickEventArgs e)
        {
            string currentPath;
            if (currentFilesFolder.Value.LastIndexOf(Path.DirectorySeparatorChar) > -1)
            {
                currentPath = currentFilesFolder.Value.Substring(0, currentFilesFolder.Value.LastIndexOf(Path.DirectorySeparatorChar));
            }
            else
            {
                currentPath = "";
            }
            // The `c` value is passed along so the target field for `app` survives the navigation.
            MContext.Redirect("images.aspx?&cif=" + currentPath + "&c=" + MContext.GetQueryString("c"));
        }

        /// <summary>
        /// Upload the file to a specific directory and display the file on the page.
        /// </summary>
        public void Upload_OnClick(object sender, EventArgs e)
        {           
            // Saves the posted file into the current folder, replacing any file of the same name
            // because `File.Create` truncates. Every failure, including the path check, is caught
            // and shown in `resultsMessage`.
            if (fileupload.HasFile)
            {
                try
                {
                    string fileName = fileupload.FileName;
                    if (IsValidFileType(fileName))
                    {
                        fileName = MContext.MapPath("~/" + currentFilesFolder.Value + "/" + fileName);
                        if (!IsInApplicationFolder(fileName, false))
                        {
                            throw new UnauthorizedAccessException();
                        }
                        FileStream fs = File.Create(fileName);
                        // The whole upload is read into one buffer sized to the stream length,
                        // then written in a single call.
                        byte[] fileContent = new byte[fileupload.FileContent.Length];
                        fileupload.FileContent.Read(fileContent, 0, fileContent.Length);
                        fs.Write(fileContent, 0, fileContent.Length);
                        fs.Close();
                        resultsMessage.Text = ResourceLoader.GetString("success");

                    }
                    else
                    {
                        resultsMessage.Text = ResourceLoader.GetString("invalid file type");
                    }
                }
                catch (Exception exc)
                {
                    resultsMessage.Text = ResourceLoader.GetString("error") + ": " + exc.Message;
                }
            }
            else
            {
                resultsMessage.Text = ResourceLoader.GetString("please select a", " file");
            }
            DisplayImages();
        }

        /// <summary>
        /// Deletes the selected file or folder from the current directory.
        /// </summary>
        public void Delete_OnClick(object sender, EventArgs e)
        {
            // The literal text "undefined" is treated like an empty selection.
            if (selectFile.Value != "" && selectFile.Value != "undefined")
            {
                try
                {
                    string rootPath = HttpContext.Current.Request.PhysicalApplicationPath;
                    string filePath = selectFile.Value;
                    // The selected name is appended to the application root and the current
                    // folder, and the result must lie strictly inside the root.
                    string targetPath = rootPath + currentFilesFolder.Value + Path.DirectorySeparatorChar + filePath;
                    if (!IsInApplicationFolder(targetPath, false))
                    {
                        throw new UnauthorizedAccessException();
                    }
                    // A name without an accepted image extension is taken to be a folder and
                    // removed recursively with all its contents. An image name is removed as a
                    // single file.
                    if (!IsValidFileType(filePath))
                    {
                        Directory.Delete(targetPath, true);
                    }
                    else
                    {
                        File.Delete(targetPath);
                    }
                    // The selection is cleared after a successful delete so a later click does not
                    // reuse the old name.
                    selectFile.Value = "";
                    resultsMessage.Text = ResourceLoader.GetString("delete") + ": " + filePath;
                }
                catch (Exception exc)
                {
                    resultsMessage.Text = ResourceLoader.GetString("delete") + exc.Message;
                }
            }
            else
            {
                resultsMessage.Text = NoFileToDeleteMessage;
            }
            DisplayImages();
        }

        /// <summary>
        /// Checks that a path lies within the physical application folder.
        /// </summary>
        private static bool IsInApplicationFolder(string path, bool allowRoot)
        {
            // Both paths are made absolute and lose trailing separators, so "C:\site\" and
            // "C:\site" compare equal. Any ".." segments are resolved before the comparison.
            string root = Path.GetFullPath(HttpContext.Current.Request.PhysicalApplicationPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (full.Equals(root, StringComparison.OrdinalIgnoreCase))
            {
                // The root itself passes only when `allowRoot` is true. Listing may show the root,
                // but creating, uploading or deleting at the root path is refused.
                return allowRoot;
            }
            // The added separator stops a sibling such as "C:\site2" from matching the root
            // "C:\site". Comparison ignores case.
            return full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks the File extension in the valid types present in the array list.
        /// </summary>
        private bool IsValidFileType(string FileName)
        {
            // Takes the text after the last dot; "photo.JPG" gives "JPG", which matches "jpg". A
            // name with no dot gives `LastIndexOf` -1, so the whole name is compared and usually
            // fails.
            string fileType = FileName.Substring(FileName.LastIndexOf(".") + 1, FileName.Length - FileName.LastIndexOf(".") - 1);
            for (int i = 0; i < AcceptedFileTypes.Length; i++)
            {
                if (string.Equals(fileType, AcceptedFileTypes[i], StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the files name present in the physical directory.
        /// </summary>
        private string[] ReturnFilesArray()
        {
            // Any error while listing, or a folder outside the application root, yields null
            // rather than an exception. `DisplayImages` treats two nulls as an empty or missing
            // folder.
            try
            {
                string rootPath = HttpContext.Current.Request.PhysicalApplicationPath;
                string currentDir = rootPath + currentFilesFolder.Value;
                if (!IsInApplicationFolder(currentDir, true))
                {
                    return null;
                }
                return Directory.GetFiles(currentDir, "*");
            }
            catch
            {
                return null;
            }            
        }

        /// <summary>
        /// Returns the directory name present in the physical directory.
        /// </summary>
        private string[] ReturnDirectoriesArray()
        {
            try
            {
                string rootPath = HttpContext.Current.Request.PhysicalApplicationPath;
                string currentDir = rootPath + currentFilesFolder.Value;
                if (!IsInApplicationFolder(currentDir, true))
                {
                    return null;
                }
                return Directory.GetDirectories(currentDir, "*");
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Displays the folders and images of the current directory within the gallery panel.
        /// </summary>
        public void DisplayImages()
        {
            string[] imageFilesList = ReturnFilesArray();
            string[] imageDirectoriesList = ReturnDirectoriesArray();
            string rootPath = HttpContext.Current.Request.PhysicalApplicationPath;
        
            string appPath;
            // Makes the application path end in "/": "/site" becomes "/site/", while "/" is kept.
            // Image URLs can then be built by plain concatenation.
            if (Page.Request.ApplicationPath.EndsWith("/"))
            {
                appPath = Page.Request.ApplicationPath;
            }
            else
            {
                appPath = Page.Request.ApplicationPath + "/";
            }

            // Gallery tiles are rebuilt from scratch on every call, so stale tiles never remain
            // after a change.
            galleryPanel.Controls.Clear();

            if (imageFilesList == null && imageDirectoriesList == null)
            {
                gallerymessage.Text = NoFilesMessage + ": " + RootFilesFolder;
                return;
            }
            else
            {
                string fileName = "";
                string filePath = "";
                int thumbnailWidth = 94;
                int thumbnailHeight = 94;
                // Folders are added before files. Each tile is wrapped in its own try, so an entry
                // that throws is skipped without stopping the rest of the listing.
                foreach (object _path in imageDirectoriesList)
                {

                    try
                    {                        
                        string path = _path.ToString();
                        HtmlImage Folder = new HtmlImage();
                        Folder.Src = appPath + Locations.Get("adminpath") + "/images/folder.gif";
                        Folder.Attributes["unselectable"] = "on";
                        Folder.Attributes["align"] = "absmiddle";

                        Panel p = new Panel();
                        p.CssClass = "fileholder";
                        p.Attributes["unselectable"] = "on";
                        // A single click records only the folder's last path segment as the
                        // selection.
                        p.Attributes["onclick"] = "divClick(this,'" + HttpUtility.JavaScriptStringEncode(path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1)) + "');";
                        // Double-clicking a folder reloads the page with `cif` set to the folder's
                        // path relative to the application root, carrying `c` along.
                        p.Attributes["ondblclick"] = "window.location.href='" + Page.Request.Url.AbsolutePath + "?c=" + HttpUtility.JavaScriptStringEncode(Page.Request["c"]) + "&cif=" + HttpUtility.JavaScriptStringEncode(path.Replace(rootPath, "")) + "';";
                        p.Controls.Add(Folder);
                        Panel cont = new Panel();
                        cont.CssClass = "filespacer";
                        cont.Controls.Add(p);
                        Panel title = new Panel();
                        title.CssClass = "titleHolder";
                        string fromPath;
                        if (string.IsNullOrEmpty(currentFilesFolder.Value))
                        {
                            fromPath = rootPath;
                        }
                        else
                        {
                            // For example, with root "C:\site\" and folder "img", the sub-folder
                            // "C:\site\img\logos" is titled "logos".
                            fromPath = rootPath + currentFilesFolder.Value + Path.DirectorySeparatorChar;
                        }
                        title.Controls.Add(new LiteralControl(path.Replace(fromPath, "")));
                        cont.Controls.Add(title);
                        galleryPanel.Controls.Add(cont);
                    }
                    catch
                    {
                    }
                }
                foreach (object _path in imageFilesList)
                {

                    try
                    {
                        fileName = _path.ToString();
                        fileName = fileName.Substring(fileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        // The browser URL is the application path, the current folder, a "/" only
                        // when there is a folder, then the file name.
                        filePath = appPath ;
                        filePath += currentFilesFolder.Value;
                        if (!String.IsNullOrEmpty(currentFilesFolder.Value))
                            filePath += "/";
                        filePath += fileName;
                        HtmlImage Thumbnail = new HtmlImage();
                        Thumbnail.Src = filePath;
                        System.Drawing.Image img = null;
                        
                        
                        
                        // Only files with accepted extensions get a tile; other files in the
                        // folder are not shown.
                        if (IsValidFileType(fileName))
                        {
                            
                            #region Image thumbnails
                            img = System.Drawing.Image.FromFile(_path.ToString());
                            Thumbnail.Attributes["unselectable"] = "on";
                            // Scales to fit a 94 by 94 box while keeping the aspect ratio, and
                            // never enlarges. For example, 300x150 is wider than tall, so it gets
                            // width 94 and height 150*94/300 = 47. A square image takes the height
                            // branch.
                            if (img.Width > img.Height)
                            {
                                if (img.Width > thumbnailWidth)
                                {
                                    Thumbnail.Width = thumbnailWidth;
                                    Thumbnail.Height = Convert.ToInt32((img.Height * thumbnailWidth) / img.Width);
                                }
                                else
                                {
                                    Thumbnail.Width = img.Width;
                                    Thumbnail.Height = img.Height;
                                }
                            }
                            else
                            {
                                if (img.Height > thumbnailHeight)
                                {
                                    Thumbnail.Height = thumbnailHeight;
                                    Thumbnail.Width = Convert.ToInt32((img.Width * thumbnailHeight) / img.Height);
                                }
                                else
                                {
                                    Thumbnail.Width = img.Width;
                                    Thumbnail.Height = img.Height;
                                }
                            }
                            #endregion

                            #region thumb position
                            // Short thumbnails are centred vertically. A 47-pixel-high thumbnail
                            // gets vspace 94/2 - 47/2 = 47 - 23 = 24.
                            if (Thumbnail.Height < thumbnailHeight)
                            {
                                Thumbnail.Attributes["vspace"] = Convert.ToInt32((thumbnailHeight / 2) - (Thumbnail.Height / 2)).ToString();
                            }
                            #endregion

                            Panel p = new Panel();
                            p.CssClass = "fileholder";
                            p.Attributes["onclick"] = "divClick(this,'" + HttpUtility.JavaScriptStringEncode(fileName) + "');";
                            // Double-clicking an image calls `app` with the `c` value, which
                            // copies this image's URL into the field with that id.
                            p.Attributes["ondblclick"] = "app('" + HttpUtility.JavaScriptStringEncode(Page.Request["c"]) + "')";
                            p.Controls.Add(Thumbnail);
                            Panel cont = new Panel();
                            cont.CssClass = "filespacer";
                            cont.Controls.Add(p);
                            Panel title = new Panel();
                            title.CssClass = "titleHolder";
                            title.Controls.Add(new LiteralControl(fileName));
                            cont.Controls.Add(title);
                            galleryPanel.Controls.Add(cont);
                            // Disposing releases the file handle taken by `Image.FromFile`, which
                            // otherwise keeps the image file open.
                            img.Dispose();                            
                        }
                        
                    }
                    catch
                    {
                    }
                }
            }
            // The empty-folder message is cleared whenever a listing was produced.
            gallerymessage.Text = "";
        }
    }
}
