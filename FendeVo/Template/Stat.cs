/*
 * Outputs an empty span with id statistic and queues a PageTrack that posts the format text,
 * prefixed with f=, to /utility/track.aspx, with statistic as the receiving element. The format
 * attribute falls back to the default attribute. Line breaks are removed, so "a\r\nb" is sent as
 * "f=ab".
 */
using System;
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.Portal.Tags;

namespace FendeVo.Template
{
    public class Stat : Tag
    {
        public Stat(string expression)
            : base(expression)
        { }
        public Stat(string att, string par)
            : base(att, par)
        { }

        public override string ToHtmlText()
        {
            string result = "<span id='statistic'></span>";
            PageTrack pt = new PageTrack();
            pt.PostUrl = "/utility/track.aspx";
            pt.ReceiveElement = "statistic";
            string value = Attributes["format"];
            if (string.IsNullOrEmpty(value))
            {
                value = Attributes.GetDefaultAttribute; 
            }
            value="f="+value;
            value = value.Replace("\n", "");
            value = value.Replace("\r", "");
            pt.Add("statistic", value);
            Template.Track.Add(pt);
            return result;
        }
    }
}
