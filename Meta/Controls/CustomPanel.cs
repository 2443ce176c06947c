/*
 * Packs the values of the panel's direct child controls that implement IValue into one string of
 * "{[id][value]}" entries, and restores them by parsing such a string and giving each value to the
 * control found under its key. Because the panel is itself an IValue, it can be saved and restored
 * like a single field.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using Meta;

namespace Meta.Controls
{
    public class CustomPanel : Panel, IValue
    {
        public string Get()
        {
            var v = "";
            foreach (Control item in Controls)
            {
                IValue icontrol = item as IValue;
                if (icontrol != null)
                {
                    // Each child adds one entry keyed by its lower-cased ID, e.g. ID "Name" with
                    // value "Ann" adds {[name][Ann]}; with no such children the result is "".
                    v = v + "{[" + item.ID.ToLower() + "][" + SerializationHelper.TextPropertyReplace(icontrol.Value.ToString()) + "]}";
                }
            }
            return v;
        }

        public void Set(string v)
        {
            NameValueCollection nvc = new NameValueCollection();
            SerializationHelper.TextPropertySerializer(v, nvc);
            foreach (string s in nvc.Keys)
            {
                IValue icontrol = FindControl(s) as IValue;
                // Keys that match no IValue control are skipped without error.
                if (icontrol != null)
                {
                    icontrol.Value = nvc[s];
                }
            }
        }

        #region IValue Members

        public object Value
        {
            get
            {
                return Get();
            }
            set
            {
                if (value != null)
                {
                    Set(value.ToString());
                }
            }
        }

        public void SetParam(object o)
        {
        }

        #endregion
    }
}
