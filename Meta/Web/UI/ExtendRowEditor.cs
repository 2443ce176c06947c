/*
 * Builds an editing table for a channel's extended fields and saves their values as an ExtendRow.
 * On init it reads gid and cid from the query string and loads the channel, plus the existing row
 * when gid names a content. It then adds one row per field with a caption header and that field's
 * input control. Values are copied into the inputs only on the first request, so posted values
 * survive postbacks. A caller saves by invoking one of the public Update overloads once postback
 * data has reached the inputs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Data;
using Meta.Contents;
using Content = Meta.Contents.Content;
using Meta.Controls;

namespace Meta.Web.UI
{
    public class ExtendRowEditor : Panel
    {
        int channelId;
        Guid contentId;
        private List<ExtendField> fields;
        ExtendRow attData;
        Channel channel;
        int rowid;

        protected override void Render(HtmlTextWriter writer)
        {
            // In the designer, only a text label made of the type name and ID is drawn instead of
            // the child rows.
            if (DesignMode)
            {
                writer.Write(GetType().Name + "-" + ID);
            }
            else
            {
                base.Render(writer);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            contentId = MContext.GetGuidFromQueryString("gid");
            channelId = MContext.GetIntFromQueryString("cid");
            // A cid of -1 sends the user to the error page.
            if (channelId == -1)
            {
                PageHelper.RedirectErrorPage("ExtendRowEditor：未指定栏目ID！");
            }
            channel = Channels.GetChannel(channelId);
            // For existing content, the content is loaded through the channel's ContentTypeCode.
            // Its integer Id, the channel ID and the channel's ExtendId then locate the extend
            // row, and rowid keeps that Id for the parameterless Update.
            if (contentId != Guid.Empty)
            {
                Content c = Accessor.GetContent(Channels.GetChannel(channelId).ContentTypeCode, contentId);
                rowid = c.Id;

                attData = DataExtend.GetExtendRow(c.Id, channelId, channel.ExtendId);

            }
            // Controls are built during init so they are in the tree before postback data loads,
            // and Update can find them by field name.
            InitControls();
        }

        private void InitControls()
        {
            fields = DataExtend.GetFields(channel.ExtendId);

            TableRow tr = null;
            TableCell tc = null;
            TableHeaderCell thc = null;
            bool isPostBack = Page.IsPostBack;
            foreach (ExtendField field in fields)
            {
                tr = new TableRow();

                thc = new TableHeaderCell();
                thc.Text = field.ExtendName;
                tr.Cells.Add(thc);

                tc = new TableCell();

                // A field without its own input gets a MetaTextBox whose ID is the field name.
                // Update only finds a custom input if CreateInputInstance gave it the field name
                // as ID.
                System.Web.UI.Control view = field.CreateInputInstance();

                IValue hf2value = view as IValue;

                if (view == null)
                {
                    view = new MetaTextBox();
                    view.ID = field.FieldName;
                    hf2value = view as IValue;
                }

                // InputParam goes to SetParam, and InputStyle becomes a style attribute when the
                // control is a WebControl.
                if (!string.IsNullOrEmpty(field.InputParam) && hf2value != null)
                {
                    hf2value.SetParam(field.InputParam);
                }

                WebControl wc = view as WebControl;

                if (wc != null && !string.IsNullOrEmpty(field.InputStyle))
                {
                    wc.Attributes.Add("style", field.InputStyle);
                }

                tc.Controls.Add(view);
                tr.Cells.Add(tc);

                Controls.Add(tr);


                // Seeds stored values only on the first request, only for an existing row, and
                // only into IValue controls.
                if (!isPostBack && attData != null && hf2value != null)
                {
                    hf2value.Value = attData.GetString(field.FieldName);
                }
            }
            tr = null;
            tc = null;
        }

        private void Update(bool isNew)
        {
            // Reloads the field list and copies each IValue control's Value text into attData
            // under its field name; fields whose control is not found keep their old value. The
            // flag then chooses Add or Update.
            fields = DataExtend.GetFields(channel.ExtendId);

            foreach (ExtendField fd in fields)
            {
                IValue hf2value = FindControl(fd.FieldName) as IValue;

                if (hf2value != null)
                    attData[fd.FieldName] = hf2value.Value.ToString();
            }
            if (isNew)
                DataExtend.ExtendRowAction(attData, ActionType.Add);
            else
                DataExtend.ExtendRowAction(attData, ActionType.Update);
        }


        /// <summary>
        /// Takes the owner ID as an argument, for when it is known only from the caller. A new row
        /// is given id as OwnerId, the channel's ExtendId as DataType and the channel ID as
        /// OwnerType.
        /// </summary>
        public void Update(int id)
        {
            bool isNew = attData == null;
            if (isNew)
            {
                attData = new ExtendRow();
                attData.OwnerId = id;
                attData.DataType = channel.ExtendId;
                attData.OwnerType = channelId;
            }
            Update(isNew);
        }

        public void Update()
        {
            // Returns without saving when the channel has no extended fields. A new row is owned
            // by rowid, which is set only when gid named existing content.
            if (fields.Count == 0) return;
            bool isNew = attData == null;
            if (attData == null)
            {
                attData = new ExtendRow();
                attData.OwnerId = rowid;
                attData.DataType = channel.ExtendId;
                attData.OwnerType = channelId;
            }
            Update(isNew);
        }

    }
}
