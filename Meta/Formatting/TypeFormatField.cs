/*
 * Splits one format field body, such as Title,l='20' n='none', into a trimmed name and its
 * key='value' parameters, which TypeFormatting reads when filling in the field.
 */
using Meta.Generating.Tags;

namespace Meta.Formatting
{
    /// <summary>
    /// 格式中的一个字段 {Name,key='value' ...}: 字段名和参数
    /// </summary>
    public class TypeFormatField
    {
        private string name;
        private Attributes parameters;

        public TypeFormatField(string field)
        {
            // Only the first comma separates name from parameters. With no comma the parameters
            // are empty, and GetString returns empty text for every key.
            int i = field.IndexOf(',');
            name = (i < 0 ? field : field.Substring(0, i)).Trim();
            parameters = new Attributes(i < 0 ? "" : field.Substring(i + 1));
        }

        public string Name
        {
            get { return name; }
        }

        public Attributes Parameters
        {
            get { return parameters; }
        }

        public string GetString(string key)
        {
            return parameters.GetString(key);
        }
    }
}
