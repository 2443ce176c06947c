/*
 * Defines the editor contract that a configured editor type has to implement, and a default
 * implementation. TextEditor gets Text, Height and Width from TextBox and starts in multi-line
 * mode; the class itself only stores Toolbar and FileUploadEnabled.
 */
using System.Web.UI.WebControls;

namespace Meta.Web.UI
{
    /// <summary>
    /// 文本编辑器 (appsettings/texteditor 指定的类型须实现)
    /// </summary>
    public interface ITextEditor
    {
        string Toolbar { get; set; }
        string Text { get; set; }
        bool FileUploadEnabled { get; set; }
        Unit Height { get; set; }
        Unit Width { get; set; }
    }

    /// <summary>
    /// 默认编辑器: 多行文本框
    /// </summary>
    public class TextEditor : TextBox, ITextEditor
    {
        public TextEditor()
        {
            TextMode = TextBoxMode.MultiLine;
        }

        public string Toolbar { get; set; }

        public bool FileUploadEnabled { get; set; }
    }
}
