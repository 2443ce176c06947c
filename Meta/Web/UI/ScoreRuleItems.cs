/*
 * Renders one row per score rule of the rule set whose id is in the query string, each row with a
 * text box for the rule's value, and returns the edited rules through Value. OnLoad fetches the
 * rule list into items and builds the rows, and the Value getter reads each box back into its
 * rule. The rows are rebuilt on every load, so the boxes exist when their posted values are read.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Controls;
using Meta.Contents;


namespace Meta.Web.UI
{
    /// <summary>
    /// 积分管理
    /// </summary>
    public class ScoreRuleItems : System.Web.UI.WebControls.Table, IValue
    {


        private List<ScoreRule.ScoreRuleItem> items;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            items = ScoreRuleSet.GetConfig().Get(MContext.GetGuidFromQueryString("id")).Rules;
            InitControls();
        }
        private void InitControls()
        {


            foreach (ScoreRule.ScoreRuleItem srl in items)
            {

                TableHeaderRow row = new TableHeaderRow();
                TableHeaderCell headerCell = new TableHeaderCell();
                headerCell.Width = 100;
                headerCell.Text = srl.Name;
                row.Cells.Add(headerCell);
                TableCell tableCell = new TableCell();
                TextBox txtValue = new TextBox();
                // The box ID ties the box to its rule, and GetControlValue finds it again with the
                // same v prefix and Id.
                txtValue.ID = "v" + srl.Id;
                // On postback the text is left as posted, so the user's edits are kept rather than
                // reset to the stored value.
                if (!this.Page.IsPostBack)
                    txtValue.Text = srl.Value.ToString();
                tableCell.Controls.Add(txtValue);
                row.Cells.Add(tableCell);
                this.Controls.Add(row);
                ViewState["load"] = true;
            }
        }
        private void GetControlValue()
        {
            foreach (ScoreRule.ScoreRuleItem srl in items)
            {
                TextBox txtValue = this.FindControl("v" + srl.Id) as TextBox;
                // Text that TypeParse cannot turn into an int, such as an empty box, is stored as
                // 0.
                srl.Value = TypeParse.ToInt(txtValue.Text, 0);
            }
        }
        #region IValue 成员

        public void SetParam(object o)
        {

        }

        public object Value
        {
            get { 
                 GetControlValue();
                 return items;
            }
            set {
                
            }
        }

        #endregion
    }
}
