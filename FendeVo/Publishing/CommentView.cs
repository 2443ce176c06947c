/*
 * Shows one comment. It reads the comment id from the query string, binds that comment as the
 * view's data source and adds its subject to the site map trail.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;
using SiteMap = Meta.Web.Common.SiteMap;

namespace FendeVo.Publishing {
    public class CommentView:MetaDataView
    {

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            int id = MContext.Current.GetIntFromQueryString("id");

            // A negative id leaves the view unbound and adds no site map node.
            if( id<0)
            {
                return;
            }

            Comment comment = Comments.GetComment(id);
            DataSource = comment;
            SiteMap.AddNode(comment.Subject);
            DataBind();
        }
    }
}
