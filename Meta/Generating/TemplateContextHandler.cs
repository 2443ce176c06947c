/*
 * Holds one shared handler, fetched once by the static constructor from Assemblies.GetAssemblie
 * under the name TemplateContextHandler; subclasses return the text for a context key with its
 * attributes.
 */
using Meta.Generating.Tags;

namespace Meta.Generating
{
    public abstract class TemplateContextHandler
    {
        public static readonly string HandlerName = "TemplateContextHandler";
        private static TemplateContextHandler _defaultInstance = null;

        static TemplateContextHandler()
        {
            CreateDefaultHandler();
        }

        public static TemplateContextHandler Instance()
        {
            return _defaultInstance;
        }       

        private static void CreateDefaultHandler()
        {
            if (_defaultInstance == null)
            {
                // A result of any other type leaves Instance returning null.
                _defaultInstance = Assemblies.GetAssemblie(HandlerName) as TemplateContextHandler;
            }
        }

        public abstract string GetContextItem(string key, Attributes param);
    }
}
