/*
 * A user search form that turns the edited SearchParams into a query on the manageusers URL.
 * CreateObject wires the search button, puts a selectnone item at the top of the state list and
 * returns a fresh SearchParams. On click, SaveData fills that object from the form, and its
 * trimmed string form becomes the sea query value.
 */
using System;
using System.Text;
using System.Web;
using System.Data;

using Meta.Web.Common;
using SiteMap = Meta.Web.Common.SiteMap;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web;
using Meta;

namespace Meta.UC.Controls
{
    public class UserSearch : ObjectEditorControl
    {
        System.Web.UI.WebControls.Button btSearch;
        public UserSearch()
        {
            FileUrl = "skins/ucenter/usersearch.ascx";
        }

        protected override object CreateObject()
        {
            Validator.Check();
            this.btSearch = FindControl("btSearch") as System.Web.UI.WebControls.Button;
            this.btSearch.Click += new EventHandler(btSearch_Click);
            StateDropDownList states = FindControl("state") as StateDropDownList;
            if (states != null)
            {
                // Inserted at index 0 so it is the first item, with value -1.
                states.Items.Insert(0, new System.Web.UI.WebControls.ListItem(MContext.GetString("selectnone"), "-1"));
            }
            return new SearchParams();
        }

        void btSearch_Click(object sender, EventArgs e)
        {
            this.SaveData();
            SearchParams sp = (SearchParams)this.DataSource;
            // The string is appended to the URL without encoding.
            string url = Urls.GetUrl("manageusers") + "?sea=" + sp.ToString().Trim();
            this.Context.Response.Redirect(url);
            SiteMap.AddNode(MContext.GetString("title_usersearch"));
        }
    }
}
