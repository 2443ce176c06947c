using Meta.Portal;
using Meta.Portal.Tags;
using Meta.Web.Common;
using FendeVo.Configuration;

namespace FendeVo.Template
{
    public class Relevant : DataList
    {
        public Relevant(string expression)
            : base(expression)
        { }
        public Relevant(string att, string par)
            : base(att, par)
        { }


        /// <summary>
        /// Lists up to pagesize contents of the given type that share any tag with the current
        /// content. A template ID that is no number or no content lists nothing.
        /// </summary>
        protected override object GetProvider()
        {
            int ps = Attributes.GetInt("pagesize");
            if (ps < 1)
            {
                ps = 10;
            }
            string contentType = Attributes["contenttype"];
            string id = Template.Attributes["ID"];
            int cid;
            Content c = int.TryParse(id, out cid) ? Contents.GetContent(contentType, cid) : null;
            if (c == null)
            {
                return new System.Collections.Generic.List<object>();
            }
            ObjectSet os = Contents.GetContents(contentType, c.Tags.Split(','), 1, ps, new SortOrder());
            return os.List;
        }
    }

}
