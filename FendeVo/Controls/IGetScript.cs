/*
 * Declares one method that turns a selector string into its JavaScript object text.
 */
namespace FendeVo.Controls
{
    /// <summary>
    /// 扩展对象一般该对象有筛选选择器,当取得选择器字符串后,该接口返回该选择器对应的JS数组存储的字符串(格式为 js={a:'text',b:22})
    /// </summary>
    public interface IGetScript
    {
        string ScriptString(string p);
    }
}
