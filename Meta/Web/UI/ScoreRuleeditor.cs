/*
 * Edits one score rule from the site's score rule set, chosen by the id query value. The
 * constructor loads the whole set. CreateObject checks access, fills the rules child control from
 * the chosen rule, and sets the return address to the referrer saved on first load. Update saves
 * the entire set through ConfigManager, not the data argument.
 */
using System;
using Meta.Passport;
using System.Web.UI.WebControls;
using Meta.Contents;

namespace Meta.Web.UI
{
    public class ScoreRuleeditor : Meta.Controls.ObjectEditorControl
    {
        private Meta.Contents.ScoreRuleSet rules;
        public ScoreRuleeditor()
        {
            this.FileUrl = UIUtils.ResolveControlUrl("scoreruleeditor.ascx");
            rules = ScoreRuleSet.GetConfig();

        }

        protected override object CreateObject()
        {
            Permissions.AccessCheck(9002, 2);
            if (!this.Page.IsPostBack && this.Page.Request.UrlReferrer != null)
            {
                this.ViewState["returl"] = this.Page.Request.UrlReferrer.AbsoluteUri;
            }
            Guid id = MContext.GetGuidFromQueryString("id");

            ScoreRule rule = rules.Get(id);
            ScoreRuleItems srs = this.FindControl("rules") as ScoreRuleItems;
            // Assumes the template holds a ScoreRuleItems control with id "rules" and that the id
            // query value names a rule in the set.
            srs.Value = rule.Rules;

            SiteMap.AddNode("积分规则");
            object o = this.ViewState["returl"];
            if (o != null)
            {
                this.RedirectUrl = o.ToString();
            }
            return rule;
        }

        protected override void Update(object data)
        {
            ConfigManager.SaveConfig(rules);
        }
    }
}
