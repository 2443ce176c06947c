/*
 * Holds one enumeration entry as loaded by the data provider: its numeric id, code, display text,
 * parent id, owning type code and a system flag, with HtmlText and Name as read-only views of the
 * text.
 */
namespace Meta.Web.Common
{
    public class EnumItem
    {

        private int id;
        private string code;
        private string text;
        private int parent;
        private string enumType;
        private bool system;


        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        public string Code
        {
            get { return code; }
            set { code = value; }
        }
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Id of the parent entry; -1 marks a root, which is where GetParentList in Enumerations
        /// stops climbing.
        /// </summary>
        public int Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public string EnumType
        {
            get { return enumType; }
            set { enumType = value; }
        }

        public bool System
        {
            get { return system; }
            set { system = value; }
        }

        public string HtmlText
        {
            get {
                // System entries are shown in red, e.g. Text "A" gives <font color='red'>A</font>;
                // other entries return the text unchanged.
                if (this.System)
                {
                    return "<font color='red'>" + this.Text + "</font>";
                }
                return this.text;
            }
        }

        public string Name
        {
            get { return this.text; }
        }

    }
}
