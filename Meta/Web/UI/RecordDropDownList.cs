/*
 * A drop-down list filled from Records.GetRecords for the chosen record type, with each record's
 * keyword as both the shown text and the value, and a leading "none" item with value "-1". Its
 * settings live in ViewState, so they survive postbacks. At pre-render it adds a shared client
 * script to the page once and, when ElementId is set, wires onchange to write the selection into
 * that element. Text type appends comma-separated values, other types overwrite, and "-1" empties
 * the target.
 */
using System;
using System.Collections.Generic;
using Meta.Contents;

namespace Meta.Web.UI
{
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
   
    public class RecordDropDownList : DropDownList
    {
        /// <summary>
        /// Every instance uses the same key, so the script block is written only once per page,
        /// however many lists it holds.
        /// </summary>
        private static string key="____record.script.key";
        /// <summary>
        /// Given a target "a" and the selection "b", clear 0 yields "a,b" and clear 1 yields "b".
        /// An empty target just takes the value.
        /// </summary>
        private static string script="<script language='javascript'>\r\n" +
            "            function __setrecordvalue(elementid,value,clear)\r\n" +
            "            {\r\n" +
            "                if ( value=='-1')\r\n" +
            "                    document.getElementById(elementid).value='';\r\n" +
            "                else { \r\n" +
            "                    \r\n" +
            "                    if ( clear == 1)\r\n" +
            "                          document.getElementById(elementid).value = value;\r\n" +
            "                    else{\r\n" +
            "                       var ovalue = document.getElementById(elementid).value;\r\n" +
            "                       document.getElementById(elementid).value=ovalue==''? value:ovalue+','+value;                          \r\n" +
            "                    }\r\n" +
            "                }\r\n" +
            "            } \r\n" +
            "           </script>";


        public RecordType Type
        {
            get
            {
                object so = ViewState["Type"];
                if (so != null)
                    return (RecordType)so;
                // With no stored value the list binds Text records, which also picks the appending
                // onchange mode.
                return RecordType.Text;
            }
            set
            {
                ViewState["Type"] = value;
            }
        }

        public string ElementId
        {
            get
            {
                object so = ViewState["ElementId"];
                if (so != null)
                    return (string)so;
                return "";
            }
            set
            {
                ViewState["ElementId"] = value;
            }
        }

        public int Count
        {
            get
            {
                object so = ViewState["Count"];
                if (so != null)
                    return (int)so;
                return 10;
            }
            set
            {
                ViewState["Count"] = value;
            }
        }

        public string NoneText
        {
            get
            {
                object so = ViewState["NoneText"];
                if (so != null)
                    return (string)so;
                return "";
            }
            set {
                ViewState["NoneText"] = value;
            }
        }

        public string ResourceNoneName
        {
            get
            {
                object so = ViewState["ResourceNoneName"];
                if ( so != null)
                    return (string)so;
                return "selectnone";
            }
            set{
                ViewState["ResourceNoneName"] = value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Binding and inserting only on the first request avoids a second none item on
            // postbacks. The insert follows DataBind so that binding does not remove it.
            if (  !Page.IsPostBack )
            {
                DataBind();
                ListItem npItem=new ListItem(NoneText,"-1");
                Items.Insert(0, npItem);
            }
        }

        public override void DataBind()
        {
            // Concatenating with an empty string passes the enum member's name as the record type.
            List<Record> result = Records.GetRecords(Type + "");

            // The keyword serves as both label and submitted value, so the posted value is the
            // keyword itself.
            DataTextField = "keyword";
            DataValueField = "keyword";
            DataSource = result;
            base.DataBind();
        }

         protected override void OnPreRender(EventArgs e)
         {
            base.OnPreRender(e);
            Page.RegisterRequiresPostBack(this);
            string href = Page.ClientScript.GetPostBackClientHyperlink(this, "");

            if (!Page.ClientScript.IsClientScriptBlockRegistered(key))
            {
                Page.ClientScript.RegisterClientScriptBlock(typeof(string), key, script);
            }

            // FindControl looks for ElementId in this control's naming container. When nothing is
            // found, ElementId is used as the client id unchanged.
            if ( !string.IsNullOrEmpty(ElementId)){
                string eleid = ElementId;
                Control ctl = FindControl(ElementId);
                if ( ctl != null )
                    eleid = ctl.ClientID;
                // Text mode passes 0 to the script, which appends. Every other type passes 1,
                // which replaces the target's value.
                if ( Type == RecordType.Text)
                    Attributes.Add("onchange", "__setrecordvalue('" + eleid + "',this.value,0)");
                else
                    Attributes.Add("onchange", "__setrecordvalue('" + eleid + "',this.value,1)");
            }

         }

        public RecordDropDownList()
        {
        }
    }
}
