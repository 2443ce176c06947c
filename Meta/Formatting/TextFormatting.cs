/*
 * Replaces bracketed placeholders in text, case-insensitively. For example, after
 * Add("user","Tom"), the input "Hi [USER]" becomes "Hi Tom".
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

/// <summary>
/// 文本格式化
/// </summary>
namespace Meta.Formatting
{
    /// <summary>
    /// 文本格式化
    /// </summary>
    public class  TextFormatting
    {
        NameValueCollection nvc = new NameValueCollection(); 
      

        public TextFormatting()
        { 
        }

        public void Add(string name,string value)
        {
            // Adding the same name twice joins both values with a comma in the collection, giving
            // "a,b".
            nvc.Add(FormatName(name), value);
        }

        
        static string FormatName(string name)
        {
            return string.Format(@"\[{0}\]", name);
        }

        public string Format(string text)
        {
            if (nvc.Count == 0)
                return text;


            
            foreach(string key in nvc.AllKeys)
            { 
                string  value  =nvc[key];
                // Placeholders added with a null value are left unreplaced.
                if(value !=null)  
                    text = Regex.Replace(text, key, value, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            }
            return text;
        }


        public static string Format(string input, string name, string text)
        {
            return Regex.Replace(input, FormatName(name), text, RegexOptions.Compiled | RegexOptions.IgnoreCase);

        }


    }
}
