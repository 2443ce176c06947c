/*
 * Fills a drop-down from the visitor's stored records of one type, keywords by default. When
 * ElementId is set, it also wires a client script that copies the chosen value into another input.
 * The list is bound on first load, with a leading "none" item whose value is -1. On each
 * prerender, the shared script block is registered once per page and an onchange handler is
 * attached.
 */
using RecordType = Meta.Web.UI.RecordType;

namespace FendeVo.Controls
{
    using Meta.Web;
    using Meta;
    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class RecordDropDownList : DropDownList
    {
        /// <summary>
        /// Registration key shared by all instances, so the script block is emitted once per page
        /// however many of these lists it holds.
        /// </summary>
        private static string key = "____record.script.key";
        /// <summary>
        /// The value -1 empties the target. With clear 1 the chosen value replaces the target.
        /// Otherwise it is appended after a comma, so choosing "a" then "b" gives "a,b".
        /// </summary>
        private static string script = "<script language='javascript'>\r\n            function __setrecordvalue(elementid,value,clear)\r\n            {\r\n                if ( value=='-1')\r\n                    document.getElementById(elementid).value='';\r\n                else { \r\n                    \r\n                    if ( clear == 1)\r\n                          document.getElementById(elementid).value = value;\r\n                    else{\r\n                       var ovalue = document.getElementById(elementid).value;\r\n                       document.getElementById(elementid).value=ovalue==''? value:ovalue+','+value;                          \r\n                    }\r\n                }\r\n            } \r\n           </script>";

        public int Count
        {
            get
            {
                object saved = this.ViewState["Count"];
                if (saved != null)
                {
                    return (int) saved;
                }
                return 10;
            }
            set
            {
                this.ViewState["Count"] = value;
            }
        }

        public string ElementId
        {
            get
            {
                object saved = this.ViewState["ElementId"];
                if (saved != null)
                {
                    return (string) saved;
                }
                return "";
            }
            set
            {
                this.ViewState["ElementId"] = value;
            }
        }

        public string NoneText
        {
            get
            {
                object saved = this.ViewState["NoneText"];
                if (saved != null)
                {
                    return (string) saved;
                }
                return "";
            }
            set
            {
                this.ViewState["NoneText"] = value;
            }
        }

        public override void DataBind()
        {
            // Text and value both come from each record's keyword property, and each bind replaces
            // the list from Records.
            List<Record> records = Records.GetRecords(this.Type);
            this.DataTextField = "keyword";
            this.DataValueField = "keyword";
            this.DataSource = records;
            base.DataBind();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!base.Page.IsPostBack)
            {
                this.DataBind();
                // The none item is inserted after binding so it stays at index 0, and its -1 value
                // makes the script empty the target. ResourceNoneName defaults to "selectnone", so
                // the resource text replaces NoneText unless that name is set to empty.
                ListItem item = new ListItem(this.NoneText, "-1");
                if (!string.IsNullOrEmpty(this.ResourceNoneName))
                {
                    item.Text = MContext.GetString(this.ResourceNoneName);
                }
                this.Items.Insert(0, item);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            base.Page.RegisterRequiresPostBack(this);
            base.Page.ClientScript.GetPostBackClientHyperlink(this, "");
            if (!base.Page.ClientScript.IsClientScriptBlockRegistered(key))
            {
                base.Page.ClientScript.RegisterClientScriptBlock(typeof(string), key, script);
            }
            if (!string.IsNullOrEmpty(this.ElementId))
            {
                string elementId = this.ElementId;
                // ElementId may name a server control in the same naming container, which is
                // resolved to its ClientID. Otherwise it is used as a raw client element id.
                Control control = this.FindControl(this.ElementId);
                if (control != null)
                {
                    elementId = control.ClientID;
                }
                // Keywords build up as a comma list (clear 0). Every other record type replaces
                // the target value (clear 1).
                if (this.Type == RecordType.KeyWord)
                {
                    base.Attributes.Add("onchange", "__setrecordvalue('" + elementId + "',this.value,0)");
                }
                else
                {
                    base.Attributes.Add("onchange", "__setrecordvalue('" + elementId + "',this.value,1)");
                }
            }
        }

        public string ResourceNoneName
        {
            get
            {
                object saved = this.ViewState["ResourceNoneName"];
                if (saved != null)
                {
                    return (string) saved;
                }
                return "selectnone";
            }
            set
            {
                this.ViewState["ResourceNoneName"] = value;
            }
        }

        public RecordType Type
        {
            get
            {
                object saved = this.ViewState["Type"];
                if (saved != null)
                {
                    return (RecordType) saved;
                }
                return RecordType.KeyWord;
            }
            set
            {
                this.ViewState["Type"] = value;
            }
        }
    }
}
