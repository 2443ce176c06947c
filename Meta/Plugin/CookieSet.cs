/*
 * CookieSet is an editor control for a cookie setting: a drop-down chooses none, automatic or
 * file, and a text box holds the stored value. The stored value itself encodes the mode: "" for
 * none, "get" for automatic, anything else for a file. Value's setter derives the drop-down
 * selection from that text. A registered client script keeps the text box in step when the user
 * changes the selection.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Controls;
using System.Web.UI;

namespace Meta.Plugin
{
    	/// <summary>
    	/// CookieSet 的摘要说明
    	/// </summary>
    	public class CookieSet:WebControl,INamingContainer,IValue
        {

            private DropDownList sets = new DropDownList();
            private TextBox textBox = new TextBox();

            /// <summary>
            /// [id] is replaced with the text box's client id when the script is registered.
            /// Choosing 2 shows an empty box, 1 hides it and writes get, and 0 hides it and clears
            /// it.
            /// </summary>
            private string script = @"
<script type='text/javascript'>
function cookieset(v){
    var txt = document.getElementById('[id]'); 
    if (v=='2'){
        txt.style.display='';
        txt.value='';
    }else{
        txt.style.display='none';
        if (v=='0')
            txt.value='';
        else
            txt.value='get';
    }       
}
</script>"; 
            protected override void CreateChildControls()
            {
                textBox.Width = new Unit(200);

                sets.Items.Add(new ListItem("不使用", "0"));
                sets.Items.Add(new ListItem("自动", "1"));
                sets.Items.Add(new ListItem("文件", "2"));

                // The drop-down values 0, 1 and 2 are the ones the script tests, so item values
                // and script must change together.
                sets.Attributes.Add("onchange", "cookieset(this.value)");

                this.Controls.Add(sets);
                this.Controls.Add(new LiteralControl(" "));
                this.Controls.Add(textBox);
            }
            protected override void OnPreRender(EventArgs e)
            {
                base.OnPreRender(e);
                if (!this.Page.ClientScript.IsClientScriptBlockRegistered("_______cookieset"))
                {
                    this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "_______cookieset", script.Replace("[id]",textBox.ClientID));
                }

            }
            protected override void Render(System.Web.UI.HtmlTextWriter writer)
            {
                 EnsureChildControls();
                 base.Render(writer);
            }
            public void SetParam(object o)
            {

            }

            public object Value
            {
                get { return textBox.Text; }
                set 
                {
                    // Child controls must exist before SelectedIndex is set, or the drop-down
                    // would have no items to select.
                    EnsureChildControls();
                
                    if (value != null)
                    {
                        string s = value.ToString();
                        textBox.Text = s;
                        if (s == "")
                            sets.SelectedIndex = 0;
                        else if (s == "get")
                            sets.SelectedIndex = 1;
                        else
                            sets.SelectedIndex = 2;
                    }
                    else
                    {
                        sets.SelectedIndex = 0;
                    }
                    // The box stays visible only in file mode. For example, value "get" selects 自动
                    // and hides it, while "a.txt" selects 文件 and shows it.
                    if (sets.SelectedIndex < 2)
                        textBox.Style.Add("display","none");
                }
            }

    	}
}
