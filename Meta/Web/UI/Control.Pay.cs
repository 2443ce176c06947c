/*
 * Builds a table of payment choices and supplies channel lists to a linked selector. PayTypeList
 * adds one radio row per configured payment, filtered by app id, and exposes the checked payment's
 * ID as its value. ChannelDataSource turns a channel id string into its siblings or children,
 * filtered by content type and optionally by a permission check, and puts a placeholder entry at
 * the head of each non-empty list.
 */
using System;
using System.Collections.Generic;
using Meta.Controls;
using Meta.Web;
using System.Web;
using Meta.Contents;
using System.Web.UI.WebControls;

namespace Meta.Web.UI
{
    public class PayTypeList : Table, IValue
    {
        private PaymentConfig pc;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            pc = PaymentConfig.GetConfig();

            // The app query value wins over the AppId view state. When both are empty, no filter
            // applies and every payment is listed.
            Guid sid = MContext.GetGuidFromQueryString("app");
            if (sid == Guid.Empty)
            {
                sid = this.AppId;
            }

            foreach (Payment p in pc.Items)
            {
                if(sid != Guid.Empty)
                {
                    // A payment is kept only when the app id mapped from its pay call's type
                    // equals sid.
                    if (AppGroupAttribute.GetAppIdByPayCall(p.GetPaycall.GetType()) != sid)
                        continue;
                }
                TableRow row = new TableRow();
                RadioButton rb = new RadioButton();
                // All buttons share the control ID as their group, so only one can be checked;
                // each button's ID is the payment ID that SelectedValue returns.
                rb.GroupName = this.ID;
                rb.ID = p.ID;
                // On first load only the first added row is checked, because Rows.Count is 0 just
                // before that row is added; on postback nothing is preset here.
                if (!this.Page.IsPostBack && this.Rows.Count == 0)
                {
                    rb.Checked = true;
                }
                TableCell cell = new TableCell();
                cell.Controls.Add(rb);
                cell.Width = 30;
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.Text = string.IsNullOrEmpty(p.ImageUrl) ? p.Name : ("<img src='" + p.ImageUrl + "' alt='" + p.Name + "'/>");
                cell.Width = 100;
                row.Cells.Add(cell);

                cell = new TableCell();
                cell.Text = p.Comment;
                row.Cells.Add(cell);

                this.Rows.Add(row);
            }
        }

        public string SelectedValue
        {
            get
            {
                // Returns the ID of the first checked button in row order, or an empty string when
                // none is checked or there are no rows. Each row's first cell must hold the radio
                // button as its first control.
                foreach (TableRow row in this.Rows)
                {
                    RadioButton rd = row.Cells[0].Controls[0] as RadioButton;
                    if (rd.Checked)
                    {
                        return rd.ID;
                    }
                }
                return "";
            }
        }

        public Guid AppId
        {
            get
            {
                object o = ViewState["AppId"];
                if (o != null)
                    return (Guid)o;
                return Guid.Empty;
            }
            set
            {
                ViewState["AppId"] = value;
            }
        }

        #region IValue Members

        public void SetParam(object o)
        {
            
        }

        public object Value
        {
            get
            {
                return this.SelectedValue;
            }
            set
            {
            }
        }

        #endregion
    }

    public class ChannelDataSource : ILinkageDataSource
    {
        private string none = "请选择";

        public string NoneText
        {
            get
            {
                return none;
            }
            set
            {
                none = value;
            }
        }

        /// <summary>
        /// -1 means no content type filter; any value from 0 up keeps only channels of exactly that
        /// type.
        /// </summary>
        private int ctype = -1;
        public int ContentType
        {
            get
            {
                return ctype;
            }
            set
            {
                ctype = value;
            }
        }

        private bool validate;
        public bool Validate
        {
            get
            {
                return validate;
            }
            set
            {
                validate = value;
            }
        }

        /// <summary>
        /// Unparseable text, null and out-of-range numbers all give -1, so they take the same
        /// branch as an explicit -1 in the callers.
        /// </summary>
        private int IntParse(string value)
        {
            try
            {
                return int.Parse(value);
            }
            catch
            {
                return -1;
            }
        }

        private List<Channel> Copy(List<Channel> list)
        {
            List<Channel> copy = new List<Channel>();
            foreach (Channel c in list)
            {
                if(this.ContentType > -1)
                {
                    if (c.ContentType != this.ContentType)
                        continue;
                }
                if (this.Validate)
                {
                    if (!Validator.HasAllow(c.ChannelId, 3))
                        continue;
                }
                copy.Add(c);
            }
            return copy;
        }

        #region ILinkageDataSource Members

        public object GetChildList(string val)
        {
            // For val 5 this returns the filtered children of channel 5, headed by a placeholder
            // with ChannelId -1 and the NoneText label. Unparseable input or -1 gives an empty
            // list with no placeholder.
            int id = IntParse(val);

            if (id == -1)
                return new List<Channel>();

            List<Channel> list = Copy(Channels.GetChannels(id));
            if (list.Count > 0)
            {
                Channel zero = new Channel();
                zero.ChannelId = -1;
                zero.ChannelName = NoneText;
                list.Insert(0, zero);
            }
            return list;
        }

        public object GetList(string val)
        {
            // Returns the level that contains val. Input of -1 or unparseable input gives the
            // channels under -1, a known id gives its siblings through ParentId, and an unknown id
            // gives an empty list without a placeholder.
            int id = IntParse(val);
            List<Channel> list = new List<Channel>(); 
            if (id == -1)
            {
                list = Copy(Channels.GetChannels(-1));
            }
            else
            {
                Channel cur = Channels.GetChannel(id);
                if (cur == null)
                    return list;
                list = Copy(Channels.GetChannels(cur.ParentId));
            }

            if (list.Count > 0)
            {
                Channel zero = new Channel();
                zero.ChannelId = -1;
                zero.ChannelName = NoneText;
                list.Insert(0, zero);
            }
            return list;

        }

        #endregion
    }
}
