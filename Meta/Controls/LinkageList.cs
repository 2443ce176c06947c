/*
 * Cascading drop-down lists fed by an ILinkageDataSource: the server renders one select per level
 * of the current path plus one for the children of the last value, and the client script replaces
 * lower levels through page callbacks as the user picks. The chosen path travels in a hidden input
 * named after UniqueID, which GetValue reads back on postback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    /// <summary>
    /// 联动下拉框: 每一级一个下拉框, 选中一项后经页面回调取其下级项, 生成下一级下拉框.
    /// 值为各级选中值以 "," 连接的路径, 如 "1,5,9", 存于隐藏字段
    /// </summary>
    [ToolboxData("<{0}:LinkageList runat=server></{0}:LinkageList>")]
    public class LinkageList : WebControl, ICallbackEventHandler
    {
        private ILinkageDataSource dataSource;
        private string result = "";

        /// <summary>
        /// __llchange removes every select after level i, writes the values of levels 0..i into the
        /// hidden field, then calls the callback with the chosen value and the context id|i+1.
        /// __llfill ignores an empty result; otherwise it splits items on ^, splits each at its
        /// last colon into text and value, and appends a new select with id id_(i+1) inside the
        /// control.
        /// </summary>
        private static string script = @"
<script type='text/javascript'>
function __llchange(sel,id,i,cb){
  var n=i+1,s,v=[];
  while((s=document.getElementById(id+'_'+n))!=null){ s.parentNode.removeChild(s); n++; }
  for(n=0;n<=i;n++) v.push(document.getElementById(id+'_'+n).value);
  document.getElementById(id+'_v').value=v.join(',');
  cb(sel.value,id+'|'+(i+1));
}
function __llfill(args,ctx){
  if(args=='') return;
  var p=ctx.split('|'),s=document.createElement('select'),items=args.split('^');
  s.id=p[0]+'_'+p[1];
  s.onchange=function(){ __llchange(this,p[0],parseInt(p[1]),window[p[0]+'_cb']); };
  for(var k=0;k<items.length;k++){ var j=items[k].lastIndexOf(':'); s.options.add(new Option(items[k].substring(0,j),items[k].substring(j+1))); }
  document.getElementById(p[0]).appendChild(s);
}
</script>";

        public ILinkageDataSource DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        /// <summary>
        /// 项的显示文字属性名; 空则用项的 ToString()
        /// </summary>
        public string DataTextField
        {
            get
            {
                object o = ViewState["DataTextField"];
                return o == null ? "" : (string)o;
            }
            set { ViewState["DataTextField"] = value; }
        }

        /// <summary>
        /// 项的值属性名; 空则用项的 ToString()
        /// </summary>
        public string DataValueField
        {
            get
            {
                object o = ViewState["DataValueField"];
                return o == null ? "" : (string)o;
            }
            set { ViewState["DataValueField"] = value; }
        }

        /// <summary>
        /// 初始选中的路径, 如 "1,5,9"
        /// </summary>
        public string DefaultValue
        {
            get
            {
                object o = ViewState["DefaultValue"];
                return o == null ? "" : (string)o;
            }
            set { ViewState["DefaultValue"] = value; }
        }

        /// <summary>
        /// 选中的路径: 回发时为提交的值, 否则为 DefaultValue
        /// </summary>
        public string GetValue()
        {
            // On first load, or when the field was not posted, DefaultValue is used; leading and
            // trailing commas are trimmed, so ",1,5," becomes "1,5".
            string v = Page.IsPostBack ? Page.Request.Form[UniqueID] : null;
            if (v == null) v = DefaultValue;
            return v.Trim(',');
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The shared script is registered once per page under the LinkageList type key; each
            // instance adds its own ClientID_cb function that issues the callback and passes the
            // result and ctx on to __llfill.
            Page.ClientScript.RegisterClientScriptBlock(typeof(LinkageList), "__linkagelist", script);
            Page.ClientScript.RegisterClientScriptBlock(GetType(), ClientID + "_cb",
                "<script type='text/javascript'>function " + ClientID + "_cb(arg,ctx){" +
                Page.ClientScript.GetCallbackEventReference(this, "arg", "__llfill", "ctx") + ";}</script>");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            string value = GetValue();
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_v");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, value);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            // Without a data source only the hidden field is rendered.
            if (dataSource == null) return;

            // An empty path is treated as the single level "-1". For "1,5" this renders a list
            // from GetList("1") with 1 selected, one from GetList("5") with 5 selected, and a
            // third from GetChildList("5") only if it has items.
            string[] path = value.Length == 0 ? new string[] { "-1" } : value.Split(',');
            int i = 0;
            foreach (string v in path)
            {
                RenderSelect(writer, i++, GetItems(dataSource.GetList(v)), v);
            }
            List<ListItem> children = GetItems(dataSource.GetChildList(path[path.Length - 1]));
            if (children.Count > 0)
            {
                RenderSelect(writer, i, children, null);
            }
        }

        private void RenderSelect(HtmlTextWriter writer, int index, List<ListItem> items, string selected)
        {
            // The id pattern ClientID_index is the one the script uses to find and remove levels,
            // so the two must stay in step.
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_" + index);
            writer.AddAttribute("onchange", "__llchange(this,'" + ClientID + "'," + index + "," + ClientID + "_cb)");
            writer.RenderBeginTag(HtmlTextWriterTag.Select);
            foreach (ListItem item in items)
            {
                if (item.Value == selected)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                }
                writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Value);
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.WriteEncodedText(item.Text);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        private List<ListItem> GetItems(object list)
        {
            List<ListItem> items = new List<ListItem>();
            // Anything not enumerable yields an empty list; with a field name set, DataBinder.Eval
            // reads that property and formats it with {0}.
            IEnumerable e = list as IEnumerable;
            if (e == null) return items;
            foreach (object o in e)
            {
                string text = DataTextField.Length > 0 ? DataBinder.Eval(o, DataTextField, "{0}") : o.ToString();
                string value = DataValueField.Length > 0 ? DataBinder.Eval(o, DataValueField, "{0}") : o.ToString();
                items.Add(new ListItem(text, value));
            }
            return items;
        }

        #region ICallbackEventHandler 成员

        /// <summary>
        /// Returns the string RaiseCallbackEvent stored; ASP.NET calls RaiseCallbackEvent first on
        /// the same instance.
        /// </summary>
        public string GetCallbackResult()
        {
            return result;
        }

        /// <summary>
        /// 回调参数为选中的值, 结果为其下级项 "文字:值^文字:值", 无下级时为空
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            List<string> arr = new List<string>();
            if (dataSource != null)
            {
                foreach (ListItem item in GetItems(dataSource.GetChildList(eventArgument)))
                {
                    arr.Add(item.Text + ":" + item.Value);
                }
            }
            // No data source or no children gives an empty string, which __llfill ignores, so no
            // further list appears.
            result = string.Join("^", arr.ToArray());
        }

        #endregion
    }
}
