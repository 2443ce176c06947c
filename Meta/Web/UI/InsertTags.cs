/*
 * Drop-down lists that put text into a sibling text box on the client. InsertDropDownList
 * registers a shared insertAtCaret script. On change, it inserts the selected value at the caret
 * of the box named by TextAreaID, replacing any selection, or appends the value when no caret
 * position is known. InsertTagDropDownList fills its items from every registered tag type as
 * prefix|TypeName. Instead of inserting directly, it opens a popup at TagPageUrl and passes the
 * box's client ID and the chosen value. Both find the box through the parent's FindControl during
 * prerender.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.UI;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Platform;
using Meta.Contents;


namespace Meta.Web.UI
{
  /// <summary>
  /// 插入下拉菜单
  /// </summary>
  public class InsertDropDownList : DropDownList
  {

    /// <summary>
    /// 增加
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      // The block is keyed by type and "insertAtCaret", so several lists on one page emit one
      // copy.
      if (Page.ClientScript.IsStartupScriptRegistered(typeof(InsertDropDownList),"insertAtCaret")==false)
      {
        Page.ClientScript.RegisterClientScriptBlock(typeof(InsertDropDownList), "insertAtCaret", script);
      }
      // AddOnChange is virtual, so a subclass can replace the change handler while keeping the
      // shared script.
      AddOnChange();
    }

    /// <summary>
    /// 脚本
    /// </summary>
    private string script = @"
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

    /// <summary>
    /// 获得客户端输入框的id
    /// </summary>
    /// <returns></returns>
    protected string GetTextAreaClientId()
    {
      // The box is searched in the parent container, so it must be a sibling; when it is not found
      // the result is empty, and the script gets an empty id.
      WebControl textArea = this.Parent.FindControl(TextAreaID) as WebControl;
      if (textArea != null)
      {
        return textArea.ClientID;
      }
      return "";
    }

    /// <summary>
    /// 增加onchange
    /// </summary>
    protected virtual void AddOnChange()
    {
      // The selected option's value is the text that gets inserted.
      this.Attributes.Add("onchange", "insertAtCaret('" + GetTextAreaClientId() + "',this.value)");
    }

    /// <summary>
    /// 输入框ID
    /// </summary>
    public string TextAreaID
    {
      get
      {
        object value = ViewState["TextAreaID"];
        return value != null ? ((string)value) : "";
      }
      set { ViewState["TextAreaID"] = value; }
    }
  }

  /// <summary>
  /// 插入标签下拉菜单
  /// </summary>
  public class InsertTagDropDownList : InsertDropDownList
  {
    /// <summary>
    /// 标签选择页地址
    /// </summary>
    public string TagPageUrl
    {
      get
      {
        object value = ViewState["TagPageUrl"];
        return value != null ? ((string)value) : "";
      }
      set { ViewState["TagPageUrl"] = value; }
    }

    /// <summary>
    /// 绑定
    /// </summary>
    public InsertTagDropDownList()
    {
      // Each new instance scans every registered tag assembly and namespace to build its items.
      TagRegister[] assemblys = TagTool.GetTagAssemblys();
      foreach (TagRegister tr in assemblys)
      {
        Type[] tagTypes = TagTool.GetTagTypes(tr.GetAssembly(), tr.NameSpace);
        foreach (Type type in tagTypes)
        {
          string title = type.Name;
          TagCreater creater = new TagCreater(type);
          // The interpreter is created with empty text only so its design title can be read.
          IInterpreter item = creater.CreateInterpreter("");
          // The title replaces the type name only when the interpreter implements IDesgin and the
          // title is not empty.
          if (item.GetType().GetInterface(typeof(IDesgin).FullName) != null)
          {
            string temp = ((IDesgin)item).Title;
            title = string.IsNullOrEmpty(temp) ? title : temp;
          }
          // For example, prefix "m" and type "List" give the value "m|List", which the popup
          // receives as t.
          this.Items.Add(new ListItem(title, tr.TagPrefix + "|" + type.Name));
        }
      }
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      // Keyed by ClientID, so each list registers its own function.
      Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.ClientID, TagScript());
    }
    /// <summary>
    /// 增加onchange
    /// </summary>
    protected override void AddOnChange()
    {
      // Calls this list's own function instead of insertAtCaret, so the tag page does the
      // inserting.
      this.Attributes.Add("onchange", this.ClientID + "_onchange(this.value)");
    }
    /// <summary>
    /// 标签脚本
    /// </summary>
    /// <returns></returns>
    protected string TagScript()
    {
      StringBuilder sbred = new StringBuilder();
      sbred.Append("<script>");
      sbred.Append("function " + this.ClientID + "_onchange(val)");
      sbred.Append("{");
      // For example, TagPageUrl "tags.aspx", box "body" and value "m|List" give
      // tags.aspx?w=body&t=m|List.
      sbred.Append(" var url ='" + TagPageUrl + "?w=" + GetTextAreaClientId() + "&t='+ val ;");
      // Uses the window name 'gallery', so repeated choices reuse one popup.
      sbred.Append(" var gallery = window.open(url,'gallery','width=500,height=400,toolbars=0,resizable=1');");
      sbred.Append(" gallery.focus();");
      sbred.Append("}");
      sbred.Append("</script>");
      return sbred.ToString();
    }
  }
}
