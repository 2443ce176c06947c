/*
 * Resolves a tag key of the form prefix:Name to a Type, then builds interpreter instances of that
 * type by reflection. The first overload passes the parameter text alone to the tag's constructor;
 * the second passes the attribute text and the parameter text. The prefix meta maps to the
 * Meta.Portal.Tags namespace; any other prefix is looked up through TagConfig to find a namespace
 * and an assembly.
 */
using System;
using System.Reflection;

namespace Meta.Portal.Tags
{
    /// <summary>
    /// 用于给模版解释器提供实现
    /// </summary>
    public class TagCreater : IInterpretCreater
    {
        private Type _tagType;

        public TagCreater(Type tagType)
        {
            _tagType = tagType;
        }

        public Type GetTagType
        {
            get { return _tagType; }
        }

        public TagCreater(string tagKey)
        {
            string temp = tagKey;
            // Exactly one colon is required: meta:DataView is accepted, while DataView or a:b:c
            // throws.
            string[] keyArray = temp.Split(':');
            if (keyArray.Length != 2)
                throw new Exception("语法错误: " + tagKey);

            //是否内置的TAG
            if (keyArray[0].ToLower() == "meta")
            {
                // Lookup ignores case and throws if the type is not found, so an unknown meta tag
                // fails here instead of rendering empty.
                _tagType = Type.GetType("Meta.Portal.Tags." + keyArray[1], true, true);
            }
            else
            {
                TagRegister register = TagConfig.Get(keyArray[0]);
                // An unregistered prefix leaves _tagType null, so CreateInterpreter later returns
                // an EmptyTag.
                if (register == null) return;
                try
                {
                    // The assembly-qualified name makes the runtime load the registered assembly
                    // by name: namespace.Name,assembly.
                    _tagType = Type.GetType(register.NameSpace + "." + keyArray[1] + "," + register.Assembly, true, true);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        #region IInterpretCreater 成员

        public IInterpreter CreateInterpreter(string paremsText)
        {
            if (_tagType == null)
                return new EmptyTag();

            // The result is null if the created object is not an IInterpreter. A type with no
            // public constructor taking a single string makes CreateInstance throw
            // MissingMethodException.
            return _tagType.Assembly.CreateInstance(_tagType.FullName, false,
                                                         BindingFlags.CreateInstance,
                                                         null, new object[] { paremsText }, null, null) as
                                                            IInterpreter;
        }

        public IInterpreter CreateInterpreter(string attributes,string paremsText)
        {
            if (_tagType == null)
                return new EmptyTag();

            return _tagType.Assembly.CreateInstance(_tagType.FullName, false,
                                                         BindingFlags.CreateInstance,
                                                         null, new object[] { attributes, paremsText }, null, null) as
                                                            IInterpreter;
        }

        #endregion
    }
}
