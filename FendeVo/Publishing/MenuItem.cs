/*
 * Collects links into a placeholder as literal list markup. The constructor opens the ul, each
 * Insert adds one li, and Render moves the placeholder into the container's content control and
 * closes the list before rendering.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Meta.Web;
using Meta;
using Meta.Portal.Channels;
using Meta.Web.Common;
using FendeVo;
using Meta.Web.Controls;
using Meta.Controls;

namespace FendeVo.Publishing
{
    public class MenuItem : Container
    {
        private PlaceHolder place = new PlaceHolder();

        public MenuItem()
        {
            this.AddString("<ul>");
        }
        public void Insert(string title, string url)
        {
            // The URL goes through ResolveUrl, so app-relative paths starting with ~ work.
            this.AddString("<li><a href='" + ResolveUrl(url) + "'>" + title + "</a></li>");    
        }
        private void AddString(string text)
        {
            Literal litDel1 = new Literal();
            litDel1.Text = text;
            place.Controls.Add(litDel1);
        }
        protected override void Render(HtmlTextWriter writer)
        {
            this.FindControl(base.ContentControl).Controls.Add(place);
            this.AddString("</ul>");
            base.Render(writer);
        }
    }
}
