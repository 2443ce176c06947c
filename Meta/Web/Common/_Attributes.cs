/*
 * A dictionary of attribute values for one content record, keyed by field name. The indexer first
 * looks the name up directly. If that finds nothing, it maps the name case-insensitively through
 * the field definitions for SortId, loaded once from the data provider, to the stored field key.
 * The typed getters fall back to -1, an empty string or the current time when a value is missing
 * or cannot be parsed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Meta.Web.Common
{
    public class _Attributes : HybridDictionary
    {
        private Guid contentid;
        private int sortId;

        public Guid ContentId
        {
            get { return contentid; }
            set { contentid = value; }
        }

        public int SortId
        {
            get { return sortId; }
            set { sortId = value; }
        }

        List<_AttributeItem> fields;
        public List<_AttributeItem> Fields
        {
            get {
                // Loaded on first use from SortId and then kept, so set SortId before the first
                // read; later changes to SortId do not reload the list.
                if (fields == null)
                {
                    fields = CommonDataProvider.Instance().GetFields(this.sortId);
                }
                return fields;
            }
            set { fields = value; }
        }

        public object this[string name]
        {
            get
            {
                object val = base[name];
                if (val == null)
                {
                    if (Fields!=null)
                    {
                        foreach (_AttributeItem field in Fields)
                        {
                            // The comparison ignores case; if more than one field matches, the
                            // value from the last match is kept.
                            if (field.AttributeName.ToLower() == name.ToLower())
                            {
                                val = base[field.AttributeField];
                            }
                        }
                    }
                }
                return val;
            }
            set
            {
                // Setting always writes under the given name, never under the mapped field.
                base[name] = value;
            }
        }


        public int GetInt(string name)
        {
            try
            {
                return int.Parse(this[name].ToString());
            }
            catch
            {
                return -1;
            }
        }

        public string GetString(string name)
        {
            try
            {
                return this[name].ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        public DateTime GetDateTime(string name)
        {
            try
            {
                return DateTime.Parse(this[name].ToString());
            }
            catch
            {
                return DateTime.Now;
            }
        }

    }
}
