/*
 * An admin control for listing and editing a channel's name/value parameters, built from the
 * params.ascx template. AttachChildControls checks permission, remembers the referring page for
 * the Back button, finds the named child controls and wires their events, binds the grid, and
 * builds the site-map trail through the channel's parents. Each grid or button event either
 * changes data through Channels.ParameterAltering or changes EditIndex. It then calls
 * GridDataBind, which rebuilds the columns and reloads Channels.GetParams for the channel given by
 * cid.
 */
using System;
using System.Web;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Meta.Controls;
using Meta.Contents;
using Meta.Data;
using Meta.Passport;
using System.Data;
using System.Collections.Specialized;

namespace Meta.Web.UI
{
   public class ChannelParams : BaseTemplateControl
    {
        GridView gridView;
        Button btOk;
        TextBox paramSrc;
        TextBox paramValue;
        /// <summary>
        /// Taken from the cid query value on every AttachChildControls; the add, update and bind
        /// steps all use it.
        /// </summary>
        int channelId;
        Button btBack;
        public ChannelParams()
        {
            this.FileUrl = UIUtils.ResolveControlUrl("params.ascx");  
       }
        protected override void  AttachChildControls()
        {
            Permissions.AccessCheck(9001, 1);
            // Saved only on the first request; on postbacks the referrer is this same page and
            // would overwrite the address that Back returns to.
            if (!this.Page.IsPostBack && this.Page.Request.UrlReferrer != null)
            {
                this.ViewState["returl"] = this.Page.Request.UrlReferrer.AbsoluteUri;
            }       
        
            channelId = MContext.GetIntFromQueryString("cid");
            // The lookups use "as", so the template must contain paramSrc, paramValue, btOk,
            // btBack and gridView with these types, or the event wiring below throws.
            this.paramSrc = this.FindControl("paramSrc") as TextBox;
            this.paramValue = this.FindControl("paramValue") as TextBox;
            this.btOk = this.FindControl("btOk") as Button;
            this.btOk.Click += new EventHandler(btOk_Click);
            this.btBack= this.FindControl("btBack") as Button;
            this.btBack.Click += new EventHandler(btBack_Click);
            this.gridView = this.FindControl("gridView") as GridView;
            this.gridView.RowDeleting += new GridViewDeleteEventHandler(grid_RowDeleting);
            this.gridView.RowDataBound += new GridViewRowEventHandler(grid_RowDataBound);
            this.gridView.RowEditing += new GridViewEditEventHandler(gridView_RowEditing);
            this.gridView.RowCancelingEdit += new GridViewCancelEditEventHandler(gridView_RowCancelingEdit);
            this.gridView.RowUpdating += new GridViewUpdateEventHandler(gridView_RowUpdating);
            this.GridDataBind();
            SiteMap.AddNode(this.GetLang("Channel", " manage"), Urls.GetUrl("channellist"));
            Channel channel = Channels.GetChannel(channelId);
            // A ParentId of -1 marks a root channel, so only channels that have a parent get the
            // parent trail.
            if (channel != null && channel.ParentId > -1)
            {
                NameValueCollection urls=new NameValueCollection();
                int parent=channel.ParentId;
                // Walks upward and collects the nearest parent first; for C under B under A it
                // collects B and then A. Two parents with the same name would merge into one
                // NameValueCollection key holding comma-joined URLs.
                while (parent>-1)
                {
                    Channel parentchannel = Channels.GetChannel(parent);
                    urls.Add(parentchannel.ChannelName, Urls.GetUrl("channellist") + "?pid=" + parent);
                    parent = parentchannel.ParentId;
                }
                // Reading from the end adds A before B, so the trail runs from the root down; the
                // channel itself is appended last.
                for (int i = urls.Count - 1; i > -1; i--)
                {
                    SiteMap.AddNode(urls.Keys[i], urls[i]);
                }
            }
            if (channel != null)
            {
                SiteMap.AddNode(channel.ChannelName);
            }
        }

        private void btBack_Click(object sender, EventArgs e)
        {
            if (this.ViewState["returl"] != null)
            {
                this.Context.Response.Redirect(this.ViewState["returl"].ToString().ToString());
            }
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            // Adds a parameter from the two text boxes, clears them, and rebinds so the new row
            // appears.
            ChannelParameter info = new ChannelParameter();
            info.ParamCode = paramSrc.Text;
            info.ParamValue = paramValue.Text;
            info.ChannelId = channelId;
            Channels.ParameterAltering(info, ActionType.Add);
            paramSrc.Text = "";
            paramValue.Text = "";
            this.GridDataBind();
        }

