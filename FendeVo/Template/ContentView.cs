/*
 * Loads the content named by the template's ID within the template's channel and publishes its
 * data to the page. Channel and parent names, subject, keywords, descriptions and page count go
 * into template attributes, and ids and subject go into ViewState. It also queues a PageTrack that
 * posts a totalview entry for the content. Any exception on the way, such as a non-numeric
 * channelId or a missing channel or content, is swallowed and null is returned.
 */
using FendeVo.Configuration;
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.Portal.Tags;

namespace FendeVo.Template
{
    public class ContentView : DataView
    {
        public ContentView(string expression) : base(expression) { }
        public ContentView(string att, string par) : base(att, par) { }

        protected override object GetProvider()
        {
            try
            {
                string cid = Template.Attributes["channelId"];
                int channelId = int.Parse(cid);
                Channel c = ChannelManager.GetChannel(channelId);
                if (c != null)
                {
                    Template.Attributes["channelname"] = c.ChannelName;
                    // Here parentname is set only for a positive ParentId whose parent is found;
                    // otherwise the attribute keeps any earlier value.
                    if (c.ParentId > 0)
                    {
                        Channel p = ChannelManager.GetChannel(c.ParentId);
                        if (p != null)
                        {
                            Template.Attributes["parentname"] = p.ChannelName;
                        }
                    }
                }

                string contentId = Template.Attributes["ID"];
                // Without an ID no content is loaded and null is returned, although the channel
                // names above are already written.
                if (!string.IsNullOrEmpty(contentId))
                {
                    int id = int.Parse(contentId);
                    Content content = Contents.GetContent(ContentConfiguration.Current.Get(c.ContentType).Code, id);
                    // The template's page is copied to the content before its paging flags are
                    // read.
                    content.PageIndex = Template.PageIndex;
                    if (content.HasMorePages)
                    {
                        if (content.PageCount > 1 && content.PageCount > Template.PageIndex)
                        {
                            Template.HasMorePages = true;
                        }
                        Template.Attributes["pagecount"] = content.PageCount.ToString();
                    }

                    Template.ViewState["__channelid"] = content.ChannelId.ToString();
                    Template.ViewState["__contentid"] = content.ContentId.ToString();
                    Template.ViewState["__contenttype"] = content.ContentType;
                    Template.ViewState["__subject"] = content.Subject;
                    Template.Attributes["description"] = content.Description;
                    Template.Attributes["keyword"] = content.PageKeyWord;
                    Template.Attributes["subject"] = content.Subject;
                    Template.Attributes["channelname"] = c.ChannelName;
                    Template.Attributes["ChannelMetaKeyWord"] = content.Channel.ChannelMetaKeyWord;
                    Template.Attributes["ChannelMetaDescription"] = content.Channel.ChannelMetaDescription;

                    // For ContentId 12 and ContentType news this gives "id=12&type=news", which
                    // the tracker posts under totalview.
                    string cookieValue = "id=" + content.ContentId.ToString() + "&type=" + content.ContentType;
                    PageTrack pt = new PageTrack();
                    pt.PostUrl = "/utility/track.aspx";
                    pt.Add("totalview", cookieValue);
                    pt.ReceiveElement = "totalview";
                    Template.Track.Add(pt);


                    return content;
                }
            }
            catch { }
            return null;
        }
    } 
}
