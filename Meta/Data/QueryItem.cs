/*
 * A single condition that renders itself as SQL text and may hold child conditions, which are
 * rendered inside parentheses. Only items after the first in their parent list get an and/or
 * prefix, so _parent must be set before ToExpression runs.
 */
using System;
using Meta.Data;
using System.Collections.Generic;

namespace Meta.Data
{
    /// <summary>
    /// 查询项目
    /// </summary>
    public class QueryItem
    {
        /// <summary>
        /// Set by the internal constructor, by Addto or by Query.AddParam. The parameterless
        /// constructor leaves it null, so Addto must run before ToExpression.
        /// </summary>
        internal List<QueryItem> _parent;

        private LogicalOperator _logical;
        private List<QueryItem> items = new List<QueryItem>();
        private string _field;
        private string _compare = "=";
        private string _value = "";

        /// <summary>
        /// 对比值
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// 与值前的连接符
        /// </summary>
        public LogicalOperator Logical
        {
            get { return _logical; }
            set { _logical = value; }
        }

        /// <summary>
        /// 比较方式
        /// </summary>
        public string Compare
        {
            get { return _compare; }
            set { _compare = value; }
        }

        public string Field
        {
            get { return _field; }
            set { _field = value; }
        }

        

        internal QueryItem(string field, List<QueryItem> parent)
        {
            this._field = field;
            this._parent = parent;
        }

        public QueryItem()
        {
        }

        public void Addto(List<QueryItem> list)
        {
            _parent = list;
            list.Add(this);
        }

        public void Add(QueryItem item)
        {
            item.Addto(items);
        }

        /// <summary>
        /// 生成表达式
        /// </summary>
        /// <returns></returns>
        public string ToExpression()
        {
            string t = Compare;
            // IndexOf returns -1 when absent, so the sum is below zero when at most one of the
            // three characters appears, and only at position 0. Example: "=", ">" and "like"
            // become " = ", " > " and " like ", while ">=", "<=" and "<>" give sums of 0 and stay
            // unspaced.
            if (t.IndexOf("=") + t.IndexOf(">") + t.IndexOf("<") < 0)
            {
                t = " " + t + " ";
            }
            string result = _field + t + this.Value;
            if (items.Count > 0)
            {
                foreach (QueryItem item in items)
                {
                    // Only the first child gets its connector from here. Later children add their
                    // own in their ToExpression, because Addto made items their parent.
                    result += (items.IndexOf(item) == 0 ? (item.Logical == LogicalOperator.And ? " and " : " or ") : "") + item.ToExpression();
                }
                // The item's own condition is wrapped together with its children, for example "(a
                // = 1 and b = 2)".
                result = "(" + result + ")";
            }
            if (_parent.IndexOf(this) > 0)
            {
                if (this.Logical == LogicalOperator.And)
                {
                    result = " and " + result;
                }
                else
                {
                    result = " or " + result;
                }
            }
            return result;
        }

        public override string ToString()
        {
            // Gives the bare condition, with no children and no connector.
            string t = Compare;
            if (t.IndexOf("=") + t.IndexOf(">") + t.IndexOf("<") < 0)
            {
                t = " " + t + " ";
            }
            return _field + t + this.Value;
        }


    }

}
