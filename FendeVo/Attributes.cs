using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace FendeVo
{
    /// <summary>
    /// 扩展属性
    /// </summary>
    public class Attributes :HybridDictionary
    {
        Guid contentid;
        int channelId;
        List<AttributeItem> fields;

        /// <summary>
        /// Gets or sets the content id.
        /// </summary>
        /// <value>The content id.</value>
        public Guid ContentId
        {
            get { return contentid; }
            set { contentid = value; }
        }
        /// <summary>
        /// Gets or sets the sort id.
        /// </summary>
        /// <value>The sort id.</value>
        public int SortId
        {
            // SortId stores the channel id that Fields is loaded by, so set it before Fields is
            // first read.
            get { return channelId; }
            set { channelId = value; }
        }
        /// <summary>
        /// Gets or sets the fields.
        /// </summary>
        /// <value>The fields.</value>
        public List<AttributeItem> Fields
        {
            get { 
                
                // Loaded once; a null result is fetched again on the next read.
                if (fields == null)
                {
                    fields = CMSDataProvider.Instance().GetFields(channelId);
                }
                
                return fields;
            }
            set { fields = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Object"/> at the specified name.
        /// </summary>
        /// <value>The name.</value>
        public object this[string name]
        {
            get {
                // Tries the name as a key first, then maps a matching AttributeName, ignoring
                // case, to its AttributeField; the last match wins.
                object value = base[name];
                if (value == null && Fields != null)
                {
                    foreach (AttributeItem item in Fields)
                    {
                        if (item.AttributeName.ToLower() == name.ToLower())
                        {
                            value = base[item.AttributeField];

                        }
                    }
                }
                return value;
            }
            set { base[name] = value; }
        }

        /// <summary>
        /// Returns -1 when the value is missing or not an integer, which cannot be told apart from
        /// a stored -1.
        /// </summary>
        public int GetInt(string name)
        {
            try
            {
                return int.Parse(this[name].ToString());

            }
            catch { return -1;}
        }
        public string GetString(string name)
        {
            try
            {
                return this[name].ToString();

            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// Falls back to the current time when the value is missing or unparseable.
        /// </summary>
        public DateTime GetDateTime(string name)
        {
            try
            {
                return DateTime.Parse(this[name].ToString());

            }
            catch { return DateTime.Now;}
        }
    }
}
