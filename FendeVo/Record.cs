/*
 * Two plain data holders with get and set properties and no logic: AttributeItem describes one
 * custom field definition and Record describes one keyword entry.
 */
using System;
using InputType = Meta.Web.Common.InputType;
using RecordType = Meta.Web.UI.RecordType;

namespace FendeVo
{
    public class AttributeItem
    { 
        int attributeid;
            
        public int AttributeId
        {
            get { return attributeid; }
            set { attributeid = value; }
        }
        /// <summary>
        /// CustomAttributes.FieldAccess passes this value to GetDataField as the channel id whose
        /// field list is checked.
        /// </summary>
        int sortid;
            
        public int SortId
        {
            get { return sortid; }
            set { sortid = value; }
        }
        /// <summary>
        /// Name of the data-table column that holds this field's values. FieldAccess fills it from
        /// GetDataField when a field is created, and GetDataField compares it with the column
        /// names.
        /// </summary>
        string attributefield;
            
        public string AttributeField
        {
            get { return attributefield; }
            set { attributefield = value; }
        }
        string attributename;
            
        public string AttributeName
        {
            get { return attributename; }
            set { attributename = value; }
        }
        /// <summary>
        /// InputType and RecordType are the aliases from the top of the file, resolving to
        /// Meta.Web.Common and Meta.Web.UI.
        /// </summary>
        InputType inputtype;
        public InputType InputType
        {
            get { return inputtype; }
            set { inputtype = value; }
        }
        string selecttype;
        public string SelectType
        {
            get { return selecttype; }
            set { selecttype = value; }
        }
    }

   


    public class Record
    {
        int recordid;
            
        public int RecordId
        {
            get { return recordid; }
            set { recordid = value; }
        }
        string keyword;
            
        public string KeyWord
        {
            get { return keyword; }
            set { keyword = value; }
        }
        int hotorder;
            
        public int HotOrder
        {
            get { return hotorder; }
            set { hotorder = value; }
        }
        RecordType type;
        public RecordType Type
        {
            get { return type; }
            set { type = value; }
        }
    }

   
    

       
     
        
        
}
