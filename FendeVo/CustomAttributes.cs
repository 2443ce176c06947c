/*
 * Reads and writes custom field definitions per channel and attribute values per content item,
 * with a cache in front of the CMS data provider. Field lists are cached per channel. The
 * inheriting lookup climbs the parent chain until it reaches a channel that defines fields.
 * Creating a field picks a free data-table column through GetDataField, and writes clear the
 * matching cache entries.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;

using Meta.Web;
using Meta;


using Meta.Web.Common;
using Meta.Portal.Channels;

namespace FendeVo
{
    public class CustomAttributes
    {
        /// <summary>
        /// With own set to true, only the channel's own list is returned. Otherwise, while the list
        /// is empty, each parent is tried in turn. For example, channel 7 with no fields under
        /// parent 3 with two fields yields parent 3's two fields, cached under "fields-7-False".
        /// </summary>
        public static List<AttributeItem> GetFields(int channelId,bool own)
        {
            string cachekey = string.Format("fields-{0}-{1}", channelId, own);
            List<AttributeItem> attrs = MCache.Get(cachekey) as List<AttributeItem>;
            if (attrs == null)
            {
                attrs = GetFields(channelId);
                if (own)
                {
                    // This return and the missing-channel return below skip the Insert, so those
                    // results are cached only under the single-id key.
                    return attrs;
                }
                Channel c = ChannelManager.GetChannel(channelId);
                if (c == null)
                {
                    return attrs;
                }

                while (attrs.Count == 0 && c.ParentId > -1)
                {
                    attrs = GetFields(c.ParentId);
                    c = ChannelManager.GetChannel(c.ParentId);
                    if(c==null)
                    {
                        break;
                    }
                }
                MCache.Insert(cachekey, attrs);
            }


            if (attrs == null)
            {
                // A null list that still reaches this point is replaced by an empty list before
                // returning.
                attrs = new List<AttributeItem>();

            }
            return attrs;
        }

        public static List<AttributeItem> GetFields(int channelId)
        {
            // Holds the channel's own field definitions, with no inheritance, cached under
            // "fields-{id}".
            string cachekey = string.Format("fields-{0}", channelId);
            List<AttributeItem> attrs = MCache.Get(cachekey) as List<AttributeItem>;
            if (attrs == null)
            {
                attrs = CMSDataProvider.Instance().GetFields(channelId);
                MCache.Insert(cachekey, attrs);
            }


            return attrs;
        }

        public static AttributeItem GetField(int fieldId)
        {
            return CMSDataProvider.Instance().GetField(fieldId);
        }

        public static void FieldAccess(AttributeItem field, ObjectAction action)
        {
            if (action == ObjectAction.Create)
            {
                // A new field gets its storage column before the provider call, and field.SortId
                // is the id passed to GetDataField.
                field.AttributeField = GetDataField(field.SortId);
            }

            CMSDataProvider.Instance().FieldAccess(field, action);
            MCache.RemoveByPattern("fields.");
        }

        /// <summary>
        /// 获取未使用的字段
        /// </summary>
        /// <param name="sortId"></param>
        /// <returns></returns>
        public static string  GetDataField(int sortId)
        {
            // Compares the inherited field list for sortId with the data table's column names and
            // returns the first column that no field claims. ContentId and SortId are skipped in
            // any letter case. For example, columns ContentId, SortId, F1 and F2 with one field on
            // F1 give F2. The claim test matches names exactly, case included, and the method
            // throws when every column is taken.
            List<AttributeItem> items = GetFields(sortId, false);
            string[] collections = CMSDataProvider.Instance().GetTableFields();

            foreach (string f in collections)
            {
                string s = f.ToLower();
                if (s == "contentid" || s == "sortid")
                {
                    continue;
                }
                bool isused = true;
                foreach (AttributeItem item in items)
                {
                    if (item.AttributeField == f)
                    {
                        isused = false;
                        break;
                    }

                }

                if (isused)
                {
                    return f;
                }
            }

            throw new Exception("No Available Field");
        }

        public static Attributes GetAttributes(Guid contentId)
        {
            // Cached per content item under "attributes-{guid}".
            string cachekey = string.Format("attributes-{0}", contentId);
            Attributes attrs = MCache.Get(cachekey) as Attributes;
            if (attrs == null)
            {
                attrs = CMSDataProvider.Instance().GetAttributes(contentId);
                MCache.Insert(cachekey, attrs);
            }
            return attrs;
        }

        public static void AttributAccess(Attributes atts, ObjectAction action)
        {
            // The cache is cleared first, so even an empty set, which skips the provider, drops
            // the cached attribute values.
            MCache.RemoveByPattern("attributes.");



            if (atts.Count == 0)
            {       
                return;
            }
            CMSDataProvider.Instance().AttributAccess(atts, action);


        }
    }


    

}
