/*
 * Lets the signed-in member upload an avatar and crop it. AttachChildControls runs before either
 * click handler: it loads the member record into mb, finds the template's cells, buttons and
 * cropper, and wires the handlers, which rely on mb, img and up. A valid upload is saved under the
 * faces folder and the member's Avatar is saved through ProfileAccess. The view then swaps from
 * the upload cell up to the cropper cell img. Clicking the current avatar image makes the same
 * swap without an upload.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Meta.Passport;
using Meta.Controls;
using Meta.Data;
using Meta.Web.UI;

namespace Meta.Member.Controls
{
    public class AvatarView : BaseTemplateControl
    {
        string[] ImageFileTypes = new string[] { "jpg","jpeg","jpe","gif","png" };
        private FileUpload fileUpload;
        private Button upload;
        private ImageCropper avatar;
        private HtmlTableCell up;
        private HtmlTableCell img;
        string fileName;
        Member mb;
        private ImageButton ologo;
        public AvatarView()
            : base()
        {
            this.FileUrl = "avatar.ascx";
        }
        protected override void AttachChildControls()
        {
            
            mb = ProfileAccess.GetMember(Users.CurrentUser.UserId);
            up = this.FindControl("up") as HtmlTableCell;
            img = this.FindControl("img") as HtmlTableCell;
            ologo= this.FindControl("ologo") as ImageButton;
            fileUpload= this.FindControl("fileUpload")as FileUpload;
            upload = this.FindControl("upload") as Button;
            avatar = this.FindControl("avatar") as ImageCropper;
            upload.Click+=new EventHandler(upload_Click);
            // Only the first request hides the cropper cell; on postbacks its visibility is not
            // reset here.
            if (!this.Page.IsPostBack)
            {
                img.Visible = false;
            }
            // The current avatar is shown and made clickable only when the member has one;
            // otherwise the image button is hidden and the cropper gets no image URL here.
            if (ologo != null)
            {
                if (!string.IsNullOrEmpty(mb.Avatar))
                {
                    ologo.ImageUrl = mb.AvatarPath;
                    avatar.ImageUrl = mb.AvatarPath;
                    ologo.Click += new ImageClickEventHandler(ologo_Click);
                }
                else
                {
                    ologo.Visible = false;
                }
            }
        }
        void ologo_Click(object sender, ImageClickEventArgs e)
        {
            img.Visible = true;
            up.Visible = false;
        }
        /// <summary>
        /// Comma-separated extensions without dots, kept in ViewState so a value set by the page
        /// survives postbacks; when none was set, the default image list is returned.
        /// </summary>
        public string FileTypes
        {
            get
            {
                object type = this.ViewState["FileTypes"];
                if (type != null)
                {
                    return (string)type;
                }
                return "jpg,jpeg,jpe,gif,png";
            }
            set
            {
                this.ViewState["FileTypes"] = value;
            }
        }
        void upload_Click(object sender, EventArgs e)
        {
            if (fileUpload.HasFile)
            {
               string filePath = App.Path + "faces";
                string FileName = System.IO.Path.GetFileName(fileUpload.FileName);
                // The extension is taken without its dot, so "me.photo.JPG" gives "JPG", which is
                // then matched against the FileTypes entries.
                string ext = System.IO.Path.GetExtension(FileName).Substring(1);
               
                  
                    if (StringHelper.InArray(ext, FileTypes.Split(','), true))
                    {
                        // fileName is only assigned below, so it starts empty and the file is
                        // named after the user id plus the uploaded extension; user 42 uploading
                        // face.png writes 42.png.
                        if (string.IsNullOrEmpty(fileName)||System.IO.Path.GetFileName(fileName).
                            Equals("avatar.gif", StringComparison.CurrentCultureIgnoreCase))
                        {
                            fileName = Meta.Passport.Users.CurrentUser.UserId + "." + ext;
                        }
                        // The faces folder is created on first use so SaveAs has a directory to
                        // write into.
                        if (!System.IO.Directory.Exists(MContext.MapPath(filePath)))
                        {
                            System.IO.Directory.CreateDirectory(MContext.MapPath(filePath));
                        }
                        fileUpload.SaveAs(System.IO.Path.Combine(MContext.MapPath(filePath), fileName));
                        // Only the file name is stored on the member; AvatarPath is read back
                        // afterwards to point the cropper at the saved image.
                        mb.Avatar = fileName;
                        ProfileAccess.Access(mb, ActionType.Edit);
                        avatar.ImageUrl = mb.AvatarPath;
                        img.Visible = true;
                        up.Visible = !img.Visible;
                    }
                    else
                    {
                        PageHelper.ShowMessageBox(this.Page, ResourceLoader.GetString("Invalid file type"));
                    }
                

            }
            else
            {
                PageHelper.ShowMessageBox(this.Page, this.GetLang("Please select a","file"));
            }
        }
        }

}
