/*
 * Date and time picker built from six drop-down lists for year, month, day, hour, minute and
 * second, plus a label. CreateChildControls fills the lists and hides the time lists when ShowTime
 * is false. SelectedDate joins the chosen parts into a DateTime, or splits a DateTime back into
 * list selections. Both directions first call EnsureChildControls, so the lists exist before they
 * are read or set, and Value is the same date boxed for the IValue interface.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta;
using System.Web;

namespace Meta.Web.UI
{
    public class DatePicker : WebControl, INamingContainer, Meta.Controls.IValue
    {
        DropDownList days = new DropDownList();
        DropDownList months = new DropDownList();
        DropDownList years = new DropDownList();
        DropDownList hours = new DropDownList();
        DropDownList minutes = new DropDownList();
        DropDownList seconds = new DropDownList();
        Label label=new Label();


        public bool ShowTime
        {
            get
            {
                object s = ViewState["ShowTime"];
                // Defaults to true, so the time lists show unless ShowTime is explicitly set to
                // false.
                if (s == null || (bool)s)
                {
                    return true;
                }
                return false;
                 
            }
            set
            {
                ViewState["ShowTime"] = value;
            }
        }
        protected override void CreateChildControls()
        {
            int i;
            for (i = 1; i < 32; i++)
            {
                days.Items.Add(new ListItem(i.ToString(), i.ToString()));

            }

            for (i = 1; i < 13; i++)
            {
                months.Items.Add(new ListItem(i.ToString(), i.ToString()));
            }
            // Offers 80 years, from 20 years ahead down to 59 years back, newest first.
            for (i = DateTime.Now.Year+20; i > DateTime.Now.Year-60; i--)
            {
                years.Items.Add(new ListItem(i.ToString(), i.ToString()));
            }

            for (i = 0; i < 24; i++)
            {
                // Time values are zero-padded ("07") while the text is not ("7"). The setter pads
                // with "00" to match the values.
                hours.Items.Add(new ListItem(i.ToString(), i.ToString("00")));
            }
            for (i = 0; i < 60; i++)
            {
                minutes.Items.Add(new ListItem(i.ToString(), i.ToString("00")));
                seconds.Items.Add(new ListItem(i.ToString(), i.ToString("00")));
            }
            
            if (!ShowTime)
            {
                // The hidden lists are still read by SelectedDate, so a date-only picker takes its
                // time from their current selections.
                hours.Visible = false;
                minutes.Visible = false;
                seconds.Visible = false;
            }

            Controls.Add(years);
            Controls.Add(new LiteralControl(" "));
            Controls.Add(months);
            Controls.Add(new LiteralControl(" "));
            Controls.Add(days);
            Controls.Add(new LiteralControl(" "));
            Controls.Add(hours);
            Controls.Add(new LiteralControl(" "));
            Controls.Add(minutes);
            Controls.Add(new LiteralControl(" "));
            Controls.Add(seconds);
            Controls.Add(label);
        }

        public DateTime SelectedDate
        {
            get
            {
                EnsureChildControls();

                if (days.SelectedValue == "Day" || months.SelectedValue == "Month" || years.SelectedValue == "Year")
                {
                    return DateTime.Now;
                }

                try
                {
                    int h, m, s, d;

                    // Each part passes the current time's field as the TypeParse fallback.
                    h = TypeParse.ToInt(hours.SelectedValue, DateTime.Now.Hour);
                    m = TypeParse.ToInt(minutes.SelectedValue, DateTime.Now.Minute);
                    s = TypeParse.ToInt(seconds.SelectedValue, DateTime.Now.Second);
                    d = Math.Min(TypeParse.ToInt(days.SelectedValue, 1), DateTime.DaysInMonth(TypeParse.ToInt(years.SelectedValue, DateTime.Now.Year), TypeParse.ToInt(months.SelectedValue, DateTime.Now.Month)));


                    // Builds "2024-2-29 7:5:0"-style text; a day past the month's end, like 31
                    // February, becomes the month's last day.
                    return DateTime.Parse(years.SelectedValue + "-" + months.SelectedValue + "-" + d
                        + " " + h + ":" + m + ":" + s);
                }
                catch
                {
                    // A date that still fails to parse yields the current time instead of an
                    // exception.
                    return DateTime.Now;
                }
            }
            set
            {

                EnsureChildControls();                
                // Day, month and year values are unpadded and hour, minute and second values are
                // padded, to match how the items were created. The year must be one of the listed
                // years.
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

        #region IValue 成员

        public void SetParam(object o)
        {
            
        }

        public object Value
        {
            get
            {
               return SelectedDate;
            }
            set
            {
                // The cast requires a DateTime, so any other type throws InvalidCastException.
                SelectedDate = (DateTime)value;
            }
        }

        #endregion
    }
}
