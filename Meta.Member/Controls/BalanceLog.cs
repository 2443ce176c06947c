/*
 * A data list that, on every load, binds the current user's capital records from exactly one year
 * ago up to now.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

using Meta.Data;
using Meta.Passport;
using Meta.Web.UI;

namespace Meta.Member.Controls
{
    public class BalanceLog : Meta.Controls.MetaDataList
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            List<UserCapital> itemList = Users.CapitalDetail(Users.CurrentUser.UserId,
               DateTime.Now.AddYears(-1) , DateTime.Now);
            this.DataSource = itemList;
            this.DataBind();
        }


        /// <summary>
        /// Stored in ViewState so a set value survives postbacks. It falls back to "topage" when
        /// nothing was set.
        /// </summary>
        public string PageControl
        {
            get
            {
                object obj = this.ViewState["PageControl"];
                if (obj != null)
                {
                    return (string)obj;
                }
                return "topage";
            }
            set
            {
                this.ViewState["PageControl"] = value;
            }
        }

    }
}
