/*
 * Background task that sets one field to a new value on a list of contents and saves each one.
 * Target walks the list, optionally keeps only items whose current field text matches a regular
 * expression, builds the new value from a template that may refer to the item's own fields, and
 * converts it to the property's type or stores it in the item's extend row. Each item is then
 * updated through Accessor, and Progress reports the subject being processed.
 */
using System;
using System.Collections.Generic;
using Meta.Tasking;
using System.Reflection;
using Meta.Data;
using System.Text.RegularExpressions;
using Meta.Diagnostics;
using Meta.Formatting;
namespace Meta.Contents
{
    /// <summary>
    /// 修改任务 异步执行
    /// </summary>
    public class TaskChangeContentField:IAsyncTask
    {
        /// <summary>
        /// Each element must be a Content, since the foreach in Target casts every entry.
        /// </summary>
        List<object> contents;
        string field;
        string value;
        string reg;
        string progress = "";
        public TaskChangeContentField(List<object> cts, string f, string r, string v)
        {
            contents = cts;
            field = f;
            reg = r;
            value = v;
        }
        #region IAsyncTask 成员

        public string Progress()
        {
            return progress;
        }

        public void Target()
        {
            foreach (Content item in contents)
            {
                progress ="更新"+ item.Subject;
                try
                {
                    // Lookup ignores case, so "hits" and "Hits" find the same public property;
                    // when none exists the value goes to the extend row instead.
                    PropertyInfo pi = item.GetType().GetProperty(field,
              BindingFlags.IgnoreCase | BindingFlags.Instance
              | BindingFlags.Public | BindingFlags.SetProperty);

                    #region 正则匹配
                    if (!string.IsNullOrEmpty(reg))
                    {
                        // Reads the field's current value as text by formatting the placeholder
                        // "{field}" against the item.
                        string str = Meta.Formatting.TypeFormatting.Format(item, "{" + field + "}");
                        bool isOk = false;
                        try
                        {
                            isOk = Regex.IsMatch(str, reg);
                        }
                        catch (Exception err)
                        {
                            // An invalid pattern fails on the first item and ends the whole task,
                            // leaving the remaining items unchanged.
                            Log.WriteErrorX("正则表达式错误，任务终止\r\n" + err.ToString());
                            return;
                        }
                        if (!isOk)
                            continue;
                    }
                    #endregion
                    string tempValue = value;
                    tempValue = TypeFormatting.Format(item, tempValue);
                    // The numeric check looks at the raw value, before formatting: "{Hits}+1" is
                    // not numeric, so its formatted text is evaluated by Calculator, while a plain
                    // "5" is used as is.
                    if (pi != null && IsNum(pi.PropertyType) && !TypeParse.IsNumeric(value))
                    {
                        Calculator cat = new Calculator(tempValue);
                        tempValue = cat.DoCal().ToString();
                    }

                    ExtendRow eTemp = item.GetExtendRow;
                    object new_Value = tempValue;
                    // Known value types go through TypeParse, with 0 as fallback where one is
                    // passed; a malformed Guid makes new Guid throw, which the catch below logs.
                    if (pi != null && tempValue != null)
                    {
                        if (pi.PropertyType == typeof(DateTime))
                        {
                            new_Value = TypeParse.ToDateTime(tempValue);
                        }
                        else if (pi.PropertyType == typeof(int))
                        {
                            new_Value = TypeParse.ToInt(tempValue);
                        }
                        else if (pi.PropertyType == typeof(Guid))
                        {
                            new_Value = new Guid(tempValue.ToString());
                        }
                        else if (pi.PropertyType == typeof(double))
                        {
                            new_Value = TypeParse.ToDouble(tempValue, 0);
                        }
                        else if (pi.PropertyType == typeof(decimal))
                        {
                            new_Value = TypeParse.ToDecimal(tempValue, 0);
                        }
                        else if (pi.PropertyType == typeof(float))
                        {
                            new_Value = TypeParse.ToFloat(tempValue, 0);
                        }
                        else
                        {
                            new_Value = Convert.ChangeType(tempValue, pi.PropertyType);
                        }
                        pi.SetValue(item, new_Value, null);
                    }
                    else if (eTemp != null)
                    {
                        // Fields that are not properties are stored as strings in the extend row;
                        // with neither a property nor an extend row the value is dropped, yet the
                        // item is still saved.
                        eTemp[field] = new_Value.ToString();
                    }
                    Accessor.Access(item, ActionType.Update);

                    if (eTemp != null)
                       DataExtend.ExtendRowAction(eTemp, ActionType.Update);
                }
                catch (Exception err)
                {
                    Log.WriteErrorX("更新内容属性:"+err.ToString());
                }
            }
        }

        /// <summary>
        /// Only int, decimal, float and double count; long, short and nullable types do not.
        /// </summary>
        private bool IsNum(Type t)
        {
            //int,decimal,float,double
            Type[] type = new Type[] { typeof(int), typeof(decimal), typeof(float), typeof(double) };
            foreach (Type item in type)
            {
                if (t == item)
                    return true;
            }
            return false;
        }

        #endregion
    }
}
