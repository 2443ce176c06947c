/*
 * A file upload control that saves the posted file under FilePath with a time-based name and
 * reports that name as its value. Reading Value runs Upload, stores the result in view state and
 * returns it, so each read may write a new file to disk. Upload checks the extension through
 * Validate, which combines the user's group, a blocked-extension list and the optional
 * AcceptedFileTypes list. When Watermark is set, it also stamps images through DoWatermark using
 * site settings. Before rendering, a stored image name gets a preview dialog attached.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Text;
using System.Drawing;
using System.IO;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Contents;
using Meta.Web.Configuration;
using Meta;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.Web.Common
{
    /// <summary>
    /// MetaFileUpload µƒ’™“™ÀµœÚ°£
    /// </summary>
    public class MetaFileUpload : FileUpload, IValue
    {
        public void SetParam(object o) { }
        #region IValue ≥…‘±


        public System.Web.UI.Control GetControl()
        {
            return this;
        }

        public object Value
        {
            get
            {
                return ViewState["__FileName"] = Upload(this, FilePath);
            }
            set
            {
                ViewState["__FileName"] = value;
            }
        }
        #endregion

        /// <summary>
        /// Extensions refused for users outside the admin groups. They are compared without their
        /// leading dot and case-insensitively.
        /// </summary>
        private string[] valiExe = new string[] { ".asp", ".aspx", ".html", ".htm", ".js", ".exe", ".dll", ".asa", ".asax", ".ascx", ".ashx", ".asmx", ".axd", ".cdx", ".cer", ".config", ".cs", ".vb", ".cshtml", ".vbhtml", ".svc", ".rem", ".soap", ".shtml", ".shtm", ".stm", ".xhtml", ".xht", ".svg", ".xml", ".xsl", ".xslt", ".hta", ".htc", ".mht", ".mhtml", ".php", ".jsp", ".pl", ".cgi", ".py", ".bat", ".cmd", ".com", ".vbs", ".ps1", ".swf" };

        public bool ImageFile(string e)
        {
            // Expects the extension with its dot and in lower case: ".png" matches, ".PNG" does
            // not. The trailing comma stops ".jp" from matching ".jpg", and an empty extension
            // matches because the list contains commas.
            string fileExt = ".jpg,.jpeg,.jpe,.gif,.png,.bmp,";
            if (fileExt.IndexOf(e + ",") > -1)
                return true;
            else
                return false;
        }

        private float size;
        /// <summary>
        /// Size in kilobytes of the last file copied byte for byte, truncated by integer division:
        /// 1500 bytes gives 1.
        /// </summary>
        public float Size
        {
            get { return size; }
        }
        /// <summary>
        /// Name of the stored file without its directory; empty until Upload or the Value setter
        /// stores one.
        /// </summary>
        public string __FileName
        {
            get
            {
                object file = ViewState["__FileName"];
                if (file != null)
                    return (string)file;
                return "";
            }
        }


        public string FilePath
        {
            get
            {
                object filePath = ViewState["FilePath"];
                if (filePath != null)
                    return (string)filePath;
                return "/";
            }
            set
            {
                ViewState["FilePath"] = value;
            }
        }



        public bool Watermark
        {
            get
            {
                object water = ViewState["Watermark"];
                return (water != null && (bool)water);
            }
            set
            {
                ViewState["Watermark"] = value;
            }
        }

        public string AcceptedFileTypes
        {
            get
            {
                object fileTypes = ViewState["AcceptedFileTypes"];
                if (fileTypes != null)
                    return (string)fileTypes;
                return "";
            }
            set
            {
                ViewState["AcceptedFileTypes"] = value;
            }
        }

        /// <summary>
        /// ºÏ≤È‘⁄πÐ¿Ì·%AdminUserGroups%◊È—’÷µ÷–£¨ºÏ≤È∑Ω∑®∫Õ InEmailGroup“ª—˘°£
        /// </summary>
        /// <param name="gId"></param>
        /// <returns></returns>
        private bool InAdminGroups(int gId)
        {
            // AdminUserGroups is a comma-separated list of enumeration item codes, with
            // "administrators" used when the setting is empty. Each code is resolved to an id and
            // compared with the group id.
            string adminGroups = GeneralConfig.GetValue("AdminUserGroups");
            if (string.IsNullOrEmpty(adminGroups))
                adminGroups = "administrators";
            string[] groups = adminGroups.Split(new char[] { ',' });
            foreach (string gName in groups)
            {
                EnumItem itm = Enumerations.GetEnumItem(gName);
                if (itm != null)
                    if (gId == itm.Id)
                        return true;
            }
            return false;
        }

        private bool Validate(string ext)
        {
            User user = MContext.Current.User;
            // A group id of -1 refuses every upload.
            if (user.GroupId == -1)
                return false;

            // Admin group members skip the blocked list but are still held to AcceptedFileTypes
            // below.
            if (!InAdminGroups(user.GroupId))
                foreach (string c in valiExe)
                {
                    if (ext.ToLower() == c.TrimStart('.').ToLower())
                        return false;
                }
            if (!string.IsNullOrEmpty(AcceptedFileTypes))
            {
                // Entries must be written without the dot, since ext arrives trimmed: "jpg,png"
                // accepts a.JPG, while ".jpg" never matches.
                string[] types = AcceptedFileTypes.Split(new char[] { ',' });
                foreach (string str in types)
                {
                    if (ext.ToLower() == str.ToLower())
                        return true;
                }
                return false;
            }
            return true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Path.GetExtension keeps the dot, which is what ImageFile expects. The preview URL
            // joins FilePath and the name directly, so FilePath is expected to end with a slash,
            // as its default does.
            if (!string.IsNullOrEmpty(__FileName) && ImageFile(Path.GetExtension(__FileName)))
            {
                ModalDialog dialog = new ModalDialog();
                dialog.Text = MContext.GetString("cmd_imagepreview");
                dialog.InputId = ID;
                dialog.DialogHeight = 150;
                dialog.DialogWidth = 300;
                dialog.FormURL = this.ResolveUrl("~/utility/imagepreview.aspx?src=" + FilePath + __FileName);
                Controls.Add(dialog);
            }
            base.OnPreRender(e);
        }

        public string Upload(FileUpload upload, string path)
        {
            if (upload.HasFile)
            {

                // The extension is passed to Validate without its dot. On failure the request is
                // redirected to an error page and an empty name is returned.
                string ext = Path.GetExtension(upload.FileName).TrimStart('.');
                if (!Validate(ext))
                {
                    Messages.RedirectErrorPage(MContext.GetString("msg_invalidfiletype"));
                    return "";
                }
                string fileName = "";
                string filePath = "";

                // The client's file name is discarded. The stored name is the current time as a
                // file-time number plus the original extension, which keeps its case here.
                fileName = DateTime.Now.ToFileTime().ToString() + Path.GetExtension(upload.FileName);
                string fileExt = Path.GetExtension(upload.FileName).ToLower();
                filePath = MContext.Current.MapPath(path + "\\" + fileName);
                FileStream fs;
                if (Watermark)
                {
                    // Only these image extensions are decoded, marked and saved back through
                    // System.Drawing. Any other file under Watermark is copied unchanged.
                    if (fileExt == ".gif" || fileExt == ".jpg" || fileExt == ".jpeg" || fileExt == ".bmp" || fileExt == ".png")
                    {
                        System.Drawing.Image img = System.Drawing.Image.FromStream(upload.FileContent);
                        DoWatermark(img);
                        img.Save(filePath);
                        img.Dispose();
                    }
                    else
                    {
                        fs = File.Create(filePath);
                        size = upload.FileContent.Length / 1024;
                        byte[] buffer = new byte[upload.FileContent.Length];
                        upload.FileContent.Read(buffer, 0, buffer.Length);
                        fs.Write(buffer, 0, buffer.Length);
                        fs.Close();
                    }
                }
                else
                {
                    fs = File.Create(filePath);
                    size = upload.FileContent.Length / 1024;
                    byte[] buffer = new byte[upload.FileContent.Length];
                    upload.FileContent.Read(buffer, 0, buffer.Length);
                    fs.Write(buffer, 0, buffer.Length);
                    fs.Close();
                }
                return fileName;
            }
            // With no posted file the previously stored name is returned, so a postback without a
            // new file keeps the old value.
            return __FileName;
        }

        public void DoWatermark(System.Drawing.Image img)
        {
            // All watermark settings are read from the site configuration on each call. A
            // watermarktype of -1 disables marking, 1 draws an image loaded from ~/watermarks/,
            // and 0 draws watermarktext in the configured font.
            int wmStatus = GeneralConfig.GetIntFromSettings("watermarkstatus");
            int wmType = GeneralConfig.GetIntFromSettings("watermarktype");
            int wmTransparency = GeneralConfig.GetIntFromSettings("watermarktransparency");
            string wmText = GeneralConfig.GetValue("watermarktext");
            string wmPic = GeneralConfig.GetValue("watermarkpic");
            string wmFontName = GeneralConfig.GetValue("watermarkfontname");
            int wmFontSize = GeneralConfig.GetIntFromSettings("watermarkfontsize");
            if (wmType == -1)
                return;

            Pattern w = null;
            if (wmType == 1)
            {
                w = new ImagePattern();
                ImagePattern pi = (ImagePattern)w;
                pi.Image = System.Drawing.Image.FromFile(MContext.Current.MapPath("~/watermarks/" + wmPic));
            }
            else if (wmType == 0)
            {
                w = new FontPattern();
                ((FontPattern)w).Font = new Font(wmFontName, wmFontSize);
                ((FontPattern)w).DrawString = wmText;
            }

            // Any exception while positioning or drawing is swallowed, so the upload still saves
            // the image.
            try
            {
                // A watermarkstatus of 1 to 4 picks the signs of the 10-unit Left and Top offsets;
                // any other status leaves the pattern's own position.
                if (wmStatus == 1)
                {
                    w.Left = 10;
                    w.Top = 10;
                }
                else if (wmStatus == 2)
                {
                    w.Left = -10;
                    w.Top = 10;
                }
                else if (wmStatus == 3)
                {
                    w.Left = 10;
                    w.Top = -10;
                }
                else if (wmStatus == 4)
                {
                    w.Left = -10;
                    w.Top = -10;
                }
                Watermarker wmaker = new Watermarker();
                wmaker.Add(w);
                wmaker.Draw(img);
            }
            catch { }
        }
    }
}
