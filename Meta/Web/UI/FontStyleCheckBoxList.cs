using System;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Contents;

namespace Meta.Web.UI
{
    public class FontStyleCheckBoxList : CheckBoxList,IValue
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            
            // The Value setter checks Items[0] for FontBold, Items[1] for UnderLine, Items[2] for
            // Italic and Items[3] for DeleteLine, so this order must stay.
            this.Items.Add(new ListItem("B", TitleStyleHelper.FontBold.ToString()));
            this.Items.Add(new ListItem("U", TitleStyleHelper.UnderLine.ToString()));
            this.Items.Add(new ListItem("I", TitleStyleHelper.Italic.ToString()));
            this.Items.Add(new ListItem("S", ((short)TitleStyle.DeleteLine).ToString()));
        }

        #region IValue Members

        public void SetParam(object o)
        {
            
        }

        public object Value
        {
            get
            {
                // Starts from Normal and ORs in each checked item's value parsed as Int16;
                // checking only S ORs in DeleteLine.
                TitleStyle result = TitleStyle.Normal;
                foreach (ListItem i in this.Items)
                {
                    if (i.Selected)
                    {
                        result = result | (TitleStyle)Int16.Parse(i.Value);
                    }
                }

                return result;
            }
            set
            {
                // Only ever selects items and never clears them, so earlier selections stay
                // checked when their flag is absent. The value must be a TitleStyle, or the cast
                // throws.
                TitleStyle i = (TitleStyle)value;
                if ((i & TitleStyle.FontBold) == TitleStyle.FontBold)
                {
                    this.Items[0].Selected = true;
                }
                if ((i & TitleStyle.Italic) == TitleStyle.Italic)
                {
                    this.Items[2].Selected = true;
                }
                if ((i & TitleStyle.UnderLine) == TitleStyle.UnderLine)
                {
                    this.Items[1].Selected = true;
                }

                if ((i & TitleStyle.DeleteLine) == TitleStyle.DeleteLine)
                {
                    this.Items[3].Selected = true;
                }
            }
        }

        #endregion
    }
}
