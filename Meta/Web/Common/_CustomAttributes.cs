/*
 * Looks up and changes custom field definitions and per-content attribute values through
 * CommonDataProvider, caching results in MCache. Field lists are cached per sort under
 * "fields-{sortId}". Lists that may be inherited from ancestor sorts are cached under
 * "fields-{sortId}-{own}". The write methods clear the matching cache entries so that later reads
 * reload from the provider.
 */
using System;
using System.Collections.Generic;

namespace Meta.Web.Common
{
    public class _CustomAttributes
    {
        public static List<_AttributeItem> GetFields(int sortId, bool own)
        {
            // With own set, the sort's own list is returned before the combined key is filled, so
            // only the plain per-sort entry gets cached.
            string cacheKey = string.Format("fields-{0}-{1}", sortId, own);
            List<_AttributeItem> fields = MCache.Get(cacheKey) as List<_AttributeItem>;
            if (fields == null)
            {
                fields = GetFields(sortId);
                if (own)
                    return fields;

                EnumItem node = Enumerations.GetEnumItem(sortId);
                if (node == null)
                    return fields;
                // Walks up the parents until a sort with fields is found. For example, if sort 7
                // has no fields and its parent 3 has two, sort 7 receives sort 3's two fields,
                // cached under "fields-7-False". A parent of -1 or less ends the walk.
                while (fields.Count == 0 && node != null && node.Parent > -1)
                {
                    fields = GetFields(node.Parent);
                    node = Enumerations.GetEnumItem(node.Parent);
                }
                MCache.Insert(cacheKey, fields);
            }
            if (fields == null)
                fields = new List<_AttributeItem>();
            return fields;
        }

        public static List<_AttributeItem> GetFields(int sortId)
        {
            string cacheKey = string.Format("fields-{0}", sortId);
            List<_AttributeItem> fields = MCache.Get(cacheKey) as List<_AttributeItem>;
            if (fields == null)
            {
                fields = CommonDataProvider.Instance().GetFields(sortId);
                MCache.Insert(cacheKey, fields);
            }
            return fields;
        }

        public static _AttributeItem GetField(int fieldId)
        {
            return CommonDataProvider.Instance().GetField(fieldId);
        }

        public static void FieldAccess(_AttributeItem field, ObjectAction action)
        {
            // The pattern matches "fields-7", "fields-7-True" and "fields-7-False" but not
            // "fields-70". Clearing before GetDataField makes it read fresh lists, and clearing
            // again after the write drops anything reloaded in between.
            MCache.RemoveByPattern(string.Format("^fields-{0}(-|$)", field.SortId));
            if (action == ObjectAction.Create)
                field.AttributeField = GetDataField(field.SortId);

            CommonDataProvider.Instance().FieldAccess(field, action);
            MCache.RemoveByPattern(string.Format("^fields-{0}(-|$)", field.SortId));
        }


        public static string GetDataField(int sortId)
        {
            List<_AttributeItem> attItems = GetFields(sortId, false);
            string[] fields = CommonDataProvider.Instance().GetTableFields();
            // Returns the first table column not already used by the sort's fields, inherited ones
            // included, skipping contentid and sortid in any letter case. Throws when every column
            // is taken.
            foreach (string field in fields)
            {
                string lowField = field.ToLower();
                if (lowField == "contentid" || lowField == "sortid")
                    continue;
                bool exist = true;
                foreach (_AttributeItem item in attItems)
                {
                    if (item.AttributeField == field)
                    {
                        exist = false;
                        break;
                    }
                }
                if (exist)
                    return field;
            }
            throw new Exception("No Available Field");
 
        }

        /// <summary>
        /// ªÒ»°“ª∏ˆ ˝æ›µƒ◊‘∂®“ÂŒƒµµ
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public static _Attributes GetAttributes(Guid contentId)
        {
            string cacheKey = string.Format("attributes-{0}", contentId);
            _Attributes atts = MCache.Get(cacheKey) as _Attributes;
            if (atts == null)
            {
                atts = CommonDataProvider.Instance().GetAttributes(contentId);
                MCache.Insert(cacheKey, atts);
            }
            return atts;
        }

        public static void AttributAccess(_Attributes atts, ObjectAction action)
        {
            // The cache entry is dropped before the empty check, so even an empty collection
            // clears the cached values while writing nothing.
            MCache.Remove("attributes-" + atts.ContentId);
            if (atts.Count == 0)
                return;

            CommonDataProvider.Instance().AttributAccess(atts, action);
        }
    }
}
