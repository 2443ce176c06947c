using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    /// <summary>
    /// 皮肤控件基类: 载入 FileUrl 指定的 .ascx 皮肤作为子控件, 再由子类的 AttachChildControls
    /// 用 FindControl 取皮肤中的控件
    /// </summary>
    public class BaseTemplateControl : WebControl, INamingContainer
    {
        private Control skin;
        private string fileUrl = string.Empty;
        private bool searching;

        /// <summary>
        /// 皮肤文件地址, 如 "~/admin/controls/tasks.ascx"; 相对地址按所在页面的目录解析
        /// </summary>
        public string FileUrl
        {
            get { return fileUrl; }
            set { fileUrl = value; }
        }

        /// <summary>
        /// 子控件在载入时建立, 这样回发的数据和按钮事件能找到皮肤中的控件
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            if (!string.IsNullOrEmpty(FileUrl))
            {
                skin = Page.LoadControl(FileUrl);
                skin.ID = "skin";
                Controls.Add(skin);
            }
            AttachChildControls();
        }

        /// <summary>
        /// 皮肤是另一个命名容器, 本控件找不到的 id 再到皮肤中找
        /// </summary>
        protected override Control FindControl(string id, int pathOffset)
        {
            Control c = base.FindControl(id, pathOffset);
            // Mono 的 FindControl 在皮肤中找不到时会回到外层命名容器, 即本控件, 不再重入
            if (c == null && skin != null && !searching)
            {
                searching = true;
                try
                {
                    c = skin.FindControl(id.Substring(pathOffset));
                }
                finally
                {
                    searching = false;
                }
            }
            return c;
        }

        /// <summary>
        /// 取皮肤中的控件, 挂接事件
        /// </summary>
        protected virtual void AttachChildControls()
        {
        }

        /// <summary>
        /// 界面文字: 各键的资源文字依次连接, 如 GetLang("Manage", " contents")
        /// </summary>
        protected string GetLang(params string[] keys)
        {
            return ResourceLoader.GetString(keys);
        }
    }
}
