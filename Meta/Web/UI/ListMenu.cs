/*
 * A context menu for an entity grid. The entity is chosen by the "t" query value. Each row
 * supplies its key and the entity code as arguments. The three rendered items post back with flags
 * 1 to 3, which create, edit or delete.
 */
using System;
using System.Web.UI;
using Meta.Data;
using Meta.Formatting;

namespace Meta.Web.UI
{
    public class ListMenu : GridViewContextMenu 
    {
        /// <summary>
        /// Set in OnLoad. ItemArguments and RaisePostBack depend on it, so they run correctly only
        /// after load.
        /// </summary>
        private Entity enti;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            enti = EntityConfig.GetConfig().FindNode(MContext.GetQueryString("t"));
        }

        protected override string[] ItemArguments(object dataItem)
        {
            // Builds the pattern "{" + enti.ID + "}" and formats the row's data item with it to
            // get the row key.
            string key = TypeFormatting.Format(dataItem, "{" + enti.ID + "}");
            return new string[] { key, enti.Code };
        }

        /// <summary>
        /// The args arrive in the order ItemArguments produced them: args[0] is the key, parsed as
        /// an int, and args[1] is the entity code. Flag 1 ignores the id.
        /// </summary>
        protected override void RaisePostBack(int flag, string[] args)
        {
            int id = TypeParse.ToInt(args[0]);
            string code = args[1];
            switch (flag)
            {
                case 1:
                    MContext.Redirect(Urls.FormatUrl("editor", code));
                    break;
                case 2:
                    MContext.Redirect(Urls.FormatUrl("editor", code) + "&id=" + id);
                    break;
                case 3:
                    object dataInfo = DataHelper.Get(code, id);
                    DataHelper.Execute(code, dataInfo, ActionType.Delete);
                    // After a delete, the grid named by OwnerControl is rebound if it is found
                    // among the parent's controls. If it is not found, nothing is refreshed.
                    MGridView dg = Parent.FindControl(OwnerControl) as MGridView;
                    if (dg != null)
                    {
                        dg.DoDataBind();
                    }
                    break;
            }                    
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);

            writer.Write("<div>");
            // These flag numbers must match the cases in RaisePostBack.
            CreateMenuItem("新建", 1).RenderControl(writer);
            CreateMenuItem("编辑", 2).RenderControl(writer);
            CreateMenuItem("删除", 3).RenderControl(writer);
            writer.Write("</div>");
        }
    }
}
