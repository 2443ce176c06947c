/*
 * Supplies the content page of a channel to a data view. The channel id comes from the tag's cid,
 * or else from the template's channelId, and the content is taken from the channel's page object.
 * On postback, CreateInstance resolves the channel again from the id query value that PostBackUrl
 * appends.
 */
namespace Meta.Contents.Tags
{
    using System;
    using System.Web;
    using System.Web.UI;

    using Meta.Data;
    using Meta.Generating;
    using Meta.Generating.Tags;

    public class CnView : DataView
    {
        #region constructor and destructor
        public CnView() : base("") { }

        public CnView(string expression) : base(expression) { }

        public CnView(string att, string par) : base(att, par) { }

        #endregion

        protected override object GetProvider()
        {
            // A missing channel, missing content or any exception yields null, so the view gets no
            // data instead of failing.
            try
            {
                Content content = null;
                Channel cn = null;
                int channelid = Attributes.GetInt("cid");
                if (channelid < 1)
                    channelid = Template.Attributes.GetInt("channelId");
                cn = Channels.GetChannel(channelid);
                if (cn != null)
                {
                    content = cn.GetPage().GetContent();
                }
                if (content == null)
                    return null;
                content.LoadExtendData();

                // Paging flows from the content to the template. HasMorePages is raised only when
                // there is more than one page and the current index is below the count, and
                // pagecount is published only for content that has more pages.
                content.PageIndex = Template.PageIndex;
                if (content.HasMorePages)
                {
                    if (content.PageCount > 1 && content.PageCount > Template.PageIndex)
                    {
                        Template.HasMorePages = true;
                    }
                    Template.Attributes["pagecount"] = content.PageCount.ToString();
                }
                return content;

            }
            catch
            {
            }
            return null;
        }
        protected override string CodeFormat(string tag)
        {
            // The "js" tag (in any case) is written as an external script element, with the URL in
            // the {0} slot; every other tag uses the base format.
            if (tag.ToLower() == "js")
            {
                return "<script  src='{0}' type='text/javascript'></script>";
            }
            return base.CodeFormat(tag);
        }
        protected override string PostBackUrl()
        {
            // Appends an id query value holding the {channelid} placeholder, which CreateInstance
            // reads back as the request's id.
            return base.PostBackUrl() + "?id={channelid}";
        }
        protected override object CreateInstance(HttpRequest request, out string result)
        {
            result = "";
            // result is always empty here, and the id is converted with TypeParse.ToInt before the
            // channel lookup.
            int id = TypeParse.ToInt(request["id"]);
            return Channels.GetChannel(id);
        }
    }
}
