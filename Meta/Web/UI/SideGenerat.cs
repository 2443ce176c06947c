/*
 * Admin control that lists the site's single pages in a grid with checkboxes and regenerates the
 * chosen ones without a postback. Binding the grid records each row's checkbox client id in a
 * CheckedScript, which then emits the select-all and getchecked functions. OnPreRender adds
 * doGenerat, which sends the checked row indexes and the page checkbox state through an ASP.NET
 * client callback. RaiseCallbackEvent maps the indexes back to page ids through the grid's
 * DataKeys, builds the content list and registers a generation task, and GetCallbackResult returns
 * the message stored in retmsg.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Contents;
using Content = Meta.Contents.Content;
using Meta.Generating;
using Meta.Platform;
using Meta.Passport;
using Meta.Tasking;


namespace Meta.Web.UI
{

	//单页面生成
    public class SideGenerat : BaseTemplateControl, ICallbackEventHandler
    {
        private CheckBox cbtask;
        private Button btindex;
        private GridView gridView;
        /// <summary>
        /// Collects checkbox ids during data binding; it must be filled before Script is called in
        /// GridDataBind.
        /// </summary>
        private CheckedScript selects;
        private CheckBox cbpage;
        private int g;
        
        public SideGenerat()
        {
            FileUrl = UIUtils.ResolveControlUrl("sidegenerat.ascx");
        }

        protected override void AttachChildControls()
        {
            cbpage = this.FindControl("cbpage") as CheckBox;
            cbtask = this.FindControl("cbtask") as CheckBox;
            btindex = this.FindControl("btindex") as Button;
            gridView = this.FindControl("gridView") as GridView;
            selects = new CheckedScript();
            // Must match the name used by the header checkbox's onclick in gridView_RowDataBound,
            // which is ClientID plus _checked.
            selects.FunctionName = ClientID + "_checked";
            this.gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            // The handler returns false, so the button never posts back; the work goes through the
            // callback instead.
            this.btindex.Attributes.Add("onclick", "return doGenerat();");
            cbtask.Enabled = false;
            g = MContext.GetIntFromQueryString("g");
            // Binding here on every request rebuilds the rows and their DataKeys, which
            // RaiseCallbackEvent needs to turn indexes into page ids.
            this.GridDataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {            
            base.OnPreRender(e);

            // Registered once per page under the type name plus do. The script builds an argument
            // such as check=0,2,&page=true, disables the button and fires the callback, and doMsg
            // then shows the reply and enables the button again.
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName + "do"))
            {
                string scrip = @"
<script type ='text/javascript'> 
 function doGenerat(){ 
     var flag='check='+getchecked(); 
     flag +='&page='+ document.getElementById('" + cbpage.ClientID + @"').checked;    
     document.getElementById('[id]').disabled='disabled';   
     [DoCallback];
     return false;         
 }
function doMsg(args,context){
    alert(args);
    document.getElementById('[id]').disabled=false;   
}
</script>";

                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName + "do",
                    scrip.Replace("[id]", this.btindex.ClientID).Replace("[DoCallback]",
                    Page.ClientScript.GetCallbackEventReference(this, "flag", "doMsg", null)));
            }
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Rows bind in order, so a checkbox's position in the id list equals its grid row
            // index. getchecked returns those positions, and SelectedContents(string) uses them as
            // DataKeys indexes.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {

                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                //获取行中的check
                CheckBox ck = e.Row.Cells[0].FindControl("check") as CheckBox;
                if (ck != null)
                {
                    selects.AddControlId(ck.ClientID);
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header)
            {
                CheckBox ck_all = e.Row.Cells[0].FindControl("check_all") as CheckBox;
                if (ck_all != null)
                {
                    ck_all.Attributes.Add("onclick", this.ClientID + "_checked(this.checked)");
                }
            }
        }


        protected void GridDataBind()
        {
            InitGridView();
            this.gridView.DataSource = Channels.GetSidepages();
            this.gridView.DataBind();
            // The script is generated after DataBind so it includes every row id; only the first
            // registration under this type's name is kept.
            string script = selects.Script();
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType().FullName))
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), GetType().FullName, script);
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "getchecked", selects.GetCheckedScript("getchecked"));
            }
        }

        /// <summary>
        /// Columns are cleared and rebuilt on every bind. The first column must hold the check and
        /// check_all checkboxes, because the row handlers look them up in cell 0; pageId is the
        /// data key.
        /// </summary>
        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();
            gridView.DataKeyNames = new string[] { "pageId" };

            TemplateField tf;
            BoundField bf;
            HyperLinkField hf;

            tf = new TemplateField();
            tf.ItemTemplate = new SimpleTemplate(typeof(CheckBox), "check");
            tf.HeaderTemplate = new SimpleTemplate(typeof(CheckBox), "check_all");
            tf.ItemStyle.Width = 30;
            this.gridView.Columns.Add(tf);

            bf = new BoundField();
            bf.HeaderText = "ID";
            bf.DataField = "pageId";
            bf.ItemStyle.Width = 30;
            bf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = GetLang("Name");
            bf.DataField = "name";
            bf.ItemStyle.Width = 120;
            this.gridView.Columns.Add(bf);

            bf = new BoundField();
            bf.HeaderText = GetLang("Description");
            bf.DataField = "Description";
            this.gridView.Columns.Add(bf);

            hf = new HyperLinkField();
            hf.Text = GetLang("Open", " page");
            hf.DataNavigateUrlFields = new string[] { "filename" };
            // Links each row to the application path plus the page's file name, opened in a new
            // window.
            hf.DataNavigateUrlFormatString = MContext.ApplicationPath + "{0}";
            hf.Target = "_blank";
            hf.ItemStyle.Width = 60;
            hf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            this.gridView.Columns.Add(hf);


        }

        /// <summary>
        /// Server-side variant that reads the posted checkbox states instead of a callback
        /// argument.
        /// </summary>
        private List<Content> SelectedContents()
        {
            List<Content> list = new List<Content>();
            for (int i = 0; i < gridView.Rows.Count; i++)
            {
                GridViewRow row = gridView.Rows[i];
                CheckBox check = row.Cells[0].FindControl("check") as CheckBox;
                if (check != null && check.Checked)
                {
                    int id = TypeParse.ToInt(gridView.DataKeys[i].Value.ToString());
                    Sidepage sp = Channels.GetSidepage(id);
                    list.Add(sp.GetContent());
                }
            }
            return list;
        }
        private List<Content> SelectedContents(string arg)
        {
            List<Content> list = new List<Content>(); 
            // The argument is the getchecked output, such as 0,2, so the trailing empty entry is
            // skipped.
            string[] index = arg.Split(new char[] { ',' });

            foreach (string i in index)
            {
                if (!string.IsNullOrEmpty(i))
                {
                    int row = TypeParse.ToInt(i);
                    if (row > -1)
                    {
                        int id = TypeParse.ToInt(gridView.DataKeys[row].Value.ToString());
                        Sidepage sp = Channels.GetSidepage(id);
                        string[] ss = sp.GetParamList();
                        // A page without parameters yields one content. With parameters, one
                        // content per value is made, each holding its value under tempvalue. The
                        // first keeps its own URL and later ones get a numbered file name, so for
                        // about.html and values a, b, c the URLs are about.html, about_1.html and
                        // about_2.html.
                        if (ss == null || ss.Length == 0)
                        {
                            Content c = sp.GetContent();
                            list.Add(c);
                        }
                        else
                        {
                            int n = 0;
                            string filename = sp.FileName;
                            foreach (string s in ss)
                            {
                                Content c = sp.GetContent();
                                c["tempvalue"] = s;
                                if (n > 0)
                                {
                                    c.PageUrl = filename.Replace(".", "_" + n + ".");
                                }
                                list.Add(c);
                                n++;
                            } 
                        }
                    }
                }
            }
            return list; 

        }

        /// <summary>
        /// Returns the fixed message right after registering the task, without waiting for or
        /// reporting its outcome.
        /// </summary>
        private string GeneratSidepages(List<Content> list, bool gpage)
        { 
            TaskGeneratSideContents t = new TaskGeneratSideContents(list, gpage);
            AsyncTaskRuntime.Instance().RegistTask(t, GetLang("Update", " singlepage"));
            return GetLang("Update", " singlepage", " tasks executed");
        }
        #region
        private string retmsg = "";
        public string GetCallbackResult()
        {
            return retmsg;
        }

        /// <summary>
        /// ASP.NET calls this before GetCallbackResult in the same request, so retmsg carries the
        /// reply between them. Generation runs when at least one page was selected or the page flag
        /// is set; otherwise a not-selected message is returned.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            Hashtable ht = UIUtils.ToArray(eventArgument);
            bool gpage = TypeParse.ToBoolean(ht["page"], false);
            List<Content> clist = SelectedContents(ht["check"].ToString());
            if (clist.Count > 0 || gpage)
            {
                this.retmsg = GeneratSidepages(clist, gpage);
            }
            else
            { retmsg = GetLang("Did not selected any"); }

            return;
        }
        #endregion
    }
}
