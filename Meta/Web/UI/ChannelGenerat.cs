/*
 * Shows the child channels of the channel named by the "pid" query value in a grid, with a
 * breadcrumb of its ancestors. It also lets the user queue index or content regeneration for the
 * ticked rows through an ASP.NET client callback. AttachChildControls finds the template controls,
 * builds the breadcrumb and binds the grid. OnPreRender emits the doGenerat script, which packs
 * the checkbox, count and date values into a query-style string and fires the callback.
 * RaiseCallbackEvent parses that string with UIUtils.ToArray, maps the ticked row indexes to
 * channels and registers an asynchronous task. GetCallbackResult then hands the stored message
 * back to doMsg.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Collections;
using System.IO;
using System.Data;
using System.Data.SqlClient;

using Meta;
using Meta.Contents;
using Meta.Controls;
using Meta.Security;
using Meta.Tasking;
using Meta.Data;
using System.Collections.Specialized;



namespace Meta.Web.UI
{
    public class ChannelGenerat : BaseTemplateControl, ICallbackEventHandler 
    {

        private CheckBox cbtask, cbchilds, cbtop,  cbdate, cbsort;        
        private TextBox txtcount;
        private GridView gridView;

        private DropDownCalendar destart, deend;

        private Button btindex, btcontent;
        private CheckedScript selects;
        private MapPathbar mappath;
        private int parentId;
        /// <summary>
        /// Read from the "g" query value with 0 as fallback, and copied into every breadcrumb and
        /// "child channels" link so that navigating keeps it.
        /// </summary>
        private int g;

        /// <summary>
        /// Set by RaiseCallbackEvent and read by GetCallbackResult, which ASP.NET calls in that
        /// order within one callback request. It stays empty when a selection exists but "s" is
        /// neither 0 nor 1.
        /// </summary>
        string retmsg = "";
        public ChannelGenerat()
        {
            FileUrl = UIUtils.ResolveControlUrl("channelgenerat.ascx");
        }



        /// <summary>
        /// Runs before the callback is raised, so the grid is rebuilt and rebound on every request,
        /// callbacks included. RaiseCallbackEvent depends on gridView.DataKeys being filled.
        /// </summary>
        protected override void AttachChildControls()
        {

            if (!Page.IsPostBack)
            {
                Meta.Keys.Validate();
            }

            cbtask = FindControl("cbtask") as CheckBox;            
            cbchilds = FindControl("cbchilds") as CheckBox;
            cbtop = FindControl("cbtop") as CheckBox;            
            cbdate = FindControl("cbdate") as CheckBox;
            cbsort = FindControl("cbsort") as CheckBox;


            txtcount = FindControl("txtcount") as TextBox;

            destart = FindControl("destart") as DropDownCalendar;
            deend = FindControl("deend") as DropDownCalendar;

            btindex = FindControl("btindex") as Button;
            btcontent = FindControl("btcontent") as Button;
            gridView = FindControl("gridView") as GridView;
            mappath = FindControl("mappath") as MapPathbar;
            selects = new CheckedScript();
            // This name must match the function the header checkbox calls in
            // gridView_RowDataBound, ClientID + "_checked", or "select all" does nothing.
            selects.FunctionName = ClientID + "_checked";
            
            // Attached before GridDataBind so that each row's checkbox client id reaches selects
            // before its script is generated.
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);

           
            // Both buttons call the client script and return false, so there is no postback. Flag
            // 0 means contents and 1 means index, matching the "s" test in RaiseCallbackEvent.
            btcontent.Attributes.Add("onclick", "return doGenerat(0);");
            btindex.Attributes.Add("onclick", "return doGenerat(1);");

            // The task checkbox is kept disabled, and doGenerat does not send its state.
            cbtask.Enabled = false;

           
            parentId = MContext.GetIntFromQueryString("pid");
            g = MContext.GetIntFromQueryString("g",0);
            if (parentId > -1)
            {

                // For example, with g=0 the "{0}" is later filled with a parent id, giving
                // ".../page?g=0&pid=3".
                string link = Page.Request.Path + "?g=" + g + "&pid={0}";
                NameValueCollection nv = new NameValueCollection();
                Channel c = Channels.GetChannel(parentId);
                nv.Add(c.ChannelName, string.Format(link, c.ParentId));
                // Walks up the parent chain until a ParentId of 0 or less. Each entry links to its
                // own parent's listing, and the collection fills child first. Two ancestors with
                // the same name share one key, whose value joins both links with a comma.
                while (c.ParentId>0)
                {
                    c = Channels.GetChannel(c.ParentId);
                    nv.Add(c.ChannelName, string.Format(link, c.ParentId));
                }


                // Reads the collection backwards so the breadcrumb runs root first. Chain 7→3→0 is
                // stored as (7, 3) and added as 3 then 7.
                for (int i = nv.Count - 1; i > -1; i--)
                {
                    string key = nv.Keys[i];
                    mappath.Add(key, nv[key]);
                }

            }
          

            GridDataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

          

            // Keyed by type name plus "do", so the script is emitted once per page even with
            // several instances.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName + "do"))
            {
                // Produces text like "s=1&check=0,2&childs=true&top=false&count=20&...". The
                // values are not URL-encoded, and UIUtils.ToArray splits them on '&' and '='.
                string dosc = @"
<script type ='text/javascript'> 
 function doGenerat(flag){  
     flag='s='+flag;
     flag += '&check='+getchecked(); 
     flag +='&childs='+ document.getElementById('"
                + cbchilds .ClientID+ @"').checked;     
     flag +='&top='+ document.getElementById('" + cbtop.ClientID + @"').checked;    
     flag +='&count='+ document.getElementById('" + txtcount.ClientID + @"').value;   
     flag +='&date='+ document.getElementById('" + cbdate.ClientID + @"').checked;   
     flag +='&start='+ document.getElementById('" + destart.ClientID + @"').value;  
     flag +='&end='+ document.getElementById('" + deend.ClientID + @"').value;  
     flag +='&sort='+ document.getElementById('" + cbsort.ClientID + @"').checked;  
     document.getElementById('[id1]').disabled='disabled'; 
     document.getElementById('[id2]').disabled='disabled'; 
     [DoCallback]; 
     return false;        
 }
function doMsg(args,context){
    alert(args);
    document.getElementById('[id1]').disabled=false; 
    document.getElementById('[id2]').disabled=false; 
}
</script>";
                // The placeholders are replaced with the two buttons' client ids, which are
                // disabled during the callback and re-enabled by doMsg, and with the callback
                // reference that sends "flag" to RaiseCallbackEvent.
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName + "do", dosc.Replace("[id1]",btindex.ClientID)
                    .Replace("[id2]",btcontent.ClientID).Replace("[DoCallback]",Page.ClientScript.GetCallbackEventReference(this,"flag","doMsg",null)));
            }
        }

        void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

              
                Channel c = e.Row.DataItem as Channel;
                string type = GetLang("Undefined");
                // A ContentType of -1, or one with no plugin entry in ContentConfig, shows the
                // localized "Undefined".
                if (c.ContentType != -1)
                {
                    Meta.Contents.PluginItem item = ContentConfig.GetConfig().Get(c.ContentType);
                    if (item != null)
                        type = item.Name;
                }
                // Cell 3 is the "Type" column in the order InitGridView sets: checkbox, ID, Name,
                // Type, Open, Child.
                e.Row.Cells[3].Text = type;

                CheckBox check = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (check != null)
                {
                    // Collects each row checkbox's client id so that selects.Script() can tick or
                    // clear them all.
                    selects.AddControlId(check.ClientID);
                   
                }

            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox check = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (check != null)
                {
                    check.Attributes .Add("onclick", ClientID + "_checked(this.checked)");

                }
            }
        }


    
        protected void GridDataBind()
        {

            InitGridView();

            // Lists the children of parentId, and each item is cast to Channel in
            // gridView_RowDataBound.
            gridView.DataSource = Channels.GetChannels(parentId);
            gridView.DataBind();

            // Must follow DataBind, because the control ids are gathered while rows bind.
            string scr = selects.Script();

            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName))
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, scr);
                // Registers a client function "getchecked" that doGenerat calls. Its result
                // arrives as "check", which SelectedChannels(string) reads as comma-separated row
                // indexes.
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "getchecked", selects.GetCheckedScript("getchecked"));
            }


        }

        protected void InitGridView()
        {

            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            // DataKeys holds each row's ChannelId, and the row index sent by the client is turned
            // back into a channel id through it.
            gridView.DataKeyNames = new string[] { "ChannelId" };


            TemplateField field = new TemplateField();
            field.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            field.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            field.ItemStyle.Width = 30;
            gridView.Columns.Add(field);
            
            BoundField bfield = new BoundField();
            bfield.HeaderText = "ID";
            bfield.DataField = "ChannelID";
            bfield.ItemStyle.Width = 30;
            bfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bfield);

            bfield = new BoundField();
            bfield.HeaderText = GetLang("Name");
            bfield.DataField = "ChannelName";
            bfield.ItemStyle.HorizontalAlign = HorizontalAlign.Left;
            gridView.Columns.Add(bfield);

            bfield = new BoundField();
            bfield.HeaderText = GetLang("Type");
            bfield.DataField = "contenttype";
            bfield.ItemStyle.Width = 80;
            bfield.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(bfield);

            HyperLinkField link = new HyperLinkField();
            link.Text = GetLang("Open"," page");
            link.DataNavigateUrlFields = new string[] { "url" };
            link.DataNavigateUrlFormatString = "{0}";
            link.Target = "_blank";
            link.ItemStyle.Width = 60;
            link.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(link);

            link = new HyperLinkField();
            link.Text = GetLang("Child", " channels");
            link.DataNavigateUrlFields = new string[] { "channelid" };
            // Each row links back to this page with its own id as "pid", opening that channel's
            // children.
            link.DataNavigateUrlFormatString = Page.Request.Path + "?g=" + g + "&pid={0}";
            link.ItemStyle.Width = 60;
            link.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(link);
        }


        private List<Channel> SelectedChannels()
        {
            List<Channel> list = new List<Channel>();
            for (int i = 0; i < gridView.Rows.Count;i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox c = row.Cells[0].FindControl("check") as CheckBox; 
                if (c != null && c.Checked)
                {

                    int cid = TypeParse.ToInt(gridView.DataKeys[i].Value.ToString());
                    Channel ch = Channels.GetChannel(cid);

                    list.Add(ch);

                }
            }
            return list;
        }



        /// <summary>
        /// Maps client row indexes to channels. "0,2," yields rows 0 and 2, and empty pieces are
        /// skipped. An index must lie within the rows bound on this request.
        /// </summary>
        private List<Channel> SelectedChannels(string arg)
        {
            List<Channel> list = new List<Channel>();

            string[] all = arg.Split(',');
            foreach (string item in all)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    int i = TypeParse.ToInt(item);
                    if (i > -1)
                    {
                        int cid = TypeParse.ToInt(gridView.DataKeys[i].Value.ToString());
                        Channel ch = Channels.GetChannel(cid);

                        list.Add(ch);
                    }

                }
            }
            return list;
        }



        private string GeneratIndexs(List<Channel> cns, Hashtable args)
        {
            // The task takes List<IChannel>, and List<Channel> cannot be passed as that type, so
            // the items are copied one by one.
            List<IChannel> list = new List<IChannel>();
            foreach (Channel item in cns)
            {
                list.Add(item);
            }
            // "childs" and "sort" come from the checkbox strings "true"/"false", with false passed
            // as the fallback.
            TaskGeneratCnIndex t = new TaskGeneratCnIndex(list,TypeParse.ToBoolean(args["childs"],false ),TypeParse.ToBoolean(args["sort"],false));
            AsyncTaskRuntime fc = AsyncTaskRuntime.Instance();

            fc.RegistTask(t,GetLang("Update"," list"));

            return GetLang("Update", " list", " Tasks executed");
        }


        private string GeneratContents(List<Channel> list, Hashtable args)
        {

            // The count is used only when "top" is ticked. For example, top=true&count=50 gives
            // 50, a missing count falls back to 20, and top=false gives 0.
            int topcount = TypeParse.ToBoolean(args["top"],false)? TypeParse.ToInt(args["count"],20):0;
            DateTime startdate = TypeParse.ToDateTime(args["start"],DateTime.Now.AddDays(-1));
            DateTime endDate = TypeParse.ToDateTime(args["end"],DateTime.Now);


            // When the date box is unticked, both bounds become DateTime.MinValue whatever was
            // typed.
            if (!TypeParse.ToBoolean(args["date"],false))
            {
                startdate = DateTime.MinValue;
                endDate = DateTime.MinValue;

            }

            TaskGeneratContents t = new TaskGeneratContents(list,topcount,startdate,endDate
                );
            
            AsyncTaskRuntime fc = AsyncTaskRuntime.Instance();
            fc.RegistTask(t,GetLang("Update"," contents"));

            return GetLang("Update", " contents", " Tasks executed");
            
        }


        #region ICallbackEventHandler 成员

        public string GetCallbackResult()
        {
            return retmsg;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            Hashtable args = UIUtils.ToArray(eventArgument);

            int s = TypeParse.ToInt(args["s"]);

            // An empty "check" value gives an empty list, so the user is asked to select a
            // channel.
            List<Channel> list = SelectedChannels(args["check"].ToString());

            if (list.Count>0)
            {
                if (s == 1)
                {
                    
                    retmsg = GeneratIndexs(list,args);

                }
                else if (s == 0)
                {
                    
                    retmsg = GeneratContents(list, args);

                }

            }
            else
            {
                retmsg =GetLang("Please select a","Channel");
            }
        }

        #endregion



    }
}
