/*
 * Describes an enumeration type by code, name and description; Enumerations caches it, and
 * EnumTypeAccess returns -1 instead of writing it when System is set.
 */
namespace Meta.Web.Common
{
    public class EnumType
    {

        private string code;
        private string name;
        private string description;
        private bool system;

        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public bool System
        {
            get { return system; }
            set { system = value; }
        }

        public string HtmlText
        {
            get
            {
                // Same red-font marking as EnumItem.HtmlText, but built from the name rather than
                // the text.
                if (this.system)
                {
                    return "<font color='red'>" + this.name + "</font>";
                }
                return this.name;
            }
        }

    }
}
