/*
 * Screens each upload by extension and user, watermarks common image types before saving, and then
 * writes a script that passes the saved names to the parent page's modal and closes the popup.
 * SaveFile calls Validate. OnSaved reads the query keys "t" and "e", and AcceptedFileTypes reads
 * "type".
 */
using System;
using System.Linq;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using System.IO;
using System.Web;
using Meta.Web;
using Meta;

namespace FendeVo.Controls
{
    public class UploadFilesB : ExtendFileUpload
    {
        /// <summary>
        /// Users outside the admin groups are refused these extensions; the check adds the leading
        /// dot and ignores case.
        /// </summary>
        string[] valiExe = new string[] { ".asp", ".aspx", ".html", ".htm", ".js", ".exe", ".dll", ".ashx", ".asmx", ".asax", ".ascx", ".asa", ".axd", ".cer", ".cdx", ".config", ".cshtml", ".vbhtml", ".master", ".svc", ".soap", ".rem", ".shtml", ".shtm", ".stm", ".xhtml", ".svg", ".php", ".jsp", ".cs", ".vb", ".bat", ".cmd", ".ps1", ".vbs" };
        private string acceptedFileTypes;
        protected override void OnSaved()
        {
            string type = MContext.Current.QueryString["t"];
            string ue = MContext.Current.QueryString["e"];
            int typeValue;
            // A missing or non-numeric "t" becomes 0 in the script call.
            if (string.IsNullOrEmpty(type) || !int.TryParse(type, out typeValue))
                typeValue = 0;
            // The "e" value and the comma-joined file names are both JavaScript-string-encoded
            // before being placed inside single quotes.
            Page.Response.Write("<script>javascript:window.parent.__modalsetvalue('" + HttpUtility.JavaScriptStringEncode(ue) + "','" + HttpUtility.JavaScriptStringEncode(string.Join(",", this.FilesName)) + "'," + typeValue.ToString() + "); parent.hidePopWin(false);</script>");
        }

        public string AcceptedFileTypes
        {
            get
            {
                // Read from the "type" query key on first use and reused once a non-null value has
                // been read.
                if (acceptedFileTypes == null)
                {
                    acceptedFileTypes = MContext.Current.QueryString["type"];
                }
                return acceptedFileTypes;
            }
        }

        bool Validate(string ext)
        {
            if (!MContext.Current.IsAuthenticated)
                return false;
            if (!Validator.InAdminUserGroups(MContext.Current.User.GroupId))
            {
                foreach (string item in valiExe)
                {
                    if ("." + ext.ToLower() == item.ToLower())
                        return false;
                }
            }
            // Acts as an allow list, for example "jpg,png", compared without dots and ignoring
            // case; anything not listed is refused, and when it is absent every extension that
            // passed the block list is allowed.
            if (!string.IsNullOrEmpty(AcceptedFileTypes))
            {
                string[] exps = AcceptedFileTypes.Split(',');
                foreach (var item in exps)
                {
                    if (ext.ToLower() == item.ToLower())
                        return true;
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        protected override string SaveFile(System.Web.HttpPostedFile pf, string fileName)
        {
            string ext = Path.GetExtension(fileName).TrimStart('.');
            // A refused file is not saved and returns an empty name.
            if (Validate(ext))
            {
                
                string outFilename = fileName;
                string outFilenameExt = Path.GetExtension(outFilename).ToLower();
                if (outFilenameExt == ".gif"
                    || outFilenameExt == ".jpg"
                     || outFilenameExt == ".jpeg"
                     || outFilenameExt == ".bmp"
                     || outFilenameExt == ".png")
                {
                    // Images are decoded and re-encoded through System.Drawing so the watermark is
                    // applied, instead of the uploaded bytes being stored as they are.
                    System.Drawing.Image img = System.Drawing.Image.FromStream(pf.InputStream);
                    Watermarks.DoWatermark(img);
                    img.Save(Page.Server.MapPath(FilePath + "/" + outFilename));
                    img.Dispose();
                }
                else
                    base.SaveFile(pf, fileName);
                return outFilename;
            }
            else
            {
                return "";
            }
        }
    }
}
