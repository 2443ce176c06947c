/*
 * Holds the name, type text and length of a database field, with a fallback for non-positive
 * lengths.
 */
namespace Meta.Data
{
    public class DbFieldInfo
    {
        public string DataType
        {
            get { return datatype; }
            set { datatype = value; }
        }

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        public int Length
        {
            get { return length; }
            set
            {
                // Zero or negative values store 50, so Length = 0 reads back 50; until the setter
                // runs, length stays 0.
                if (value > 0)
                {
                    length = value;
                }
                else
                {
                    length = 50;
                }
            }
        }

        private string fieldName;

        private int length;

        private string datatype;


    }
}
