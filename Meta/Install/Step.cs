/*
 * Base for wizard steps: each renders as a padded div whose only child is the user control
 * steps/<class name>.ascx when that file exists, and the virtual flags and handlers let subclasses
 * choose which buttons are enabled and what the clicks do. By default both buttons are enabled and
 * both handlers do nothing.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace Meta.Install
{
    /// <summary>
    /// 安装步骤
    /// </summary>
    public class Step : WebControl
    {

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }
         
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "20px");
            base.AddAttributesToRender(writer);
        }
         
        public override Control FindControl(string id)
        {
            // Controls of the loaded user control sit in its own naming container, so a failed
            // lookup is retried inside the first child.
            Control page_control = base.FindControl(id);
            if (page_control == null && this.Controls.Count > 0)
            {
                page_control = this.Controls[0].FindControl(id);
            }

            return page_control;
        }

        protected override void CreateChildControls()
        {
            this.Controls.Clear();
            try
            {
                // For Step4 this resolves steps/Step4.ascx relative to this control; if the file
                // is missing the step renders as an empty div.
                string childPath = this.ResolveUrl("steps/" + this.GetType().Name + ".ascx");
                if (File.Exists(Page.Server.MapPath(childPath)))
                {
                    Control add_control = Page.LoadControl(childPath);
                    this.Controls.Add(add_control);
                }
            }
            catch (Exception ex)
            {
                throw ex;

            }
            
        }

        /// <summary>
        /// 步骤
        /// </summary>
        public virtual bool NextEnabled
        {
            get
            {
                return true;
            }
        }

        public virtual bool PreviousEnabled
        {
            get
            {
                return true;
            }
        }

        public virtual void Next()
        {
        }

        public virtual void Previous()
        {
        }

    }
}
