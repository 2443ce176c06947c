/*
 * Attribute that marks a control with the URL of its skin file.
 */
namespace Meta.Web.UI
{
    /// <summary>
    /// 标明控件的皮肤文件
    /// </summary>
    public class MViewAttribute : System.Attribute
    {
        public MViewAttribute(string fileUrl)
        {
        }
    }
}
