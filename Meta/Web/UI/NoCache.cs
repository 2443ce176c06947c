/*
 * Makes the page uncacheable: the response is buffered, expires one second in the past and is sent
 * with Cache-Control: no-cache.
 */
using System;
using System.Web.UI.WebControls;

namespace Meta.Web.UI
{
    public class NoCache : Literal
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Page.Response.Buffer = true;
            Page.Response.ExpiresAbsolute = DateTime.Now.AddSeconds(-1);
            Page.Response.Expires = 0;
            Page.Response.CacheControl = "no-cache";
        }
    }
}
