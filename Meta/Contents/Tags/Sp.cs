/*
 * Supplies one special topic to a data view, tried in order: the sid attribute, the template's
 * specialId when sid is negative, the template's current data if it is a Special, and finally the
 * first recommended special of the template's channel.
 */
using System; 
using System.IO.Compression;
using System.Web;
using System.Web.UI;

using Meta;
using Meta.Data;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Formatting;
using Meta.Passport;
using Meta.Tasking;
using Meta.Security;



namespace Meta.Contents.Tags
{
    /// <summary>
    /// 专题-专题数据标签
    /// </summary>
    public class Sp : DataView
    {
        public Sp(string expression) : base(expression) { }
        public Sp(string att, string par) : base(att, par) { }

        protected override object GetProvider()
        {
            int sid = Attributes.GetInt("sid");
            // Only a negative sid falls back to the template's specialId; a zero sid skips both
            // and moves on to the current data.
            if (sid < 0) sid = Template.Attributes.GetInt("specialId");
            if (sid > 0)
            {
                return Specials.GetSpecial(sid);
            }

            Special special = Template.CurrentData as Special;
            if (special != null)
            {
                return special;
            }

            int cid = Template.Attributes.GetInt("Channelid");
            // One recommended special from page 1 is requested; when the channel has none, null is
            // returned.
            ObjectSet set = Specials.GetSpecials(cid, DisplayStyle.Recommend, 1, 1);
            if (set.List.Count <= 0)
            {
                return null;
            }
            return set.List[0];
        }
    }
}
