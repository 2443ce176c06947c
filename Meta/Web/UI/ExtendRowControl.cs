/*
 * Loads and saves the extension-field row attached to a content item. Values move between that row
 * and the sibling IValue controls whose IDs equal the field names. OnLoad reads the channel
 * ("cid") and the content ("gid") from the query string and loads any existing row. On the first
 * request it copies the row's values into the sibling controls. The page then calls an Update
 * overload to write the controls back, which inserts a new row when none was loaded. Outside
 * design mode the control renders nothing.
 */
using System;
using System.Collections.Generic;
using Meta.Data;
using System.Web;
using Meta.Contents;
using Meta.Controls;
using Meta.Web;

namespace Meta.Web.UI
{
    public class ExtendRowControl : global::System.Web.UI.WebControls.Literal
    {
        private int channelId;
        private Guid contentId;
        private List<ExtendField> fields;
        private ExtendRow attData;
        private Channel channel;
        /// <summary>
        /// This is the id of the content named by "gid". It stays 0 when no gid is given, and the
        /// parameterless Update uses it as the owner id.
        /// </summary>
        private int rowid;

        protected override void Render(global::System.Web.UI.HtmlTextWriter writer)
        {
            if (this.DesignMode)
                writer.Write(this.GetType().Name + "-" + this.ID); 
        }


        protected override void OnLoad(global::System.EventArgs e)
        {
            base.OnLoad(e);
            this.contentId = MContext.GetGuidFromQueryString("gid");
            this.channelId = MContext.GetIntFromQueryString("cid");
            if (channelId == -1)
                PageHelper.RedirectErrorPage("ExtendRowEditor：未指定栏目ID！");            
            this.channel = Channels.GetChannel(channelId);
            // Only existing content can have a row to load. For new content attData stays null,
            // which later makes Update insert instead of update.
            if (contentId != Guid.Empty)
            {
                Content cc = Accessor.GetContent( Channels.GetChannel(channelId).ContentTypeCode, contentId);
                rowid = cc.Id;
                attData = DataExtend.GetExtendRow(cc.Id, channelId, channel.ExtendId);
            }
            if (this.Page.IsPostBack)
                return;

            InitControls();
        }


        private void InitControls()
        {
            fields = Meta.Data.DataExtend.GetFields(channel.ExtendId);
            foreach (Meta.Data.ExtendField field in fields)
            {
                // Controls are searched in the parent's naming container by field name. A field
                // with no matching IValue control is skipped.
                IValue iv = this.Parent.FindControl(field.FieldName) as IValue;
                if (attData != null && iv != null)
                    iv.Value = attData[field.FieldName];
            }
        }

        /// <summary>
        /// Only fields that have a matching control are overwritten. attData must already be
        /// non-null here, which both public overloads ensure.
        /// </summary>
        private void Update(bool isNew)
        {
            fields = Meta.Data.DataExtend.GetFields(channel.ExtendId);
            foreach (Meta.Data.ExtendField field in fields)
            {
                IValue iv = this.Parent.FindControl(field.FieldName) as IValue;
                if (iv != null)
                    attData[field.FieldName] = iv.Value;
            }
            if (isNew)
                Meta.Data.DataExtend.ExtendRowAction(attData, ActionType.Insert);
            else
                Meta.Data.DataExtend.ExtendRowAction(attData, ActionType.Update);
        }

        /// <summary>
        /// Use this overload when the content's id is only known after it has been saved. An
        /// already loaded row is updated, and id is then ignored.
        /// </summary>
        public void Update(int id)
        {
            bool isnew = attData == null;
            if (isnew)
            {
                attData = new ExtendRow();
                attData.OwnerId = id;
                attData.DataType = channel.ExtendId;
                attData.OwnerType = channelId;
            }
            Update(isnew);
        }

        public void Update()
        {
            // fields is set only by InitControls, which runs on the first request, so on a
            // postback it is loaded here.
            if (fields == null)
                fields = Meta.Data.DataExtend.GetFields(channel.ExtendId);
            // When the extension has no fields, nothing is inserted or updated.
            if (fields.Count == 0)
                return;
            bool isnew = attData == null;
            if (attData == null)
            {
                attData = new ExtendRow();
                attData.OwnerId = rowid;
                attData.DataType = channel.ExtendId;
                attData.OwnerType = channelId;
            }
            Update(isnew);
        }
  
    }
}
