/*
 * Admin page for the channels under one parent, given by the "pid" query value, where -1 is the
 * top level. AttachChildControls checks access, finds the template controls, wires their events
 * and builds the breadcrumb. The grid is bound in AttachChildControls on postbacks and in
 * OnPreRender on the first request. Every bind rebuilds the columns in InitGridView, and the row
 * handlers reach cells by position in that column order. Button handlers change channels through
 * Channels and then bind again, or redirect.
 */
namespace Meta.Web.UI
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Meta.Contents;
	using Meta.Controls;
	using Meta.Data;
	using ICSharpCode.SharpZipLib.Zip;
	using Meta.Passport;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using DataRow = Meta.Contents.DataRow;
	using DataSet = Meta.Contents.DataSet;

	/// <summary>
	/// Loads its markup from channellist.ascx and expects controls named gridView, topage, btUp,
	/// btSortorder and btCreate; export, input, upload and conmenu are optional.
	/// </summary>
	public class ChannelList : BaseTemplateControl
	{
		private GridView gridView;
		private Button btUp;
		private Button btCreate;
		private Button btSortorder;
		private Button input;
        private Button export;
		private FileUpload upload;
		/// <summary>
		/// Channel whose children are listed; -1 means the top level.
		/// </summary>
		private int parentId;
		private Pagination topage;

		public ChannelList()
		{
			this.FileUrl = UIUtils.ResolveControlUrl("channellist.ascx");
		}
		
		protected override void AttachChildControls()
		{
			// The check runs before any control is set up or bound.
			Permissions.AccessCheck(9001, AccessTypes.Visit);

			gridView = this.FindControl("gridView") as GridView;
			topage = this.FindControl("topage") as Pagination;
			topage.PageSize = SiteConfig.GetConfig().PageSize;
			gridView.RowDeleting += gridView_RowDeleting;
			gridView.RowDataBound += gridView_RowDataBound;

			parentId = MContext.GetIntFromQueryString("pid");

			btUp = this.FindControl("btUp") as Button;
			// At the top level there is no parent to go up to, so the button is disabled.
			btUp.Enabled = parentId> -1;
			btUp.Click += btUp_Click;

			btSortorder = this.FindControl("btSortorder") as Button;
			btSortorder.Click += btSortorder_Click;

			btCreate = this.FindControl("btCreate") as Button;
			btCreate.Click += btCreate_Click;

            export = this.FindControl("export") as Button;
            input = this.FindControl("input") as Button;
			upload = this.FindControl("upload") as FileUpload; 

			ChannelListMenu cmenu = this.FindControl("conmenu") as ChannelListMenu;

            if (export != null)
            {
                // Before the postback the client calls setwait(false) if the page defines such a
                // function.
                export.OnClientClick = "if(typeof(setwait) == 'function') setwait(false);";
                export.Click += export_Click;
            }

			if ( cmenu != null )
			{
				cmenu.DataChanged += cmenu_DataChanged;
			}

			if ( input != null )
			{
				input.Click += input_Click;
			}

			// Binding here on postbacks recreates the grid rows before the click and delete events
			// run; btSortorder_Click reads the sort boxes from them and RowDeleting reads
			// DataKeys.
			if ( Page.IsPostBack )
			{
				GridDataBind();
			}

			DivDialog.RegistDialogScript(Page);

			Personals.Set(GetLang("Channel", " manage"), this.Page.Request.Path);

			SiteMap.AddNode(GetLang("Channel", " manage"), Urls.GetUrl("channellist"));

			// Builds the breadcrumb by walking up the parents until ParentId is -1. The walk
			// collects the nodes from the current channel upward, so they are added in reverse to
			// put the root first. Example: pid 7 with parent 3 whose parent is -1 collects 7 then
			// 3, and adds 3 then 7.
			if ( parentId > -1 )
			{
				NameValueCollection maps = new NameValueCollection();
				int cid = parentId;

				while ( cid > -1 )
				{
					Channel channel = Channels.GetChannel(cid);
					maps.Add(channel.ChannelName, Urls.GetUrl("channellist")+"?pid="+cid);
					cid = channel.ParentId;
				}

				for ( int i = maps.Count-1; i > -1 ; i-- )
				{
					SiteMap.AddNode(maps.Keys[i], maps[i]);
				}
			}
		}
        /// <summary>
        /// Writes one row per direct child of the current parent as a CSV download named
        /// channels.csv, using the column names that the import in input_Click can read back.
        /// </summary>
        private void export_Click(object sender, EventArgs e)
        {
            DataSet table = new DataSet();
            table.AddCol("channelName");
            table.AddCol("channelcode");
            table.AddCol("contentTemplate");
            table.AddCol("channelTemplate");
            table.AddCol("contentType");
            table.AddCol("sortOrder");
            table.AddCol("approval");
            table.AddCol("description");
            table.AddCol("keyWords");
            table.AddCol("remType");
            table.AddCol("sortType");

            // Takes every child of parentId, not just the current grid page.
            List<Channel> cs = Channels.GetChannels(parentId);

            foreach (var c in cs)
            {
                DataRow row = table.NewRow();
                
                row["channelName"]=c.ChannelName;
                row["channelcode"]=c.ChannelCode;
                row["contentTemplate"]=c.ContentTemplate;
                row["channelTemplate"]=c.ChannelTemplate;
                row["contentType"]=c.ContentType;
                row["sortOrder"]=c.SortOrder;
                row["approval"]=c.Approval;
                row["description"]=c.Description;
                row["keyWords"]=c.KeyWords;
                row["remType"]=c.RemType;
                row["sortType"]=c.SortType;
            }

            PageHelper.Download(table.Write(), 1024, "channels.csv");
        }

		private void cmenu_DataChanged(object sender, EventArgs e)
		{
			GridDataBind();
		}

		/// <summary>
		/// A first request is bound here instead of in AttachChildControls, once the pager and
		/// other controls are set up.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if ( !Page.IsPostBack )
			{
				GridDataBind();
			}
		}

		/// <summary>
		/// Imports channels from an uploaded file, one row each. A row whose channelid is above 0
		/// updates that channel; any other row creates a new one. If the row leaves ParentId below
		/// 0, the channel goes under the current parent. Example: on pid=5, a row with channelid 0
		/// and parent -1 becomes a new child of 5.
		/// </summary>
		private void input_Click(object sender, EventArgs e)
		{
			if ( upload != null && upload.HasFile )
			{
				DataSet dataset = new DataSet();
				dataset.Load(upload.PostedFile.InputStream);

				foreach ( DataRow row in dataset )
				{
					Channel channel = null;
					int id = TypeParse.ToInt(row["channelid"]);

					if ( id > 0 )
					{
						channel = Channels.GetChannel(id);
					}
					else
					{
						channel = new Channel();
					}

					row.Fill(channel);

					if (channel.ParentId < 0)
					{
						channel.ParentId = parentId;
					}

					Channels.ChannelAltering(channel, id > 0 ? ActionType.Update : ActionType.New);
				}
			}

			// Rebinds even when no file was posted.
			GridDataBind();
		}

		/// <summary>
		/// Saves the typed sort order of every row on the current page. DataKeys[i] belongs to
		/// Rows[i], so each box maps to its channel id; empty or non-numeric text is saved as 0.
		/// </summary>
		private void btSortorder_Click(object sender, EventArgs e)
		{
			for ( int i = 0; i < gridView.Rows.Count; i++ )
			{
				GridViewRow row = gridView.Rows[i];
				TextBox sortorder = row.Cells[0].FindControl("sortorder") as TextBox;

				if ( sortorder != null )
				{
					int cid = TypeParse.ToInt(gridView.DataKeys[i].Value, 0);
					Channels.ChanageSortOrder(cid, TypeParse.ToInt(sortorder.Text, 0));
				}
			}

			GridDataBind();
		}

		/// <summary>
		/// Opens the editor for a new channel, passing the current parent so the new channel is
		/// created under it.
		/// </summary>
		private void btCreate_Click(object sender, EventArgs e)
		{
			string url = Urls.GetUrl("channeleditor");

			if ( parentId > -1 )
			{
				url += "?pid="+parentId;
			}

			Context.Response.Redirect(url);
		}

		/// <summary>
		/// Goes one level up, to the parent's own parent, or to the top-level list if the parent is
		/// itself top level.
		/// </summary>
		private void btUp_Click(object sender, EventArgs e)
		{
			if ( parentId > -1 )
			{
				Channel channel = Channels.GetChannel(parentId);

				if ( channel != null )
				{
					string url = Urls.GetUrl("channellist");

					if ( channel.ParentId > -1 )
					{
						url += "?pId="+channel.ParentId;
					}

					Context.Response.Redirect(url);
				}
			}
		}

		/// <summary>
		/// Adjusts each data row by column position. The positions follow InitGridView: 0 sort, 1
		/// ID, 2 name, 3 code, 4 type, 5 description, 6 child, 7 content, 8 params, 9 permissions,
		/// 10 transfer, 11 set, 12 delete.
		/// </summary>
		private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if ( e.Row.RowType == DataControlRowType.DataRow )
			{
				e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
				e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");

				Channel channel = e.Row.DataItem as Channel;

				TextBox sortOrder = e.Row.FindControl("sortOrder") as TextBox;

				// With no Channel data item the box shows 0.
				if ( sortOrder != null )
				{
					sortOrder.Width = 30;

					if ( channel != null )
					{
						sortOrder.Text = channel.SortOrder.ToString();
					}
					else
					{
						sortOrder.Text = "0";
					}
				}

				// Channels marked OnlyIndex get their child and transfer links disabled.
				if ( channel != null && channel.OnlyIndex )
				{
					((HyperLink) e.Row.Cells[6].Controls[0]).Enabled = false;
					((HyperLink) e.Row.Cells[10].Controls[0]).Enabled = false;
				}

				// 显示实际类型名称
				PluginItem pitem = ContentConfig.GetConfig().Get(channel.ContentType);
				// Shows the content type as a plugin name; a name that starts with "$" is a
				// language key and is resolved without the "$".
				string typeName = ( pitem == null ? GetLang("Undefined") : pitem.Name );

				if ( typeName.StartsWith("$") )
				{
					typeName = GetLang(typeName.Substring(1));
				}

				e.Row.Cells[4].Text = typeName;

                // The transfer link opens a 300 by 100 dialog for the channel id taken from the ID
                // cell.
                HyperLink hlink = e.Row.Cells[10].Controls[0] as HyperLink;

				hlink.NavigateUrl = "javascript:" +
					DivDialog.GetDialogScript(ResolveUrl(Urls.FormatUrl("channeltransfer", e.Row.Cells[1].Text)), 300, 100);

				LinkButton deletebt = e.Row.Cells[12].Controls[0] as LinkButton;
				// The delete button posts back only after the user confirms in the browser.
				deletebt.Attributes.Add("onclick", "return confirm('"+GetLang("Are you sure you want to delete", " channel")+"? ');");
			}
			else if ( e.Row.RowType == DataControlRowType.Header )
			{
				// The header cells for the content and set columns get help icons.
				Helpicon helpIcon = new Helpicon();
				helpIcon.HelpText = "设置栏目内容为多级形式。";
				e.Row.Cells[7].Controls.Add(helpIcon);

				helpIcon = new Helpicon();
				helpIcon.HelpText = "自定义更多的栏目参数。";
				e.Row.Cells[11].Controls.Add(helpIcon);
			}
		}

		/// <summary>
		/// Deletes the channel for the clicked row and resets the channel tree. When the channel's
		/// content type matches a plugin, it calls Accessor.SetContents with the plugin code, the
		/// channel id and 0. Any exception sends the user to the error page.
		/// </summary>
		private void gridView_RowDeleting(object sender, GridViewDeleteEventArgs e)
		{
			try
			{
				int id = int.Parse(gridView.DataKeys[e.RowIndex].Value.ToString());
				Channel channel = Channels.GetChannel(id);
				Channels.ChannelAltering(channel, ActionType.Delete);
				ChannelTree.ResetTree();
				PluginItem pi = ContentConfig.GetConfig().Get(channel.ContentType);

				if ( pi != null )
				{
					Accessor.SetContents(pi.Code, channel.ChannelId, 0);
				}
			}
			catch ( Exception ex )
			{
				PageHelper.RedirectErrorPage(ex);
			}

			GridDataBind();
		}

		/// <summary>
		/// The pager supplies the page index and size, and receives the total row count through the
		/// out parameter so it can render the page links.
		/// </summary>
		protected void GridDataBind()
		{
			// The columns are rebuilt before every bind.
			InitGridView();

			int totle = 0;
			gridView.DataSource = Channels.GetChannels(parentId, topage.PageIndex, topage.PageSize, out totle);
			topage.TotalData = totle;
			gridView.DataBind();
		}

		/// <summary>
		/// Clears and re-adds all thirteen columns, so repeated calls never duplicate them.
		/// gridView_RowDataBound reads cells by index, so reordering or inserting columns here has
		/// to be matched there.
		/// </summary>
		protected void InitGridView()
		{
			gridView.AutoGenerateColumns = false;
			gridView.Columns.Clear();
			// The ChannelId key is what btSortorder_Click and gridView_RowDeleting read through
			// DataKeys.
			gridView.DataKeyNames = new string[]{"ChannelId"};

			TemplateField tfSortOrder = new TemplateField();
			tfSortOrder.ItemTemplate = new SimpleTemplate(typeof(TextBox), "sortorder");
			tfSortOrder.ItemStyle.Width = 30;
			tfSortOrder.HeaderText = "";
			gridView.Columns.Add(tfSortOrder);

			BoundField bfId = new BoundField();
			bfId.HeaderText = "ID";
			bfId.DataField = "ChannelID";
			bfId.ItemStyle.Width = 30;
			bfId.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			gridView.Columns.Add(bfId);

			HyperLinkField hlfiledName = new HyperLinkField();
			hlfiledName.HeaderText = GetLang("Name");
			hlfiledName.DataNavigateUrlFields = new string[]{"url"};

			hlfiledName.DataTextField = "channelname";
			hlfiledName.DataNavigateUrlFormatString = "{0}";
			hlfiledName.ItemStyle.Width = 80;
            hlfiledName.Target = "_blank";
			gridView.Columns.Add(hlfiledName);

			BoundField bfCode = new BoundField();
			bfCode.HeaderText = GetLang("Code");
			bfCode.DataField = "ChannelCode";
			bfCode.ItemStyle.Width = 80;
			gridView.Columns.Add(bfCode);

			BoundField bfContentType = new BoundField();
			bfContentType.HeaderText = GetLang("Type");
			bfContentType.DataField = "contenttype";
			bfContentType.ItemStyle.Width = 80;
			bfContentType.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			gridView.Columns.Add(bfContentType);

			BoundField bfComment = new BoundField();
			bfComment.HeaderText = GetLang("Description");
			bfComment.DataField = "Comment";
			gridView.Columns.Add(bfComment);

			HyperLinkField subArray = new HyperLinkField();
			subArray.Text = GetLang("Child");
			subArray.DataNavigateUrlFields = new string[]{"channelid"};
			subArray.DataNavigateUrlFormatString = Urls.GetUrl("channellist")+"?pid={0}";
			subArray.ItemStyle.Width = 30;
			subArray.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			gridView.Columns.Add(subArray);

			HyperLinkField hlfContent = new HyperLinkField();
			hlfContent.Text = GetLang("Content");
			hlfContent.DataNavigateUrlFields = new string[]{"channelid"};
			hlfContent.DataNavigateUrlFormatString = Urls.GetUrl("childcontents");
			hlfContent.ItemStyle.Width = 30;
			hlfContent.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			gridView.Columns.Add(hlfContent);

			HyperLinkField hlfParam = new HyperLinkField();
			hlfParam.Text = GetLang("Params");
			hlfParam.DataNavigateUrlFields = new string[]{"ChannelId"};
			hlfParam.DataNavigateUrlFormatString = Urls.GetUrl("channelparams");
			hlfParam.ItemStyle.Width = 30;
			hlfParam.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			gridView.Columns.Add(hlfParam);

			HyperLinkField hlfvisitor = new HyperLinkField();
			hlfvisitor.Text = GetLang("Permissions");
			hlfvisitor.DataNavigateUrlFields = new string[]{"channelid"};
			hlfvisitor.DataNavigateUrlFormatString = Urls.GetUrl("channelpermissions");
			hlfvisitor.ItemStyle.Width = 30;
			hlfvisitor.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			gridView.Columns.Add(hlfvisitor);

			// It has no URL fields because gridView_RowDataBound sets its link for each row.
			HyperLinkField hlfTransfer = new HyperLinkField();
			hlfTransfer.Text = GetLang("Transfer");
			hlfTransfer.ItemStyle.Width = 30;
			hlfTransfer.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			gridView.Columns.Add(hlfTransfer);

			HyperLinkField hlfset = new HyperLinkField();
			hlfset.Text = GetLang("set");
			hlfset.DataNavigateUrlFields = new string[]{"channelid"};
			hlfset.DataNavigateUrlFormatString = Urls.GetUrl("channeleditor")+"?cid={0}";
			hlfset.ItemStyle.Width = 30;
			hlfset.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			gridView.Columns.Add(hlfset);

			ButtonField delField = new ButtonField();
			delField.ButtonType = ButtonType.Link;
			// The "Delete" command name makes the GridView raise RowDeleting.
			delField.CommandName = "Delete";
			delField.Text = GetLang("Delete");
			delField.ItemStyle.Width = 30;
			delField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
			gridView.Columns.Add(delField);
		}
	}
}
