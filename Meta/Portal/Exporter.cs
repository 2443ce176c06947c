/*
 * Static entry points for rendering. A tag expression becomes a DataList that is rendered at once,
 * a whole text is parsed as a Template with a TagCreater built from the DataList type, and any
 * IInterpreter is simply rendered.
 */
using Meta.Portal;

using Meta.Web.Configuration;
using Meta;
using Meta.Portal.Tags;


namespace Meta.Portal
{
    public class Exporter
    {
        public static string Interpret(string expression)
        {
             
            DataList t = new DataList(expression);
            return t.Render();
        }
        public static string Parse(string fileText)
        {
            Template t = new Template(fileText);

            return t.Parse(new TagCreater(typeof(DataList)));
        }
        /// <summary>
        /// parse userdefine tag.
        /// </summary>
        /// <param name="interpreter"></param>
        /// <returns></returns>
        public static string Interpret(IInterpreter interpreter)
        {
            return interpreter.Render();
        }
    }
}
