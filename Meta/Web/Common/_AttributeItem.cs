/*
 * Holds one custom field definition as plain get/set properties with no validation. It records the
 * field's id, the sort it belongs to, the data column it is stored in, its name, its input type
 * and its select type.
 */
namespace Meta.Web.Common
{
    public class _AttributeItem
    {

        private int attributeid;

        /// <summary>
        /// Id
        /// </summary>
        public int AttributeId
        {
            get { return attributeid; }
            set { attributeid = value; }
        }
        private int sortid;
        /// <summary>
        /// ¿ý±ðId
        /// </summary>
        public int SortId
        {
            get { return sortid; }
            set { sortid = value; }
        }
        /// <summary>
        /// A table column name. _CustomAttributes.GetDataField assigns it on creation and compares
        /// it case-sensitively with the column names.
        /// </summary>
        private string attributefield;
        /// <summary>
        /// ×Ö¶ÎÃû
        /// </summary>
        public string AttributeField
        {
            get { return attributefield; }
            set { attributefield = value; }
        }
        private string attributename;
        /// <summary>
        /// ÒýÓÃÃû³Æ
        /// </summary>
        public string AttributeName
        {
            get { return attributename; }
            set { attributename = value; }
        }
        private InputType inputtype;
        /// <summary>
        /// ÀàÐÍ
        /// </summary>
        public InputType InputType
        {
            get { return inputtype; }
            set { inputtype = value; }
        }
        private string selecttype;
        /// <summary>
        /// Ñ¡ÏîÀàÐÍ
        /// </summary>
        public string SelectType
        {
            get { return selecttype; }
            set { selecttype = value; }
        }
    }
}
