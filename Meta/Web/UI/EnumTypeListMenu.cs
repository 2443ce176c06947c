/*
 * Context menu for a grid of enum types. Each row is identified by its Code, and the menu entries
 * rendered below raise postbacks whose flag selects editing, deleting or managing that type.
 */
using System.Web.UI;
using System;
using Meta.Data;
using Meta.Controls;
namespace Meta.Web.UI
{
    public class EnumTypeListMenu : GridViewContextMenu
    {

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override string[] ItemArguments(object dataItem)
        {
            EnumType enumType = dataItem as EnumType;
            return new[] { enumType.Code };
        }

        protected override void RaisePostBack(int flag, string[] args)
        {
            // Flags match the items written in RenderContents: 1 opens the type editor, 2 deletes,
            // 3 opens the value list.
            string code = args[0];
            switch (flag)
            {
                case 1:
                    MContext.Redirect(Urls.GetUrl("typeeditor") + "?code=" + code);
                    break;
                case 2:
                    EnumType delType = Meta.Data.Dictionarys.GetDDType(code);
                    DataHelper.Execute(delType, ActionType.Delete);
                    // After deleting, the cache entry keyed by the EnumType full name is removed
                    // and OnDataChanged is raised.
                    MCache.Remove("cache-" + typeof(EnumType).FullName);
                    OnDataChanged();
                    break;

                case 3: MContext.Redirect(Urls.FormatUrl("enumlist", code));
                    break;
            }

        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
            writer.Write("<div>");
            // The new-type link is a plain link and carries no row code.
            writer.Write("<a href='typeeditor.aspx'>新建</a>");
            CreateMenuItem("管理", 3).RenderControl(writer);
            CreateMenuItem("设置", 1).RenderControl(writer);
            CreateMenuItem("删除", 2).RenderControl(writer);
            writer.Write("</div>");
        }
    }
}
