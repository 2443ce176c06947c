/*
 * Base for tags that wrap their normal output: subclasses supply the opening and closing markup,
 * and Render places the base rendering between them.
 */
using Meta;

namespace Meta.Generating.Tags
{
    public abstract class Container : Tag
    {
        protected abstract string RenderBegin();
        protected abstract string RenderEnd();
        public Container() : base() { }
        public Container(string expression) : base(expression) { }

        public Container(string expression, string inner) : base(expression, inner) { }

        public override string Render()
        {
            return  this.RenderBegin() + base.Render() + this.RenderEnd();
        }

    }
}
