/*
 * Member-centre page where a user adds menu items and navigation links to the shared AppConfig and
 * picks a theme. Every request loads the config. The first request binds both lists. Each handler
 * changes the loaded config in memory, writes the whole object back through
 * ConfigManager.SaveConfig and rebinds the list it changed.
 */
using System;
using Meta;
using Meta.Controls;
using Meta.Member;
using Meta.Passport;
using Meta.Contents;
using Meta.Data;
using System.Web.UI.WebControls;
using System.Web.UI;
using Meta.Web.UI;
using Meta.Member.Controls;

namespace Meta.Member
{
    public class AppCenter : FormPage
    {
        protected System.Web.UI.WebControls.TextBox mtit;
        protected System.Web.UI.WebControls.TextBox murl;
        protected System.Web.UI.WebControls.Button madd;
        protected Meta.Member.Controls.MenuList mlist;

        protected System.Web.UI.WebControls.TextBox ntit;
        protected System.Web.UI.WebControls.TextBox nurl;
        protected System.Web.UI.WebControls.Button nadd;
        protected Meta.Member.Controls.NavList nlist;


        protected System.Web.UI.WebControls.Button themesave;
        protected Meta.Member.Controls.StyleDropDownList theme;


        AppConfig app;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Handlers are attached on every request, postbacks included, because ASP.NET raises a
            // button's Click only when its handler is attached again before events fire.
            madd.Click += new EventHandler(madd_Click);
            nadd.Click += new EventHandler(nadd_Click);

            app = AppConfig.GetConfig();
            // The lists are bound only on the first request; on postbacks they keep their
            // view-state contents until an add handler rebinds them.
            if (!Page.IsPostBack)
            {
                this.mlist.DataSource = this.app.Items;
                this.mlist.DataBind();
                this.nlist.DataSource = this.app.Navigates;
                this.nlist.DataBind();
            }

            // The theme button may be absent from the page markup, so its handler is attached only
            // when the control exists.
            if (themesave != null)
                themesave.Click += new EventHandler(themesave_Click);
            SiteMap.AddNode("会员中心");
        }

        void themesave_Click(object sender, EventArgs e)
        {
            // Only Theme changes here; the rest of the config loaded in OnLoad is saved back as it
            // was read.
            app.Theme = theme.SelectedValue;
            ConfigManager.SaveConfig(app);
        }

        void nadd_Click(object sender, EventArgs e)
        {
            // Name and URL must both be non-empty; otherwise a dialog is shown and nothing is
            // saved.
            if (this.ntit.Text == "" || this.nurl.Text == "")
            {
                PageHelper.ShowDialog("输入名称和链接地址！", this.Page);
                return;
            }
            MenuItem mi = new MenuItem();
            mi.Name = this.ntit.Text;
            mi.Url = this.nurl.Text;
            mi.Enabled = true;
            // The item is enabled at once and appended, so it shows last; no existing entry with
            // the same name or URL is looked for.
            app.Navigates.Add(mi);
            ConfigManager.SaveConfig(app);
            this.ntit.Text = "";
            this.nurl.Text = "";
            this.nlist.DataSource = this.app.Navigates;
            this.nlist.DataBind();
        }

        void madd_Click(object sender, EventArgs e)
        {
            if (this.mtit.Text == "" || this.murl.Text == "")
            {
                PageHelper.ShowDialog("输入名称和链接地址！", this.Page);
                return;
            }
            // Same steps as nadd_Click, but the item goes into Items and the menu list is rebound.
            MenuItem mi = new MenuItem();
            mi.Name = this.mtit.Text;
            mi.Url = this.murl.Text;
            mi.Enabled = true;
            app.Items.Add(mi);
            ConfigManager.SaveConfig(app);
            this.mtit.Text = "";
            this.murl.Text = "";
            this.mlist.DataSource = this.app.Items;
            this.mlist.DataBind();

        }
    }
}
