/*
 * Text box whose suggestions come from stored records of the chosen RecordType, and which stores
 * its text as a record each time Value is read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Meta.Data;
using Meta.Contents;
using Meta.Passport;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Controls;


namespace Meta.Web.UI
{
    public class RecordTextBox : BaseTextListBox
    {

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // On the first request an empty box takes a key from the unfiltered source; the loop
            // keeps the last key enumerated, and Hashtable order is not defined.
            if (!this.Page.IsPostBack && string.IsNullOrEmpty(this.Text))
            {
                System.Collections.Hashtable sourceData = this.GetDataSource("");
                foreach (string osource in sourceData.Keys)
                {
                    this.Text = osource;
                }
            }
        }

        /// <summary>
        /// 获取或设置类型
        /// </summary>
        public RecordType Type
        {
            // Kept in ViewState so it survives postbacks; defaults to KeyWord.
            get
            {

                object _s = ViewState["Type"];
                if (_s != null)
                {
                    return (RecordType)_s;
                }

                return RecordType.KeyWord;
            }
            set
            {
                ViewState["Type"] = value;
            }
        }

        /// <summary>
        /// Type + "" passes the enum member's name. Keywords containing arg case-insensitively are
        /// kept once each, as both key and value; an empty arg keeps all.
        /// </summary>
        protected override System.Collections.Hashtable GetDataSource(string arg)
        {
            Hashtable h = new Hashtable();
            List<Meta.Contents.Record> records = Meta.Contents.Records.GetRecords(this.Type + "");
            foreach (Meta.Contents.Record rd in records)
            {
                if (string.IsNullOrEmpty(arg) || rd.KeyWord.ToLower().Contains(arg.ToLower()))
                {
                    if (!h.Contains(rd.KeyWord))
                    {
                        h.Add(rd.KeyWord, rd.KeyWord);
                    }
                }
            }

            return h;
        }

        protected override string TextByValue(string value)
        {
            return value;
        }

        public override object Value
        {
            // Reading Value with non-empty text records it under the type, so every such read has
            // that side effect.
            get
            {
                if (!string.IsNullOrEmpty(this.Text))
                {
                    Records.SetRecord(this.Type + "", this.Text);
                }
                return this.Text;
            }
            set
            {
                if (value != null)
                    this.Text = value.ToString();
            }
        }
    }
}
