/*
 * Saves one uploaded file into a folder named by the "path" request value and reports the stored
 * name to the parent window through a script. AttachChildControls resolves that folder, adding
 * GeneralConfig.FileUrl in front unless the query value f is 1. In that file-management mode the
 * click also requires the system console admin permission. On click the folder is checked for
 * dot-only segments, then mapped and created if it is absent. Upload checks the extension and
 * picks the final name, confirming the file stays under the folder. It then writes the bytes
 * either directly or through Watermarks.
 */
namespace FendeVo.Controls
{
    using Meta.Web;
    using Meta;
    using Meta.Web.Configuration;
    using Meta.Web.Controls;
    using Meta.Controls;
    using System;
    using System.Drawing;
    using System.IO;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class UploadFiles : BaseTemplateControl
    {
        /// <summary>
        /// Filled lazily from the "type" query value, a comma-separated list compared
        /// case-insensitively with the extension without its dot, so entries look like "jpg,png".
        /// </summary>
        private string acceptedFileTypes;
        private Button btOK;
        private FileUpload fileUpload;
        private string path;
        /// <summary>
        /// Extensions refused for users outside the admin groups, matched case-insensitively after
        /// stripping a leading dot.
        /// </summary>
        private string[] valiExe = new string[] { ".asp", ".aspx", ".html", ".htm", ".js", ".exe", ".dll", ".ashx", ".asmx", ".ascx", ".axd", ".svc", ".soap", ".rem", ".xamlx", ".config", ".cshtml", ".vbhtml", ".master", ".asa", ".asax", ".cer", ".cdx", ".shtml", ".shtm", ".stm", ".xhtml", ".svg", ".svgz", ".xml", ".xsl", ".xslt", ".hta", ".vbs", ".wsf", ".bat", ".cmd", ".com", ".php", ".jsp", ".cgi", ".pl" };

        public UploadFiles()
        {
            this.FileUrl = "views/UploadFiles.ascx";
        }

        protected override void AttachChildControls()
        {
            this.path = this.Context.Request["path"];
            // The prefix is added first, so the "/images/" fallback is reached only when the
            // combined value is still empty, for example when f is 1 and no path was given.
            if (MContext.Current.GetIntFromQueryString("f") != 1)
            {
                this.path = GeneralConfig.FileUrl + this.path;
            }
            if (string.IsNullOrEmpty(this.path))
            {
                this.path = "/images/";
            }
            this.btOK = this.FindControl("btOK") as Button;
            this.fileUpload = this.FindControl("fileUpload") as FileUpload;
            this.btOK.Click += new EventHandler(this.btOK_Click);
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            if (this.fileUpload.HasFile)
            {
                // 指定目录上传(文件管理)需文件管理的权限
                if (MContext.Current.GetIntFromQueryString("f") == 1)
                {
                    Validator.Check(Meta.Web.Security.PermissionAccess.Admin, FendeVo.Publishing.ConsolePermissions.SystemConsole);
                }
                // Checked on the virtual path before MapPath so that a segment such as ".." never
                // reaches the file system.
                if (HasParentSegment(this.path))
                {
                    Messages.RedirectErrorPage(MContext.GetString("msg_invalidfiletype"));
                    return;
                }
                string path = base.Page.Server.MapPath(this.path);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                string message = this.Upload(this.fileUpload, path);
                string type = MContext.Current.QueryString["t"];
                string elementId = MContext.Current.QueryString["e"];
                // The type is placed in the script without quotes, so it is limited to letters,
                // digits, "_", "." and "-", and anything else becomes "0".
                if (string.IsNullOrEmpty(type) || !System.Text.RegularExpressions.Regex.IsMatch(type, "^[A-Za-z0-9_.-]+$"))
                {
                    type = "0";
                }
                // Both values sit inside single-quoted script literals, which is why they pass
                // through JavaScriptStringEncode.
                base.Page.Response.Write("<script>javascript:window.parent.__modalsetvalue('" + HttpUtility.JavaScriptStringEncode(elementId) + "','" + HttpUtility.JavaScriptStringEncode(message) + "'," + type + "); parent.hidePopWin(false);</script>");
            }
        }

        public string AcceptedFileTypes
        {
            get
            {
                if (this.acceptedFileTypes == null)
                {
                    this.acceptedFileTypes = MContext.Current.QueryString["type"];
                }
                return this.acceptedFileTypes;
            }
        }

        /// <summary>
        /// Splits on both slash kinds and flags any trimmed segment of two or more characters made
        /// only of dots and spaces, so "a/../b" and "..." return true while a lone "." returns
        /// false.
        /// </summary>
        private static bool HasParentSegment(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            foreach (string segment in value.Split(new char[] { '/', '\\' }))
            {
                string s = segment.Trim();
                if ((s.Length > 1) && (s.TrimEnd(new char[] { '.', ' ' }).Length == 0))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsInsideFolder(string folder, string file)
        {
            string root = Path.GetFullPath(folder).TrimEnd(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(file);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) && (full.Length > root.Length);
        }

        /// <summary>
        /// Unauthenticated users are refused outright, and non-admin groups are refused the blocked
        /// extensions. When an accepted-type list is present, only extensions in it pass; with no
        /// list, anything not already refused is allowed.
        /// </summary>
        private bool Validate(string ext)
        {
            if (!MContext.Current.IsAuthenticated)
            {
                return false;
            }
            if (!Validator.InAdminUserGroups(MContext.Current.User.GroupId))
            {
                foreach (string str in this.valiExe)
                {
                    if (ext.TrimStart('.').ToLower() == str.TrimStart('.').ToLower())
                    {
                        return false;
                    }
                }
            }
            if (!string.IsNullOrEmpty(this.AcceptedFileTypes))
            {
                foreach (string fileType in this.AcceptedFileTypes.Split(new char[] { ',' }))
                {
                    if (ext.ToLower() == fileType.ToLower())
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        public string Upload(FileUpload upload, string path)
        {
            if (upload.HasFile)
            {
                // Held without its dot, so "photo.JPG" gives "JPG" for Validate.
                string fileType = Path.GetExtension(upload.FileName).TrimStart('.');
                if (this.Validate(fileType))
                {
                    string fileName = Path.GetFileName(upload.FileName);
                    int intFromQueryString = MContext.Current.GetIntFromQueryString("f");
                    if (intFromQueryString != 1)
                    {
                        string requestedName = MContext.Current.QueryString["fn"];
                        if (string.IsNullOrEmpty(requestedName))
                        {
                            // Without a requested name, the file time plus the original extension
                            // is used, for example "133...123.png".
                            fileName = DateTime.Now.ToFileTime().ToString() + Path.GetExtension(upload.FileName);
                        }
                        else
                        {
                            // Trailing dots and spaces are trimmed before the extension check, so
                            // a requested "x.aspx." is judged as "aspx".
                            if (!this.Validate(Path.GetExtension(requestedName.TrimEnd(new char[] { '.', ' ' })).TrimStart('.')))
                            {
                                Messages.RedirectErrorPage(MContext.GetString("msg_invalidfiletype"));
                                return "";
                            }
                            fileName = requestedName;
                        }
                    }
                    // The name is checked again after it is chosen, because a requested or
                    // client-supplied name could still point outside the target folder.
                    if (HasParentSegment(fileName) || !IsInsideFolder(path, path + @"\" + fileName))
                    {
                        Messages.RedirectErrorPage(MContext.GetString("msg_invalidfiletype"));
                        return "";
                    }
                    string extension = Path.GetExtension(upload.FileName).ToLower();
                    // The watermark runs only when w is 1 and the lowercased extension is one of
                    // the five listed image types.
                    if ((MContext.Current.GetIntFromQueryString("w") == 1) && (((((extension == ".gif") || (extension == ".jpg")) || (extension == ".jpeg")) || (extension == ".bmp")) || (extension == ".png")))
                    {
                        System.Drawing.Image myImage = System.Drawing.Image.FromStream(upload.FileContent);
                        Watermarks.DoWatermark(myImage);
                        myImage.Save(path + @"\" + fileName);
                        myImage.Dispose();
                    }
                    else
                    {
                        FileStream stream = File.Create(path + @"\" + fileName);
                        // The whole upload is read into one buffer sized to the stream length
                        // before it is written out.
                        byte[] buffer = new byte[upload.FileContent.Length];
                        upload.FileContent.Read(buffer, 0, buffer.Length);
                        stream.Write(buffer, 0, buffer.Length);
                        stream.Close();
                    }
                    return fileName;
                }
                // A file that fails Validate redirects to the error page, and an empty string is
                // returned to the caller.
                Messages.RedirectErrorPage(MContext.GetString("msg_invalidfiletype"));
                return "";
            }
            return "";
        }
    }
}
