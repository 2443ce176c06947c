/*
 * Defines the abstract data-access contract for enumerations, custom attribute fields, smilies and
 * generic objects, and holds one shared concrete instance of it. The static constructor resolves
 * that instance once, first from MCache and otherwise from ProviderManager, both keyed by
 * DataProviderName. Callers such as Smilies reach the abstract methods through Instance().
 * PopulateAttributesFromIDataReader is the only concrete helper; it turns a data row into an
 * _Attributes object.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Collections.Generic;
using Meta.Web.Configuration;
using Meta;
using Meta.Web.Security; 

namespace Meta.Web.Common
{
	public abstract class CommonDataProvider
	{
		public static readonly string DataProviderName;
		private static CommonDataProvider  _defaultInstance = null;

		static CommonDataProvider()
		{
			// Must be assigned before CreateDefaultProvider runs, because both the cache lookup
			// and the provider lookup key on this name.
			DataProviderName = "CommonDataProvider";
            CreateDefaultProvider();
		}

		/// <summary>
		/// Returns the instance resolved in the static constructor. Because both lookups cast with
		/// as, this is null when neither the cache nor ProviderManager yields a CommonDataProvider.
		/// </summary>
		public static CommonDataProvider Instance()
		{
			return _defaultInstance ;
		}

		private static void CreateDefaultProvider()
		{
            _defaultInstance = MCache.Get(DataProviderName) as CommonDataProvider;
            if (_defaultInstance == null)
            {
                // Only reached on a cache miss; the result is stored back in MCache under the same
                // name so a later lookup finds it there.
                _defaultInstance = ProviderManager.Instance(DataProviderName) as CommonDataProvider;
                MCache.Max(DataProviderName, _defaultInstance);
            }
		}


        public abstract int EnumItemAccess(EnumItem item, ObjectAction action);
        public abstract EnumItem GetEnumItem(int id);
        public abstract EnumItem GetEnumItem(string code);
        public abstract List<EnumItem> GetEnumChilds(int parentId);
        public abstract List<EnumItem> GetEnumChilds(string parentCode);

		public abstract List<EnumItem> GetEnums(string typeCode);
		public abstract List<EnumItem> GetEnums(int typeId);

		public abstract int EnumTypeAccess(EnumType type,ObjectAction action);
		public abstract EnumType GetEnumType(string code);
        public abstract List<EnumType> GetEnumTypes();


        public abstract List<_AttributeItem> GetFields(int sortId);
        public abstract _AttributeItem GetField(int fieldId);
        public abstract void FieldAccess(_AttributeItem field, ObjectAction action);

        public abstract _Attributes GetAttributes(Guid contentid);
        public abstract void AttributAccess(_Attributes atts, ObjectAction action);
        public abstract string[] GetTableFields();



        public _Attributes PopulateAttributesFromIDataReader(IDataReader dr)
        {
            _Attributes atts = new _Attributes();
            atts.ContentId = (Guid)dr["ContentId"];
            atts.SortId = (int)dr["sortid"];
            List<_AttributeItem> fields = _CustomAttributes.GetFields(atts.SortId,false);
            atts.Fields = fields;
            // Each configured field names a column in the reader. A missing column, a DBNull value
            // or a non-string value throws on the cast, and the catch stores an empty string
            // instead, so every field in atts.Fields ends up with a value.
            foreach (_AttributeItem item in fields)
            {try {
                atts[item.AttributeField] = (string)dr[item.AttributeField];
                }
                catch
                {
                    atts[item.AttributeField] = "";
                }
            }
            return atts;
        }

        public abstract List<Smiley> GetSmilies();

        public abstract void CUD(object o, string code, Type type, ObjectAction action);


        public abstract ObjectSet GetList(  Query query );

        
        public abstract object GetObj(int id, string code, Type type);
    }
}
