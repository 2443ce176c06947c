/*
 * Page for viewing and checking one Intent record chosen by the id query value. OnLoad loads the
 * record and its related content, turns away users without access, binds the view and, on the
 * first request, remembers the referring URL. ok_Click saves the flag and remark and returns to
 * that URL; cancel_Click only returns.
 */
namespace Meta.Member
{
    using System;
    using System.Web.UI.WebControls;
    using Meta;
    using Meta.Controls;
    using Meta.Contents;
    using Content = Meta.Contents.Content;
    using Meta.Passport;
    using Meta.Data;

    public class IntentView : FormPage
    {
        protected Meta.Controls.MetaDataView view;
        protected System.Web.UI.WebControls.Button ok;
        protected System.Web.UI.WebControls.Button cancel;
        protected System.Web.UI.WebControls.TextBox remark;
        protected System.Web.UI.WebControls.CheckBox flag;

        Intent data;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            int rid = MContext.GetIntFromQueryString("id");
            ok.Click += new EventHandler(ok_Click);
            cancel.Click += new EventHandler(cancel_Click);
            data = Interactions.Get(Intent.EntityCode, rid) as Intent;
            // A missing record sends the user to the error page and stops setup.
            if (data == null)
            {
                PageHelper.RedirectErrorPage("数据不存在！");
                return;
            }

            Content con=Accessor.GetContent(ContentConfig.GetCode(data.ContentType), data.ContentId);
            // && binds tighter than ||: a non-admin must own the intent, and an admin must own the
            // related content or pass Authorize.Validate for shop rights on it. Both failures show
            // the same not-found message.
            if(!Authentication.IsAdmin && data.OwnerId != Users.CurrentUser.UserId || Authentication.IsAdmin && con.UserId != Users.CurrentUser.UserId && !Authorize.Validate("shop",con.Id))
            {
                PageHelper.RedirectErrorPage("数据不存在！");
                return;
            }
            // The view is rebound on every request, postbacks included, from the freshly loaded
            // record.
            this.view.DataSource = data;
            this.view.DataBind();

            if (!IsPostBack)
            {
                // The referrer is kept in view state so it survives the postback raised by ok or
                // cancel; with no referrer, both buttons leave the user on this page.
                Uri uri = Request.UrlReferrer;
                if (uri != null)
                    ViewState["ret"] = uri.ToString();
                remark.Text = data.Remark;
                // Flag is stored as an int: 1 ticks the box, and any other value leaves it clear.
                flag.Checked = data.Flag == 1;
            }
        }
        void cancel_Click(object sender, EventArgs e)
        {
            if (ViewState["ret"] != null)
                Response.Redirect(ViewState["ret"].ToString());
        }
        void ok_Click(object sender, EventArgs e)
        {
            // The changes go onto the record loaded in OnLoad of this same postback and are then
            // saved with ActionType.Check.
            data.Flag = flag.Checked ? 1 : 0;
            data.Remark = remark.Text;
            Interactions.Access(Intent.EntityCode, data,ActionType.Check );
            if (ViewState["ret"] != null)
                Response.Redirect(ViewState["ret"].ToString());
        }
    }
}
