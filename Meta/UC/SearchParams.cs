/*
 * Holds user-search criteria in an ordered NameValueCollection and converts them to and from a
 * single pipe-delimited string. Init seeds twelve fixed keys in a set order. GetSearchText joins
 * the values in that order with "|", writing any "|" inside a value as "^", and the string
 * constructor splits such text back by position. Integer criteria are stored as strings and read
 * through IntCheck. ToString returns the same text, which ProfileAccess.Search uses in its cache
 * key.
 */
using System;
using System.Collections.Specialized;
using System.Web;

namespace Meta.UC
{
    public class SearchParams
    {
        /// <summary>
        /// Key order matters: GetSearchText and InitValue both work by index position, so the keys
        /// must stay in the order Init adds them.
        /// </summary>
        private NameValueCollection properties = new NameValueCollection();

        public string UserName
        {
            set { properties["username"] = value; }
            get { return properties["username"]; }
        }

        public string NickName
        {
            set { properties["nickname"] = value; }
            get { return properties["nickname"]; }
        }

        /// <summary>
        /// An unset State reads as -1, because Init stores an empty string and IntCheck maps it to
        /// -1; the other integer criteria behave the same way.
        /// </summary>
        public int State
        {
            set { properties["state"] = value.ToString(); }
            get { return IntCheck(properties["state"]); }
        }

        public string RealName
        {
            set { properties["realname"] = value; }
            get { return properties["realname"]; }
        }

        public string Birthdate
        {
            set { properties["birthdate"] = value; }
            get { return properties["birthdate"]; }
        }

        public string District
        {
            set { properties["district"] = value; }
            get { return properties["district"]; }
        }

        public int Industry
        {
            set { properties["industry"] = value.ToString(); }
            get { return IntCheck(properties["industry"]); }
        }

        public int EducLevel
        {
            set { properties["educlevel"] = value.ToString(); }
            get { return IntCheck(properties["educlevel"]); }
        }

        public int Profess
        {
            set { properties["profess"] = value.ToString(); }
            get { return IntCheck(properties["profess"]); }
        }

        public int IncomeLevel
        {
            set { properties["incomelevel"] = value.ToString(); }
            get { return IntCheck(properties["incomelevel"]); }
        }

        /// <summary>
        /// 快速聊天工具：QQ
        /// </summary>
        public string QQ
        {
            get { return properties["qq"]; }
            set { properties["qq"] = value; }
        }

        /// <summary>
        /// 快速聊天工具：MSN
        /// </summary>
        public string MSN
        {
            get { return properties["msn"]; }
            set { properties["msn"] = value; }
        }

        public SearchParams()
        {
            Init();
        }

        public SearchParams(string seachText)
        {
            Init();
            InitValue(seachText);
        }

        /// <summary>
        /// This order fixes the positions that InitValue and GetSearchText use. Add appends values,
        /// so running Init a second time would give each key two values.
        /// </summary>
        protected virtual void Init()
        {
            properties.Add("username", "");
            properties.Add("nickname", "");
            properties.Add("state", "");
            properties.Add("realname", "");
            properties.Add("birthdate", "");
            properties.Add("district", "");
            properties.Add("industry", "");
            properties.Add("educlevel", "");
            properties.Add("profess", "");
            properties.Add("incomelevel", "");
            properties.Add("qq", "");
            properties.Add("msn", "");
        }

        protected virtual void InitValue(string seachText)
        {
            // Fields map by position: "bob||3" sets username to bob, nickname to empty and state
            // to 3, and each "^" becomes "|" again. The text must not have more segments than
            // there are keys.
            string[] s = seachText.Split('|');
            for (int i = 0; i < s.Length; i++)
            {
                string value = "";
                if (!string.IsNullOrEmpty(s[i]))
                {
                    value = s[i].Replace("^", "|");
                }
                properties[properties.Keys[i]] = value;
            }
        }

        /// <summary>
        /// int.Parse throws on null, empty, non-numeric or out-of-range text, and the catch turns
        /// all of these into -1, so -1 also means "not set".
        /// </summary>
        private int IntCheck(string value)
        {
            try
            {
                return int.Parse(value);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns value unchanged when DateTime.Parse accepts it, and an empty string otherwise.
        /// </summary>
        private string DateTimeCheck(string value)
        {
            try
            {
                DateTime dt = DateTime.Parse(value);
            }
            catch
            {
                return "";
            }
            return value;
        }

        public string GetSearchText()
        {
            string[] s = new string[properties.Count];
            for (int i = 0; i < properties.Count; i++)
            {
                // With username "a|b", nickname "c" and the rest empty, the result is "a^b|c"
                // followed by ten more pipes: twelve values joined by eleven separators.
                s[i] = properties[i].Replace("|", "^");
            }
            return string.Join("|", s);
        }

        public override string ToString()
        {
            return GetSearchText();
        }
    }
}
