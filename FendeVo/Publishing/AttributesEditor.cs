/*
 * Builds a table of input controls for one channel's custom attribute fields and writes the
 * entered values back as an Attributes record for a content item. OnLoad reads contentId and
 * channelId from the query string. When a stored record exists, it is loaded and its SortId
 * replaces the channel from the query string. Initcontrols then adds one row per field, choosing a
 * linkage list, an enumeration checkbox list, a checkbox or a text box by the field's input type,
 * and uses the field name as the control ID. A caller later invokes one of the public Update
 * overloads, which finds the controls by those same IDs and creates or updates the record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Common;

namespace FendeVo.Publishing
{
    public class AttributesEditor : WebControl
    {
        int channelId;
        Guid contentId;
        MContext context;
        List<AttributeItem> fields;
        Attributes attData;

        /// <summary>
        /// Rendering as a table element lets the TableRow children added in Initcontrols sit
        /// directly inside it.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Table; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // At design time a placeholder made of the type name and ID is written instead of the
            // table.
            if (this.DesignMode)
            {
                writer.Write(this.GetType().Name + "-" + this.ID);
                return;
            }
            base.Render(writer);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            this.Attributes.Add("width", "100%");
            base.AddAttributesToRender(writer);
        }


        /// <summary>
        /// The width of the label cell in each row; it is 120 pixels when nothing is stored in
        /// viewstate.
        /// </summary>
        public Unit TextWidth
        {
            get
            {
                object o = ViewState["TextWidth"];
                if (o != null)
                {
                    return (Unit)o;
                }
                return 120;
            }
            set
            {
                ViewState["TextWidth"] = value;
            }

        }

        /// <summary>
        /// Stored in viewstate and defaults to 300 pixels.
        /// </summary>
        public Unit ControlWidth
        {
            get
            {
                object o = ViewState["ControlWidth"];
                if (o != null)
                {
                    return (Unit)o;
                }
                return 300;
            }
            set
            {
                ViewState["ControlWidth"] = value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            context = MContext.Current;
            contentId = context.GetGuidFromQueryString("contentId");
            channelId = context.GetIntFromQueryString("channelId");

            // Only an existing content id can have stored attributes; otherwise attData stays
            // null, and Update later treats the record as new.
            if (contentId != Guid.Empty)
            {
                attData = CustomAttributes.GetAttributes(contentId);
            }

            if (attData != null)
            {
                // A stored record's SortId overrides the query-string channel, so an item is
                // edited with the fields of the channel it was saved under.
                channelId = attData.SortId;
            }

            // With channelId -1 no controls are built and fields stays null, so the parameterless
            // Update returns without saving.
            if (channelId == -1) return;

            // The controls are rebuilt on every request, postbacks included, with the same IDs, so
            // posted values can load into them before Update reads them.
            Initcontrols();
        }

        void Initcontrols()
        {
            fields = CustomAttributes.GetFields(channelId, false);

            TableRow tr = null;
            TableCell tc = null;
            // On postback the stored values are not assigned, so the user's posted input is kept,
            // except for the checkbox list below.
            bool isPostBack = Page.IsPostBack;

            foreach (AttributeItem attItem in fields)
            {
                tr = new TableRow();
                tc = new TableCell();
                tc.Width = TextWidth;

                Label lb = new Label();
                lb.Text = attItem.AttributeName;
                tc.Controls.Add(lb);
                tr.Cells.Add(tc);
                tc = new TableCell();
                if (attItem.InputType == InputType.Enum)
                {
                    Meta.Web.Controls.LinkageList el = new Meta.Web.Controls.LinkageList();
                    el.DataTextField = "text";
                    el.DataValueField = "id";
                    el.ID = attItem.AttributeField;
                    Meta.Web.Common.LinkageListDataSource ldes = new Meta.Web.Common.LinkageListDataSource();
                    ldes.Code = attItem.SelectType;
                    el.DataSource = ldes;
                    // The stored int is an enumeration item id; the linkage list is preset with
                    // that item's id path joined by commas.
                    if (attData != null && !isPostBack)
                    {
                        EnumItem eitem = Enumerations.GetEnumItem(attData.GetInt(attItem.AttributeField));
                        if (eitem != null)
                        {
                            el.DefaultValue = Enumerations.GetPathIdString(eitem, true, ",");
                        }
                    }
                    tc.Controls.Add(el);
                    tr.Cells.Add(tc);
                }
                else if (attItem.InputType == InputType.EnumCheckBox)
                {
                    EnumerationCheckBoxList el = new EnumerationCheckBoxList();
                    el.TypeCode = attItem.SelectType;
                    el.ID = attItem.AttributeField;                  
                    el.RepeatDirection = RepeatDirection.Horizontal;
                    el.RepeatLayout = RepeatLayout.Flow;
                    el.DataBind();
                    // The stored value is a comma-joined list that is split into the selected
                    // values; this assignment also runs on postbacks.
                    if (attData != null)
                    {
                        el.SelectedValues = attData.GetString(attItem.AttributeField).Split(',');
                    }
                    tc.Controls.Add(el);
                    tr.Cells.Add(tc);

                }
                else if (attItem.InputType == InputType.Bit)
                {
                    CheckBox cb = new CheckBox();
                    cb.ID = attItem.AttributeField;
                    cb.Width = 160;

                    if (attData != null && !isPostBack)
                    {
                        // Any nonzero stored value checks the box.
                        cb.Checked = attData.GetInt(attItem.AttributeField) == 0 ? false : true;
                    }
                    tc.Controls.Add(cb);
                    tr.Cells.Add(tc);
                }
                else
                {
                    TextBox txt = new TextBox();
                    txt.Style.Add("width", "100%");
                    txt.ID = attItem.AttributeField;
                    if (attData != null && !isPostBack)
                    {
                        txt.Text = attData.GetString(attItem.AttributeField);
                    }
                    tc.Controls.Add(txt);
                    tr.Cells.Add(tc);
                }

                this.Controls.Add(tr);
            }
            tr = null;
            tc = null;
        }

        void Update(bool isNew)
        {
            // The fields are reloaded for the same channelId, so the field names match the control
            // IDs created in Initcontrols.
            fields = CustomAttributes.GetFields(channelId, false);

            foreach (AttributeItem attItem in fields)
            {
                if (attItem.InputType == InputType.Bit)
                {
                    CheckBox cb = this.FindControl(attItem.AttributeField) as CheckBox;
                    // A checkbox is stored as 1 or 0, matching the nonzero test used when the box
                    // is filled.
                    attData[attItem.AttributeField] = (cb.Checked ? 1 : 0);
                }
                else if (attItem.InputType == InputType.EnumCheckBox)
                {
                    Meta.Web.Common.EnumerationCheckBoxList ecb = this.FindControl(attItem.AttributeField) as EnumerationCheckBoxList;
                    attData[attItem.AttributeField] = string.Join(",", ecb.SelectedValues);
                }
                else if (attItem.InputType == InputType.Enum)
                {
                    Meta.Web.Controls.LinkageList el = this.FindControl(attItem.AttributeField) as Meta.Web.Controls.LinkageList;
                    // GetValue returns the comma-separated id path and the last segment is the
                    // chosen item; for example "3,17,42" stores 42, an empty value stores -1, and
                    // a non-numeric last segment makes int.Parse throw.
                    string[] arrayV = el.GetValue().Split(',');
                    if (arrayV.Length > 0)
                    {
                        string s = arrayV[arrayV.Length - 1];
                        attData[attItem.AttributeField] = string.IsNullOrEmpty(s) ? -1 : int.Parse(arrayV[arrayV.Length - 1]);
                    }
                }
                else
                {
                    TextBox txt = this.FindControl(attItem.AttributeField) as TextBox;
                    attData[attItem.AttributeField] = txt.Text;
                }
            }
            // isNew is true only when no stored record was loaded in OnLoad, and it decides
            // between Create and Update.
            if (isNew)
            {         
                CustomAttributes.AttributAccess(attData, ObjectAction.Create);
            }
            else
            {
                CustomAttributes.AttributAccess(attData, ObjectAction.Update);
            }
        }

        /// <summary>
        /// Takes the content id from the caller rather than from the query string when a new record
        /// has to be created.
        /// </summary>
        public void Update(Guid id)
        {
            bool isNew = attData == null;
            if (isNew)
            {
                attData = new Attributes();
                attData.ContentId = id;
                attData.SortId = channelId;
            }
            Update(isNew);
        }

        public void Update()
        {
            // Nothing is saved when the channel has no fields or when Initcontrols never ran.
            if (fields == null || fields.Count == 0)
            {
                return;
            }

            // A new record takes the query-string content id and the current channel.
            bool isNew = attData == null;
            if (attData == null)
            {
                attData = new Attributes();
                attData.ContentId = contentId;
                attData.SortId = channelId;
            }
            Update(isNew);
        }
    }
}
