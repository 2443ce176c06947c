/*
 * A FreeTextBox toolbar list that offers every tag type from the registered tag assemblies;
 * choosing one opens a popup at the tag page with the editor id and the chosen value. Each item's
 * text is the interpreter's designer Title when it has one, else the type name. Each item's value
 * is the tag prefix and type name joined by '|'.
 */
using System;
using Meta.Portal;
using Meta.Portal.Tags;
using System.Web.UI;
using System.Web;
using System.Text;
using FreeTextBoxControls  ;
using System.Web.UI.WebControls ;
using IDesgin = Meta.Generating.Tags.IDesgin;

namespace FendeVo.Publishing
{
    /// <summary>
    /// 标签控件
    /// </summary>
    public class InsertTagDropDownList :  FreeTextBoxControls.ToolbarDropDownList
    {
        private string TagPageUrl;

        #region Constructors


        public InsertTagDropDownList(string tagPage) : base("插入标签")
        {
            // This must be set before TagScript runs, since the URL is built into the script text.
            TagPageUrl = tagPage;
          
            ScriptBlock = TagScript("this.list.options[this.list.options.selectedIndex].value");

            this.CommandIdentifier = "insertTag";



            TagRegister[] assemblys = TagTool.GetTagAssemblys();

            foreach (TagRegister register in assemblys)
            {
                Type[] objTypes = TagTool.GetTagTypes(register.GetAssembly(), register.NameSpace);
                foreach (Type objType in objTypes)
                {
                    string name = objType.Name;
                    TagCreater create = new TagCreater(objType);
                    // An interpreter is made with an empty string only to test for IDesgin and
                    // read its Title.
                    IInterpreter ins = create.CreateInterpreter("");

                    if (ins.GetType().GetInterface(typeof(IDesgin).FullName) != null)
                    {
                        string tmpName = ((IDesgin)ins).Title;

                        name = string.IsNullOrEmpty(tmpName) ? name : tmpName;
                    }

                    base.Items.Add(new ToolbarListItem(name, register.TagPrefix + "|" + objType.Name));

                }
            }

        }

        #endregion

        protected string TagScript(string tag)
        {
            StringBuilder script = new StringBuilder();

            script.Append(" var url ='" + TagPageUrl + "?ftb='+this.ftb.id+'&t='+ this.list.options[this.list.options.selectedIndex].value ;");
            script.Append(" var gallery = window.open(url,'gallery','width=500,height=400,toolbars=0,resizable=1');");
            script.Append(" gallery.focus();");
            return script.ToString();
        }


    }
}
