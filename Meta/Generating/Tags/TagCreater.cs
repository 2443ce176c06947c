/*
 * Turns a tag key of the form prefix:name into a Type and builds tag interpreters from it by
 * reflection. The meta prefix maps to this namespace, and any other prefix is looked up in
 * TagConfig. A key without exactly one colon throws. An unregistered prefix leaves the type null,
 * so CreateInterpreter returns an EmptyTag.
 */
using System;


namespace Meta.Generating.Tags
{
    public class TagCreater : IInterpretCreater
    {
        Type _tagType;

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
            string[] keys = tagKey.Split(':');
            if (keys.Length != 2) throw new Exception("语法错误: " + tagKey);
            string name = keys[1];
            // A leading digit on the name is dropped, so meta:2Case resolves to Case.
            if (char.IsNumber(name[0])) name = name.Substring(1);
            if (keys[0].ToLower() == "meta")
            {
                // The lookup ignores case and throws when the type is missing, so meta:switch
                // finds Switch.
                _tagType = System.Type.GetType("Meta.Generating.Tags." + name, true , true);
            }
            else
            {
                TagRegister tp = TagConfig.Get(keys[0]);
                if (tp == null) return;
                try
                {
                    _tagType = System.Type.GetType(tp.NameSpace + "." + name + "," + tp.Assembly, true, true);
                }
                catch (Exception ex)
                {
                    throw new MException("生成TAG时发生错误。未能加载组件。", ex);
                }
            }
        }

        public IInterpreter CreateInterpreter(string paremsText)
        {
            if (_tagType == null) return new EmptyTag();
            // The constructor is chosen by argument count. This overload needs a constructor that
            // takes one string; the other overload needs one that takes two.
            return (IInterpreter)_tagType.Assembly.CreateInstance(
                  _tagType.FullName, false,
                  System.Reflection.BindingFlags.CreateInstance,
                  null, new object[] { paremsText }, null, null);
        }


        public IInterpreter CreateInterpreter(string attributes, string paremsText)
        {
            if (_tagType == null) return new EmptyTag();
            return (IInterpreter)_tagType.Assembly.CreateInstance(
                  _tagType.FullName, false,
                  System.Reflection.BindingFlags.CreateInstance,
                  null, new object[] { attributes, paremsText }, null, null);
        }
    }
}
