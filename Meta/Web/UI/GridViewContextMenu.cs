/*
 * Base for grid context menus that post back a numeric command together with data from the row
 * that was right-clicked. On load it hooks the sibling GridView's RowDataBound, so each data row
 * gets an "args" attribute holding the subclass's ItemArguments joined by colons. A client script,
 * named as the menu's Callback, walks up from the clicked element to the nearest "args" and copies
 * it into a hidden field. Links from CreateMenuItem post back their flag. RaisePostBackEvent then
 * splits the hidden field and passes flag and arguments to RaisePostBack.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Controls;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Passport;
using Meta.Platform;
using Meta.Data;
using Meta.Contents;

namespace Meta.Web.UI
{
  /// <summary>
  /// 简单的列表右键菜单
  /// </summary>
  public class GridViewContextMenu : ContextMenu, IPostBackEventHandler
  {
    /// <summary>
    /// 创建一个右键菜单项
    /// </summary>
    /// <param name="text"></param>
    /// <param name="flag"></param>
    /// <returns></returns>
    protected HyperLink CreateMenuItem(string text, int flag)
    {
      HyperLink link = new HyperLink();
      link.Text = text;
      // The link runs a postback aimed at this control with the flag as its argument, so a click
      // arrives in RaisePostBackEvent.
      link.NavigateUrl = Page.ClientScript.GetPostBackClientHyperlink(this, flag.ToString());
      return link;
    }

    public event EventHandler DataChanged;

    /// <summary>
    /// Carries the colon-joined args of the clicked row across the postback; it is added to
    /// Controls in OnInit so its value is posted.
    /// </summary>
    HiddenField contextdata = new HiddenField();

    /// <summary>
    /// 添加隐藏数据域并初始化回调方法
    /// </summary>
    /// <param name="e"></param>
    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      Controls.Add(contextdata);
      // This name must match the function written in OnPreRender.
      this.Callback = "_contentmenucall";//回调方法初始化
    }

    /// <summary>
    /// 数据控件ID
    /// </summary>
    public string GridView
    {
      get
      {
        object value = ViewState["GridView"];
        // Without a set value, the grid is looked up by the ID "gridView".
        return value != null ? ((string)value) : "gridView";
      }
      set { ViewState["GridView"] = value; }
    }

    /// <summary>
    /// 加载时增加列表控件的数据绑定事件
    /// </summary>
    /// <param name="e"></param>
    protected override void OnLoad(EventArgs e) 
    {
      base.OnLoad(e);
      /* ！在 Parent 中访问 gridview 是因为该菜单通常放置在 头部模版 中 */
      GridView grid = Parent.FindControl(GridView) as GridView;
      // Rows bound from this point on get their args attribute.
      grid.RowDataBound += gridView_RowDataBound;
    }

    /// <summary>
    /// 为行创建一个事件列表序列
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
    {
      // Header, footer and pager rows get no args.
      if (e.Row.RowType == DataControlRowType.DataRow)
      {
        // For example, arguments {"12","3"} give args="12:3"; values must not contain ':' because
        // RaisePostBackEvent splits on it.
        e.Row.Attributes.Add("args", string.Join(":", this.ItemArguments(e.Row.DataItem)));
      }
    }

    /// <summary>
    /// 为行创建一个数据参数，该方法由子类重载
    /// </summary>
    /// <param name="dataItem"></param>
    /// <returns></returns>
    protected virtual string[] ItemArguments(object dataItem) { return new string[0]; }

    /// <summary>
    /// 提交
    /// </summary>
    /// <param name="flag"></param>
    /// <param name="args"></param>
    protected virtual void RaisePostBack(int flag, string[] args) { }

    /// <summary>
    /// 触发数据变更事件
    /// </summary>
    protected void OnDataChanged() 
    {
      if (DataChanged != null)
        DataChanged(this, new EventArgs());
    }

    /// <summary>
    /// 注册回调脚本，向上查找args属性并写入隐藏数据域
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPreRender(EventArgs e)
    {
      StringBuilder build = new StringBuilder();
      build.AppendLine("<script type='text/javascript'>");
      build.AppendLine("function _contentmenucall(a){ ");
      build.AppendLine("  var element = this,args;");
      build.AppendLine("  do {");
      build.AppendLine("    if( args = element.getAttribute('args')){");
      // The script embeds this control's hidden field client ID.
      build.AppendLine("      document.getElementById('" + contextdata.ClientID + "').value = args;");
      build.AppendLine("      return;}");
      // The loop ends at the root, where parentElement is null; if no ancestor has args, the
      // hidden field keeps its earlier value.
      build.AppendLine("  }while(element = element.parentElement)");
      build.AppendLine("}");
      build.AppendLine("</script>");
      Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, build.ToString());
    }

    #region IPostBackEventHandler 成员

    /// <summary>
    /// 执行选中命令
    /// </summary>
    /// <param name="eventArgument"></param>
    public void RaisePostBackEvent(string eventArgument)
    {
      // With no flag or no row data, no command runs, but DataChanged is still raised so the host
      // can refresh.
      if (string.IsNullOrEmpty(eventArgument)||string.IsNullOrEmpty(contextdata.Value))
      {
        OnDataChanged();
        return;
      }
      string[] args = contextdata.Value.Split(':');
      // The flag text from the link is turned back into the number given to CreateMenuItem.
      RaisePostBack(TypeParse.ToInt(eventArgument), args);
    }

    #endregion
  }
}
