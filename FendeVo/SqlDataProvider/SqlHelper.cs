/*
 * Static helpers that build pieces of SQL text for the content provider. They produce a table name
 * from a content type code, the registered CLR type for that code, a quote-escaped literal, and an
 * ORDER BY clause from a SortOrder. They share no state, and callers concatenate their results
 * into queries.
 */
using System;
using System.Collections.Generic;

using Meta.Data;
using Meta.Data.CBO;
using FendeVo;
using FendeVo.Configuration;
using Meta.Web.Common;
using Meta.Web;
using Meta;
using Meta.Common;
using System.Data.SqlClient;
using SortOrder = Meta.Web.Common.SortOrder;
using SortOrderFlags = Meta.Web.Common.SortOrderFlags;

namespace FendeVo.SqlDataProvider
{
    class SqlHelper
    {
        #region TypeManagement

        public static string GetTableName(string type)
        {
            // Example: type "news" gives "cms_news"; nothing checks that such a content type
            // exists.
            return "cms_" + type;
        }
        public static Type GetType(string type)
        {
            // Looks the content type up by its code in the current content configuration and
            // returns the type it maps to.
            ContentType ct = ContentConfiguration.Current.Items[type];
            return ct.Type;
        }
        #endregion

        public static string EscapeString(string value)
        {
            // Doubles every single quote for use inside a '...' literal, e.g. O'Neil becomes
            // O''Neil; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        public static string GetSqlOrder(SortOrder sortOrder)
        {
            List<string> arg = new List<string>();

            // With no flag set, the sort defaults to newest first.
            if (!sortOrder.HasFlags)
            {
                sortOrder.OrderSortFlags = SortOrderFlags.CreatedDateDesc;
            }
            // Only one flag column is added; a flag value not listed here adds nothing, leaving
            // just the extra properties.
            switch (sortOrder.OrderSortFlags)
            {
                case SortOrderFlags.CreatedDate:
                    arg.Add("dateline");
                    break;
                case SortOrderFlags.CreatedDateDesc:
                    arg.Add("dateline desc ");
                    break;
                case SortOrderFlags.SortOrder:
                    arg.Add("sortOrder desc ");
                    break;
                case SortOrderFlags.TotalView:
                    arg.Add("TotalView ");
                    break;
                case SortOrderFlags.TotalViewDesc:
                    arg.Add("TotalView desc ");
                    break;
            }

            foreach (var item in sortOrder.Properties)
            {
                arg.Add(item);
            }


            // Example: CreatedDateDesc plus property "id" gives " order by dateline desc  , id".
            // With nothing collected the result is an empty string, so callers can append it
            // unconditionally.
            if (arg.Count == 0)
                return "";
            else
            {
                string order = String.Join(" , ", arg.ToArray());
                order = " order by " + order;

                return order;
            }
        }
    }

    
}
