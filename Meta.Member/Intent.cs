/*
 * Holds the data of an online order tied to a content item, built on Interaction. Plain properties
 * hold the consignee, contact and content details. FieldsHtml renders the inherited Fields object
 * as HTML table rows.
 */
using System;
using System.Collections.Specialized;
using System.Net;

using Meta.Data;
using Meta.Contents;

namespace Meta.Member
{
    /// <summary>
    /// 网上订购
    /// </summary>
    public class Intent : Interaction
    {
        /// <summary>
        /// Shared by all instances rather than stored per order.
        /// </summary>
        public static string EntityCode = "itt";
        private Guid contentId;
        private int contenttype;
        private string subject;
        private string consignee;
        private int sex;
        private string address;
        private string tel;
        private string email;
        private string besttime;
        private int flag;
        private string remark;


        public int Flag
        {
            get { return flag; }
            set { flag = value; }
        }

        public string Consignee
        {
            get { return consignee; }
            set { consignee = value; }
        }
        public string Address
        {
            get { return address; }
            set { address = value; }
        }
        public int Sex
        {
            get { return sex; }
            set { sex = value; }
        }
        public string Tel
        {
            get { return tel; }
            set { tel = value; }
        }
        public string Email
        {
            get { return email; }
            set { email = value; }
        }
        public string Besttime
        {
            get { return besttime; }
            set { besttime = value; }
        }
        public Guid ContentId
        {
            get { return contentId; }
            set { contentId = value; }
        }
        public int ContentType
        {
            get { return contenttype; }
            set { contenttype = value; }
        }
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }
        /// <summary>
        /// Fields is serialized into name/value pairs, and each pair becomes one row with the name
        /// in th and the value in td, both HTML-encoded. Color with value &lt;b&gt; gives
        /// "&lt;tr&gt;&lt;th&gt;Color&lt;/th&gt;&lt;td&gt;&amp;lt;b&amp;gt;&lt;/td&gt;&lt;/tr&gt;".
        /// No table element is added, and with no pairs the result is an empty string.
        /// </summary>
        public string FieldsHtml { 
            get {
                NameValueCollection opts = new NameValueCollection();
                SerializationHelper.TextPropertySerializer(Fields, opts);
                string html = "";
                // For a key holding several values, the NameValueCollection indexer returns them
                // joined with commas in one cell.
                foreach(string key in opts.Keys)
                {
                    html += "<tr><th>" + WebUtility.HtmlEncode(key) + "</th><td>" + WebUtility.HtmlEncode(opts[key]) + "</td></tr>";
                }
                return html;
            } 
        }
    }
}
