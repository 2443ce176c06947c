/*
 * Admin form that creates or edits a score type in the score configuration. AttachChildControls
 * checks permission, finds the form controls, wires the buttons and fills the fields from the
 * score named by the n query value, or from a blank Score when none is given. The OK handler
 * checks that the chosen extend slot is free, writes the fields back, saves the whole
 * configuration and returns to the score list.
 */
using System; 
using Meta.Contents;
using Meta.Controls;
using Meta.Generating;
using Meta.Passport; 


namespace Meta.Web.UI
{
    //设置积分类型
    public class Scoreeditor : BaseTemplateControl
    { 
        private System.Web.UI.WebControls.Button btOk;
        private System.Web.UI.WebControls.Button btCancel;
        private System.Web.UI.WebControls.DropDownList extend;
        private System.Web.UI.WebControls.TextBox name;
        private System.Web.UI.WebControls.TextBox unit;
        private System.Web.UI.WebControls.TextBox rate;
        private System.Web.UI.WebControls.TextBox initial;
        private System.Web.UI.WebControls.TextBox exchange;
        private Scoreset sset;

        public Scoreeditor()
        {
            FileUrl = UIUtils.ResolveControlUrl("scoreeditor.ascx");
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(9002, OpCodes.Update);
            btOk = this.FindControl("ok") as System.Web.UI.WebControls.Button;
            btCancel = this.FindControl("cancel") as System.Web.UI.WebControls.Button;
            extend = this.FindControl("extend") as System.Web.UI.WebControls.DropDownList;
            name = this.FindControl("name") as System.Web.UI.WebControls.TextBox;
            unit = this.FindControl("unit") as System.Web.UI.WebControls.TextBox;
            exchange = this.FindControl("exchange") as System.Web.UI.WebControls.TextBox;
            rate = this.FindControl("rate") as System.Web.UI.WebControls.TextBox;
            initial = this.FindControl("initial") as System.Web.UI.WebControls.TextBox;
            btOk.Click += new EventHandler(btOk_Click);
            btCancel.Click += new EventHandler(btCancel_Click);

            string n = Page.Request["n"];
            Scoreset config = Scoreset.GetConfig();
            Score one = new Score();
            // With a name in the query the form edits that score, and name and extend are locked
            // so the entry keeps its key and slot; an unknown name starts a new score that already
            // carries it.
            if (!string.IsNullOrEmpty(n))
            {
                one = config[n];
                if (one == null)
                {
                    one = new Score();
                    one.Name = n;
                }
                this.name.Enabled = false;
                this.extend.Enabled = false;
            }

            this.name.Text = one.Name;
            this.unit.Text = one.Unit;
            this.rate.Text = one.Rate.ToString();
            this.initial.Text = one.Initial.ToString();
            this.exchange.Text = one.Exchange;
            this.extend.SelectedValue = one.ExtendName;
            SiteMap.AddNode("积分类型");
        }

        void btCancel_Click(object sender, EventArgs e)
        {
            Page.Response.Redirect(Urls.GetUrl("adminscore"));            
        }

        void btOk_Click(object sender, EventArgs e)
        {
            sset = Scoreset.GetConfig(); 

            // The typed name is the key: an existing entry is updated in place, while a new Score
            // is only added to the list after the extend check passes.
            Score one = sset[name.Text];
            if (one == null)
            {
                one = new Score();
                one.Name= name.Text;
            }
            // Each extend value may belong to one score only. Names are compared ignoring case, so
            // the score being edited never conflicts with itself. If gold uses slot X and silver
            // picks X, a message is shown and nothing is saved.
            foreach (Score s in sset.Items)
            {
                //该扩展属性被其它积分类型所使用
                if (s.Name.ToLower() != one.Name.ToLower() && s.ExtendName == extend.SelectedValue)
                {
                    PageHelper.ShowMessageBox(Page, "扩展积分类型"+extend.SelectedItem.Text+"已被使用,请重新选择!");
                    return;
                }
            }
            if (sset[name.Text] == null)
                sset.Items.Add(one);
            one.Unit = unit.Text;
            one.Rate = Td(rate.Text);
            one.Initial = TypeParse.ToInt(initial.Text,0); 
            one.ExtendName = extend.SelectedValue;
            one.Exchange = exchange.Text;
            ConfigManager.SaveConfig(sset);
            Page.Response.Redirect(Urls.GetUrl("adminscore"));
        }

        /// <summary>
        /// Parses with the current culture; empty, malformed or null text gives 0 instead of an
        /// error.
        /// </summary>
        private decimal Td(string v)
        {
            try { return decimal.Parse(v); }
            catch { return 0; }
        }

    }
}
