namespace Meta.Controls
{
    /// <summary>
    /// 文本列表框; textlistbox2.js 以此类型注册
    /// </summary>
    public class TextListBox : BaseTextListBox
    {
    }
}
