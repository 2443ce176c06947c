/*
 * Data list of the content items the current user owns, of one content type and optionally one
 * channel, in any approval state. It pages like the favorites list. A Pagination control found in
 * the parent by the PageControl id supplies the page index and size and receives the total count.
 * Without one it shows page 1 with up to 100 items. ContentType, ChannelId and PageControl live in
 * ViewState, defaulting to "proto", -1 and "topage".
 */
using System;
using System.Collections.Generic;

using Meta;
using Meta.Data;
using Meta.Contents;
using Meta.Passport;
using Meta.Generating.Tags;
using Meta.Controls;
using Meta.Formatting;

namespace Meta.Member.Controls
{
    public class MyContentControl : MetaDataList
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
           
            Pagination pg = Parent.FindControl(this.PageControl) as Pagination;
            int pageIndex = 1;
            int pageSize = 100 ;
            if (pg != null)
            {
                pageIndex = pg.PageIndex;
                pageSize = pg.PageSize;
            }


            int userId = Users.CurrentUser.UserId;
            // ApproveState.All takes items whatever their approval state; the empty string and a
            // new SortOrder are passed as they stand.
            ObjectSet contents = Accessor.GetContents(this.ContentType, userId,this.ChannelId, ApproveState.All, "", pageIndex, pageSize,new SortOrder());
            if (pg != null)
            {
                pg.TotalData = contents.TotalCount;
            } 

            this.ItemFormatString = ResourceLoader.Replace(this.ItemFormatString);

            this.DataSource = contents.List;

            this.DataBind();
        }

        public string PageControl
        {
            get
            {
                object obj = this.ViewState["PageControl"];
                if (obj != null)
                {
                    return (string)obj;
                }
                return "topage";
            }
            set { this.ViewState["PageControl"] = value; }
        }

        public int ChannelId
        {
            get{
                object obj = this.ViewState["ChannelId"];
                if (obj != null)
                {
                    return (int)obj;
                }
                // When no channel is set, -1 goes straight to Accessor.GetContents.
                return -1;
            }
            set { this.ViewState["ChannelId"] = value; }
        }

        public string ContentType
        {
            get
            {
                object obj = this.ViewState["ContentType"];
                if (obj != null)
                {
                    return (string)obj;
                }
                return "proto";
            }
            set { this.ViewState["ContentType"] = value; }
        }
    }
}
