/*
 * Stands in for a tag whose type could not be resolved. It renders whatever Expression holds,
 * which is empty unless a caller sets it, and always reports Index 0. Attributes added to it are
 * stored but never used when rendering.
 */
using System;
using Attributes = Meta.Generating.Tags.Attributes;
namespace Meta.Portal.Tags
{
    /// <summary>
    /// 空标签
    /// </summary>
    public class EmptyTag : IInterpreter
    {
        protected Attributes _attributes = new Attributes("");
        private Template template;
        public void AddAttribute(string name, string value)
        {
            this._attributes.Add(name, value);
        }

        #region IInterpreter 成员

        private string expression = "";

        public Template Template
        {
            get { return template; }
            set { template = value; }
        }

        public string Render()
        {
            return this.expression;
        }

        public int Index
        {
            get { return 0; }
        }

        public string Expression
        {
            get { return expression; }
            set { expression = value; }
        }

        #endregion
    }
}
