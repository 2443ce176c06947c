/*
 * Provides static entry points that render a text expression through a DataList, parse template
 * text with a TagCreater built for DataList, or render any IInterpreter directly.
 */
using Meta.Generating.Tags;
namespace Meta.Generating
{
    public class Exporter
    {
        public static string Interpret(string expression)
        {
            DataList list = new DataList(expression);
            return list.Render();
        }
        public static string Parse(string fileText)
        {
            Meta.Generating.Template template = new Template(fileText);
            return template.Parse(new Meta.Generating.Tags.TagCreater(typeof(DataList)));
        }
        public static string Interpret(IInterpreter interpreter)
        {
            return interpreter.Render();
        }
    }
}
