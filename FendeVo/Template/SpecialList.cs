/*
 * Lists the visible specials SpecialManager returns for a channel, taken from the tag's channelId
 * or, when that is -1, from the template's channelId.
 */
using System.Collections.Generic;
using Meta.Portal.Tags;
using Meta.Portal;
using Meta.Portal.Channels;

namespace FendeVo.Template
{
    public class SpecialList : DataList
    {
        public SpecialList(string expression)
            : base(expression)
        { }
        public SpecialList(string att, string par)
            : base(att, par)
        { }

        protected override object GetProvider()
        {
            int channelId = Attributes.GetInt("channelId");
            if (channelId == -1)
            {
                channelId = Template.Attributes.GetInt("channelId");
            }
            return SpecialManager.GetSpecials(channelId, DisplayStyle.Visible);
        }
    }

}
