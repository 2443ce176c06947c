/*
 * Renders a content item, or an object from a configured generator, through a file template and
 * writes the resulting HTML in place of the control. Render first sets the response encoding from
 * the generation charset, then takes GeneratObject when the request carries 'args' and
 * GeneratContent otherwise. Both paths load a Template, expose the data object's readable and
 * writable properties as template attributes through SetContextItem, render it and write the
 * string out; other failures go to the error page.
 */
using System;
using System.Text;
using System.Web;
using System.Reflection;

using Meta.Data;
using Meta.Passport;
using Meta.Contents;
using Content = Meta.Contents.Content;
using Meta.Generating;
using Meta.Generating.Tags;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Web.UI
{
	[ToolboxData("<{0}:ContentRender runat=server></{0}:ContentRender>")]
	public class ContentRender : WebControl
    {

        protected void GeneratContent(HtmlTextWriter writer)
        {
            // Query value t selects the content type code and id the item.
            int typeId = MContext.GetIntFromQueryString("t");
            int id = MContext.GetIntFromQueryString("id");

            try
            {
                Content content = Accessor.GetContent(ContentConfig.GetCode(typeId),	id);
                if(content == null)
                {
                    // Response.End raises ThreadAbortException, which the first catch below
                    // absorbs so an ended response is not reported as an error.
                    PageHelper.RedirectErrorPage(ResourceLoader.GetString("not found"), this.ResolveUrl("~/"));
                    this.Page.Response.End();
                }

                Channel channel = content.Channel;

                // Channel permission is checked only when the appsettings flag is on, and only for
                // channel ids outside the range from SidepageChannelFactor to
                // ContentChannelFactor; a failed check sets status 403 and writes nothing.
                bool checkPer = MetaConfig.GetSection("appsettings").GetBool("aspxcheckpermission");
                if (checkPer)
                {
                    if (channel.ChannelId < Meta.Contents.Channels.SidepageChannelFactor || channel.ChannelId > Meta.Contents.Channels.ContentChannelFactor)
                    {
                        if (!Validator.Validate(channel.ChannelId, 1))
                        {
                            System.Web.HttpContext.Current.Response.StatusCode = 403;
                            return;
                        }
                    }
                }

                bool inAppflow = Approvals.InAppflow(content.ContentId);
                // Unapproved content is still shown to its author, to users with manage access on
                // the channel, and while it is in an approval flow; everyone else gets the
                // not-found message.
                if (content.State != ApproveState.Passed && content.UserId != Meta.Passport.Users.CurrentUser.UserId && !Validator.Validate(channel.ChannelId, (int)Accesstypes.Manage) && !inAppflow)
                {
                    PageHelper.RedirectMessagePage("提示", ResourceLoader.GetString("not found"));
                    this.Page.Response.End();
                }

                // A ChildId above -1 marks a child item: when the child definition and its parent
                // item both exist, the channel's code, template, path and type come from the child
                // definition and its name from the parent's subject.
                if (content.ChildId > -1)
                {
                    ChildContent cc = Channels.GetChildContent(content.ChildId, false);
                    if (cc != null)
                    {
                        Content parentContent = Accessor.GetContent(cc.GetParentTypeCode(), content.ParentId);
                        if (parentContent != null)
                        {
                            content.ChannelToCopy();
                            content.Channel.ChannelCode = cc.Code;
                            content.Channel.ChannelName = parentContent.Subject;
                            content.Channel.ContentTemplate = cc.Template;

                            content.Channel.ContentPath = cc.ContentPath;
                            content.Channel.ContentType = cc.ContentType;
                        }
                    }
                }
                // Without a template nothing is written.
                if (string.IsNullOrEmpty(content.Channel.ContentTemplate))
                {
                    return;
                }
                string templatestring = content.Channel.ContentTemplate;
                // ContentTemplate may list several templates separated by commas; query value m
                // picks one, default 0, and values past the end are clamped, e.g. 'a.htm,b.htm'
                // with m=5 uses b.htm.
                string[] templates = templatestring.Split(',');
                int templateindex = MContext.GetIntFromQueryString("m", 0);

                if (templateindex >= templates.Length)
                    templateindex = templates.Length - 1;

                int pageIndex = MContext.GetIntFromQueryString("p", 1);

                Template template = new Template(TemplateHelper.ResolveUrl(templates[templateindex]));
                template.PageIndex = pageIndex;

                string pageUrl = content.PageUrlB;
                // The first template gets a '-0' page url, e.g. 'news/12.aspx' becomes
                // 'news/12-0.aspx'; Replace changes every '.aspx' in the string.
                if (templateindex == 0)
                {
                    pageUrl = pageUrl.Replace(".aspx", "-0.aspx");
                }
                template.Attributes["__pageurl"] = pageUrl;
                template.Attributes["contenttype"] = content.ContentType;

                // Page count attributes are set only for multi-page content.
                if (content.HasMorePages)
                {
                    template.Attributes["pagecount"] = content.PageCount.ToString();
                    template.Attributes["pageall"] = content.PageCount.ToString();
                }

                if (channel != null)
                {
                    template.CurrentData = content;
                    ContentRender.SetContextItem(content, template);

                    // Channel parameters are added after the content properties.
                    foreach (ChannelParameter ca in channel.Params)
                    {
                        template.Attributes.Add(ca.ParamCode, ca.ParamValue);
                    }
                
                    string htmFileString = template.Render();


                    writer.Write(htmFileString);
                }
            }
            catch (System.Threading.ThreadAbortException exp)
            {
            }
            catch (Exception exp)
            {
                PageHelper.RedirectErrorPage(exp);
            }
        }
        /// <summary>
        /// Loads the generator whose type name is stored under the 'key' query value in the
        /// 'generatcontent' section, builds its object from the 'args' query string and renders it
        /// with the generator's template. An unknown type name makes Type.GetType return null and
        /// CreateInstance throw, which ends at the error page; a type not implementing
        /// IGeneratContent renders nothing.
        /// </summary>
        protected void GeneratObject(HtmlTextWriter writer)
        {
            string key = MContext.GetQueryString("key");

            NameValueCollectionConfig nvConfig = MetaConfig.GetSection("generatcontent");
            try
            {
                string type = nvConfig.Get(key);
                System.Type loadtype = System.Type.GetType(type);
                IGeneratContent gc = System.Activator.CreateInstance(loadtype) as IGeneratContent;
                if (gc != null)
                {
                    object o = gc.Instance(MContext.GetQueryString("args"));
                    string templatestring = gc.Template;
                    if (!string.IsNullOrEmpty(templatestring))
                    {
                        Template template = new Template(TemplateHelper.ResolveUrl(templatestring));
                        template.CurrentData = o;
                        ContentRender.SetContextItem(o, template);

                        string htmFileString = template.Render();
                        writer.Write(htmFileString);
                    }
                }
            }
            catch (System.Threading.ThreadAbortException exp)
            {
            }
            catch (Exception exp)
            {
                PageHelper.RedirectErrorPage(exp);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Encoding and charset header are set before any output is written.
            this.Page.Response.ContentEncoding = Encoding.GetEncoding(GeneratConfig.GetConfig().Charset);
            this.Page.Response.Charset = GeneratConfig.GetConfig().Charset;

            if (this.Page.Request["args"] != null)
            {
                this.GeneratObject(writer);
                return;
            }
            
            this.GeneratContent(writer);
        }

        /// <summary>
        /// Copies each public property that is both readable and writable into the template
        /// attributes as a string, skipping null values. Properties named Item are skipped because
        /// indexers carry that name and GetValue without index arguments would throw for them. A
        /// null object adds nothing.
        /// </summary>
        private static void SetContextItem(object o, Template t)
        {
            if (o == null)
                return;
            Type type = o.GetType();
            PropertyInfo[] properties = type.GetProperties();
            object value;
            foreach (PropertyInfo property in properties)
            {
                if (property.CanRead && property.CanWrite && property.Name != "Item")
                {
                    value = property.GetValue(o, null);
                    if (value != null)
                        t.Attributes.Add(property.Name, value.ToString());
                }
            }
        }

    }
}
