/*
 * Wraps a text editor whose type is named by the "texteditor" app setting. It falls back to
 * TextEditor when the setting is empty, the type can't be loaded, or the type doesn't implement
 * ITextEditor. The editor is created in OnInit through EnsureChildControls. Every setter also
 * calls EnsureChildControls, so properties set before Init, for example from markup, still reach
 * an editor. Value maps straight to the editor's Text.
 */
using System;
using Meta.Controls;
using System.Web;
using System.Web.UI;
using Meta.Web;
using Meta.Web.UI;
using Meta.Contents;

namespace Meta.Web.UI
{
    public class HtmlEditor : Control, IValue
    {
        private ITextEditor editor;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            string u = MetaConfig.GetSection("appsettings").Get("texteditor");
            if (!string.IsNullOrEmpty(u))
            {
                try
                {
                    // Type.GetType returns null for a name it can't resolve, which leaves editor
                    // null. Any exception during creation is swallowed with the same result.
                    Type type = Type.GetType(u);
                    if (type != null)
                    {
                        editor = Activator.CreateInstance(type) as ITextEditor;
                    }
                }
                catch { }
            }

            if (editor == null)
                editor = new TextEditor();

            // The editor is added through an as-cast to Control, so an editor type has to derive
            // from Control to be a child.
            this.Controls.Add(editor as Control);
        }


        public string Toolbar
        {
            // The getters read the editor directly and rely on OnInit having created it.
            get
            {
                return editor.Toolbar;
            }
            set
            {
                this.EnsureChildControls();
                editor.Toolbar = value;
            }
        }

        public string Text
        {
            get { return editor.Text; }
            set { this.EnsureChildControls(); editor.Text = value; }
        }

        public bool FileUploadEnabled
        {
            get { return editor.FileUploadEnabled; }
            set { this.EnsureChildControls(); editor.FileUploadEnabled = value; }
        }


        public global::System.Web.UI.WebControls.Unit Height
        {
            get
            {
                return editor.Height;
            }
            set
            {
                this.EnsureChildControls();
                editor.Height = value;
            }
        }

        public global::System.Web.UI.WebControls.Unit Width
        {
            get
            {
                return editor.Width;
            }
            set
            {
                this.EnsureChildControls();
                editor.Width = value;
            }
        }
        #region IValue ≥…‘±
        public void SetParam(object o)
        {
        }

        public object Value
        {
            get
            {
                return this.editor.Text;
            }
            set
            {
                this.EnsureChildControls();
                // A null value is stored as an empty string.
                this.editor.Text = value == null ? "" : value.ToString();
            }
        }
        #endregion
    }
}
