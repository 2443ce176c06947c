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
        private string acceptedFileTypes;
        private Button btOK;
        private FileUpload fileUpload;
        private string path;
        private string[] valiExe = new string[] { ".asp", ".aspx", ".html", ".htm", ".js", ".exe", ".dll", ".ashx", ".asmx", ".ascx", ".axd", ".svc", ".soap", ".rem", ".xamlx", ".config", ".cshtml", ".vbhtml", ".master", ".asa", ".asax", ".cer", ".cdx", ".shtml", ".shtm", ".stm", ".xhtml", ".svg", ".svgz", ".xml", ".xsl", ".xslt", ".hta", ".vbs", ".wsf", ".bat", ".cmd", ".com", ".php", ".jsp", ".cgi", ".pl" };

        public UploadFiles()
        {
            this.FileUrl = "views/UploadFiles.ascx";
        }

        protected override void AttachChildControls()
        {
            this.path = this.Context.Request["path"];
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
                string str2 = MContext.Current.QueryString["t"];
                string str3 = MContext.Current.QueryString["e"];
                if (string.IsNullOrEmpty(str2) || !System.Text.RegularExpressions.Regex.IsMatch(str2, "^[A-Za-z0-9_.-]+$"))
                {
                    str2 = "0";
                }
                base.Page.Response.Write("<script>javascript:window.parent.__modalsetvalue('" + HttpUtility.JavaScriptStringEncode(str3) + "','" + HttpUtility.JavaScriptStringEncode(message) + "'," + str2 + "); parent.hidePopWin(false);</script>");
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
                foreach (string str2 in this.AcceptedFileTypes.Split(new char[] { ',' }))
                {
                    if (ext.ToLower() == str2.ToLower())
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
                string fileName = Path.GetExtension(upload.FileName).TrimStart('.');
                if (this.Validate(fileName))
                {
                    string str = Path.GetFileName(upload.FileName);
                    int intFromQueryString = MContext.Current.GetIntFromQueryString("f");
                    if (intFromQueryString != 1)
                    {
                        string str3 = MContext.Current.QueryString["fn"];
                        if (string.IsNullOrEmpty(str3))
                        {
                            str = DateTime.Now.ToFileTime().ToString() + Path.GetExtension(upload.FileName);
                        }
                        else
                        {
                            if (!this.Validate(Path.GetExtension(str3.TrimEnd(new char[] { '.', ' ' })).TrimStart('.')))
                            {
                                Messages.RedirectErrorPage(MContext.GetString("msg_invalidfiletype"));
                                return "";
                            }
                            str = str3;
                        }
                    }
                    if (HasParentSegment(str) || !IsInsideFolder(path, path + @"\" + str))
                    {
                        Messages.RedirectErrorPage(MContext.GetString("msg_invalidfiletype"));
                        return "";
                    }
                    string str4 = Path.GetExtension(upload.FileName).ToLower();
                    if ((MContext.Current.GetIntFromQueryString("w") == 1) && (((((str4 == ".gif") || (str4 == ".jpg")) || (str4 == ".jpeg")) || (str4 == ".bmp")) || (str4 == ".png")))
                    {
                        System.Drawing.Image myImage = System.Drawing.Image.FromStream(upload.FileContent);
                        Watermarks.DoWatermark(myImage);
                        myImage.Save(path + @"\" + str);
                        myImage.Dispose();
                    }
                    else
                    {
                        FileStream stream = File.Create(path + @"\" + str);
                        byte[] buffer = new byte[upload.FileContent.Length];
                        upload.FileContent.Read(buffer, 0, buffer.Length);
                        stream.Write(buffer, 0, buffer.Length);
                        stream.Close();
                    }
                    return str;
                }
                Messages.RedirectErrorPage(MContext.GetString("msg_invalidfiletype"));
                return "";
            }
            return "";
        }
    }
}
