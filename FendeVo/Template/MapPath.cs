/*
 * Builds breadcrumb items for the template's channel. Each parent channel from
 * ChannelManager.GetParentList comes first, then the channel itself, each as a PathItem with its
 * name and url followed by a separator item. A fixed item linking to "#" is added when the
 * template has an ID, and the trailing separator is then removed. Errors inside are swallowed, so
 * the tag returns whatever was built.
 */
using System;
using System.Collections.Generic;
using Meta.Portal.Tags;
using Meta.Portal;
using Meta.Portal.Channels;

namespace FendeVo.Template
{
    public class MapPath : DataList
    {
        public MapPath(string expression)
            : base(expression)
        { }
        public MapPath(string att, string par)
            : base(att, par)
        { }

        protected override object GetProvider()
        {
            AlternatingItemFormat = "<span>{text}</span>";
            List<PathItem> result = new List<PathItem>();
            try
            {
                string channelId = this.Template.Attributes["channelId"];
                if (!string.IsNullOrEmpty(channelId))
                {
                    int id = int.Parse(channelId);
                    Channel c = ChannelManager.GetChannel(id);
                    Channel[] list = ChannelManager.GetParentList(c);
                    // Copies the parents into an array one element longer, so the current channel
                    // lands last, after its ancestors.
                    Channel[] last = new Channel[list.Length + 1];
                    list.CopyTo(last, 0);
                    last[last.Length - 1] = c;
                    foreach (Channel item in last)
                    {
                        String name = item.ChannelName;
                        String uri = item.Url;
                        PathItem pi = new PathItem(name, uri);
                        result.Add(pi);
                        result.Add(Separator);
                    }
                    try
                    {
                        string contentId = Template.Attributes["ID"];
                        if (!string.IsNullOrEmpty(contentId))
                        {
                            String name = "正文";
                            String uri = "#";
                            PathItem pi = new PathItem(name, uri);
                            result.Add(pi);
                            result.Add(Separator);
                        }
                    }
                    catch { }
                }
                // Drops the final separator. With no channelId the list is empty, so RemoveAt(-1)
                // throws and the catch returns the empty list. An exception earlier in the block
                // skips this step and leaves a trailing separator.
                result.RemoveAt(result.Count - 1);
            }
            catch { }
            return result;
        }

        private string separator;

        // Properties
        private PathItem Separator
        {
            get
            {
                // The separator text is read from the attribute once and cached, with
                // "&nbsp;>&nbsp;" as the default; each read still returns a new PathItem with an
                // empty url.
                if (string.IsNullOrEmpty(separator))
                {
                    separator = Attributes["separator"];
                    if (string.IsNullOrEmpty(separator))
                    {
                        separator = "&nbsp;>&nbsp;";
                    }
                }
                return new PathItem(separator, "");
            }
        }
    }

    public class PathItem
    {
        private string text;
        private string url;

        public string Text {
            get {
                return text;
            }
            set {
                text = value;
            }
        }

        public string Url {
            get {
                return url;
            }
            set {
                url = value;
            }
        }

        public PathItem(string t, string u){
            text = t;
            url = u;
        }

    }

}
