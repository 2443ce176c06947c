/*
 * Manages template themes. Each theme is a folder under ~/templets/ paired with an enum item of
 * type "theme". The grid lists those items and offers download and make-default commands. The
 * buttons create an empty theme, unpack an uploaded zip as a new theme, or run
 * Templates.SearchTheme. Every change to the theme items clears the "enum-theme" cache entry and
 * calls GridDataBind, which rebuilds the columns before binding. RowDataBound and RowCommand
 * depend on the column order set in InitGridView: cell 4 holds download and cell 5 holds
 * make-default.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Platform;
using Meta.Data;
using Meta.Generating;
using Meta.Contents;
using Meta.Passport;
using Meta.Controls;

namespace Meta.Web.UI
{
    public class Themes : BaseTemplateControl
    {
        private GridView gridView;

        private TextBox code;

        private Button create;

        private Button search;
        private FileUpload fileUpload;
        private Button upload;
        private HyperLink deftheme;

        public Themes()
        {
            FileUrl = UIUtils.ResolveControlUrl("themes.ascx");
        }

        protected override void AttachChildControls()
        {
            Permissions.AccessCheck(PermissionKey.resource_templet, 1);
            code = this.FindControl("code") as TextBox;
            search = this.FindControl("search") as Button;
            gridView = this.FindControl("gridView") as GridView;
            create = this.FindControl("create") as Button;
            upload = this.FindControl("upload") as Button;
            fileUpload = this.FindControl("uploadfile") as FileUpload;

            upload.Click += new EventHandler(upload_Click);

            search.Click += new EventHandler(search_Click);
            search.CausesValidation = false;
            gridView.RowDataBound += new GridViewRowEventHandler(gridView_RowDataBound);
            gridView.RowCommand += new GridViewCommandEventHandler(gridView_RowCommand);

            // The create button is optional in the template, so its handler is attached only when
            // the button exists.
            if (create != null)
            {
                create.Click += new EventHandler(create_Click);
            }

            deftheme = this.FindControl("deftheme") as HyperLink;
            // The default-theme link points at the templets URL for the theme id currently stored
            // in SiteConfig.TemplateTheme.
            deftheme.NavigateUrl = Urls.FormatUrl("templets", SiteConfig.GetConfig().TemplateTheme);

            GridDataBind();
            SiteMap.AddNode(GetLang("manage", " templets"));
            Personals.Set(GetLang("manage", " templets"), Page.Request.Path);
        }

        private void upload_Click(object sender, EventArgs e)
        {
            if (fileUpload.HasFile)
            {
                // The zip is saved under ~/templets/ using only its file name, so any client-side
                // path in FileName is dropped.
                string path = MContext.MapPath("~/templets/");
                string filename = System.IO.Path.Combine(path, System.IO.Path.GetFileName(fileUpload.FileName));
                fileUpload.SaveAs(filename);
                string theme = System.IO.Path.GetFileNameWithoutExtension(fileUpload.FileName);

                // The theme folder takes the zip's base name and appends "_1" until the name is
                // unused. Uploading blue.zip when blue and blue_1 already exist gives blue_1_1.
                while (System.IO.Directory.Exists(System.IO.Path.Combine(path, theme)))
                {
                    theme += "_1";
                }

                // Entries are checked before extraction. The uploaded zip is deleted whether or
                // not either step throws. An exception still propagates, so a rejected archive
                // gets no enum item.
                try
                {
                    CheckEntries(filename, System.IO.Path.Combine(path, theme));
                    ZipHelper.UnCompress(filename, System.IO.Path.Combine(path, theme));
                }
                finally
                {
                    System.IO.File.Delete(filename);
                }

                EnumItem enumitem = new EnumItem();
                enumitem.Code = theme;
                enumitem.EnumType = "theme";
                DataHelper.Execute(enumitem, ActionType.Create);
                MCache.Remove("enum-" + enumitem.EnumType);
                GridDataBind();
            }
            else
            {
                DivDialog.ShowDialog(GetLang("Please select a", "file"));
            }
        }

        /// <summary>
        /// Throws when any archive entry would resolve outside target. root is the full target path
        /// with exactly one trailing separator, so a sibling folder such as templets\blue2 is not
        /// counted as inside templets\blue. For target C:\site\templets\blue, "css/a.css" resolves
        /// to C:\site\templets\blue\css\a.css and passes, while "../x.htm" resolves to
        /// C:\site\templets\x.htm and throws. The second test accepts an entry that resolves to the
        /// root itself. Both tests ignore case.
        /// </summary>
        private static void CheckEntries(string zipfile, string target)
        {
            string root = System.IO.Path.GetFullPath(target).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
            using (ICSharpCode.SharpZipLib.Zip.ZipFile zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(zipfile))
            {
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zip)
                {
                    string full = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, entry.Name));
                    string dir = full.TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
                    if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(dir, root, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new System.IO.InvalidDataException("Archive entry '" + entry.Name + "' lies outside the theme folder.");
                    }
                }
            }
        }

        private void search_Click(object sender, EventArgs e)
        {
            // The grid is rebound only when SearchTheme returns true.
            if (Templates.SearchTheme())
            {
                GridDataBind();
            }
        }

        private void create_Click(object sender, EventArgs e)
        {
            try
            {
                // Rejects names that contain characters invalid in file names, and names that are
                // empty or made only of dots, such as "..". The name is JavaScript-encoded before
                // it is put in the dialog.
                if (code.Text.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || code.Text.Trim('.').Length == 0)
                {
                    DivDialog.ShowDialog(GetLang("Name") + ": " + System.Web.HttpUtility.JavaScriptStringEncode(code.Text));
                    return;
                }

                EnumItem enumitem = new EnumItem();
                enumitem.Code = code.Text;
                enumitem.EnumType = "theme";

                string path = MContext.MapPath("~/templets/" + enumitem.Code);
                // The folder is created first, or reused if it already exists. The enum item is
                // created after it.
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }

                DataHelper.Execute(enumitem, ActionType.Create);
                code.Text = "";
                MCache.Remove("enum-" + enumitem.EnumType);

                GridDataBind();
            }
            catch (Exception ex)
            {
                // Any exception, including one from creating the folder or saving the item, is
                // shown in a dialog.
                DivDialog.ShowDialog(ex.Message);
            }
        }

        private void gridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='grid_row_mouseover'");
                e.Row.Attributes.Add("onmouseout", "this.className='grid_row'");
                EnumItem enumitem = e.Row.DataItem as EnumItem;

                // For the current default theme, the make-default link in cell 5 is hidden and
                // replaced by red "default" text.
                if (enumitem.Id == SiteConfig.GetConfig().TemplateTheme)
                {
                    LinkButton downLink = (e.Row.Cells[5].Controls[0]) as LinkButton;
                    downLink.Visible = false;
                    e.Row.Cells[5].Text = GetLang("default");
                    e.Row.Cells[5].Style.Add("color", "red");
                }

                LinkButton linkButton = (e.Row.Cells[4].Controls[0]) as LinkButton;
                // When clicked, the download link in cell 4 calls setwait(false) if the page
                // defines that function.
                linkButton.OnClientClick = "if(typeof(setwait) == 'function') setwait(false);";
            }
        }

        private void gridView_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // For ButtonField commands, CommandArgument is the row index. That index is mapped
            // through DataKeys to the theme's id.
            int index = int.Parse(e.CommandArgument.ToString());
            int id = int.Parse(gridView.DataKeys[index].Value.ToString());

            EnumItem enumitem = Dictionarys.GetDDItem(id);

            if (e.CommandName == "dodef")
            {
                // Making a theme the default saves its id in SiteConfig and its folder, for
                // example "~/templets/blue/", as GeneratConfig.TemplatePath. The rebind then moves
                // the default marker to the new row.
                SiteConfig myconfig = SiteConfig.GetConfig();
                myconfig.TemplateTheme = enumitem.Id;
                ConfigManager.SaveConfig(myconfig);
                GeneratConfig geneconfig = GeneratConfig.GetConfig();
                geneconfig.TemplatePath = "~/templets/" + enumitem.Code + "/";
                ConfigManager.SaveConfig(geneconfig);
                GridDataBind();
            }
            else if (e.CommandName == "down")
            {
                // The theme folder is zipped as code.zip beside it, read whole into memory and
                // sent with PageHelper.Download. The file stream is closed before the download.
                // The finally block closes both streams and deletes the temporary zip.
                string zipfilename = MContext.MapPath("~/templets") + "\\" + enumitem.Code + ".zip";
                ZipHelper.Compress(MContext.MapPath("~/templets/" + enumitem.Code + "/"), zipfilename);
                System.IO.FileStream fs = null;
                System.IO.MemoryStream ms = null;
                try
                {
                    fs = System.IO.File.Open(zipfilename, System.IO.FileMode.Open);
                    byte[] data = new byte[fs.Length];
                    fs.Read(data, 0, data.Length);
                    fs.Close();
                    ms = new System.IO.MemoryStream(data);
                    PageHelper.Download(ms, 1024, enumitem.Code + ".zip");
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }

                    if (ms != null)
                    {
                        ms.Close();
                    }

                    System.IO.File.Delete(zipfilename);
                }
            }
        }

        protected void GridDataBind()
        {
            // The columns are rebuilt on every bind, so the grid always has the same fixed column
            // order.
            InitGridView();
            gridView.DataSource = Dictionarys.GetDDEnums("theme");
            gridView.DataBind();
        }

        protected void InitGridView()
        {
            gridView.AutoGenerateColumns = false;
            gridView.Columns.Clear();

            gridView.DataKeyNames = new string[] { "id" };

            BoundField field = new BoundField();
            field.DataField = "id";
            field.HeaderText = "ID";
            field.ItemStyle.Width = 30;
            field.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(field);

            field = new BoundField();
            field.HtmlEncode = true;
            field.DataField = "code";
            field.HeaderText = GetLang("Name");
            field.ItemStyle.Width = 80;
            gridView.Columns.Add(field);

            // This column has a header but no DataField, so its cells stay empty.
            field = new BoundField();
            field.HeaderText = GetLang("Description");
            gridView.Columns.Add(field);

            HyperLinkField editField = new HyperLinkField();
            editField.DataNavigateUrlFields = new string[] { "ID" };
            editField.DataNavigateUrlFormatString = Urls.GetUrl("templets");
            editField.Text = GetLang("Manage");
            editField.ItemStyle.Width = 30;
            editField.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.Columns.Add(editField);

            // Columns 4 and 5 are indexed directly in gridView_RowDataBound, so adding or moving a
            // column here needs the same change there.
            ButtonField downField = new ButtonField();
            downField.ButtonType = ButtonType.Link;
            downField.CommandName = "down";
            downField.Text = "下载";
            downField.ItemStyle.Width = 30;
            gridView.Columns.Add(downField);

            ButtonField defField = new ButtonField();
            defField.ButtonType = ButtonType.Link;
            defField.CommandName = "dodef";
            defField.Text = GetLang("default");
            defField.ItemStyle.Width = 30;
            gridView.Columns.Add(defField);
        }

    }
}
