/*
 * Writes the tab list items for the generator page. Four fixed tabs use g values 0 to 3, then each
 * entry of the "generator" config section gets the next number from 4. The tab whose index equals
 * the "g" query value (default 0) gets class 'active' and no link.
 */
using System.Web.UI.WebControls;

namespace Meta.Web.UI
{
    public class GeneratTab : global::System.Web.UI.WebControls.Literal
    {
        protected override void OnLoad(global::System.EventArgs e)
        {
            base.OnLoad(e);
            if (!this.Page.IsPostBack)
            {
                int g = MContext.GetIntFromQueryString("g", 0);
                global::System.Collections.Generic.List<global::System.Web.UI.WebControls.ListItem> list = new global::System.Collections.Generic.List<global::System.Web.UI.WebControls.ListItem>();
                list.Add(new ListItem(ResourceLoader.GetString("Channel"), "generator.aspx?g=0"));
                list.Add(new ListItem(ResourceLoader.GetString("Special"), "generator.aspx?g=1"));
                list.Add(new ListItem(ResourceLoader.GetString("Singlepage"), "generator.aspx?g=2"));
                list.Add(new ListItem(ResourceLoader.GetString("Site"), "generator.aspx?g=3"));
                global::System.Collections.ArrayList custom = MetaConfig.GetSection ( "generator").GetArray() ;
                // Each custom tab's number equals its index in list, so the j == g test can select
                // it. For example, two custom entries get g=4 and g=5.
                int i = 4;
                foreach (NameValueCollectionConfig.NVItem nv in custom)
                {
                    list.Add(new ListItem(nv.Key,"generator.aspx?g="+i));
                    i++;
                }

                for (int j = 0; j < list.Count; j++)
                {
                    ListItem item = list[j];
                    // Text is only appended to, and only on the first request. On postbacks the
                    // Literal brings its Text back from view state.
                    this.Text += "<li";
                    if (j == g)
                        this.Text += " class='active'";
                    this.Text += "><a";
                    if (j != g)
                        this.Text += " href='" + item.Value + "'";
                    this.Text += ">" + item.Text + "</a></li>";

                }

            }
        }
    }
}
