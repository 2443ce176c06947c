/*
 * A drop-down of tags for insertion. It starts with three fixed entries for title, keywords and
 * description. It then adds one "[@Name]" entry for each public SiteConfig property.
 */
using System;
using System.Text;
using Meta.Contents;
using System.Reflection;

namespace Meta.Web.UI
{
    public class InsertConfigDropDownList : InsertDropDownList
    {
        public InsertConfigDropDownList()
        {
            Items.Add(new System.Web.UI.WebControls.ListItem("Title", "[@subject|channelname|s:sitetitle]"));
            Items.Add(new System.Web.UI.WebControls.ListItem("Keywords", "[@keywords]"));
            Items.Add(new System.Web.UI.WebControls.ListItem("Description", "[@description]"));

            PropertyInfo[] props = typeof(SiteConfig).GetProperties();
            string txt;

            foreach (PropertyInfo prop in props)
            {
                // A property is listed only when its resource text does not start with "cfg_".
                // That text becomes the label, and the value becomes "[@" + property name + "]".
                txt = ResourceLoader.GetString(prop.Name);
                if (!txt.StartsWith("cfg_"))
                {
                    Items.Add(new System.Web.UI.WebControls.ListItem(txt, "[@" + prop.Name + "]"));                    
                }
            }
        }
    }           
}
