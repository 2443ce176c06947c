/*
 * Tag that renders a text input prefilled with a date and wired to a client-side picker whose
 * range is bounded by the min and max attributes.
 */
using System;
using Meta;
using System.Web;
using System.Globalization;
using Meta.Generating.Tags;

namespace Meta.Generating.Tags
{
    public class Calendar : Tag
    {
        public Calendar(string expression)
            : base(expression)
        {
        }

        public Calendar(string att, string par)
            : base(att, par)
        {
        }

        public override string RenderContents()
        {
            GeneratConfig sp = GeneratConfig.GetConfig();
            string sitePath = sp.AbsolutePath ? sp.SiteUrl : MContext.ApplicationPath;
            // The picker script is registered under a fixed key. The site URL or the application
            // path goes in front, depending on configuration.
            this.Template.Script.RegisterScript("CalendarKey",
                "<script src='" + sitePath + ResourceLoader.GetWebResourceUrl(this.GetType(), "Meta.Generating.Utils.calendar.js") + "'></script>");
            // Unset bounds fall back to today for min and to one year ahead for max.
            DateTime min = TypeParse.ToDateTime(this.Attributes["min"], DateTime.Now);
            string smax = this.Attributes["max"];
            DateTime max = TypeParse.ToDateTime(smax, DateTime.Now.AddYears(1));

            // The days attribute offsets the prefilled value from today, so days='-2' gives two
            // days ago; a missing value gives today.
            DateTime date = DateTime.Now.AddDays(TypeParse.ToInt(this.Attributes["days"], 0));
            string style = this.Attributes["style"];
            string html = @"<input type='text' id='" + this.ID + @"' name='" + this.ID + @"' value='" + date.ToString("yyyy-MM-dd") + @"' style='" + style + @"' onfocus=""" +
                string.Format("show_cele_date(this,'{0}','{1}',this)", min.ToString("yyyy-MM-dd"), max.ToString("yyyy-MM-dd"))
                + @"""/>";
            return html;
        }
    }
}
