/*
 * Builds a date-time picker from six drop-down lists: year, month, day, hour, minute and second.
 * CreateChildControls fills the lists and adds them to the control tree. SelectedDate then reads a
 * DateTime from the lists' selected values, or selects the items that match a given DateTime.
 * Value exposes SelectedDate through IValue. SelectedDate and Render both call EnsureChildControls
 * first, so the lists exist before they are read or written.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;

namespace Meta.Web.Common
{
    /// <summary>
    /// Summary description for DatePicker.
    /// </summary>
    public class DatePicker : WebControl, INamingContainer, IValue
    {
        public void SetParam(object o) { }
        /// <summary>
        /// ShowTime is kept in ViewState and defaults to true when it was never set.
        /// </summary>
        public bool ShowTime
        {
            get
            {
                object showTime = ViewState["ShowTime"];
                if (showTime == null || (bool)showTime)
                    return true;
                return false;
            }
            set
            {
                ViewState["ShowTime"] = value;
            }
        }
        DropDownList days = new DropDownList();
        DropDownList months = new DropDownList();
        DropDownList years = new DropDownList();
        DropDownList hours = new DropDownList();
        DropDownList minutes = new DropDownList();
        DropDownList seconds = new DropDownList();
        Label label = new Label();

        protected override void CreateChildControls()
        {
            for (int i = 1; i < 32; i++)
            {
                days.Items.Add(new ListItem(i.ToString(), i.ToString()));
            }

            for (int i = 1; i < 13; i++)
            {
                months.Items.Add(new ListItem(i.ToString(), i.ToString()));
            }

            // Years run in descending order, from 20 years ahead down to 59 years back, which
            // makes 80 entries.
            for (int i = DateTime.Now.Year + 20; i > DateTime.Now.Year - 60; i--)
            {
                years.Items.Add(new ListItem(i.ToString(), i.ToString()));
            }

            for (int i = 0; i < 24; i++)
            {
                // Hour, minute and second items show "7" but have the value "07", so lookups by
                // value must use the "00" format.
                hours.Items.Add(new ListItem(i.ToString(), i.ToString("00")));
            }
            for (int i = 0; i < 60; i++)
            {
                minutes.Items.Add(new ListItem(i.ToString(), i.ToString("00")));
                seconds.Items.Add(new ListItem(i.ToString(), i.ToString("00")));
            }

            // Hidden time lists stay in the tree and keep their first item, so the time part then
            // reads as 00:00:00.
            if (!ShowTime)
            {
                hours.Visible = false;
                minutes.Visible = false;
                seconds.Visible = false;
            }

            this.Controls.Add(years);
            this.Controls.Add(new LiteralControl(" "));
            this.Controls.Add(months);
            this.Controls.Add(new LiteralControl(" "));
            this.Controls.Add(days);
            this.Controls.Add(new LiteralControl(" "));
            this.Controls.Add(hours);
            this.Controls.Add(new LiteralControl(" "));
            this.Controls.Add(minutes);
            this.Controls.Add(new LiteralControl(" "));
            this.Controls.Add(seconds);
            this.Controls.Add(label);
        }

        public DateTime SelectedDate
        {
            get
            {
                EnsureChildControls();
                if (days.SelectedValue == "Day" || months.SelectedValue == "Month" || years.SelectedValue == "Year")
                    return DateTime.Now;
                else
                {
                    int h, m, s, d;
                    DateTime date;
                    try
                    {
                        h = Utils.ToInt(hours.SelectedValue, DateTime.Now.Hour);
                        m = Utils.ToInt(minutes.SelectedValue, DateTime.Now.Minute);
                        s = Utils.ToInt(seconds.SelectedValue, DateTime.Now.Second);
                        // The day is clamped to the selected month's length, so that an invalid
                        // date is not passed to Parse. For example, 31 with February 2023 becomes
                        // 28, and the text to parse is "2023-2-28 0:0:0".
                        d = Math.Min(Utils.ToInt(days.SelectedValue, 1), DateTime.DaysInMonth(Utils.ToInt(years.SelectedValue, DateTime.Now.Year), Utils.ToInt(months.SelectedValue, DateTime.Now.Month)));
                        date = DateTime.Parse(
                        years.SelectedValue + "-" + months.SelectedValue + "-" + d + " " + h + ":" + m + ":" + s);
                    }
                    catch
                    {
                        // Any failure while building or parsing the date falls back to the current
                        // time and does not raise an error.
                        date = DateTime.Now;
                    }
                    return date;
                }
            }
            set
            {
                EnsureChildControls();
                // Each value must match an existing item. The year in particular must fall inside
                // the listed 80-year range.
                days.SelectedValue = value.Day.ToString();
                months.SelectedValue = value.Month.ToString();
                years.SelectedValue = value.Year.ToString();
                hours.SelectedValue = value.Hour.ToString("00");
                minutes.SelectedValue = value.Minute.ToString("00");
                seconds.SelectedValue = value.Second.ToString("00");
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();
            base.Render(writer);
        }

        #region IValue ≥…‘±
        public System.Web.UI.Control GetControl()
        {
            return this;
        }

        public object Value
        {
            get
            {
                return SelectedDate;
            }
            set
            {
                // The unboxing cast requires a DateTime, so null or any other type throws.
                SelectedDate = (DateTime)value;
            }
        }
        #endregion

    }
}
