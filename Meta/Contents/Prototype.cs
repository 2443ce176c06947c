/*
 * Prototype is the concrete content type with the code "proto", returned both by the instance
 * property and by the static TypeCode. AllowExtend is always true, so LoadExtendData fills it from
 * the channel's extension model. The nested EnumField pairs a field name with its option items.
 */
using System;
using System.Collections.Generic;
using Meta.Data;

namespace Meta.Contents
{
    public class Prototype : Content
    {
        public override string ContentType { get { return "proto"; } }

        /// <summary>
        /// Lets callers get the type code without creating an instance.
        /// </summary>
        public static string TypeCode() { return "proto"; }

        public override bool AllowExtend
        {
            get { return true; }
        }

        /// <summary>
        /// 选项字段
        /// </summary>
        public class EnumField
        {
            string _name;
            List<EnumItem> _value;
            public EnumField()
            {
            }
            public EnumField(string name, List<EnumItem> value)
            {
                _name = name;
                _value = value;
            }
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            public List<EnumItem> Value
            {
                get { return _value; }
                set { _value = value; }
            }
        }
    }
}
