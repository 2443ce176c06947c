/*
 * Generic list page for the entity type named by the "t" query value, loading plugin/list.ascx.
 * Like the channel list, it binds the grid during AttachChildControls on postbacks and in
 * OnPreRender on first loads. It also shows optional search and group-filter controls driven by
 * ListSet. A client function registered in OnPreRender posts a search string back to
 * RaisePostBackEvent, which adds it to the grid query.
 */
namespace Meta.Web.UI
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Meta.Contents;
	using Meta.Controls;
	using Meta.Data;
	using Meta.Passport;

	public class List : BaseTemplateControl, IPostBackEventHandler
	{
		private ListSet listSet;

		public List()
		{
			FileUrl = UIUtils.ResolveControlUrl("plugin/list.ascx");
			listSet = new ListSet();
		}

		protected virtual void GridBind()
		{
			MGridView gridView = FindControl("gridView") as MGridView;

			// When the group list is shown, a "gid" query value other than -1 filters the grid by
			// groupid.
			if ( listSet.ShowEnumList )
			{
				int gid = MContext.GetIntFromQueryString("gid");

				if ( gid != -1 )
				{
					gridView.DataQuery.AddParam("groupid", gid);
				}
			}

			gridView.DoDataBind();
		}
        
		protected override void AttachChildControls()
		{
            try
            {
                // Binding on postbacks here recreates the rows before postback events run.
                if (Page.IsPostBack)
                {
                    GridBind();
                }
            }
            catch (Exception ex)
            {
                PageHelper.RedirectErrorPage(ex.ToString());
            }

			try
			{
				string typecode = MContext.GetQueryString("t");
				Entity entity = EntityConfig.GetConfig().FindNode(typecode);

				// An unknown type code leaves the page without controls configured or a
				// breadcrumb.
				if ( entity == null )
				{
					return;
				}

				BaseObject record = entity.CreateInstance() as BaseObject;

				// A failed Valiadate only shows a dialog; the page setup continues.
				if ( !record.Valiadate() )
				{
					DivDialog.ShowDialog("没有权限执行操作！");
				}

				HyperLink hlcreate = FindControl("create") as HyperLink;

				if ( hlcreate != null )
				{
					hlcreate.NavigateUrl = Urls.FormatUrl("editor", MContext.GetQueryString("t"));
				}

				Panel pAdmin = FindControl("adminpanel") as Panel;

				HyperLink hlfind = FindControl("find") as HyperLink;

				if ( hlfind.Visible = listSet.ShowSearch && hlfind != null )
				{
					hlfind.NavigateUrl = "javascript:" +
						DivDialog.GetDialogScript(ResolveUrl(Urls.FormatUrl("finddialog", MContext.GetQueryString("t"))), 400, 300);
				}

				DDropDownList dlist = FindControl("ddlist") as DDropDownList;
				Button buttonSearch = FindControl("search") as Button;

				HyperLink hlenum = FindControl("adminenum") as HyperLink;

				// The group list takes priority: it shows the list, the search button and the
				// enum-admin link. Search alone hides the button and the link. With neither
				// enabled, the whole admin panel is hidden.
				if ( dlist.Visible = listSet.ShowEnumList )
				{
					dlist.TypeCode = listSet.EnumType;
					dlist.DataBind();
					dlist.SelectedValue = MContext.GetQueryString("gid");
					buttonSearch.Click += new System.EventHandler(search_Click);
					hlenum.NavigateUrl = "javascript:" +
						DivDialog.GetDialogScript(ResolveUrl(Urls.FormatUrl("enumdialog", listSet.EnumType)), 500, 300);
				}
				else if ( listSet.ShowSearch )
				{
					buttonSearch.Visible = false;
					hlenum.Visible = false;
				}
				else
				{
					pAdmin.Visible = false;
				}

				Personals.Set(ResourceLoader.Replace(entity.Name), Page.Request.Url.PathAndQuery);
				SiteMap.AddNode(ResourceLoader.Replace(entity.Name));
			}
			catch ( Exception ex )
			{
				PageHelper.RedirectErrorPage(ex.ToString());
			}
		}

		/// <summary>
		/// Search works by redirecting, so the chosen group reaches GridBind as "gid" on the next
		/// first load.
		/// </summary>
		private void search_Click(object sender, EventArgs e)
		{
			DDropDownList dlist = FindControl("ddlist") as DDropDownList;
			string url = Page.Request.Path;
			url = url+"?t="+MContext.GetQueryString("t");
			url = url+"&q="+listSet.ToString();
			url = url+"&gid="+dlist.SelectedValue;
			Page.Response.Redirect(url);
		}
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

            try
            {
                if (!Page.IsPostBack)
                {
                    GridBind();
                }
            }
            catch (Exception ex)
            {
                PageHelper.RedirectErrorPage(ex.ToString());
            }

            if (listSet.ShowSearch)
            {
                string postback=MContext.GetQueryString("t");

                // Declares popback(e, v); when v is truthy it posts back to this control with v as
                // the event argument.
                string popback = @"
            <script type='text/javascript'>
            function popback(e,v){                  
               if (v)
                  [post]              
            }
           </script>";

                // GetPostBackEventReference quotes the literal argument '[arg]'; replacing that
                // quoted text with v makes the script pass the JavaScript variable instead.
                Page.ClientScript.RegisterClientScriptBlock(GetType(), this.GetType().FullName, popback.Replace("[post]", Page.ClientScript.GetPostBackEventReference(this, "[arg]").Replace("'[arg]'", "v")));
            }

		}

        
        #region IPostBackEventHandler Members

        /// <summary>
        /// An empty argument changes nothing; otherwise the text is appended to the grid's query
        /// and the grid is bound again.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (!string.IsNullOrEmpty(eventArgument))
            {
                MGridView gridView = FindControl("gridView") as MGridView;

                gridView.DataQuery.AppedQuery(eventArgument);

                gridView.DoDataBind();
            }
        }

        #endregion
    }
}
