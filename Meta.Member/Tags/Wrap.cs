/*
 * Template tag that uses the current user as its data provider and wraps the base DataView output
 * in a titled box. Render reads the img and title attributes and builds the same title-bar markup
 * as WrapBox inside a div carrying the tag's ID. It then appends the base render inside a boxa
 * div.
 */
using System.Text;
using Meta;
using Meta.Generating.Tags;
using Meta.Passport;

namespace Meta.Member.Tags
{
    public class Wrap : DataView
    {
        public Wrap() : base("") { }
        
        public Wrap(string expression) : base(expression) { }

        public Wrap(string att, string par) : base(att, par) { }

        protected override object GetProvider()
        {
            return Users.CurrentUser;
        }

        public override string Render()
        {
            string img = this.Attributes["img"];

            StringBuilder sb = new StringBuilder();

            // True when img is empty, which picks the titb and pt5 classes; with an image the bar
            // uses tita and tit and a no-repeat background.
            bool hasImage = string.IsNullOrEmpty(img);

            string title = this.Attributes["title"];
            sb.Append("<div id='"+this.ID+"'><div class='" + (hasImage ? "titb" : "tita") + "'><div class='l'></div><div class='r'></div><div class='"
                + (hasImage ? "pt5" : "tit") + "'");

            if (!string.IsNullOrEmpty(img))
            {
                sb.Append(" style='background:url(" + Urls.ResolveUrl(img) + ") no-repeat;'");
                
            } 

            sb.Append(">" + title + "</div></div>");

            sb.Append("<div class='boxa'>");

            sb.Append(base.Render()); 

            // Closes the boxa div and then the outer div carrying the ID.
            sb.Append("</div></div>");

            return sb.ToString();
        }
    }
}
