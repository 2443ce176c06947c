/*
 * Tag that chooses among its Case children by its value attribute. It falls back to a default
 * section when none of them produces visible output.
 */
using System;
using Meta.Formatting;
using System.Text.RegularExpressions;

namespace Meta.Generating.Tags
{
    public class Switch : Tag
    {

        public Switch(string expression) : base(expression) { }

        public Switch(string expression, string inner) : base(expression, inner) { }

        public string Value
        {
            get { return this.Attributes["value"]; }
        }

        public override string Render()
        {
            string dv = "";
            string name="";
            string dn = "";
            // The last sub-element named default, in any case, supplies the fallback; its name is
            // kept with its original casing for the removal below.
            for (Match m = Meta.Generating.Tags.Attributes.subRegex.Match(_innerText); m.Success; m = m.NextMatch())
            {     
                name = m.Groups["name"].Value;
                if (name.Equals("default", StringComparison.CurrentCultureIgnoreCase))
                {
                    dv= m.Groups["value"].Value;
                    dn = name;
                }
            }
            if (!string.IsNullOrEmpty(dv))
            {
                // The default block is cut out first so it never renders next to a matching Case.
                // Only the exact form <name>value</name> is removed.
                _innerText = _innerText.Replace(string.Format("<{0}>{1}</{0}>", dn, dv), "");
            }
            if (!string.IsNullOrEmpty(_innerText))
            {
                RenderChildren(ref _innerText);
                
            }
            if (!string.IsNullOrEmpty(_innerText))
            {
                // Output counts only if non-whitespace remains; otherwise the default content is
                // rendered and returned, or an empty string when there was none.
                if (!System.Text.RegularExpressions.Regex.Replace(_innerText, @"\s*", "").Equals(""))
                    return _innerText;
            }
            RenderChildren(ref dv);
           
            return dv;
        }


        public override string RenderContents() { return ""; }
      

        
    }
}
