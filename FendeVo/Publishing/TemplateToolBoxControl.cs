/*
 * Provides dropdowns that put text into a textarea, named by TextAreaID, when the user picks an
 * item. InsertDropDownList registers a shared insertAtCaret script. Through the virtual
 * AddOnChange called from its OnPreRender, it inserts the chosen value at the caret.
 * InsertTagDropDownListA overrides AddOnChange to open a tag page in a popup instead.
 * InsertConfigDropDownListA only fills items with placeholder values and keeps the base insert
 * behaviour.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web;
using Meta;
using Meta.Portal.Tags;
using Meta.Portal;
using IDesgin = Meta.Generating.Tags.IDesgin;
namespace FendeVo.Publishing
{
    public class InsertDropDownList : DropDownList
    {
        /// <summary>
        /// The insert function tries the older document.selection range first, then uses
        /// selectionStart and selectionEnd to replace the selected span, and otherwise appends the
        /// value to the end of the field.
        /// </summary>
        string script = @"
<script>  
  function insertAtCaret(id, myValue) {    

      var myField = document.getElementById(id);
      if (document.selection) {
            myField.focus();
            sel = document.selection.createRange();
            sel.text = myValue;
      }    
      else if (myField.selectionStart || myField.selectionStart == '0') {
            var startPos = myField.selectionStart;
            var endPos = myField.selectionEnd;
            myField.value = myField.value.substring(0, startPos)
                          + myValue 
                          + myField.value.substring(endPos, myField.value.length);
      } else {
            myField.value += myValue;
      }
}     
</script>  
";
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!this.Page.ClientScript.IsStartupScriptRegistered(typeof(InsertDropDownList), "insertAtCaret"))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(typeof(InsertDropDownList), "insertAtCaret", script);
            }
            AddOnChange();
        }
        protected virtual void AddOnChange()
        {
            // The item value itself is inserted, so values must be the literal text wanted in the
            // textarea.
            this.Attributes.Add("onchange", "insertAtCaret('" + this.TextAreaID + "',this.value)");
        }
        public string TextAreaID
        {
            get
            {
                object saved = this.ViewState["TextAreaID"];
                if (saved != null)
                {
                    return (string)saved;
                }
                return "";
            }
            set
            {
                this.ViewState["TextAreaID"] = value;
            }
        }
    }
    public class InsertTagDropDownListA : InsertDropDownList
    {
        public string TagPageUrl
        {
            get
            {
                object saved = this.ViewState["TagPageUrl"];
                if (saved != null)
                {
                    return (string)saved;
                }
                return "";
            }
            set
            {
                this.ViewState["TagPageUrl"] = value;
            }
        }


        public InsertTagDropDownListA()
        {
            // Adds one item per tag type in each registered tag assembly, valued prefix|TypeName;
            // for example, prefix p and type List give p|List.
            TagRegister[] tags = TagTool.GetTagAssemblys();
            foreach (TagRegister tag in tags)
            {
                Type[] types = TagTool.GetTagTypes(tag.GetAssembly(), tag.NameSpace);
                foreach (Type t in types)
                {
                    string name = t.Name;

                    TagCreater creater = new TagCreater(t);
                    // An interpreter is built for every type only to read its designer title.
                    // Types without IDesgin, or with an empty title, show their type name.
                    IInterpreter parse = creater.CreateInterpreter("");
                    if (parse.GetType().GetInterface(typeof(IDesgin).FullName) != null)
                    {
                        string title = (parse as IDesgin).Title;
                        name = string.IsNullOrEmpty(title) ? name : title;
                    }
                    this.Items.Add(new ListItem(name, tag.TagPrefix + "|" + t.Name));
                }
            }
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Keyed by ClientID, so each list gets its own onchange function. The base OnPreRender
            // still registers insertAtCaret and calls this class's AddOnChange.
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.ClientID, TagScript());
        }

        protected override void AddOnChange()
        {
            this.Attributes.Add("onchange", this.ClientID + "_onchange(this.value)");
        }

        protected string TagScript()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<script>");
            sb.Append("function " + this.ClientID + "_onchange(val)");
            sb.Append("{");
            // With TagPageUrl tags.aspx, TextAreaID body and value p|List, the popup opens
            // tags.aspx?ftb=body&t=p|List.
            sb.Append(" var url ='" + this.TagPageUrl +
                "?ftb=" + this.TextAreaID +
                   "&t='+ val ;");
            sb.Append(" var gallery = window.open(url,'gallery','width=500,height=400,toolbars=0,resizable=1');");
            sb.Append(" gallery.focus();");
            sb.Append("}");
            sb.Append("</script>");
            return sb.ToString();
        }

    }
    public class InsertConfigDropDownListA : InsertDropDownList
    {
        public InsertConfigDropDownListA()
        {
            // Three fixed page placeholders come first, then one item per SiteConfig property.
            this.Items.Add(new ListItem("网页标题", "[@subject|channelname|s:sitetitle]"));
            this.Items.Add(new ListItem("网页关键字", "[@keywords]"));
            this.Items.Add(new ListItem("网页说明", "[@description]"));

            System.Reflection.PropertyInfo[] pis= typeof(SiteConfig).GetProperties();
            foreach ( System.Reflection.PropertyInfo pi in pis)
            {
                string caption = MContext.GetString("cpt_"+pi.Name);
                // A caption still starting with cpt_ counts as missing, so properties without a
                // localized caption get no item. A caption for TemplateTheme would add the value
                // [@TemplateTheme].
                if(!caption.StartsWith("cpt_"))
                    this.Items.Add(new ListItem(caption, "[@" + pi.Name+"]"));
            }
        }
    }
}
