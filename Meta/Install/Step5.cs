/*
 * Handles the install wizard step where the user picks which data scripts to import. OnLoad binds
 * the page controls and Next checks the choice. Next may first save a new table prefix, then uses
 * CheckDb to look for each selected script's marker table. It stops with an error panel if base
 * data is left out while its table is missing, or if selected data already exists and deletion was
 * not chosen. Otherwise it stores the selection in a cookie, advances StepNum and re-runs the
 * page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;
using System.Collections.Generic;

namespace Meta.Install
{
    /// <summary>
    /// 导入数据
    /// </summary>
    public class Step5 : Step
    {
        CheckBoxList scriptList;

        Panel db_error;
        Panel select;
        Literal errorText;

        TextBox txtPrefix;

        RadioButton change;
        RadioButton del;

        protected override void OnLoad(EventArgs e)
        {

            base.OnLoad(e);

            scriptList = this.FindControl("scriptList") as CheckBoxList;

            db_error = this.FindControl("db_error") as Panel;
            select = this.FindControl("select") as Panel;
            errorText = this.FindControl("errorText") as Literal;

            txtPrefix = this.FindControl("txtPrefix") as TextBox;

            change = this.FindControl("change") as RadioButton;
            del = this.FindControl("del") as RadioButton;

        }

        public override void Next()
        {
            if (change.Checked)
            {
                // A new prefix is saved only if it is non-empty and differs ignoring case, so
                // entering "CMS_" when the prefix is "cms_" keeps the stored value and just
                // refills the box.
                if (txtPrefix.Text != "" && txtPrefix.Text.ToLower() != Data.DataHelper.Tableprefix.ToLower())
                {
                    MetaConfig.SetValue("data", "tableprefix", txtPrefix.Text);
                }
                else
                {
                    txtPrefix.Text = Data.DataHelper.Tableprefix;
                }
            }

            List<string> values = new List<string>();
            List<string> exists = new List<string>();
            bool _base = false;

            foreach (ListItem item in scriptList.Items)
            {
                if (item.Selected)
                {
                    values.Add(item.Value);
                    // CheckDb returning false means the marker table already exists.
                    if (!CheckDb(item.Value))
                    {
                        // Takes the label text between a three-character opening and "</b>", so
                        // "<b>Users</b> data" yields "Users".
                        exists.Add(item.Text.Substring(3, item.Text.IndexOf("</b>") - 3));
                    }

                    if (item.Value == "base")
                    {
                        _base = true;
                    }
                }
            }

            // CheckDb("base") is true when the channels table is absent, so leaving base
            // unselected is rejected only on a database without base data.
            if (!_base && CheckDb("base"))
            {
                errorText.Text = "<b>选择错误：</b><br/>必须安装CMS的基础数据。";
                db_error.Visible = true;
                select.Visible = false;
                return;
            }

            //如果选择了导入的数据已经存在
            if (exists.Count > 0 && !del.Checked)
            {
                errorText.Text = "<b>检测到已经存在数据：" + string.Join(",", exists.ToArray());
                errorText.Text += "</b>,你可以选择以下方式继续安装。";
                if (txtPrefix.Text == "")
                    txtPrefix.Text = Data.DataHelper.Tableprefix;

                change.Checked = true;
                db_error.Visible = true;
                select.Visible = true;
                return;
            }

            //不安装
            if (!_base)
            {
                // Without base data one extra step is skipped, giving two increments in total.
                InstallPage.StepNum++;
            }

            InstallPage.SetCookie("install_script", string.Join(",", values.ToArray()));
            InstallPage.StepNum++;

            // Transferring to the same path re-renders the wizard at the new StepNum.
            Page.Server.Transfer(Page.Request.Path);
        }

        public override void Previous()
        {
            InstallPage.StepNum--;
            Page.Server.Transfer(Page.Request.Path);
        }

        public bool CheckDb(string value)
        {
            // Any value other than base, user or shop is checked against the ads table.
            string tbName = "ads";
            if (value == "base")
                tbName = "channels";
            else if (value == "user")
                tbName = "userProfile";
            else if (value == "shop")
                tbName = "good";

            string prefix = txtPrefix.Text != "" ? txtPrefix.Text : Data.DataHelper.Tableprefix;

            // Doubling ] and ' keeps the name valid inside the bracketed identifier and the N'...'
            // literal.
            string objectName = (prefix + tbName).Replace("]", "]]").Replace("'", "''");

            string cmdText = "select count(*) from sysobjects where id = object_id(N'[" + objectName + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1";

            return (int)Data.DataHelper.ExecuteSql(cmdText) == 0;
        }
    }
}
