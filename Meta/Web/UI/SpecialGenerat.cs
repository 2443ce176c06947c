/*
 * Shows specials in a paged grid and regenerates index pages for the ticked ones through a client
 * callback. The pid query value picks the parent level: -1 shows the top level, with links to each
 * special's children. The g value is carried through every link. The grid is rebuilt and bound on
 * every request. RowDataBound fills in the channel column and registers each row checkbox with
 * CheckedScript, whose getchecked script gives doGenerat the ticked rows. RaiseCallbackEvent maps
 * those row indexes to special ids through DataKeys, registers a TaskGeneratCnIndex and returns a
 * message through retmsg.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Meta.Contents;
using Special = Meta.Contents.Special;
using Meta.Controls;
using Meta.Data;
using Meta.Tasking;


namespace Meta.Web.UI
{
    public class SpecialGenerat : Meta.Controls.BaseTemplateControl, ICallbackEventHandler
    {
        CheckBox cbtask, cbchilds;
        Button btindex;
        GridView gridView;
        /// <summary>
        /// Collects the client ids of the row checkboxes while rows are bound; its scripts are
        /// generated only after DataBind.
        /// </summary>
        CheckedScript selects;
        MapPathbar mappath;

        Pagination toPage;
        /// <summary>
        /// parentId selects the level listed and decides whether the class link column exists. g is
        /// only passed on in URLs.
        /// </summary>
        int parentId;
        int g;

        string retmsg = "";
        public SpecialGenerat()
        {
            FileUrl = UIUtils.ResolveControlUrl("specialgenerat.ascx");
        }


        protected override void AttachChildControls()
        {
            cbtask = this.FindControl("cbtask") as CheckBox;
            cbchilds = this.FindControl("cbchilds") as CheckBox;
            btindex = this.FindControl("btindex") as Button;
            gridView = this.FindControl("gridView") as GridView;
            mappath = this.FindControl("mappath") as MapPathbar;
            toPage = this.FindControl("toPage") as Pagination;

            selects = new CheckedScript();
            // The name must match the header checkbox's onclick handler, ClientID + "_checked",
            // set in gridView_RowDataBound.
            selects.FunctionName = ClientID + "_checked";
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            btindex.Attributes.Add("onclick", "return doGenerat();");

            cbtask.Enabled = false;

            parentId = MContext.GetIntFromQueryString("pid");
            g = MContext.GetIntFromQueryString("g");
            // When a sub-level is shown, an up link points to the same path without pid and keeps
            // g.
            if (parentId > -1)
            {
                string url = Page.Request.Path + "?g=" + g;
                mappath.Add(base.GetLang("up"), url);
            }
            // Binding on every request, callbacks included, rebuilds the rows, so the row indexes
            // from the callback can be looked up in gridView.DataKeys.
            GridDataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName + "do"))
            {
                // The callback argument has the form check=<ticked rows from
                // getchecked>&childs=<true|false>.
                string js = @"
<script type ='text/javascript'> 
 function doGenerat(){ 
     var flag = 'check='+getchecked(); 
     flag +='&childs='+ document.getElementById('" + cbchilds.ClientID + @"').checked;     
     document.getElementById('[id]').disabled='disabled';       
     [DoCallback]; 
     return false;          
 }
function doMsg(args,context){
    alert(args);
      document.getElementById('[id]').disabled=false;    
}
</script>";
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName + "do"
                      , js.Replace("[id]", btindex.ClientID).Replace("[DoCallback]", Page.ClientScript.GetCallbackEventReference(this, "flag", "doMsg", null)));
            }
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

                // Cells[3] is the channel column from InitGridView, which binds the raw channelid.
                // The id is replaced by the channel name, or by the "top" label when ChannelId is
                // -1 or no channel is found.
                Special s = e.Row.DataItem as Special;

                string chname = base.GetLang("top");
                if (s.ChannelId > -1)
                {
                    Channel channel = Channels.GetChannel(s.ChannelId);
                    if (channel != null)
                        chname = channel.ChannelName;
                }
                e.Row.Cells[3].Text = chname;

                CheckBox cb = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (cb != null)
                {
                    // Ids are added in row order, the same order as gridView.Rows and DataKeys.
                    selects.AddControlId(cb.ClientID);
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox cb = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (cb != null)
                {
                    // Ticking the header box calls the CheckedScript function with its new state.
                    cb.Attributes.Add("onclick", ClientID + "_checked(this.checked)");
                }
            }
        }

        protected void GridDataBind()
        {
            // Columns are cleared and rebuilt before every bind, so the class column can follow
            // the current parentId.
            InitGridView();

            ObjectSet os = Specials.GetSpecials(parentId, toPage.PageIndex, toPage.PageSize);

            // Pagination needs the total count to work out its pages; only the current page's list
            // is bound.
            toPage.TotalData = os.TotalCount;
            gridView.DataSource = os.List;
            gridView.DataBind();

            // The script is taken after DataBind because only then has selects received every
            // row's checkbox id.
            string clientjs = selects.Script();
            // Both blocks are guarded by the first key, so both are registered once per page.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName))
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, clientjs);
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "getchecked", selects.GetCheckedScript("getchecked"));
            }

        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();

            // specialId as the data key lets SelectedChannels turn a row index into a special id.
            gridView.DataKeyNames = new string[] { "specialId" };

            TemplateField tf = new TemplateField();
            tf.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            tf.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            tf.ItemStyle.Width = 30;

            gridView.Columns.Add(tf);

            BoundField col = new BoundField();
            col.HeaderText = "ID";
            col.DataField = "specialId";
            col.ItemStyle.Width = 30;
            col.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(col);

            col = new BoundField();
            col.HeaderText = this.GetLang("Name");
            col.DataField = "SpecialName";
            col.ItemStyle.Width = 100;
            gridView.Columns.Add(col);

            col = new BoundField();
            col.HeaderText = this.GetLang("Channel");
            col.DataField = "channelid";
            col.ItemStyle.Width = 80;
            col.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(col);

            HyperLinkField hlf = new HyperLinkField();
            hlf.Text = this.GetLang("View", " page");
            hlf.DataNavigateUrlFields = new string[] { "Url" };
            hlf.DataNavigateUrlFormatString = "{0}";
            hlf.Target = "_blank";
            hlf.ItemStyle.Width = 60;
            hlf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

            gridView.Columns.Add(hlf);

            // Only the top level gets the class link, which reopens this page with pid set to the
            // row's specialId.
            if (parentId == -1)
            {
                hlf = new HyperLinkField();
                hlf.Text = this.GetLang("View", " class");
                hlf.DataNavigateUrlFields = new string[] { "specialId" };
                hlf.DataNavigateUrlFormatString = Page.Request.Path + "?g=" + g + "&pid={0}";
                hlf.ItemStyle.Width = 60;
                hlf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;

                gridView.Columns.Add(hlf);
            }

        }

        private List<IChannel> SelectedChannels()
        {
            List<IChannel> list = new List<IChannel>();
            // Reads the posted state of each row checkbox and uses the row's position as the index
            // into DataKeys.
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox cb = row.Cells[0].FindControl("check") as CheckBox;

                if (cb != null && cb.Checked)
                {
                    int id = TypeParse.ToInt(gridView.DataKeys[i].Value.ToString());
                    Special special = Specials.GetSpecial(id);
                    list.Add(special);
                }

            }
            return list;
        }
        /// <summary>
        /// Takes comma-separated row indexes. Empty pieces and negative values are skipped.
        /// Example: "0,2," → rows 0 and 2 → their specialIds → two specials loaded with
        /// Specials.GetSpecial.
        /// </summary>
        private List<IChannel> SelectedChannels(string eventArgument)
        {
            List<IChannel> list = new List<IChannel>();

            string[] indexs = eventArgument.Split(',');
            foreach (string iv in indexs)
            {
                if (!string.IsNullOrEmpty(iv))
                {
                    int i = TypeParse.ToInt(iv);
                    if (i > -1)
                    {
                        int id = TypeParse.ToInt(gridView.DataKeys[i].Value.ToString());
                        Special special = Specials.GetSpecial(id);
                        list.Add(special);
                    }
                }
            }
            return list;
        }

        private string GeneratIndexs(List<IChannel> list, Hashtable args)
        {
            // childs falls back to true when it is missing or does not parse.
            TaskGeneratCnIndex ctask = new TaskGeneratCnIndex(list, TypeParse.ToBoolean(args["childs"], true));
            AsyncTaskRuntime.Instance().RegistTask(ctask, GetLang("Update", " list", "page"));

            return this.GetLang("Update", " special", " tasks executed");
        }

        #region ICallbackEventHandler 成员

        public string GetCallbackResult()
        {
            return retmsg;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            Hashtable args = UIUtils.ToArray(eventArgument);
            // A callback with no ticked rows registers no task and returns the "did not select"
            // message instead.
            List<IChannel> list = SelectedChannels(args["check"].ToString());
            if (list.Count > 0)
            {
                retmsg = GeneratIndexs(list, args);
            }
            else
                retmsg = this.GetLang("Did not selected any");
        }

        #endregion
    }
}
