/*
 * Publishing-page generator hook: each CreateControl call returns a new MembeGenerator control, so
 * callers never share an instance.
 */
using Meta.Contents;
using System.Web.UI.WebControls;
using Meta.Member.Controls;

namespace Meta.Member
{
    /// <summary>
    /// 生成器对象，列表内容用于发布页
    /// </summary>
    public class Generat : IGenerator
    {
        #region IGenerator 成员

        public System.Web.UI.WebControls.WebControl CreateControl()
        {
            return new Controls.MembeGenerator();
        }

        #endregion
    }
}
