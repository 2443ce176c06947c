/*
 * Panel that draws a titled box around its child controls. Render writes a title bar, opens a div
 * with the BoxCss class (default "boxa"), renders the panel and its children inside it, and closes
 * the div. When GroupIds holds a comma-separated list, the whole box is skipped, children
 * included, unless the current user's group id is in it. Title, GroupIds, ImageUrl and BoxCss are
 * kept in ViewState; every default is an empty string except BoxCss.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta;
using Meta.Passport;
using Meta.Contents;

namespace Meta.Member.Controls
{
    public class WrapBox : Panel
    {
        public string Title
        {
            get {
                object obj = this.ViewState["Title"];
                if (obj != null)
                {
                    return (string)obj;
                }
                return "";
            }
            set { this.ViewState["Title"] = value; }
        }

        public string GroupIds
        {
            get
            {
                object obj = this.ViewState["GroupIds"];
                if (obj != null)
                {
                    return (string)obj;
                }
                return "";
            }
            set { this.ViewState["GroupIds"] = value; }
        }

        public string ImageUrl
        {
            get
            {
                object obj = this.ViewState["ImageUrl"];
                if (obj != null)
                {
                    return (string) obj;
                }
                return "";
            }
            set { this.ViewState["ImageUrl"] = value; }
        }

        public string BoxCss
        {
            get
            {
                object obj = this.ViewState["BoxCss"];
                if (obj != null)
                {
                    return (string)obj;
                }
                return "boxa";
            }
            set { this.ViewState["BoxCss"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);

            // Assigns "boxa" to CssClass after the base attributes are added; BoxCss is used only
            // for the wrapping div written in Render.
            CssClass = "boxa";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            #region
            // Returning without writing anything hides the box from groups not listed; an empty
            // GroupIds shows it to all.
            if (!string.IsNullOrEmpty(this.GroupIds))
            {
                UserGroup group = UserGroups.GetGroup(Users.CurrentUser.GroupId);
                int gid = group.GroupId;
                if (!StringHelper.InArray(gid.ToString(), this.GroupIds.Split(','), true))
                {
                    return;
                }
            }
            #endregion

            StringBuilder sb = new StringBuilder();

            // True when ImageUrl is empty, and then the title bar uses the titb and pt5 classes;
            // with an image it uses tita and tit, and the image becomes a no-repeat background of
            // the title div.
            bool hasImage = string.IsNullOrEmpty(this.ImageUrl);

            sb.Append("<div class='" + (hasImage ? "titb" : "tita") + "'><div class='l'></div><div class='r'></div><div class='"
                + (hasImage ? "pt5" : "tit") + "'");

            if (!string.IsNullOrEmpty(this.ImageUrl))
            {
                sb.Append(" style='background:url(" + Urls.ResolveUrl(this.ImageUrl) + ") no-repeat;'");
                
            } 

            // Closes the title div and the bar div, leaving only the box div open for the
            // children.
            sb.Append(">" + this.Title + "</div></div>");

            sb.Append("<div class='"+this.BoxCss+"'>");

            writer.Write(sb);

            // The panel's own output, with its child controls, lands inside the BoxCss div opened
            // above, which the final write closes.
            base.Render(writer);

            writer.Write("</div>");
        } 
    }
}
