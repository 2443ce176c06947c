/*
 * Renders a channel page from query values: p is the page, m the template index, s the sort id, a
 * the admin id and c the channel id. After an optional permission check, an only-index channel
 * with a side page redirects to that page's content view or side page URL. A channel with
 * templates renders the chosen template, with paging URLs and the channel's properties and
 * parameters as attributes. Anything else goes to the not-found error page.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Generating;
using Meta.Generating.Tags;
using System.Web;
using Meta.Web;
using Meta.Controls;
using Meta.Contents;
using Content = Meta.Contents.Content;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using System.Reflection;
using System.Data;
using Meta.Data;
using Meta.Diagnostics;
using System.Web.SessionState;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.BZip2;

namespace Meta.Web.UI
{
    [ToolboxData("<{0}:ChannelRender runat=server></{0}:ChannelRender>")]
    public class ChannelRender : WebControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
            int page = MContext.GetIntFromQueryString("p");
            int temp = MContext.GetIntFromQueryString("m", 0);
            int sortid = MContext.GetIntFromQueryString("s", 0);
            int admin = MContext.GetIntFromQueryString("a", 0);
            int cid = MContext.GetIntFromQueryString("c");

            // Both the response encoding and the charset come from the generating config, and are
            // set before any output is written.
            this.Page.Response.ContentEncoding = Encoding.GetEncoding(GeneratConfig.GetConfig().Charset);
            this.Page.Response.Charset = GeneratConfig.GetConfig().Charset;

            try
            {
                // When aspxcheckpermission is on in appsettings, a failed Validator.Validate on
                // the channel ends the render with status 403 and no body.
                bool checkAspxPermission = MetaConfig.GetSection("appsettings").GetBool("aspxcheckpermission");
                if (checkAspxPermission)
                {
                    if (!Validator.Validate(cid, 0))
                    {
                        System.Web.HttpContext.Current.Response.StatusCode = 403;
                        return;
                    }
                }
                Channel c = Channels.GetChannel(cid);
                if (c != null)
                {
                    if (c.OnlyIndex && c.PageId > -1)
                    {
                        Sidepage p = c.GetPage();
                        if (p != null)
                        {
                            if (p.ContentType > -1)
                            {
                                Content content = p.GetContent();
                                // The view URL joins the plugin ID for the content's type and the
                                // content Id; plugin 2 and content 15 give /view-2-15.aspx.
                                MContext.Redirect("/view-" + ContentConfig.GetConfig().Get(content.ContentType).ID + "-" + content.Id + ".aspx");
                            }
                            else
                            {
                                // The side page URL uses PageId offset by
                                // Channels.SidepageChannelFactor.
                                MContext.Redirect("/page-" + (p.PageId + Channels.SidepageChannelFactor) + ".aspx");   
                            }
                        }
                        else
                        {
                            PageHelper.RedirectErrorPage(ResourceLoader.GetString("not found"), this.ResolveUrl("~/"));
                            this.Page.Response.End();
                        }
                    }
                    else if (!string.IsNullOrEmpty(c.ChannelTemplate))
                    {

                        // ChannelTemplate is a comma-separated list with empty entries dropped,
                        // and m picks one entry. An index past the end falls back to the last
                        // entry, so templates a,b with m=5 use b with temp 1.
                        string[] temps = c.ChannelTemplate.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
                        Template template = null;
                        if (temps.Length <=  temp)
                        {
                            temp = temps.Length - 1;
                        }
                        template = new Template(TemplateHelper.ResolveUrl(temps[temp]));
                        // Page values below 1 become 1.
                        if (page < 1)
                            page = 1;
                        template.PageIndex = page;
                        // The list URL carries the channel, sort, admin and clamped template
                        // index; channel 7 with all zeros and temp 1 gives /list-7-0-0-1.aspx. It
                        // also serves as the page URL when AspxPage is set; otherwise the channel
                        // builds its own.
                        string morepageurl = this.ResolveUrl("/list-"+c.ChannelId+"-"+sortid+"-"+admin+"-"+temp+".aspx");
                        template.Attributes["__morepageurl"] = morepageurl;

                        if (SiteConfig.GetConfig().AspxPage)
                        {
                            template.Attributes["__pageurl"] = morepageurl;
                        }
                        else
                        {
                            template.Attributes["__pageurl"] = c.PageUrl(sortid.ToString(), admin.ToString(), temp.ToString());
                        }
                        template.Attributes["sortid"] = sortid.ToString();
                        template.Attributes["adminid"] = admin.ToString();
                        template.Attributes["__tempindex"] = temp.ToString();
                        
                        template.CurrentData = c;

                        // The channel's properties are added as attributes first, then each
                        // channel parameter under its code.
                        SetContextItem(c, template);

                        foreach (ChannelParameter param in c.Params)
                        {
                            template.Attributes.Add(param.ParamCode, param.ParamValue);
                        }

                        string html = template.Render();
                        writer.Write(html);
                    }
                    else
                    {
                        PageHelper.RedirectErrorPage(ResourceLoader.GetString("not found"), this.ResolveUrl("~/"));
                        this.Page.Response.End();
                    }
                }
                else
                {
                    PageHelper.RedirectErrorPage(ResourceLoader.GetString("not found"), this.ResolveUrl("~/"));
                    this.Page.Response.End();
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Any other failure goes to the error page. The empty catch above lets the
                // ThreadAbortException raised by Response.End pass without coming here.
                PageHelper.RedirectErrorPage(ex);
            }
        }

        /// <summary>
        /// Adds each public property that has both a getter and a setter, as a string attribute
        /// named after the property. Null values are skipped, and so is Item, the default indexer
        /// name, which would need index arguments to read.
        /// </summary>
        private static void SetContextItem(object o, Template t)
        {
            if (o == null)
                return;
            Type type = o.GetType();
            PropertyInfo[] properties = type.GetProperties();
            foreach (PropertyInfo p in properties)
            {
                if (p.CanRead && p.CanWrite)
                {
                    if (p.Name != "Item")
                    {
                        object value = p.GetValue(o, null);
                        if (value != null)
                        {
                            t.Attributes.Add(p.Name, value.ToString());
                        }
                    }
                }
            }
        }
    }
}
