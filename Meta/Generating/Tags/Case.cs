/*
 * Branch of a Switch tag that emits its rendered body only when its value attribute matches the
 * parent Switch's value.
 */
using System;
using Meta.Formatting;

namespace Meta.Generating.Tags
{
    public class Case:Tag
    {

        public Case(string expression) : base(expression) { }

        public Case(string expression, string inner) : base(expression, inner) { }


        public override string Render()
        {
            Switch sw = this.Parent as Switch;
            if (sw != null)
            {
                string value = this.Attributes["value"];
                // The comparison ignores case under the current culture, so value='Yes' matches
                // 'yes'. A Case outside a Switch, or one with an empty body, renders nothing.
                if (value.Equals(sw.Value, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (!string.IsNullOrEmpty(_innerText))
                    {
                        RenderChildren(ref _innerText);
                        return _innerText;
                    }
                }
            }
            return "";

        }

       
    }
}
