/*
 * Admin container that runs the admin and permission checks and then adds one generator control
 * chosen by the g query value. 0 gives channel, 1 special, 2 side and 3 site; any other value
 * loads a custom generator from the "generator" config section.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;

namespace Meta.Web.UI
{
    public class Generat : WebControl
    {
        protected override void OnInit(EventArgs e)
        {
            Validator.AdminCheck();
            Meta.Passport.Permissions.AccessCheck(9003, 1);
            base.OnInit(e);
            int g = MContext.GetIntFromQueryString("g", 0);
            // A missing g reads as 0, so the channel generator is the default.
            if (g == 0)
                this.Controls.Add(new ChannelGenerat());
            else if (g == 1)
                this.Controls.Add(new SpecialGenerat());
            else if (g == 2)
                this.Controls.Add(new SideGenerat());
            else if (g == 3)
                this.Controls.Add(new SiteGenerat());
            else
            {
                // 自定义的生成器
                int GeneratorIndex = g - 4;
                // g maps to index g - 4 and is clamped to the last entry, so g = 10 with three
                // entries uses index 2.
                ArrayList list = MetaConfig.GetSection("generator").GetArray();
                if (list.Count <= GeneratorIndex)
                    GeneratorIndex = list.Count - 1;
                NameValueCollectionConfig.NVItem item = list[GeneratorIndex] as NameValueCollectionConfig.NVItem;
                // The entry's value is a type name; when it cannot be loaded, created or cast to
                // IGenerator, the control is left empty.
                try
                {
                    Type t = Type.GetType(item.Value);
                    if (t != null)
                    {
                        IGenerator generator = Activator.CreateInstance(t) as IGenerator;
                        if (generator != null)
                            this.Controls.Add(generator.CreateControl());
                    }
                }
                catch { } 
            }

        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }
    }
}