        void grid_RowDataBound(object sender, GridViewRowEventArgs e)
        {

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                // Cells[2] is the command column from SetGridView. In display mode its controls
                // are the edit link, a spacer and the delete link; in edit mode index 2 is the
                // cancel link, so the text is compared before the delete confirmation is attached.
                LinkButton lbt = e.Row.Cells[2].Controls[2] as LinkButton;
                string buttonText = lbt.Text;
                if (buttonText == this.GetLang("delete"))
                {
                    lbt.Attributes.Add("onclick", "return confirm('" + this.GetLang("Are you sure you want to delete"," params") + "');");
                }

                // In edit mode the value cell's first control is the edit TextBox, which is
                // widened here.
                if ((e.Row.RowState & DataControlRowState.Edit) != 0)
                {
                    TextBox paramValue = e.Row.Cells[1].Controls[0] as TextBox;
                    paramValue.Width = 200;
                }
            }
        }
        private void grid_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            try
            {
                // The key comes from DataKeyNames "paramid"; any failure while parsing, loading or
                // deleting sends the user to the error page.
                int index = int.Parse(this.gridView.DataKeys[e.RowIndex].Value.ToString());
                Channels.ParameterAltering(Channels.GetParameter(index),ActionType.Delete);
            }
            catch (Exception ex)
            {
                PageHelper.RedirectErrorPage(ex);
            }

            this.GridDataBind();
        }

        private void gridView_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            try
            {
                int index = int.Parse(this.gridView.DataKeys[e.RowIndex].Value.ToString());
                ChannelParameter info = Channels.GetParameter(index);
                // In edit mode cells 0 and 1 hold TextBoxes for paramcode and paramvalue, in the
                // column order from SetGridView.
                info.ParamCode = ((TextBox)this.gridView.Rows[e.RowIndex].Cells[0].Controls[0]).Text;
                info.ParamValue= ((TextBox)this.gridView.Rows[e.RowIndex].Cells[1].Controls[0]).Text;                
                Channels.ParameterAltering(info,ActionType.Update);
            }
            catch (Exception ex)
            {
                PageHelper.RedirectErrorPage(ex);
            }
            // Setting EditIndex to -1 leaves edit mode, and the rebind shows the saved values.
            this.gridView.EditIndex = -1;
            this.GridDataBind();
        }

        private void gridView_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {

            this.gridView.EditIndex = -1;
            this.GridDataBind();
        }

        private void gridView_RowEditing(object sender, GridViewEditEventArgs e)
        {

            // Rebinding after changing EditIndex is what makes the chosen row render with text
            // boxes.
            this.gridView.EditIndex = e.NewEditIndex;
            this.GridDataBind();
        }

        protected void GridDataBind()
        {
            this.SetGridView();
            this.gridView.DataSource =Channels.GetParams(channelId);
            this.gridView.DataBind();
        }
        protected void SetGridView()
        {
            this.gridView.AutoGenerateColumns = false;
            // The columns are cleared and rebuilt on every bind, so repeated GridDataBind calls do
            // not stack columns. The order (name, value, commands) is the cell order the other
            // handlers index by.
            this.gridView.Columns.Clear();
            this.gridView.DataKeyNames=new string[]{"paramid"};
            BoundField field = new BoundField();
            field.HeaderText = this.GetLang("Name");
            field.DataField = "paramcode";
            field.ItemStyle.Width = 120;
            this.gridView.Columns.Add(field);
            field = new BoundField();
            field.HeaderText = this.GetLang("Value");
            field.DataField = "paramvalue";
            this.gridView.Columns.Add(field);

            CommandField commandField = new CommandField();
            commandField.ItemStyle.Width = 60;
            commandField.ButtonType = ButtonType.Link;            
            commandField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            commandField.CancelText = this.GetLang("Cancel");
            commandField.DeleteText = this.GetLang("Delete");
            commandField.EditText = this.GetLang("Alter");
            commandField.UpdateText = this.GetLang("OK");
            // Puts the command links in their own validation group named "none", so validators
            // outside that group do not stop them.
            commandField.ValidationGroup = "none";
            commandField.ShowCancelButton = true;
            commandField.ShowDeleteButton = true;
            commandField.ShowEditButton = true;
            this.gridView.Columns.Add(commandField);
        }
    }
}
