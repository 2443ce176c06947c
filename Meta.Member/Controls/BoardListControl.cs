/*
 * Lists the message boards owned by the current user, paged through a sibling Pagination control,
 * and lets the page delete a board through an ASP.NET client callback. OnLoad fetches and binds
 * one page of boards. OnPreRender emits a script whose _del function asks for confirmation and
 * calls back with the board id. RaiseCallbackEvent deletes the board, and the client reloads when
 * the empty result comes back.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Passport;
using Meta.Data;
using Meta.Contents;

namespace Meta.Member.Controls
{
    /// <summary>
    /// 留言板列表控件
    /// </summary>
    public class BoardListControl : MetaDataList, System.Web.UI.ICallbackEventHandler
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Pagination topage = Parent.FindControl(PageControl) as Pagination;

            // When no Pagination control is found, -1 is passed for both page index and page size.
            int pageIndex = -1;
            int pageSize = -1;
            if (topage != null)
            {
                pageIndex = topage.PageIndex;
                pageSize = topage.PageSize;
            }

            int uid = Users.CurrentUser.UserId;

            ObjectSet os = BoardAccess.GetBoardsByOwnerId(uid, pageIndex, pageSize);

            if (topage != null)
            {
                topage.TotalData = os.TotalCount;
            }

            this.ItemFormatString = ResourceLoader.Replace(this.ItemFormatString);
            this.DataSource = os.List;
            this.DataBind();
        }

        /// <summary>
        /// ID of the sibling Pagination control, looked up through Parent; it defaults to "topage"
        /// when ViewState holds no value.
        /// </summary>
        public string PageControl
        {
            set { this.ViewState["PageControl"] = value; }
            get
            {
                object obj = this.ViewState["PageControl"];
                if (obj != null)
                    return (string)obj;

                return "topage";
            }
        }

        string js = @"
<script type='text/javascript'>
function _del(id){ 
   if (confirm( '" + ResourceLoader.GetString("Are you sure you want to delete") + @"?'))
       [DoCallback];
}
function delret(s,c)
{  
    if ( s.length> 0)
        alert(s);
    else
        window.history.go(0);  
}
</script>";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The [DoCallback] placeholder becomes the callback reference, which sends the
            // JavaScript variable id and routes the result to delret.
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(),
                          "_delboard",
                          js.Replace("[DoCallback]", this.Page.
                          ClientScript.GetCallbackEventReference(this, "id", 
                           "delret", null)));
        }

        public string GetCallbackResult()
        {
            // Always empty, so the client's delret reloads the page instead of showing an alert.
            return "";
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            int id = TypeParse.ToInt(eventArgument, -1);

            if (id > 0)
            {
                Board board = BoardAccess.GetBoard(id);
                // A board is deleted only when it exists and belongs to the current user; ids that
                // do not parse or are not positive are ignored.
                if (board != null && board.OwnerId == Users.CurrentUser.UserId)
                {
                    BoardAccess.Access(board, ActionType.Delete);
                }
            }
        }
    }
}
