/*
 * Gathers the parts of a list query: a target given either as a type or as an entity code, a flat
 * list of QueryItem conditions, sort fields and paging values. Conditions come from the AddParam
 * overloads or from parsing text in AppedQuery. GetQueryString joins their ToExpression output,
 * where each item after the first adds its own and/or connector because every item shares the
 * items list as its parent. SelectSql is only a stored value.
 */
using System.Text.RegularExpressions;
using System;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace Meta.Data
{
    /// <summary>
    /// 查询对象类
    /// </summary>
    public class Query
    {
        private Type _type;
        private string _code;
        /// <summary>
        /// True when built from an entity code and false when built from a type; only one of _type
        /// and _code is set.
        /// </summary>
        private bool entityMode;
        /// <summary>
        /// Matches an optional leading connector word, then a name, an operator and a value, each a
        /// run of non-space characters. AppedQuery pads the operators with spaces first so that
        /// these groups split on them.
        /// </summary>
        private static readonly Regex expRegex = new Regex(@"(^|(?<lj>[^\s]+)\s+?)(?<name>[^\s]+)\s*?(?<com>[^\s]+)\s*?(?<val>[^\s]+)\s*?",
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
        private int pageSize = 20;
        private int pageIndex;
        QueryStyle style;
        List<QueryItem> items = new List<QueryItem>();
        List<SortItem> sorting = new List<SortItem>();
        private string selectSql;

        /// <summary>
        /// 此查询的数据类型
        /// </summary>
        /// <param name="type"></param>
        public Query(Type type)
        {
            _type = type;
            entityMode = false;
        }
        /// <summary>
        /// 称呼此查询的数据配置代码
        /// </summary>
        /// <param name="code"></param>
        public Query(string code)
        {
            _code = code;
            entityMode = true;
        }

        /// <summary>
        /// 清除非法Sql字段
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static string CleanSqlString(string sql)
        {
            if (string.IsNullOrEmpty(sql))
                return "";
            // Steps in order: '*' becomes the LIKE wildcard '%', markup is removed by
            // StringHelper.ClearHtml, comment marks, semicolons and both quote characters become
            // spaces, and runs of spaces shrink to one. Null or empty input gives "" rather than
            // null.
            sql = sql.Replace("*", "%");
            sql = StringHelper.ClearHtml(sql);
            sql = Regex.Replace(sql,
                "--|;|\'|\"",
                " ",
                RegexOptions.Multiline | RegexOptions.Compiled);
            sql = Regex.Replace(sql,
              " {1,}",
                " ",
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
            return sql;
        }


        #region Methon

        /// <summary>
        /// 从字符串添加条件
        /// </summary>
        /// <param name="qstring"></param>
        public void AppedQuery(string qstring)
        {
            // The two-character operators are listed first so that ">=" is not split into ">" and
            // "=". Example: "id=3 or name='x'" becomes "id = 3 or name = 'x'" and gives two
            // conditions: id = 3 with And, and name = 'x' with Or.
            string qs = Regex.Replace(qstring, "(>=|<=|<>|=|>|<)", " $1 ");
            Match m = expRegex.Match(qs);
            while (m.Success)
            {
                // The connector group is empty for the first condition, so it defaults to And;
                // only the word or, in any case, selects Or.
                AddParam(m.Groups["name"].Value, m.Groups["val"].Value, m.Groups["com"].Value, string.Equals(m.Groups["lj"].Value, "or", StringComparison.OrdinalIgnoreCase) ? LogicalOperator.Or : LogicalOperator.And);
                m = m.NextMatch();
            }
        }
        /// <summary>
        ///  增加一个查询条件，条件用and
        /// </summary>
        /// <param name="field"></param>
        /// <param name="v"></param>
        public void AddParam(string field, object v){
            // The text of v is used as it stands, without quotes.
            AddParam(field, v.ToString(), false);
        }

        /// <summary>
        /// 增加一个查询条件，条件用and字符串自动转换，数值不自动转。
        /// </summary>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <param name="strv"></param>
        public void AddParam(string field, string value, bool strv)
        {
            // With strv set, the value is quoted and inner quotes are doubled, so O'Brien becomes
            // 'O''Brien'; a null value becomes ''.
            if(strv) value = "'"+(value ?? "").Replace("'", "''")+"'";
            AddParam(field, value, "=", LogicalOperator.And);
        }

        /// <summary>
        /// 增加一个and查询条件，比较方式自定义(如 in, like, >=)
        /// </summary>
        public void AddParam(string field, string value, string compare)
        {
            AddParam(field, value, compare, LogicalOperator.And);
        }

        /// <summary>
        /// 增加一个查询条件，自定义方式
        /// </summary>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <param name="compare"></param>
        /// <param name="logical"></param>
        public void AddParam(string field, string value, string compare, LogicalOperator logical)
        {
            // The item gets the items list as its parent so that ToExpression can tell from its
            // position whether to add an and/or prefix.
            QueryItem c = new QueryItem(field, items);
            c.Logical = logical;
            c.Compare = compare;
            c.Value = value;
            items.Add(c);
        }
        /// <summary>
        /// 加入一个新的查询条件
        /// </summary>
        /// <param name="query"></param>
        public void AddParam(QueryItem query)
        {
            // Re-parenting matters because ToExpression reads the item's index in _parent to
            // decide on a connector.
            query._parent = items;
            items.Add(query);
        }

        public string GetQueryString()
        {
            string str="";
            foreach (QueryItem item in items) {
                // Items are joined with no separator, since every item after the first already
                // begins with " and " or " or ". Example: id/=/3 followed by name/=/'x' with Or
                // gives "id = 3 or name = 'x'".
                str += item.ToExpression();
            }
            return str;
        }


        #endregion
        #region Sorting

        public void AddSort(string field, bool desc)
        {
            sorting.Add(new SortItem(field, desc));
        }

        public void AddSort(string field)
        {
            sorting.Add(new SortItem(field));
        }

        protected string[] GetSortArray()
        {
            string[] ss = new string[sorting.Count];
            for (int i = 0; i < sorting.Count; i++)
            {
                ss[i] = sorting[i].ToExpression();
            }
            return ss;
        }

        /// <summary>
        /// 得到排序字符串
        /// </summary>
        public string SortOrder
        {
            get
            {
                // Gives an empty string when no sort items were added.
                return string.Join(",",GetSortArray());
            }
        }

        /// <summary>
        /// 是否存在排序
        /// </summary>
        public bool HasOrder
        {
            get
            {
                return sorting.Count > 0;
            }
        }

        #endregion

        #region Info

        /// <summary>
        /// 查询样式
        /// </summary>
        public QueryStyle Style
        {
            get { return style; }
            set { style = value; }
        }

        public string EentityCode
        {
            get { return _code; }
        }

        /// <summary>
        /// 实体查询模式
        /// </summary>
        public bool EentityMode
        {
            get { return entityMode; }
        }

        /// <summary>
        /// 每页查询数量
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }
        /// <summary>
        /// 当前查询页面
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }
        /// <summary>
        /// 查询对象类型
        /// </summary>
        public Type QbjType
        {
            get { return _type; }
        }
        /// <summary>
        /// 是否分页查询
        /// </summary>
        public bool AllowPaging
        {
            // PageIndex starts at 0, so paging stays off until it is set above zero; PageSize
            // starts at 20.
            get { return pageIndex > 0 && PageSize > 0; }
        }
        /// <summary>
        /// 最近一次查询生成的语句
        /// </summary>
        public string SelectSql
        {
            get { return selectSql; }
            set { selectSql = value; }
        }

        #endregion
    }
}
