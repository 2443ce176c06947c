/*
 * Renders a table with one row per statistic, with the title in a header cell and the HTML in a
 * data cell, and can add a site map node.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Common;

namespace FendeVo.Publishing
{
    public class StatisticControl : Table
    {
        public bool SetSiteMap
        {
            get
            {
                object value = ViewState["SetSiteMap"];
                // When the value is unset it counts as true, so the node is added unless turned
                // off.
                return value == null ? true : (bool)value;
            }
            set
            {
                ViewState["SetSiteMap"] = value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (SetSiteMap)
                SiteMap.AddNode(ResourceManager.GetString("statistic"));
        }
        protected override void RenderContents(HtmlTextWriter writer)
        {
            // Statistics are fetched on every render, and their values are written as raw HTML.
            System.Collections.Generic.List<IStatistic> stas = Statistic.GetStatistic();
            foreach (IStatistic sta in stas)
            {
                writer.Write("<tr><th>" + sta.Title() + "</th><td>" + sta.HtmlText() + "</td></tr>");
            }
        }
    }
}
