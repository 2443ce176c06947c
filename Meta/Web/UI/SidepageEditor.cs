/*
 * Edit page for one sidepage record, built on the object-editor base class. CreateObject loads the
 * record named by the sid query value or starts a new one. Update saves it. CreateObject sets
 * editMode, and Update reads it to choose between update and create, so CreateObject has to run
 * first.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Contents;
using Meta.Controls;
using Meta;
using Meta.Data;

namespace Meta.Web.UI
{
    public class SidepageEditor : ObjectEditorControl
    {
        public SidepageEditor()
        {
            FileUrl = UIUtils.ResolveControlUrl("sidepageEditor.ascx");
        }
        bool editMode = false;
        protected override object CreateObject()
        {
            Meta.Passport.Permissions.AccessCheck(9001, Actions.Create);

            editMode = false;
            Sidepage o = null;
            HyperLink link = this.FindControl("link") as HyperLink;
            int sid = MContext.GetIntFromQueryString("sid");
            // Any sid below zero takes the create path.
            if (sid > -1)
            {
                editMode = true;
                o = Channels.GetSidepage(sid);
                if (o == null)
                {
                    DivDialog.ShowDialog(GetLang("Data not exist"));
                    return null;
                }
                DropDownList ct = this.FindControl("contenttype") as DropDownList;
                // On an existing page the content type cannot change, and the link opens that
                // page's content in the content editor, using its channel and content id.
                ct.Enabled = false;
                link.NavigateUrl = Urls.FormatUrl("contentedit", o.ChannelId) + "&gid=" + o.ContentId;
            }
            else
            {
                o = new Sidepage();
            }
            RedirectUrl = Urls.GetUrl("sidepagelist");
            SiteMap.AddNode(GetLang("Manage"," singlepage"), RedirectUrl);
            if (editMode)
                SiteMap.AddNode(o.Name);
            else
                SiteMap.AddNode(GetLang("New"));
            return o;
        }
        protected override void Update(object data)
        {
            // Saves the DataSource object, not the data parameter.
            Sidepage o = (Sidepage)DataSource;
            Channels.SidepageAltering(o, editMode ? ActionType.Update : ActionType.Create);
        }
    }
}
