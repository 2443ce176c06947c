/*
 * Describes a list query: a query code naming an entity configuration, paging, a sort clause, an
 * optional date range, and filter conditions held in QeryString. AppedQuery turns an &-separated
 * name=value string into conditions whose values are already written as SQL literal text. It picks
 * the format from the type of the matching property on the entity that EntityConfig finds for
 * QueryCode. QueryCode must therefore be set before the first AppedQuery call. The property list
 * is read once and cached in proInfs, and it is not refreshed if QueryCode changes later.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;

namespace Meta.Web.Common
{
    /// <summary>
    /// ²éÑ¯ÀàÐÍ
    /// </summary>
    public class Query
    {
        private int pageIndex = 1;
        private int pageSize = 20;
        private string sortOrder = " id desc";
        public Query()
        {
        }

        public void AppedQuery(string qstring)
        {
            string[] nameValues = qstring.Split(new char[] { '&' });
            foreach (string nameValue in nameValues)
            {
                if (string.IsNullOrEmpty(nameValue))
                    continue;
                string[] nameValue2 = nameValue.Split(new char[] { '=' });
                // Only pairs that split into exactly two parts are kept, so a=b=c is skipped. An
                // empty value or -1 means no filter for that name. Values are not URL-decoded.
                if (nameValue2.Length == 2 && nameValue2[1] != "" && nameValue2[1] != "-1")
                {

                    string name = nameValue2[0];
                    if (!IsFieldName(name))
                        continue;
                    Type info = GetInfoType(name);

                    if (info == typeof(int))
                    {
                        int intValue;
                        // Only values that parse as integers are added, and they are stored in
                        // parsed form, so 007 is stored as 7.
                        if (int.TryParse(nameValue2[1], out intValue))
                            QeryString.Add(nameValue2[0], intValue.ToString());
                    }
                    else if (info == typeof(bool))
                    {
                        // Any value other than true, in any letter case, becomes 0.
                        if (nameValue2[1].ToLower() == "true")
                            QeryString.Add(nameValue2[0], "1");
                        else
                            QeryString.Add(nameValue2[0], "0");
                    }
                    else if (info == typeof(DateTime))
                    {
                        // A comma-separated pair a,b becomes @ between 'a' and 'b', and any parts
                        // after the second are ignored. A single value becomes one quoted literal.
                        string[] dates = nameValue2[1].Split(new char[] { ',' });
                        if (dates.Length > 1)
                        {
                            QeryString.Add(name, "@ between '" + dates[0].Replace("'", "''") + "' and '" + dates[1].Replace("'", "''") + "'");
                        }
                        else
                        {
                            QeryString.Add(nameValue2[0], "'" + nameValue2[1].Replace("'", "''") + "'");
                        }
                    }
                    else
                    {
                        // Single quotes are doubled so the value stays inside the quoted literal.
                        // Adding the same name twice makes NameValueCollection join the values
                        // with a comma.
                        QeryString.Add(nameValue2[0], "'" + nameValue2[1].Replace("'", "''") + "'");
                    }
                }
            }
        }

        /// <summary>
        /// »ñÈ¡×Ö¶ÎÑ¡ÏîÀàÐÍ£¬Ä¬ÈÏÎª×Ö·û´®
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static bool IsFieldName(string name)
        {
            // Accepts only non-empty names made of letters, digits and underscores; AppedQuery
            // skips any other name.
            if (string.IsNullOrEmpty(name))
                return false;
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                    return false;
            }
            return true;
        }

        private Type GetInfoType(string name)
        {
            if (proInfs == null)
            {
                proInfs = EntityConfig.GetConfig.FindNode(QueryCode).GetAssemblyType().GetProperties();
            }

            // Property names match case-insensitively. A name with no matching property is treated
            // as a string.
            foreach (PropertyInfo prop in proInfs)
            {
                if (prop.Name.ToLower() == name.ToLower())
                {
                    return prop.PropertyType;
                }
            }
            return typeof(string);
        }

        private string code;
        private NameValueCollection queryString;
        public NameValueCollection QeryString
        {
            get
            {
                if (queryString == null)
                    queryString = new NameValueCollection();
                return queryString;
            }
        }

        public string SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value; }
        }

        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        public string QueryCode
        {
            get { return code; }
            set { code = value; }
        }

        #region Date
        private DateTime _startDate;
        private DateTime _endDate;
        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        public bool HasDate
        {
            get
            {
                // DateTime.MinValue is the unset default, so both ends must be assigned for a date
                // range to count.
                return StartDate != DateTime.MinValue && EndDate != DateTime.MinValue;
            }
        }
        #endregion

        PropertyInfo[] proInfs;

        public bool AllowPaging
        {
            get { return pageIndex > 0 && PageSize > 0; }
        }

        public override string ToString()
        {
            // Builds a key such as code-1-20-start-end- id desc, followed by -name:value for each
            // condition. Queries with equal settings and the same conditions in the same order
            // therefore give the same text.
            string qstring = "";
            foreach (string name in QeryString.Keys)
            {
                qstring += "-" + name + ":" + QeryString[name];
            }
            return string.Format("{0}-{1}-{2}-{3}-{4}-{5}{6}", this.QueryCode, this.PageIndex, this.PageSize,
                this.StartDate, this.EndDate, this.SortOrder, qstring);
        }
    }
}
