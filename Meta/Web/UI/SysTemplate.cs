/*
 * Edits the named mail templates held in TemplateSettings. A drop-down picks an existing template
 * and fills the form, and the OK button writes the form back and saves the whole settings object.
 * cfg is loaded on every request in AttachChildControls, so the event handlers that run later in
 * the same request work on that fresh copy.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Contents;
using Meta.Controls;

namespace Meta.Web.UI
{
    /// <summary>
    /// 系统邮件模版
    /// </summary>
    /// 
    public class SysTemplate : BaseTemplateControl
    {
        private DropDownList temps;

        private TextBox subject;

        private TextBox body;

        private TextBox name;

        private CheckBox enabled;

        private Button ok;

        TemplateSettings cfg;
        public SysTemplate()
        {
            FileUrl = UIUtils.ResolveControlUrl("systemp.ascx");
        }


        protected override void AttachChildControls()
        {


            cfg = TemplateSettings.GetConfig();

            temps = (this.FindControl("temps") as DropDownList);
            subject = (this.FindControl("subject") as TextBox);

            body = (this.FindControl("body") as TextBox);

            name = (this.FindControl("name") as TextBox);

            enabled = (this.FindControl("enabled") as CheckBox);

            ok = (this.FindControl("ok") as Button);

            // Choosing an item posts back at once, so the form is filled immediately.
            temps.AutoPostBack = true;
            temps.SelectedIndexChanged += new EventHandler(temps_SelectedIndexChanged);
            if (!this.Page.IsPostBack)
            {
                // The first item is a prompt with value -1. The list is built only on first load
                // and survives postbacks through the drop-down's own state.
                temps.Items.Add(new ListItem("查看已有项", "-1"));

                foreach (TemplateItem item in cfg)
                {
                    temps.Items.Add(item.Name);
                }
            }
            ok.Click += new EventHandler(ok_Click);
            SiteMap.AddNode("系统模版");
        }

        private void temps_SelectedIndexChanged(object sender, EventArgs e)
        {

            // Template items are added by name, so their value is the name and the lookup is by
            // template name. When nothing is found, as for the prompt, the form is cleared.
            TemplateItem item = cfg[temps.SelectedValue];
            if (item == null)
            {
                name.Text = "";
                enabled.Checked = false;
                subject.Text = "";
                body.Text = "";
                return;
            }
            name.Text = item.Name;
            enabled.Checked = item.Enabled;
            subject.Text = item.Subject;
            body.Text = item.Body;
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // The name is the key: a blank name saves nothing, an existing name overwrites that
            // template, and an unknown name adds a new one.
            if (name.Text == "")
                return;
            TemplateItem item = cfg[name.Text];
            bool isNew = (item == null);
            if (isNew)
            {
                item = new TemplateItem();
                item.Name = name.Text;
            }
            item.Subject = subject.Text;
            item.Body = body.Text;
            item.Enabled = enabled.Checked;

            if (isNew)
                cfg.Add(item);

            ConfigManager.SaveConfig(cfg);

            DivDialog.ShowDialog("设置成功!", 100);
        }
    }
}
