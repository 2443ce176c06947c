/*
 * Outputs an empty span and queues a PageTrack posting to /utility/track.aspx whose response
 * targets that span. The value sent under the key attribute is d= plus the default attribute, with
 * the content id and type code appended when the template has an ID.
 */
using System;
using Meta.Portal;
using Meta.Portal.Tags;
using FendeVo.Configuration;

namespace FendeVo.Template
{
    public class TrackTag : Tag
    {
        public TrackTag(string expression)
            : base(expression)
        { }
        public TrackTag(string att, string par)
            : base(att, par)
        { }

        public override string ToHtmlText()
        {
            PageTrack pt = new PageTrack();
            pt.PostUrl = "/utility/track.aspx";
            pt.ReceiveElement = Attributes["tagid"];
            if (string.IsNullOrEmpty(pt.ReceiveElement))
            {
                // A new Guid gives each tag without a tagid its own span id.
                pt.ReceiveElement = Guid.NewGuid().ToString();
            }
            string result = string.Format("<span id='{0}'></span>", pt.ReceiveElement);
            string key = Attributes["key"];
            string value=Attributes.GetDefaultAttribute;
            value = "d="+value;
            string contentId = Template.Attributes["ID"];
            int contentType = Template.Attributes.GetInt("ContentType");
            if (!string.IsNullOrEmpty(contentId))
            {
                // A default of x, an ID of 7 and a type code of news give "d=x&id=7&t=news"; line
                // breaks are removed after this.
                value += "&id=" + contentId + "&t=" + ContentConfiguration.GetConfig.Get(contentType).Code;
            }
            value=value.Replace("\n","");
            value=value.Replace("\r","");
            pt.Add(key, value);
            Template.Track.Add(pt);
            return result;
        }
    } 
}
