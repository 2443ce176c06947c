/*
 * Two controls that render a site template into the page. PageRender renders the template named in
 * TemplateFileName, which is kept in ViewState. It sets the response encoding from GeneratConfig
 * and attaches the current record when the "c" and "i" query values are given. TemplatePageRender
 * chooses TemplateFileName in OnLoad, before Render runs. It uses the "id" query value to pick a
 * template page, a sidepage (ids offset by SidepageChannelFactor), or a preview name encoded in
 * the id text.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Data;
using Meta.Contents;

namespace Meta.Web.UI
{
    [ToolboxData("<{0}:PageRender runat=server></{0}:PageRender>")]
    public class PageRender : WebControl
    {
        [
       Category("Appearance"),
       PersistenceMode(PersistenceMode.Attribute),
       DefaultValue("")
       ]
        public string TemplateFileName
        {
            get
            {
                // An unset value reads as an empty string, which Render takes as nothing to
                // render.
                object val = ViewState["TemplateFileName"];
                if (val != null)
                {
                    return (string)val;
                }
                return "";
            }
            set
            {
                ViewState["TemplateFileName"] = value;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Encoding and charset are set before any template output is written.
            this.Page.Response.ContentEncoding =System.Text.Encoding.GetEncoding(GeneratConfig.GetConfig().Charset);
            this.Page.Response.Charset = GeneratConfig.GetConfig().Charset;
            try
            {
                if (!string.IsNullOrEmpty(TemplateFileName))
                {
                    Template t = new Template(TemplateHelper.ResolveUrl(TemplateFileName));
                    string channelCode = this.Page.Request["c"];
                    int currentId = TypeParse.ToInt(this.Page.Request["i"]);
                    // The current record is attached only when "c" is present and "i" is above
                    // zero.
                    if (!string.IsNullOrEmpty(channelCode) && currentId > 0)
                    {
                        t.CurrentData = Meta.Data.DataHelper.Get(channelCode, currentId);
                    }
                    string content = t.Render();
                    writer.Write(content);
                }
            }
            catch (Exception e)
            {
                // Any failure in loading or rendering the template redirects to the error page.
                PageHelper.RedirectErrorPage(e);
            }
        }
    }

    [ToolboxData("<{0}:PageRender runat=server></{0}:PageRender>")] 
    public class TemplatePageRender : PageRender
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Page.Response.ContentEncoding =System.Text.Encoding.GetEncoding(GeneratConfig.GetConfig().Charset);
            this.Page.Response.Charset = GeneratConfig.GetConfig().Charset;
            int id = MContext.GetIntFromQueryString("id");

            // Negative results from GetIntFromQueryString go to the else branch, which reads the
            // raw id text as a preview name.
            if (id > -1)
            {
                // Ids below SidepageChannelFactor are template page ids; larger ones have the
                // factor subtracted, e.g. factor + 5 selects sidepage 5.
                if (id < Channels.SidepageChannelFactor)
                {
                    TemplatePage tp = Templates.GetTemplatePage(id);
                    if (tp != null)
                    {
                        this.TemplateFileName = tp.FileName;
                        // When no page or sidepage is found, TemplateFileName keeps its current
                        // value.
                        return;
                    }
                }
                else
                {
                    Sidepage sp = Channels.GetSidepage(id - Channels.SidepageChannelFactor);
                    if (sp != null)
                    {
                        this.TemplateFileName = sp.Template;
                        return;
                    }
                }
            }
            else
            {
                string preview = Page.Request["id"];
                if (!string.IsNullOrEmpty(preview) && preview.Length > 1) //预览
                {                    
                    // Dashes become slashes, and the first two characters give the length of the
                    // part before the dot, e.g. "09tpl-indexhtm" becomes "tpl/index" + "." + "htm"
                    // = "tpl/index.htm".
                    preview = preview.Replace("-", "/");
                    int ChanneCodeLength = int.Parse(preview.Substring(0, 2));
                    if (preview.Length > ChanneCodeLength)
                    {
                        string previewurl = preview.Substring(2, ChanneCodeLength) + "." + preview.Substring(ChanneCodeLength + 2);
                        // A rejected name leaves TemplateFileName unset, so Render writes nothing.
                        if (!IsRelativeTemplateName(previewurl))
                        {
                            return;
                        }
                        this.TemplateFileName = previewurl;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for any colon, a leading "/", "\" or "~", or a ".." segment after
        /// splitting on either slash, with segments trimmed first; e.g. "tpl/../x" is false and
        /// "tpl/index.htm" is true.
        /// </summary>
        private static bool IsRelativeTemplateName(string name)
        {
            if (name.IndexOf(':') > -1 || name.StartsWith("/") || name.StartsWith("\\") || name.StartsWith("~"))
            {
                return false;
            }
            foreach (string segment in name.Split('/', '\\'))
            {
                if (segment.Trim() == "..")
                {
                    return false;
                }
            }
            return true;
        }
    }
}
