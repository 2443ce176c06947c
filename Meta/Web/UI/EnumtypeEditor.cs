/*
 * Creates or edits an enum data type through an ascx form. CreateObject picks the mode from the
 * request value "code". A known code loads that type and locks its code box. No code starts a new
 * blank type. Both paths record editMode for Update. Update refuses a new type whose code already
 * exists, saves with Update or Create, then clears the cached EnumType data.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Data;
using Meta.Passport;
using Meta.Platform;

namespace Meta.Web.UI
{
  /// <summary>
  /// 枚举数据编辑
  /// </summary>
  public class EnumtypeEditor : ObjectEditorControl
  {
    /// <summary>
    /// Set by CreateObject and read by Update, so CreateObject must run first in the same request.
    /// </summary>
    bool editMode;

    public EnumtypeEditor()
    {
      this.FileUrl = UIUtils.ResolveControlUrl("enumtypeeditor.ascx");
      this.RedirectUrl = Urls.GetUrl("enumtype");
    }

    protected override object CreateObject()
    {
      // The permission check runs before any request data is read.
      Permissions.AccessCheck(9002, 3);
      editMode = false;
      EnumType ddType = null;
      string code = this.Context.Request["code"];
      if (!string.IsNullOrEmpty(code))
      {
        editMode = true;
        ddType = Dictionarys.GetDDType(code);
        if (ddType == null)
        {
          PageHelper.RedirectErrorPage(this.GetLang("data not exist"));
        }
        TextBox txtCode = this.FindControl("code") as TextBox;
        // The code is the lookup key for the type, so it cannot be changed while editing.
        txtCode.Enabled = false;//代码类型不允许更改
      }
      else
      {
        ddType = new EnumType();
      }
      SiteMap.AddNode(this.GetLang("Data", " manage"), Urls.GetUrl("enumtype"));
      SiteMap.AddNode(this.GetLang("Alter", " data", " type"));
      
      return ddType;
    }

    protected override void Update(object data)
    {
      /* 同代码类型检测 */
      if (!editMode)
      {
        // Only new types are checked, because in edit mode the code is the one already stored.
        EnumType ddType = Dictionarys.GetDDType(((EnumType)DataSource).Code);
        if (ddType != null)
        {
          PageHelper.RedirectErrorPage(this.GetLang("There has been the same code data types"));
        }
      }
      // After saving, the cache entry "cache-" plus the EnumType full name is removed, so the next
      // read loads fresh data.
      DataHelper.Execute(DataSource as EnumType, editMode ? ActionType.Update : ActionType.Create);

      //缓存
      MCache.Remove("cache-" + typeof(EnumType).FullName);
    }
  }
}
