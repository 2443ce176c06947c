/*
 * Extends the HTML editor's toolbars with tools for inserting template variables and tags.
 * CreateToolBars adds one toolbar holding a prompt-based custom variable button, the two insert
 * drop-downs and, in DropDownList style, a tag drop-down. That toolbar is placed ahead of the base
 * toolbars. In Button style, the method instead adds one more toolbar per registered tag assembly,
 * with one button per tag type. Each such button opens TagPageUrl in a popup window.
 */
using System;
using System.Text;
using FreeTextBoxControls;
using Meta.Portal;
using Meta.Portal.Tags;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using System.Reflection;
using IDesgin = Meta.Generating.Tags.IDesgin;

namespace FendeVo.Publishing
{
    public class TagEditor : HtmlEditor
    {
        protected override void CreateToolBars()
        {
            base.CreateToolBars();

            Toolbar toolbar = new Toolbar();
            ToolbarButton button = new ToolbarButton("自定义变量", "custom");
            button.CommandIdentifier = "insertTag";
            button.ScriptBlock = CustomScript();           
            // Sets the button's non-public htmlModeEnabled field through reflection; this throws
            // if the field is absent.
            FieldInfo htmlEnabled = typeof(ToolbarButton).GetField("htmlModeEnabled", BindingFlags.Instance | BindingFlags.NonPublic);
            htmlEnabled.SetValue(button, true);
            AddItems(toolbar, false, button);
            AddItems(toolbar, true, new InsertConfigDropDownList(), new InsertUrlDropDownList());

            if (InsertTagStyle == InsertTagStyle.DropDownList)
                AddItems(toolbar, false, new InsertTagDropDownList(TagPageUrl));

            // Inserting at index 0 puts this toolbar before those created by the base class. The
            // per-assembly toolbars below are also inserted at 0, so each one ends up above the
            // previous ones.
            Toolbars.Insert(0, toolbar);

            if (InsertTagStyle == InsertTagStyle.Button)
            {
                TagRegister[] tagRegs = TagTool.GetTagAssemblys();
                foreach (TagRegister tagReg in tagRegs)
                {
                    Type[] tagTypes = TagTool.GetTagTypes(tagReg.GetAssembly(), tagReg.NameSpace);
                    toolbar = new Toolbar();

                    foreach (Type tagType in tagTypes)
                    {
                        string title = tagType.Name;
                        string image = "";
                        TagCreater creater = new TagCreater(tagType);
                        // An interpreter is created only to see whether the tag type implements
                        // IDesgin. If it does, its Title is appended, giving "Name(Title)", and
                        // its ButtonImage is used. Otherwise the button falls back to the
                        // "insertTag" image.
                        IInterpreter it = creater.CreateInterpreter("");

                        if (it.GetType().GetInterface(typeof(IDesgin).FullName) != null)
                        {
                            title += '(' + ((IDesgin)it).Title + ')';
                            image =((IDesgin)it).ButtonImage;
                        }
                        if (string.IsNullOrEmpty(image))
                            image = "insertTag";

                        ToolbarButton btn = new ToolbarButton(title, "", image);
                        btn.CommandIdentifier = "insertTag" + tagReg.TagPrefix;
                        // The tag is identified as prefix, "|", then type name, which TagScript
                        // passes on as the "t" query value.
                        btn.ScriptBlock = TagScript(tagReg.TagPrefix + '|' + tagType.Name);

                        htmlEnabled = typeof(ToolbarButton).GetField("htmlModeEnabled", BindingFlags.Instance | BindingFlags.NonPublic);
                        htmlEnabled.SetValue(btn, true);


                        AddItems(toolbar, false, btn);
                    }
                    Toolbars.Insert(0, toolbar);
                }
            }
        }



        public string TagPageUrl
        {
            get
            {
                object state = ViewState["TagPageUrl"];
                if (state != null) return (string)state;
                return "/admin/tag.aspx";
            }
            set
            {
                ViewState["TagPageUrl"] = value;
            }
        }

        public InsertTagStyle InsertTagStyle
        {
            get
            {
                // Defaults to DropDownList, so per-tag toolbars appear only when Button is set.
                object state = ViewState["InsertTagStyle"];
                if (state != null) return (InsertTagStyle)state;
                return InsertTagStyle.DropDownList;
            }
            set
            {
                ViewState["InsertTagStyle"] = value;
            }
        }

        public string CustomScript()
        {
            string script = @"var name = prompt('请输入变量名:', 'channelname');
                        if ( name )
                             this.ftb.InsertHtml('[@'+name +']');";
            return script;
        }

        /// <summary>
        /// Builds the button script that opens TagPageUrl in a popup named "gallery". It passes the
        /// editor's client id as "ftb" and the tag as "t", for example "?ftb=&lt;editor
        /// id&gt;&amp;t=&lt;prefix&gt;|&lt;TypeName&gt;". The tag is placed inside a quoted script
        /// string without escaping.
        /// </summary>
        protected string TagScript(string tag)
        {
            StringBuilder script = new StringBuilder();
            script.Append(" var url ='" + TagPageUrl + "?ftb='+this.ftb.id+'&t=" + tag + "';");
            script.Append(" var gallery = window.open(url,'gallery','width=500,height=400,toolbars=0,resizable=1');");
            script.Append(" gallery.focus();");
            return script.ToString();
        }
    }

    public class InsertConfigDropDownList : ToolbarDropDownList
    {
        public InsertConfigDropDownList() : base("插入变量")
        {

            this.ScriptBlock = "this.ftb.InsertHtml(this.list.options[this.list.options.selectedIndex].value);";
            CommandIdentifier = "insertTag";

            Items.Add(new ToolbarListItem("网页标题", "[@subject|channelname|s:sitetitle]"));
            Items.Add(new ToolbarListItem("网页关键字", "[@keywords]"));
            Items.Add(new ToolbarListItem("网页说明", "[@description]"));
            PropertyInfo[] properties = typeof(SiteConfig).GetProperties();
            string text;
            foreach (PropertyInfo pro in properties)
            {
                text = MContext.GetString("cpt_" + pro.Name);
                // A property is skipped when its looked-up caption still starts with "cpt_".
                if (!text.StartsWith("cpt_"))
                    Items.Add(GetBar(pro.Name));
            }
        }


        private ToolbarListItem GetBar(string text)
        {
            return new ToolbarListItem(MContext.GetString("cpt_" + text), "[@s:" + text + "]");
        }
    }
}
